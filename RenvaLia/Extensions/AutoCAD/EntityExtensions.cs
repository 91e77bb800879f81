/*
 * Extension methods on AutoCAD entities: appending an entity to the working database's model
 * space, moving it by a vector, flipping an ellipse whose normal points down, and writing and
 * reading a service connection record in the entity's XData. The writer and the reader share one
 * layout under the application name MelmevexServiceConnections: after the name come the id text,
 * the curve flag text and the service type text, so a change on one side must be matched on the
 * other.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using SCSettings;
using SCSettings.Extensions;
using Enums = SCSettings.Enums;

namespace RenvaLia.Extensions.AutoCAD
{
    public static class EntityExtensions
    {
        #region Public Methods

        /// <summary>
        /// Runs its own transaction on the working database and commits it; if the block table or
        /// the model space record cannot be cast, nothing is appended and ObjectId.Null is
        /// returned.
        /// </summary>
        public static ObjectId AddToModelSpace(this Entity curve)
        {
            var objId = ObjectId.Null;
            var db = HostApplicationServices.WorkingDatabase;
            using (var trans = db.TransactionManager.StartTransaction())
            {
                // Get a reference to the current drawing's block table
                if (trans.GetObject(db.BlockTableId, OpenMode.ForRead) is BlockTable blockTable)
                {
                    // Grab the Model Space block
                    if (blockTable[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) is BlockTableRecord
                        modelSpaceBlockTableRec)
                    {
                        // Add return the ObectId of the curve we added to model space
                        objId = modelSpaceBlockTableRec.AppendEntity(curve);
                        trans.AddNewlyCreatedDBObject(curve, true);
                    }
                }

                trans.Commit();
            }

            return objId;
        }

        public static void Move(this Entity ent, Point3d fromPoint, Point3d toPoint)
        {
            // The displacement is toPoint minus fromPoint, e.g. from (1,1,0) to (4,5,0) moves the
            // entity by (3,4,0).
            var curveVector = fromPoint.GetVectorTo(toPoint);

            ent.TransformBy(Matrix3d.Displacement(curveVector));
        }

        public static void SetServiceConnectionId(this Entity entity, string id, bool isCurveObj,
            Enums.ServiceConnectionType serviceConnType)
        {
            //database is your database of origin
            HostApplicationServices.WorkingDatabase.CheckRegAppName("MelmevexServiceConnections");

            // Order matters: the reader expects the id at index 1, the curve flag at 2 and the
            // service type at 3, with the application name at 0.
            using (var resultBuffer = new ResultBuffer())
            {
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, "MelmevexServiceConnections"));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, id));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, isCurveObj.ToString()));
                resultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, serviceConnType.ToString()));
                // The entity must already be open; it is raised to write only for the assignment
                // and lowered back afterwards.
                entity.UpgradeOpen();
                entity.XData = resultBuffer;
                entity.DowngradeOpen();
            }
        }

        public static bool TryGetServiceConnectionId(this Entity entity, out Guid serviceConnId, out bool isCurveObjId,
            out Enums.ServiceConnectionType serviceConnType)
        {
            var db = HostApplicationServices.WorkingDatabase;
            var rb = entity.GetXDataForApplication("MelmevexServiceConnections");
            var rbItems = rb?.AsArray()?.ToList();
            // Fewer than two items means there is no id after the application name.
            if (rbItems == null || rbItems?.Count < 2)
            {
                serviceConnId = Guid.Empty;
                isCurveObjId = false;
                serviceConnType = Enums.ServiceConnectionType.InvalidService;
                return false;
            }

            var isParsed = Guid.TryParse(rbItems[1].Value.ToString(), out var serviceId);
            if (!isParsed)
            {
                serviceConnId = Guid.Empty;
                isCurveObjId = false;
                serviceConnType = Enums.ServiceConnectionType.InvalidService;
                return false;
            }

            serviceConnId = serviceId;
            // A record holding only an id still succeeds, with the flag false and the type
            // InvalidService; a type text that does not parse leaves the enum's default value, and
            // true is still returned.
            isCurveObjId = rbItems.Count > 2 ? rbItems[2].Value.ToString().ToBool() : false;
            if (rbItems.Count > 3)
                Enum.TryParse(rbItems[3].Value.ToString(), true, out serviceConnType);
            else
                serviceConnType = Enums.ServiceConnectionType.InvalidService;
            return true;
        }

        public static void AlignNormalToZAxis(this Ellipse ellipse)
        {
            // Only an ellipse whose normal equals -Z within the default tolerance is changed; any
            // other normal returns at once.
            if (!ellipse.Normal.IsEqualTo(new Vector3d(0, 0, -1)))
            {
                return;
            }

            var pt = ellipse.Center;
            // A half turn about the X axis through the centre maps the normal (0,0,-1) to (0,0,1)
            // and keeps the centre in place.
            var mat = Matrix3d.Rotation(Math.PI, Vector3d.XAxis, pt);
            ellipse.TransformBy(mat);
        }

        #endregion
    }
}
