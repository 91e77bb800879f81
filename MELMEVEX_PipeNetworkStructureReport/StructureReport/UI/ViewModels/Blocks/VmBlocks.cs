/*
 * Stores the user's choice of a block definition, layer and scale for one kind of report block,
 * and turns that choice into drawing objects. A parent view model builds it from a list of block
 * definition ids and a list of selectable object properties. Assigning Block gathers that block's
 * attributes and dynamic properties and gives each unmapped one the first selectable property. At
 * report time a reference is created inside an open transaction by CreateBlock or CreatePipeBlock.
 * That reference is then passed to the Assign...Attributes and Assign...Dynamics methods, which
 * fill each attribute or dynamic property from structure, pipe or network data according to its
 * mapping. ToSetting and ApplySettings save and restore the choice, matching blocks and layers by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkStructureReport.Extensions;
using PipeNetworkStructureReport.Utilities;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;
using Pipe_Network_Structure_Report_Settings;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Visibility = System.Windows.Visibility;

namespace PipeNetworkStructureReport.StructureReport.UI.ViewModels.Blocks
{
    /// <summary>
    /// Settings view model for one block slot of the report, such as the report border, a structure
    /// block or a pipe block; SettingsSRBlocks is the type it saves to and loads from.
    /// </summary>
    public class VmBlocks : BaseViewModel<SettingsSRBlocks>
    {
        #region Fields
        /// <summary>
        /// Selected block definition; read by every create and assign method, and each of them does
        /// nothing or returns null while it is null.
        /// </summary>
        private VmBlock _block;
        /// <summary>
        /// Selected layer for created references and polylines; it may stay null, and then no layer
        /// is assigned to them.
        /// </summary>
        private VmLayer _layer;
        /// <summary>
        /// Uniform scale used for the X, Y and Z scale factors of each created reference; it stays
        /// 0 until the property is set, for example by ApplySettings.
        /// </summary>
        private double _scale;
        // Visibility held as int, and set here through the field, so that the view model runs where WPF cannot (the console host under Mono).
        private int _indexColumnVisibility;
        #endregion // Fields

        #region Properties
        public ObservableCollection<VmBlock> Blocks { get; set; }

        public VmBlock Block
        {
            // Returns the field as stored; nothing is collected or assigned on read.
            get { return _block; }
            set
            {
                // The field is stored and change notification raised before attributes are
                // collected, so the code below always works on the newly chosen block.
                SetProperty(ref _block, value);
                // A null selection only clears the field; the attribute and dynamic mappings of
                // the previous block are left on that block.
                if (_block == null)
                {
                    // ignore if null
                }
                else
                {
                    // Runs on every non-null assignment, including when the same block is chosen
                    // again or ApplySettings picks a block, so the Attributes and Dynamics lists
                    // are ready before the defaults below and before any settings are applied to
                    // them.
                    _block.CollectAttsAndDynamics();
                    // set the properties for the attributes
                    foreach (VmAttribute attribute in _block.Attributes.Where(x => x.ObjectProperty == null))
                    {
                        // Only attributes without a mapping get a default, so mappings already
                        // made are kept; if Properties is empty the mapping stays null and the
                        // attribute is later skipped by the switch in the Assign methods.
                        attribute.ObjectProperty = Properties.FirstOrDefault();
                    }
                    foreach (VmDynamic dynamic in _block.Dynamics.Where(x => x.ObjectProperty == null))
                    {
                        // Same defaulting as for attributes; a dynamic left with a null property
                        // makes the TryGet methods return false, so the block keeps its own value.
                        dynamic.ObjectProperty = Properties.FirstOrDefault();
                    }
                }
            }
        }

        public VmLayer Layer
        {
            // Plain getter; the setter only stores and notifies, with no validation of the layer
            // id.
            get { return _layer; }
            set
            {
                // No check of the id here; CreateBlock and CreatePipeBlock test IsValid before
                // using it.
                SetProperty(ref _layer, value);
            }
        }
        /// <summary>
        /// Read by CreateBlock and CreatePipeBlock at the moment of creation, so later changes do
        /// not affect references already made.
        /// </summary>
        public double Scale
        {
            get { return _scale; }
            set
            {
                // Any double is accepted; for example 2 makes a reference twice the size of the
                // definition on all three axes.
                SetProperty(ref _scale, value);
            }
        }
        /// <summary>
        /// Exposed as the WPF enum for binding but stored through the int field, so the cast
        /// happens on each get and set.
        /// </summary>
        public Visibility IndexColumnVisibility
        {
            // Converts the stored int back to the enum; the value always comes from a Visibility,
            // in the constructors or the setter.
            get { return (Visibility)_indexColumnVisibility; }
            set
            {
                // Casting to int before SetProperty makes change detection compare the int values.
                SetProperty(ref _indexColumnVisibility, (int)value);
            }
        }

        /// <summary>
        /// Selectable object properties for attribute and dynamic mappings; the Block setter takes
        /// its default from here and ApplyAttributesAndDynamics looks up matches here, so both need
        /// it filled, which the constructors do.
        /// </summary>
        public ObservableCollection<VmObjectProperty> Properties { get; set; }
        #endregion // Properties

        /// <summary>
        /// Constructor for a block slot owned directly by the report view model; ApplySettings
        /// later finds the layers list on this parent.
        /// </summary>
        public VmBlocks(VmStructureReport parent, List<ObjectId> blkDefObjIds, IEnumerable<VmObjectProperty> props, bool showOrderColumn) : base(parent)
        {
            // One VmBlock is made for each id, in the given order, with no check for valid, erased
            // or duplicate ids; AddBlockObjId is the checked route for adding later.
            Blocks = new ObservableCollection<VmBlock>(blkDefObjIds.Select(x => new VmBlock(this, x)));
            // The properties are copied into a new collection, so later changes to the passed
            // sequence are not seen here.
            Properties = new ObservableCollection<VmObjectProperty>(props);
            // Hidden rather than Collapsed, so the order column keeps its layout space when not
            // shown; the field is set directly and raises no change notification during
            // construction.
            _indexColumnVisibility = (int)(showOrderColumn ? Visibility.Visible : Visibility.Hidden);
        }

        /// <summary>
        /// Same setup as the report overload, for a block slot owned by the pipes view model;
        /// ApplySettings then looks one level up for the report model.
        /// </summary>
        public VmBlocks(VmPipes parent, List<ObjectId> blkDefObjIds, IEnumerable<VmObjectProperty> props, bool showOrderColumn) : base(parent)
        {
            // Block is not assigned in any constructor, so no attributes are collected until a
            // selection is made or settings are applied.
            Blocks = new ObservableCollection<VmBlock>(blkDefObjIds.Select(x => new VmBlock(this, x)));
            Properties = new ObservableCollection<VmObjectProperty>(props);
            _indexColumnVisibility = (int)(showOrderColumn ? Visibility.Visible : Visibility.Hidden);
        }

        /// <summary>
        /// Same setup again for a slot owned by the structures view model; the three overloads
        /// differ only in the parent type passed to the base class.
        /// </summary>
        public VmBlocks(VmStructures parent, List<ObjectId> blkDefObjIds, IEnumerable<VmObjectProperty> props, bool showOrderColumn) : base(parent)
        {
            // The same list-building step as the other overloads; duplicate ids give duplicate
            // entries.
            Blocks = new ObservableCollection<VmBlock>(blkDefObjIds.Select(x => new VmBlock(this, x)));
            Properties = new ObservableCollection<VmObjectProperty>(props);
            _indexColumnVisibility = (int)(showOrderColumn ? Visibility.Visible : Visibility.Hidden);
        }

        // create blcok for report border
        public BlockReference CreateBlock(Transaction tr, BlockTableRecord btr, Point3d blkInsertPt)
        {
            // Both a missing selection and an invalid id are reported and return null, so callers
            // must check the result before attaching attributes.
            if (Block == null || !Block.ObjId.IsValid)
            {
                // The message goes to the report writer and nothing is thrown; the report carries
                // on without this block.
                ReportWriter.WriteMessage("Unable to create block! Block not set.");
                // Null tells the caller no reference was added to the database.
                return null;
            }

            // The reference is placed at the insertion point with no rotation; for example Scale
            // 0.5 gives half size on X, Y and Z.
            var br = new BlockReference(blkInsertPt, Block.ObjId) { ScaleFactors = new Scale3d(Scale, Scale, Scale) };

            // assign the layer
            if (Layer != null && Layer.ObjId.IsValid)
            {
                // An invalid layer id is ignored, so the reference keeps the layer it had when
                // constructed.
                br.LayerId = Layer.ObjId;
            }

            // needed for bylayer or wipeout 
            br.Linetype = "ByLayer";

            // needed for bylayer or wipeout 
            br.LineWeight = LineWeight.ByLayer;

            // The reference must be appended to the owner record before being added to the
            // transaction, and it must be database-resident before attribute references can be
            // appended to it by the Assign methods.
            btr.AppendEntity(br);
            // Registering with the transaction makes the new object part of its commit or
            // rollback.
            tr.AddNewlyCreatedDBObject(br, true);
            // The returned reference is what the Assign methods expect as their br argument.
            return br;
        }

        // create block for pipe in structure
        public BlockReference CreatePipeBlock(VmStructureReport model, Structure structure, PipeInformation pipeInfo,
            Transaction tr, BlockTableRecord btr, Point3d blkInsertPt, double outPipeRotation, VmColorIndex pipeColorMdl)
        {
            // Same guard as CreateBlock: with no valid block nothing is drawn, not even the
            // structure polyline.
            if (Block == null || !Block.ObjId.IsValid)
            {
                // Reported without throwing so the rest of the report can still be built.
                ReportWriter.WriteMessage("Unable to create block! Block not set.");
                // Caller gets null and must skip attributes and dynamics for this pipe.
                return null;
            }

            // Created unrotated at the insertion point; the rotations below are applied about that
            // same point, so the position does not move.
            var br = new BlockReference(blkInsertPt, Block.ObjId) { ScaleFactors = new Scale3d(Scale, Scale, Scale) };

            // Turns the block to the pipe's direction plus a quarter turn; for example a pipe
            // rotation of 0 gives a block turned 90 degrees counterclockwise about the insertion
            // point.
            var transform = Matrix3d.Rotation((pipeInfo.Rotation + (Math.PI / 2)), Vector3d.ZAxis, blkInsertPt);
            // Rotating about the insertion point keeps br.Position equal to blkInsertPt, which
            // CreateStructurePolyline and the second rotation rely on.
            br.TransformBy(transform);

            // Colour is assigned before the polyline is made; the polyline gets the same colour
            // model applied separately inside CreateStructurePolyline.
            if (model.Pipes.Polylines.ApplyPipeColors)
            {
                // Only runs when pipe colours are switched on in the polyline settings.
                pipeColorMdl.AssignColor(br);
            }

            // Only Centerline and OutsideWall draw a wall polyline; any other PipeAtWall value
            // leaves just the block.
            if (model.Pipes.Polylines.PipeAtWall == PipeAtWall.Centerline || model.Pipes.Polylines.PipeAtWall == PipeAtWall.OutsideWall)
            {
                // Called after the first rotation but before the out-pipe rotation, because the
                // polyline is built in plan from the pipe's own rotation and then gets the same
                // out-pipe rotation inside that method.
                CreateStructurePolyline(model, structure, pipeInfo, tr, btr, blkInsertPt, outPipeRotation, pipeColorMdl, br);
            }

            // When set, the drawing is re-oriented so the outgoing pipe points in a fixed
            // direction.
            if (model.Pipes.Polylines.UseOutPipeAsZero)
            {
                // The net turn is a quarter turn minus the out-pipe rotation; for example an
                // out-pipe rotation of pi/2 gives 0, and one of 0 gives a further quarter turn.
                // Added to the first rotation, the block ends at pipe rotation plus pi minus
                // out-pipe rotation.
                var transform2 = Matrix3d.Rotation((-outPipeRotation + (Math.PI / 2)), Vector3d.ZAxis, br.Position);
                // Rotates about br.Position, which is still the insertion point, using the same
                // matrix the polyline received.
                br.TransformBy(transform2);
            }

            // assign the layer
            if (Layer != null && Layer.ObjId.IsValid)
            {
                // Layer is set only after the transforms; transforms do not change the layer, so
                // the order here has no effect on the result.
                br.LayerId = Layer.ObjId;
            }

            // needed for bylayer or wipeout 
            br.Linetype = "ByLayer";

            // needed for bylayer or wipeout 
            br.LineWeight = LineWeight.ByLayer;

            // Append then register, as in CreateBlock; the polyline was already appended by its
            // own creator.
            btr.AppendEntity(br);
            tr.AddNewlyCreatedDBObject(br, true);
            // Returned for the caller to attach pipe attributes and dynamics.
            return br;
        }

        // creates a structure polyline and moves it to insert point
        private void CreateStructurePolyline(VmStructureReport model, Structure structure, PipeInformation pipeInfo, Transaction tr, 
            BlockTableRecord btr, Point3d blkInsertPt, double outPipeRotation, VmColorIndex pipeColorMdl, BlockReference br)
        {
            // Set by each shape case; the two unsupported cases return before it is read.
            Entity entity;
            // The structure's bounding shape selects how the wall outline is drawn.
            switch (structure.BoundingShape)
            {
                // Nothing is drawn for an undefined shape; the block itself is still created by
                // the caller.
                case BoundingShapeType.Undefined:
                    ReportWriter.WriteMessage("Undefined structure shape not supported!");
                    return;
                // Cylinder and sphere both use a circular arc.
                case BoundingShapeType.Cylinder:
                case BoundingShapeType.Sphere:
                    // Returns a polyline already added to the database, or null.
                    entity = CreateStructureCylinderPolyline(model, structure, pipeInfo, tr, btr, blkInsertPt);
                    break;
                // Box structures are traced along their rectangular outline instead of a circle.
                case BoundingShapeType.Box:
                    // Wall thickness passed as 0 for Centerline; the rectangular method uses that
                    // zero to choose the outline variant, not only as a distance.
                    entity = CreateRectangularPipePolyline(tr, btr, pipeInfo, blkInsertPt, structure, 
                        model.Pipes.Polylines.PipeAtWall == PipeAtWall.Centerline ? 0 : structure.WallThickness, 
                        model.Pipes.Polylines.PipePolylineThickness, model.Pipes.Polylines.PipeAtWallScale);
                    break;
                // Any other shape value is reported and nothing is drawn.
                default:
                    ReportWriter.WriteMessage("Unknown structure shape not supported!");
                    return;
            }

            // Null comes from the rectangular path when no intersection was found; that path has
            // already reported the problem.
            if (entity == null)
            {
                return;
            }

            // The same setting that rotates the block also rotates the polyline here, so the two
            // stay aligned.
            if (model.Pipes.Polylines.UseOutPipeAsZero)
            {
                // Built from the same out-pipe rotation and centre as in CreatePipeBlock; using
                // br.Position keeps the pivot equal to the insertion point.
                var transform2 = Matrix3d.Rotation((-outPipeRotation + (Math.PI / 2)), Vector3d.ZAxis, br.Position);
                // The entity is already in the database; the transform is applied to the object
                // still open from creation.
                entity.TransformBy(transform2);
            }

            // Colour is applied last and does not depend on the shape case.
            if (model.Pipes.Polylines.ApplyPipeColors)
            {
                pipeColorMdl.AssignColor(entity);
            }
        }

        // create circular pipe polyline for given structure
        private Entity CreateStructureCylinderPolyline(VmStructureReport model, Structure structure, PipeInformation pipeInfo,
            Transaction tr, BlockTableRecord btr, Point3d blkInsertPt)
        {
            // At Centerline the inner size is used as is; at OutsideWall one wall thickness is
            // added. For example inner 1.2 and wall 0.1 give 1.3.
            var diameter = structure.InnerDiameterOrWidth + (model.Pipes.Polylines.PipeAtWall == PipeAtWall.Centerline ? 0 : structure.WallThickness);
            // Half of that times the scale; continuing the example, 1.3 / 2 * 1 = 0.65, or 1.3
            // with a scale of 2.
            var radius = (diameter / 2) * model.Pipes.Polylines.PipeAtWallScale;
            // The circular helper draws only the arc at the pipe opening, not a full circle.
            var polyline = CreateCircularPipePolyline(tr, btr, pipeInfo, blkInsertPt, radius,
                model.Pipes.Polylines.PipePolylineThickness);

            // Returns the polyline added to the database by the helper.
            return polyline;
        }

        // create circular pipe polyline
        private Entity CreateCircularPipePolyline(Transaction tr, BlockTableRecord btr, PipeInformation pipeInfo,
            Point3d startPt, double structureRadius, double polylineThickness)
        {
            // Half the pipe's angular width on each side of angle 0; for example Radians 0.5 gives
            // a start of 0.25.
            var startAngle = pipeInfo.Radians / 2;
            // The same half-width measured back from a full turn, so 0.5 gives 2*pi - 0.25.
            var endAngle = 2 * Math.PI - (pipeInfo.Radians / 2);

            // Passing endAngle as the arc's start makes it run counterclockwise from just below
            // the +X axis to just above it, spanning exactly pipeInfo.Radians; the arc is only a
            // helper, never added to the database, and is disposed at the end of the block.
            using (var arc = new Arc(startPt, structureRadius, endAngle, startAngle))
            {
                // rotate the arc
                arc.TransformBy(Matrix3d.Rotation(pipeInfo.Rotation, Vector3d.ZAxis, startPt));

                // The polyline, unlike the arc, is returned and owned by the database, so it is
                // not disposed here.
                var polyline = new Polyline();
                // The arc's start point becomes the only vertex, with no bulge yet.
                polyline.AddVertexAt(0, new Point2d(arc.StartPoint.X, arc.StartPoint.Y), 0, polylineThickness, polylineThickness);
                // Inserting at index 0 places the arc's end point first, so its bulge from
                // arc.GetBulge(true) describes the segment from end point to start point; both
                // vertices use the same start and end width.
                polyline.AddVertexAt(0, new Point2d(arc.EndPoint.X, arc.EndPoint.Y), arc.GetBulge(true), polylineThickness, polylineThickness);
                // Defaults are set before layer, lineweight and linetype so those three overrides
                // win.
                polyline.SetDatabaseDefaults();

                // Only a null check here; the layer id is assigned without the IsValid test used
                // for block references.
                if (Layer!= null)
                {
                    polyline.LayerId = Layer.ObjId;
                }
                // ByLayer lineweight and linetype make the polyline follow the assigned layer.
                polyline.LineWeight = LineWeight.ByLayer;
                polyline.Linetype = "ByLayer";

                // Appended and registered in the same order as block references.
                btr.AppendEntity(polyline);
                tr.AddNewlyCreatedDBObject(polyline, true);

                // Returned from inside the using block; only the arc is disposed.
                return polyline;
            }
        }

        // create rectangular pipe polyline
        private Entity CreateRectangularPipePolyline(Transaction tr, BlockTableRecord btr, PipeInformation pipeInfo,
            Point3d startPt, Structure structure, double wallThicknes, double polylineThickness, double pipeAtWallScale)
        {
            // The outline passed true when wall thickness is 0, that is for Centerline; the two
            // pipe outlines come from the start or end of the pipe depending on which end meets
            // this structure. All three are temporary and disposed when the method ends.
            using (var structureRectPoly = structure.GetOutline(wallThicknes == 0))
            using (var pipeOutsideWallOtherside = pipeInfo.IsStart ? pipeInfo.Pipe.GetOutsideWallPolylineFromStart(true) : pipeInfo.Pipe.GetOutsideWallPolylineFromEnd(true))
            using (var pipeOutsideWallCntrline = pipeInfo.IsStart ? pipeInfo.Pipe.GetOutsideWallPolylineFromStart(false) : pipeInfo.Pipe.GetOutsideWallPolylineFromEnd(false))
            {
                // The traced polyline is not disposed because it is returned and owned by the
                // database.
                var structurePoly = new Polyline();
                // Intersections with the first pipe outline; its first point fixes where the trace
                // starts on the structure outline.
                var intPoints1 = new Point3dCollection();
                // Intersections with the second pipe outline; its first point fixes where the
                // trace ends.
                var intPoints2 = new Point3dCollection();

                // find where intersects on outside wall otherside, this is the starting point
                structureRectPoly.IntersectWith(pipeOutsideWallOtherside, Intersect.OnBothOperands, intPoints1, new IntPtr(), new IntPtr());

                // With no intersection the pipe outline does not cross the structure outline, so
                // nothing is drawn and null is returned.
                if (intPoints1.Count == 0)
                {
                    // Structure and pipe names are included so the failing pair can be found in
                    // the report messages.
                    ReportWriter.WriteMessage(
                        "Unable to find polyline for structure and pipe! " + structure.Name + " " + pipeInfo.Pipe.Name);
                    // The caller treats null as nothing to rotate or colour.
                    return null;
                }

                // find where is intercepts at the centerline, the ending point
                structureRectPoly.IntersectWith(pipeOutsideWallCntrline, Intersect.OnBothOperands, intPoints2, new IntPtr(), new IntPtr());
                // Both intersections are needed; a miss on either cancels the trace.
                if (intPoints2.Count == 0)
                {
                    // Same message as the first miss.
                    ReportWriter.WriteMessage("Unable to find polyline for structure and pipe! " + structure.Name + " " + pipeInfo.Pipe.Name);
                    // Nothing has been added to the database at this point.
                    return null;
                }
                // The first intersection is snapped onto the outline before asking for its
                // parameter, because GetParameterAtPoint expects a point on the curve. On a
                // polyline whole parameters are vertices, so for example 1.4 lies 40% of the way
                // from vertex 1 to vertex 2.
                var startParam = structureRectPoly.GetParameterAtPoint(structureRectPoly.GetClosestPointTo(intPoints1[0], false));
                // Same snapping for the end intersection.
                var endParam = structureRectPoly.GetParameterAtPoint(structureRectPoly.GetClosestPointTo(intPoints2[0], false));

                // first point is the interesect point
                structurePoly.AddVertexAt(structurePoly.NumberOfVertices, structureRectPoly.GetPointAtParameter(endParam).ToPoint2d(),
                    0, polylineThickness, polylineThickness);

                // set the rest of the points of the polyline based on the parameters found
                if (startParam > endParam)
                {
                    // Collects each vertex index i with endParam <= i < startParam; for example
                    // endParam 1.4 and startParam 3.2 add vertices 2 and 3.
                    for (var i = 0; i < startParam; i++)
                    {
                        // Skips vertices before endParam; with a fractional endParam the first one
                        // kept is the next whole index.
                        if (i < endParam)
                            continue;
                        structurePoly.AddVertexAt(structurePoly.NumberOfVertices, structureRectPoly.GetPoint2dAt(i), 0, polylineThickness,
                            polylineThickness);
                    }
                }
                else
                {
                    // Otherwise the trace wraps: first each vertex from endParam up to the last
                    // one before EndParam, for example endParam 2.5 on a four-vertex closed
                    // outline adds vertex 3.
                    for (var i = 0; i < structureRectPoly.EndParam; i++)
                    {
                        // Same skip of vertices behind the end point.
                        if (i < endParam)
                            continue;
                        structurePoly.AddVertexAt(structurePoly.NumberOfVertices, structureRectPoly.GetPoint2dAt(i), 0, polylineThickness,
                            polylineThickness);
                    }
                    // Then from vertex 0 up to before startParam; continuing the example with
                    // startParam 0.7, vertex 0 is added, giving point at 2.5, vertex 3, vertex 0,
                    // point at 0.7.
                    for (var i = 0; i < startParam; i++)
                    {
                        // Vertices are appended at the end each time, so their order follows the
                        // trace.
                        structurePoly.AddVertexAt(structurePoly.NumberOfVertices, structureRectPoly.GetPoint2dAt(i), 0, polylineThickness,
                            polylineThickness);
                    }
                }
                // The last vertex is the point at startParam, closing the trace at the first
                // intersection; all segments are straight, with bulge 0.
                structurePoly.AddVertexAt(structurePoly.NumberOfVertices, structureRectPoly.GetPointAtParameter(startParam).ToPoint2d(),
                    0, polylineThickness, polylineThickness);

                // Defaults first, then the layer, lineweight and linetype overrides below.
                structurePoly.SetDatabaseDefaults();

                // Null check only, as in the circular helper.
                if (Layer != null)
                {
                    structurePoly.LayerId = Layer.ObjId;
                }
                structurePoly.LineWeight = LineWeight.ByLayer;
                structurePoly.Linetype = "ByLayer";
                // The outline is built at the structure's real position, so it is moved by the
                // offset from the structure position to the insertion point before scaling.
                structurePoly.Move(structure.Position.ToPoint2d(), startPt.ToPoint2d());
                // Scaling about the insertion point, after the move, keeps the trace centred on
                // the block; for example a scale of 2 doubles its distance from that point.
                structurePoly.TransformBy(Matrix3d.Scaling(pipeAtWallScale, startPt));

                // Appended and registered like the other new entities.
                btr.AppendEntity(structurePoly);
                tr.AddNewlyCreatedDBObject(structurePoly, true);
                // Returned from inside the using block; only the three helper outlines are
                // disposed.
                return structurePoly;
            }
        }

        // assign report border attributes
        public void AssignReportBorderAttributes(Database db, Transaction tr, BlockReference br, List<StructureInformation> structureInfos)
        {
            // Without a selected block there are no attribute mappings, so nothing is added to the
            // reference.
            if (Block == null) return;
            // One attribute reference is created for each mapped attribute of the selected block,
            // in its list order.
            foreach (var blkAtt in Block.Attributes)
            {
                // Entries whose id does not open as an attribute definition are skipped and get no
                // reference.
                if (!(blkAtt.ObjId.GetObject(OpenMode.ForRead) is AttributeDefinition attDef)) continue;
                // The reference starts with the definition's text, placement and style.
                var attRef = CreateAttributeReference(db, br, attDef);
                // Any failure while reading a value is reported, and the reference is still added
                // below with whatever text it had.
                try
                {
                    // A null mapping matches no case, so the definition's default text is kept.
                    switch (blkAtt.ObjectProperty?.ObjectType)
                    {
                        case ObjectType.Block:
                            switch (blkAtt.ObjectProperty.Name)
                            {
                                // Copies the definition's default text explicitly.
                                case "<default>":
                                    attRef.TextString = attDef.TextString;
                                    break;
                                case "<empty>":
                                    // Blanks the attribute.
                                    attRef.TextString = "";
                                    break;
                                case "<text>":
                                    // Uses the text typed for this attribute in the settings.
                                    attRef.TextString = blkAtt.Text;
                                    break;
                            }
                            break;
                        case ObjectType.Network:
                            // Network ids are made distinct first, so each network appears once
                            // even when many structures share it; null property values are
                            // dropped.
                            var netInfo = structureInfos.Select(x => x.Structure.NetworkId).Distinct()
                                .Select(x => x.GetObject(OpenMode.ForRead)).OfType<Network>().Select(x => x.GetProperty(blkAtt.ObjectProperty.PropertyName))
                                .Where(x => x != null).ToList();
                            // For example two networks give "value1, value2"; with no values the
                            // text becomes empty.
                            attRef.TextString = string.Join(", ", netInfo);
                            break;
                        case ObjectType.Pipe:
                            // No pipe or structure data is read for the border, so those mappings
                            // keep the definition's text.
                            switch (blkAtt.PipeDirection)
                            {
                                case PipeDirection.In:
                                    break;
                                case PipeDirection.Out:
                                    break;
                                case PipeDirection.Other:
                                    break;
                            }
                            break;
                        case ObjectType.Structure:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    ReportWriter.WriteMessage("Error: " + ex.Message);
                }
                // Added after the try, so a failed lookup still leaves an attribute on the
                // reference.
                AddAttributeReferenceToDatabase(tr, br, attRef);
            }
        }

        // assign structure attributes
        public void AssignStructureAttributes(Database db, Transaction tr, BlockReference br, StructureInformation structureInfo)
        {
            // Same guard as for the border.
            if (Block == null) return;
            // Each attribute is filled from this one structure and its connected pipes.
            foreach (var blkAtt in Block.Attributes)
            {
                // Non-definition entries are skipped.
                if (!(blkAtt.ObjId.GetObject(OpenMode.ForRead) is AttributeDefinition attDef)) continue;
                // Placement and style come from the definition.
                var attRef = CreateAttributeReference(db, br, attDef);
                try
                {
                    // Null mappings keep the default text.
                    switch (blkAtt.ObjectProperty?.ObjectType)
                    {
                        case ObjectType.Block:
                            // Block-type mappings behave as in the border method.
                            switch (blkAtt.ObjectProperty.Name)
                            {
                                case "<default>":
                                    attRef.TextString = attDef.TextString;
                                    break;
                                case "<empty>":
                                    attRef.TextString = "";
                                    break;
                                case "<text>":
                                    attRef.TextString = blkAtt.Text;
                                    break;
                            }
                            break;
                        case ObjectType.Network:
                            // Network mappings add nothing for a structure block.
                            break;
                        case ObjectType.Pipe:
                            switch (blkAtt.PipeDirection)
                            {
                                case PipeDirection.In:
                                    // Index is one-based: 1 takes the first incoming pipe, 2 the
                                    // second. An index beyond the list gives null and the text is
                                    // left as the default; an index of 0 or less skips nothing and
                                    // also takes the first.
                                    var pipeInInfo = structureInfo.PipeInfosIn.Skip(blkAtt.Index - 1).FirstOrDefault();
                                    if (pipeInInfo != null)
                                    {
                                        // The inner size is formatted by the converters below
                                        // rather than by the generic property lookup.
                                        if (blkAtt.ObjectProperty.PropertyName == "InnerDiameterOrWidth")
                                        {
                                            switch (pipeInInfo.Pipe.CrossSectionalShape)
                                            {
                                                // Circular pipes show one size; for example 0.3
                                                // shows as "300mm" in metric.
                                                case SweptShapeType.Pipe:
                                                    attRef.TextString = ReportConverter.IsMetric
                                                        ? ConvertPipeSizeToMm(pipeInInfo.Pipe.InnerDiameterOrWidth)
                                                        : ConvertPipeSizeToInches(pipeInInfo.Pipe.InnerDiameterOrWidth);
                                                    break;
                                                default:
                                                    // Other cross-sections show width then height, for
                                                    // example "900mm X 600mm".
                                                    attRef.TextString = ReportConverter.IsMetric
                                                        ? ConvertPipeSizeToMm(pipeInInfo.Pipe.InnerDiameterOrWidth) + " X " + ConvertPipeSizeToMm(pipeInInfo.Pipe.InnerHeight)
                                                        : ConvertPipeSizeToInches(pipeInInfo.Pipe.InnerDiameterOrWidth) + " X " +
                                                          ConvertPipeSizeToInches(pipeInInfo.Pipe.InnerHeight);
                                                    break;
                                            }

                                            // Leaves the pipe-direction switch, so the generic
                                            // lookup below does not overwrite the formatted size.
                                            break;
                                        }
                                        // Any other property is read at the pipe end that touches
                                        // this structure; a null value becomes an empty string
                                        // before formatting.
                                        attRef.TextString = (pipeInInfo.Pipe.GetProperty(pipeInInfo.IsStart, 
                                            blkAtt.ObjectProperty.PropertyName) ?? "").ToAttString();
                                    }
                                    break;
                                case PipeDirection.Out:
                                    // Outgoing pipes use the same one-based indexing on their own
                                    // list.
                                    var pipeOutInfo = structureInfo.PipeInfosOut.Skip(blkAtt.Index - 1).FirstOrDefault();
                                    if (pipeOutInfo != null)
                                    {
                                        // Same special case for the inner size.
                                        if (blkAtt.ObjectProperty.PropertyName == "InnerDiameterOrWidth")
                                        {
                                            switch (pipeOutInfo.Pipe.CrossSectionalShape)
                                            {
                                                case SweptShapeType.Pipe:
                                                    attRef.TextString = ReportConverter.IsMetric
                                                        ? ConvertPipeSizeToMm(pipeOutInfo.Pipe.InnerDiameterOrWidth)
                                                        : ConvertPipeSizeToInches(pipeOutInfo.Pipe.InnerDiameterOrWidth);
                                                    break;
                                                default:
                                                    // Width and height joined with " X ".
                                                    attRef.TextString = ReportConverter.IsMetric
                                                        ? ConvertPipeSizeToMm(pipeOutInfo.Pipe.InnerDiameterOrWidth) + " X " + ConvertPipeSizeToMm(pipeOutInfo.Pipe.InnerHeight)
                                                        : ConvertPipeSizeToInches(pipeOutInfo.Pipe.InnerDiameterOrWidth) + " X " +
                                                          ConvertPipeSizeToInches(pipeOutInfo.Pipe.InnerHeight);
                                                    break;
                                            }

                                            // Skips the generic lookup, as for incoming pipes.
                                            break;
                                        }
                                        // Read at the end of the outgoing pipe that meets this
                                        // structure.
                                        attRef.TextString = (pipeOutInfo.Pipe.GetProperty(pipeOutInfo.IsStart, 
                                            blkAtt.ObjectProperty.PropertyName) ?? "").ToAttString();
                                    }
                                    break;
                                case PipeDirection.Other:
                                    // Other pipes are not handled, so the text stays the default.
                                    break;
                            }
                            break;
                        case ObjectType.Structure:
                            // Structure properties are read by name; null becomes empty.
                            attRef.TextString = (structureInfo.Structure.GetProperty(blkAtt.ObjectProperty.PropertyName) ?? "").ToAttString();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    ReportWriter.WriteMessage("Error: " + ex.Message);
                }
                // Every definition that opened successfully gets a reference, whatever happened
                // above.
                AddAttributeReferenceToDatabase(tr, br, attRef);
            }
        }

        /// <summary>
        /// The size in metres is multiplied by 1000 before formatting. For example, 0.5 becomes 500
        /// followed by "mm".
        /// </summary>
        private static string ConvertPipeSizeToMm(double size)
        {
            return (size * 1000).ToAttString() + "mm";
        }
        /// <summary>
        /// Treats the size as feet and multiplies by 12, rounded to at most two decimals: 1.5 gives
        /// 18", and 0.8333 gives 10".
        /// </summary>
        private static string ConvertPipeSizeToInches(double size)
        {
            return ((size * 12).ToString("0.##")).ToAttString() + "\"";
        }

        // assign pipe attributes
        public void AssignPipeAttributes(VmStructureReport model, Database db, Transaction tr, BlockReference br, PipeInformation pipeInfo, VmColorIndex colorMdl)
        {
            // No selected block means no attributes for the pipe reference.
            if (Block == null) return;
            foreach (var blkAtt in Block.Attributes)
            {
                if (!(blkAtt.ObjId.GetObject(OpenMode.ForRead) is AttributeDefinition attDef)) continue;
                var attRef = CreateAttributeReference(db, br, attDef);
                // Colour is applied when the reference is created, before its text is set.
                if (model.Pipes.Polylines.ApplyPipeColors)
                {
                    // Each attribute gets the same colour model as the pipe block.
                    colorMdl.AssignColor(attRef);
                }
                try
                {
                    // A pipe block describes one pipe, so PipeDirection and Index are not used
                    // here.
                    switch (blkAtt.ObjectProperty?.ObjectType)
                    {
                        case ObjectType.Block:
                            // Block mappings as in the other two methods.
                            switch (blkAtt.ObjectProperty.Name)
                            {
                                case "<default>":
                                    attRef.TextString = attDef.TextString;
                                    break;
                                case "<empty>":
                                    attRef.TextString = "";
                                    break;
                                case "<text>":
                                    attRef.TextString = blkAtt.Text;
                                    break;
                            }
                            break;
                        case ObjectType.Network:
                            // Network and structure mappings leave the default text.
                            break;
                        case ObjectType.Pipe:
                            // Same inner-size formatting as for structure blocks.
                            if (blkAtt.ObjectProperty.PropertyName == "InnerDiameterOrWidth")
                            {
                                // The shape decides between one size and width X height.
                                switch (pipeInfo.Pipe.CrossSectionalShape)
                                {
                                    case SweptShapeType.Pipe:
                                        attRef.TextString = ReportConverter.IsMetric
                                            ? ConvertPipeSizeToMm(pipeInfo.Pipe.InnerDiameterOrWidth)
                                            : ConvertPipeSizeToInches(pipeInfo.Pipe.InnerDiameterOrWidth);
                                        break;
                                    default:
                                        attRef.TextString = ReportConverter.IsMetric
                                                        ? ConvertPipeSizeToMm(pipeInfo.Pipe.InnerDiameterOrWidth) + " X " + ConvertPipeSizeToMm(pipeInfo.Pipe.InnerHeight)
                                                        : ConvertPipeSizeToInches(pipeInfo.Pipe.InnerDiameterOrWidth) + " X " +
                                                          ConvertPipeSizeToInches(pipeInfo.Pipe.InnerHeight);
                                        break;
                                }

                                // Skips the generic lookup below.
                                break;
                            }
                            // Reads the property at the pipe end given by pipeInfo.IsStart; null
                            // becomes empty.
                            attRef.TextString = (pipeInfo.Pipe.GetProperty(pipeInfo.IsStart, 
                                blkAtt.ObjectProperty.PropertyName) ?? "").ToAttString();
                            break;
                        case ObjectType.Structure:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    ReportWriter.WriteMessage("Error: " + ex.Message);
                }
                // Always added after the try, so errors leave the attribute with its default text.
                AddAttributeReferenceToDatabase(tr, br, attRef);
            }
        }

        // adds attribute reference to newly created block reference and to database
        private static void AddAttributeReferenceToDatabase(Transaction tr, BlockReference br, AttributeReference attRef)
        {
            // The reference must be in the block reference's collection before being registered
            // with the transaction.
            br.AttributeCollection.AppendAttribute(attRef);
            // Registering makes the attribute commit or roll back with the block reference.
            tr.AddNewlyCreatedDBObject(attRef, true);
        }

        // creates a new varible of an attibute reference
        private static AttributeReference CreateAttributeReference(Database db, BlockReference br, AttributeDefinition attDef)
        {
            // A fresh reference that is not yet in the database; the caller adds it.
            var attRef = new AttributeReference();
            // Copies the definition's properties, including its default text, and applies the
            // block's transform.
            attRef.SetAttributeFromBlock(attDef, br.BlockTransform);
            // Left-baseline text is placed by its position; other justifications are placed by
            // their alignment point.
            if (attDef.Justify == AttachmentPoint.BaseLeft)
            {
                // The definition position is in block space, so it is moved by the reference's
                // transform.
                attRef.Position = attDef.Position.TransformBy(br.BlockTransform);
            }
            else
            {
                // Same transform applied to the alignment point.
                attRef.AlignmentPoint = attDef.AlignmentPoint.TransformBy(br.BlockTransform);
            }
            // Layer, colour, linetype and lineweight are copied from the definition after
            // SetAttributeFromBlock.
            attRef.Layer = attDef.Layer;
            attRef.ColorIndex = attDef.ColorIndex;
            attRef.Linetype = attDef.Linetype;
            attRef.LineWeight = attDef.LineWeight;
            // Recalculates the text geometry from the alignment set above, using the given
            // database.
            attRef.AdjustAlignment(db);
            // The caller fills the text and then adds it to the reference.
            return attRef;
        }

        // assign dynamic values to the newly created block refernce for report border
        public void AssignReportBorderDynamics(BlockReference br, List<StructureInformation> structureInfos)
        {
            // Static blocks have no dynamic properties, so nothing is done for them.
            if (!br.IsDynamicBlock || Block == null) return;

            // Properties are read from the reference, not from the definition.
            var dynBlckRefPropColl = br.DynamicBlockReferencePropertyCollection;
            foreach (var dyn in Block.Dynamics)
            {
                // Names are compared exactly here, case included.
                var dynBlckRefProp = dynBlckRefPropColl.Cast<DynamicBlockReferenceProperty>().Where(x => x.PropertyName == dyn.Name)
                    .FirstOrDefault();
                // A mapping whose name is not on this reference is skipped.
                if (dynBlckRefProp == null) continue;
                object val;
                // No value, or a null value, leaves the property as it is.
                if (!TryGetDynamicReportValue(dyn, structureInfos, out val) || val == null) continue;
                // Only these units types are handled; any other type leaves the property
                // unchanged.
                switch (dynBlckRefProp.UnitsType)
                {
                    case DynamicBlockReferencePropertyUnitsType.Angular:
                        SetDynamicValue(dynBlckRefProp, val, true);
                        break;
                    case DynamicBlockReferencePropertyUnitsType.Area:
                        SetDynamicValue(dynBlckRefProp, val, false);
                        break;
                    case DynamicBlockReferencePropertyUnitsType.Distance:
                        SetDynamicValue(dynBlckRefProp, val, false);
                        break;
                    case DynamicBlockReferencePropertyUnitsType.NoUnits:
                        SetDynamicValue(dynBlckRefProp, val, false);
                        break;
                }
            }
        }

        // assign dynamic values to the newly created block refernce for structure block
        public void AssignStructureDynamics(BlockReference br, StructureInformation structureInfo)
        {
            // Same guards as for the border dynamics.
            if (!br.IsDynamicBlock || Block == null) return;

            var dynBlckRefPropColl = br.DynamicBlockReferencePropertyCollection;
            // Each mapped dynamic of the selected block is matched by name to the reference.
            foreach (var dyn in Block.Dynamics)
            {
                var dynBlckRefProp = dynBlckRefPropColl.Cast<DynamicBlockReferenceProperty>().Where(x => x.PropertyName == dyn.Name)
                    .FirstOrDefault();
                // Unmatched names are skipped.
                if (dynBlckRefProp == null) continue;
                object val;
                // Values come from this structure and its connected pipes.
                if (!TryGetDynamicStructureValue(dyn, structureInfo, out val) || val == null) continue;
                switch (dynBlckRefProp.UnitsType)
                {
                    case DynamicBlockReferencePropertyUnitsType.Angular:
                        SetDynamicValue(dynBlckRefProp, val, true);
                        break;
                    case DynamicBlockReferencePropertyUnitsType.Area:
                        SetDynamicValue(dynBlckRefProp, val, false);
                        break;
                    case DynamicBlockReferencePropertyUnitsType.Distance:
                        SetDynamicValue(dynBlckRefProp, val, false);
                        break;
                    case DynamicBlockReferencePropertyUnitsType.NoUnits:
                        SetDynamicValue(dynBlckRefProp, val, false);
                        break;
                }
            }
        }

        // assign dynamic values to the newly created block refernce for pipe block
        public void AssignPipeDynamics(BlockReference br, PipeInformation pipeInfo)
        {
            // Pipe dynamics follow the same steps.
            if (!br.IsDynamicBlock || Block == null) return;

            var dynBlckRefPropColl = br.DynamicBlockReferencePropertyCollection;
            // Each mapping is matched by exact name.
            foreach (var dyn in Block.Dynamics)
            {
                var dynBlckRefProp =
                    dynBlckRefPropColl.Cast<DynamicBlockReferenceProperty>().Where(x => x.PropertyName == dyn.Name)
                        .FirstOrDefault();
                // Missing properties are skipped.
                if (dynBlckRefProp == null) continue;
                object val;
                // Values come from the single pipe end.
                if (!TryGetDynamicPipeValue(dyn, pipeInfo, out val) || val == null) continue;
                switch (dynBlckRefProp.UnitsType)
                {
                    case DynamicBlockReferencePropertyUnitsType.Angular:
                        SetDynamicValue(dynBlckRefProp, val, true);
                        break;
                    case DynamicBlockReferencePropertyUnitsType.Area:
                        SetDynamicValue(dynBlckRefProp, val, false);
                        break;
                    case DynamicBlockReferencePropertyUnitsType.Distance:
                        SetDynamicValue(dynBlckRefProp, val, false);
                        break;
                    case DynamicBlockReferencePropertyUnitsType.NoUnits:
                        SetDynamicValue(dynBlckRefProp, val, false);
                        break;
                }
            }
        }

        // try to assign the dynamic property based on the dynamic blockred property type
        private static void SetDynamicValue(DynamicBlockReferenceProperty dynBlckRefProp, object value, bool isAngle)
        {
            // Setting the value can throw, for example for a value outside the allowed range; the
            // error is reported and the loop continues.
            try
            {
                // The new value follows the type of the current value. String properties receive
                // text. Numeric ones receive a number as a double, or text parsed as a double. Any
                // other type is left unchanged.
                if (dynBlckRefProp.Value is string)
                {
                    // Null becomes an empty string.
                    dynBlckRefProp.Value = value ?? "";
                }
                else if (dynBlckRefProp.Value.IsNumeric())
                {
                    // Numbers pass through as doubles; text is parsed, so "2.5" gives 2.5.
                    dynBlckRefProp.Value = value.IsNumeric() ? Convert.ToDouble(value) : ((value ?? "").ToString()).ToDouble();
                }
            }
            catch (Exception ex)
            {
                // The property name is included so the failing parameter can be found in the
                // report.
                ReportWriter.WriteMessage("Unable to set dynamic property!" + dynBlckRefProp.PropertyName);
                Utils.WriteErrorMessage(ex, "SetDynamicValue");
            }
        }

        // try getting dynamic value based on report border dynamic
        private static bool TryGetDynamicReportValue(VmDynamic dynamic, List<StructureInformation> structureInfos, out object value)
        {
            // Exceptions are reported, and the method then returns false with a null value.
            try
            {
                // A null mapping matches no case and falls to the false return at the end.
                switch (dynamic.ObjectProperty?.ObjectType)
                {
                    case ObjectType.Block:
                        switch (dynamic.ObjectProperty.Name)
                        {
                            case "<default>":
                                // "<default>" and "<text>" give no value, so the block keeps its
                                // own.
                                value = null;
                                return false;
                            case "<empty>":
                                // "<empty>" is the only block-type choice that yields a value.
                                value = "";
                                return true;
                            case "<text>":
                                value = null;
                                return false;
                        }
                        break;
                    case ObjectType.Network:
                        // Each network appears once; null values are dropped.
                        var netInfos = structureInfos.Select(x => x.Structure.NetworkId).Distinct().Select(x => x.GetObject(OpenMode.ForRead)).OfType<Network>()
                            .Select(x => x.GetProperty(dynamic.ObjectProperty.PropertyName)).Where(x => x != null).ToList();
                        // Joined with ", ", for example "value1, value2".
                        value = string.Join(", ", netInfos);
                        return true;
                    // Pipe and structure mappings give no value for the border.
                    case ObjectType.Pipe:
                        switch (dynamic.PipeDirection)
                        {
                            case PipeDirection.In:
                                break;
                            case PipeDirection.Out:
                                break;
                            case PipeDirection.Other:
                                break;
                        }
                        break;
                    case ObjectType.Structure:
                        break;
                }
            }
            catch (Exception ex)
            {
                ReportWriter.WriteMessage("Error: " + ex.Message);
            }
            // Reached by every path that did not return a value.
            value = null;
            return false;
        }

        // try getting dynamic value based on structure block dynamic
        private static bool TryGetDynamicStructureValue(VmDynamic dynamic, StructureInformation structureInfo, out object value)
        {
            // Checked before the switch, so the property reads below can rely on a non-null
            // mapping.
            if (dynamic.ObjectProperty == null)
            {
                value = null;
                return false;
            }
            try
            {
                switch (dynamic.ObjectProperty?.ObjectType)
                {
                    case ObjectType.Block:
                        switch (dynamic.ObjectProperty?.Name)
                        {
                            case "<default>":
                                // Sets an empty value but returns false, so the caller skips it.
                                value = "";
                                return false;
                            case "<empty>":
                                // Only "<empty>" returns true among the block-type choices.
                                value = "";
                                return true;
                            case "<text>":
                                value = null;
                                return false;
                        }
                        break;
                    case ObjectType.Network:
                        break;
                    case ObjectType.Pipe:
                        switch (dynamic.PipeDirection)
                        {
                            case PipeDirection.In:
                                // One-based Index over incoming pipes, as for attributes; out of
                                // range returns false.
                                var pipeInInfo = structureInfo.PipeInfosIn.Skip(dynamic.Index - 1).FirstOrDefault();
                                if (pipeInInfo != null)
                                {
                                    var isValIn = pipeInInfo.Pipe.GetProperty(pipeInInfo.IsStart, dynamic.ObjectProperty.PropertyName);
                                    // A null property becomes an empty string; anything else
                                    // becomes text.
                                    value = isValIn == null ? "" : isValIn.ToString();
                                    return true;
                                }
                                value = null;
                                return false;
                            case PipeDirection.Out:
                                // Outgoing pipes are indexed the same way.
                                var pipeOutInfo = structureInfo.PipeInfosOut.Skip(dynamic.Index - 1).FirstOrDefault();
                                if (pipeOutInfo != null)
                                {
                                    var isValOut = pipeOutInfo.Pipe.GetProperty(pipeOutInfo.IsStart, dynamic.ObjectProperty.PropertyName);
                                    // The value is text; SetDynamicValue parses it when the
                                    // property is numeric.
                                    value = isValOut == null ? "" : isValOut.ToString();
                                    return true;
                                }
                                value = null;
                                return false;
                            case PipeDirection.Other:
                                break;
                        }
                        break;
                    case ObjectType.Structure:
                        // Structure properties are read by name.
                        var valStructure = structureInfo.Structure.GetProperty(dynamic.ObjectProperty.PropertyName);
                        value = valStructure == null ? "" : valStructure.ToString();
                        return true;
                }
            }
            catch (Exception ex)
            {
                ReportWriter.WriteMessage("Error: " + ex.Message);
            }
            // Fallback for unhandled cases and exceptions.
            value = null;
            return false;
        }

        // try getting dynamic value based on pipe block dynamic
        private static bool TryGetDynamicPipeValue(VmDynamic dynamic, PipeInformation pipeInfo, out object value)
        {
            // Same up-front null check as for structures.
            if (dynamic.ObjectProperty == null)
            {
                value = null;
                return false;
            }
            try
            {
                // No null-conditional needed here, thanks to the check above.
                switch (dynamic.ObjectProperty.ObjectType)
                {
                    case ObjectType.Block:
                        switch (dynamic.ObjectProperty.Name)
                        {
                            case "<default>":
                                // Returns false, so the caller leaves the property unchanged.
                                value = "";
                                return false;
                            case "<empty>":
                                value = "";
                                return true;
                            case "<text>":
                                value = null;
                                return false;
                        }
                        break;
                    case ObjectType.Network:
                        break;
                    case ObjectType.Pipe:
                        switch (dynamic.PipeDirection)
                        {
                            case PipeDirection.In:
                                // In and Out both read the same pipe end, given by
                                // pipeInfo.IsStart.
                                var isValIn = pipeInfo.Pipe.GetProperty(pipeInfo.IsStart, dynamic.ObjectProperty.PropertyName);
                                value = isValIn == null ? "" : isValIn.ToString();
                                return true;
                            case PipeDirection.Out:
                                // Same read as the In case.
                                var isValOut = pipeInfo.Pipe.GetProperty(pipeInfo.IsStart, dynamic.ObjectProperty.PropertyName);
                                value = isValOut == null ? "" : isValOut.ToString();
                                return true;
                            case PipeDirection.Other:
                                break;
                        }
                        break;
                    case ObjectType.Structure:
                        // Structure data is not available for a pipe block.
                        value = null;
                        return false;
                }
            }
            catch (Exception ex)
            {
                ReportWriter.WriteMessage("Error: " + ex.Message);
            }
            // Fallback for other types and exceptions.
            value = null;
            return false;
        }

        // assign attributes and dynamics base on matched attribute and dynamic tags
        public void ApplyAttributesAndDynamics(VmBlocks blocksToMatch)
        {
            // Both sides need a selected block; otherwise nothing is copied.
            if (blocksToMatch.Block == null || Block == null) return;
            // Mappings are copied from the other instance's block onto this one's by tag.
            foreach (var attToMatch in blocksToMatch.Block.Attributes)
            {
                // Tags match case-insensitively; the first match wins.
                var att = Block.Attributes.FirstOrDefault(a => a.Tag.Equals(attToMatch.Tag, StringComparison.OrdinalIgnoreCase));
                // Unmatched tags and unmapped source attributes are skipped.
                if (att == null || attToMatch.ObjectProperty == null) continue;
                // The property is looked up in this instance's list by type and name, so the
                // assigned object comes from this list rather than the other's.
                var prop = Properties.FirstOrDefault(p =>
                    p.ObjectType == attToMatch.ObjectProperty.ObjectType 
                    && p.Name.Equals(attToMatch.ObjectProperty?.Name, StringComparison.OrdinalIgnoreCase));
                // With no equivalent property, the existing mapping is kept.
                if (prop == null) continue;
                // Direction, text and index are copied only when a property matched.
                att.ObjectProperty = prop;
                att.PipeDirection = attToMatch.PipeDirection;
                att.Text = attToMatch.Text;
                att.Index = attToMatch.Index;
            }

            // Dynamics are matched by name in the same way.
            foreach (var dynToMatch in blocksToMatch.Block.Dynamics)
            {
                // Case-insensitive name match.
                var dyn = Block.Dynamics.FirstOrDefault(a => a.Name.Equals(dynToMatch.Name, StringComparison.OrdinalIgnoreCase));
                if (dyn == null || dynToMatch.ObjectProperty == null) continue;
                // Type and name must both match in this instance's properties.
                var prop = Properties.FirstOrDefault(p =>
                    p.ObjectType == dynToMatch.ObjectProperty.ObjectType
                    && p.Name.Equals(dynToMatch.ObjectProperty?.Name, StringComparison.OrdinalIgnoreCase));
                if (prop == null) continue;
                // Copies the mapping and its details.
                dyn.ObjectProperty = prop;
                dyn.PipeDirection = dynToMatch.PipeDirection;
                dyn.Text = dynToMatch.Text;
                dyn.Index = dynToMatch.Index;
            }

        }

        // add a block for a valid, not erased block ObjectId
        public void AddBlockObjId(ObjectId blkObjId)
        {
            // Invalid or erased ids are ignored and nothing is reported.
            if (!blkObjId.IsValid || blkObjId.IsErased)
            {
                return;
            }
            // Added without checking for an existing entry with the same id.
            var block = new VmBlock(this, blkObjId);
            Blocks.Add(block);
        }

        // to settings object
        public override SettingsSRBlocks ToSetting()
        {
            // Block and layer are saved by name; the layer becomes an empty string when none is
            // chosen.
            var setting = new SettingsSRBlocks
            {
                Block = Block?.ToSetting(),
                Scale = Scale,
                Layer = Layer?.Name ?? string.Empty
            };

            if (Block != null)
            {
                // Mappings are saved only when a block is selected.
                setting.Attributes = Block.Attributes.Select(x => x.ToSetting()).ToArray();
                setting.Dynamics = Block.Dynamics.Select(x => x.ToSetting()).ToArray();
            }
            // Without a block, Attributes and Dynamics are not set by this method.
            return setting;
        }

        // from settings object
        public override void ApplySettings(SettingsSRBlocks setting)
        {
            // A null setting leaves everything unchanged.
            if (setting == null) return;
            // Matched by name, ignoring case; no match, or no saved block, falls back to the first
            // block, and an empty list leaves Block null. Assigning runs the setter, which
            // collects attributes before the next line applies saved settings.
            Block = Blocks.FirstOrDefault(x => x.Name.Equals(setting.Block?.Name, StringComparison.OrdinalIgnoreCase)) ?? Blocks.FirstOrDefault();
            // Saved mappings are applied onto the freshly collected attributes.
            Block?.ApplySettings(setting.Block);
            // Scale is restored even when no layer can be found.
            Scale = setting.Scale;
            // The report model is the parent itself or its parent, which covers the pipes and
            // structures owners.
            var model = Parent is VmStructureReport ? Parent as VmStructureReport :
                (Parent?.Parent) as VmStructureReport;
            // Without the report model the layer cannot be looked up.
            if (model == null) return;
            // Matched by name, ignoring case, falling back to the first layer.
            Layer = model.Layers.FirstOrDefault(l => l.Name.Equals(setting.Layer, StringComparison.OrdinalIgnoreCase)) ?? model.Layers.FirstOrDefault();
        }
    }
}
