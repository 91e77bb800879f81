/*
 * Gathers pipe-network helpers that read Civil 3D parts and write tagged extended data onto
 * entities. The length, height and slope helpers only read pipes and structures: they sum, pick or
 * compute a value and return it, using catalog lookups for slopes. The casing elevation helpers
 * turn a source pipe and a casing pipe into a start or end elevation. ProfilePipe shifts a pipe
 * vertically. The AddXdata family first makes sure a registered application name exists in the
 * drawing, then overwrites that application's xdata on the entity with "Key|value" strings.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.Settings;
using Settings.Enums;
using System;
using System.IO;
using Autodesk.AutoCAD.Geometry;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace PipeNetworkTools.UI
{
    public partial class GenPipeNetworkFunctions
    {

        /// <summary>
        /// Adds up the 2D center-to-center length of every pipe in the collection and skips all
        /// other parts, so structures contribute nothing. The type test is an exact match on Pipe.
        /// Because ObjectId.GetObject works through the database's top transaction, the caller must
        /// already have a transaction open. An empty collection returns 0.
        /// </summary>
        public static double GetTotalPipeLength(ObjectIdCollection partIDColl)
        {
            double pipelength = 0;
            foreach(ObjectId objid in partIDColl)
            {
                Entity ent = objid.GetObject(OpenMode.ForRead) as Entity;
                if (ent.GetType() == typeof(Pipe))
                {
                    Pipe pipe = (Pipe)ent;
                    pipelength += pipe.Length2DCenterToCenter;
                }
            }

            return pipelength;
        }
        /// <summary>
        /// Returns true when prevPt is strictly closer to startPt than to endPt. On a tie, or when
        /// it is closer to endPt, it returns false. For example, prevPt (0,0), start (1,0) and end
        /// (5,0) give distances 1 and 5, so the result is true.
        /// </summary>
        public static bool HoldStart(Point2d prevPt, Point2d startPt, Point2d endPt)
        {
            bool goingUp = false;
            if (prevPt.GetDistanceTo(startPt) < prevPt.GetDistanceTo(endPt))
            {
                goingUp = true;
            }
            return goingUp;
        }
        /// <summary>
        /// Finds the elevation for the casing's start. A "Full" length reads the source pipe's
        /// start Z, and a "Partial" length uses partialElev. "Center" returns that elevation
        /// unchanged. "Invert" drops it to the source pipe's outer bottom and then raises it by the
        /// casing's inner half-height. Any other length or method string returns 0.
        /// </summary>
        public static double CalculateCasingStartElev(string method, string length, Pipe srcpipe, Pipe newPipe, double partialElev)
        {
            double elev = 0;
            if (length == "Full")
            {
                if(method == "Center")
                {
                    elev = srcpipe.StartPoint.Z;
                }
                else if(method == "Invert")
                {
                    if (srcpipe.CrossSectionalShape == SweptShapeType.Circular)
                    {
                        // A circular source uses half its inner diameter. The wall thickness is
                        // also removed, which puts the value at the outside bottom of the source
                        // pipe. Example: start Z 100, inner diameter 2 and wall 0.25 give 98.75. A
                        // circular casing with inner diameter 1 then adds 0.5, for 99.25.
                        elev = srcpipe.StartPoint.Z - (srcpipe.InnerDiameterOrWidth / 2) - srcpipe.WallThickness;
                        if (newPipe.CrossSectionalShape == SweptShapeType.Circular)
                        {
                            elev += newPipe.InnerDiameterOrWidth / 2;
                        }
                        else
                        {
                            elev += newPipe.InnerHeight / 2;
                        }
                    }
                    else {
                        // A source that is not circular measures its half-size from InnerHeight
                        // instead of InnerDiameterOrWidth. The same applies to the casing in the
                        // else branches that follow.
                        elev = srcpipe.StartPoint.Z - (srcpipe.InnerHeight / 2) - srcpipe.WallThickness;
                        if (newPipe.CrossSectionalShape == SweptShapeType.Circular)
                        {
                            elev += newPipe.InnerDiameterOrWidth / 2;
                        }
                        else
                        {
                            elev += newPipe.InnerHeight / 2;
                        }
                    }
                }
            }
            else if (length == "Partial")
            {
                if (method == "Center")
                {
                    // In the partial case the caller supplies the center elevation, so the source
                    // pipe's own Z is not read here.
                    elev = partialElev;
                }
                else if (method == "Invert")
                {
                    if (srcpipe.CrossSectionalShape == SweptShapeType.Circular)
                    {
                        elev = partialElev - (srcpipe.InnerDiameterOrWidth / 2) - srcpipe.WallThickness;
                        if (newPipe.CrossSectionalShape == SweptShapeType.Circular)
                        {
                            elev += newPipe.InnerDiameterOrWidth / 2;
                        }
                        else
                        {
                            elev += newPipe.InnerHeight / 2;
                        }
                    }
                    else {
                        elev = partialElev - (srcpipe.InnerHeight / 2) - srcpipe.WallThickness;
                        if (newPipe.CrossSectionalShape == SweptShapeType.Circular)
                        {
                            elev += newPipe.InnerDiameterOrWidth / 2;
                        }
                        else
                        {
                            elev += newPipe.InnerHeight / 2;
                        }
                    }
                }
            }
            return elev;
        }

        /// <summary>
        /// Mirrors CalculateCasingStartElev but reads the source pipe's EndPoint.Z in the "Full"
        /// case. The Invert arithmetic is the same. The "Partial" case depends only on partialElev,
        /// so it gives the same result as the start version for the same inputs.
        /// </summary>
        public static double CalculateCasingEndElev(string method, string length, Pipe srcpipe, Pipe newPipe, double partialElev)
        {
            double elev = 0;
            if (length == "Full")
            {
                if (method == "Center")
                {
                    elev = srcpipe.EndPoint.Z;
                }
                else if (method == "Invert")
                {
                    if (srcpipe.CrossSectionalShape == SweptShapeType.Circular)
                    {
                        elev = srcpipe.EndPoint.Z - (srcpipe.InnerDiameterOrWidth / 2) - srcpipe.WallThickness;
                        if (newPipe.CrossSectionalShape == SweptShapeType.Circular)
                        {
                            elev += newPipe.InnerDiameterOrWidth / 2;
                        }
                        else
                        {
                            elev += newPipe.InnerHeight / 2;
                        }
                    }
                    else
                    {
                        elev = srcpipe.EndPoint.Z - (srcpipe.InnerHeight / 2) - srcpipe.WallThickness;
                        if (newPipe.CrossSectionalShape == SweptShapeType.Circular)
                        {
                            elev += newPipe.InnerDiameterOrWidth / 2;
                        }
                        else
                        {
                            elev += newPipe.InnerHeight / 2;
                        }
                    }
                }
            }
            else if (length == "Partial")
            {
                if (method == "Center")
                {
                    elev = partialElev;
                }
                else if (method == "Invert")
                {
                    if (srcpipe.CrossSectionalShape == SweptShapeType.Circular)
                    {
                        elev = partialElev - (srcpipe.InnerDiameterOrWidth / 2) - srcpipe.WallThickness;
                        if (newPipe.CrossSectionalShape == SweptShapeType.Circular)
                        {
                            elev += newPipe.InnerDiameterOrWidth / 2;
                        }
                        else
                        {
                            elev += newPipe.InnerHeight / 2;
                        }
                    }
                    else
                    {
                        elev = partialElev - (srcpipe.InnerHeight / 2) - srcpipe.WallThickness;
                        if (newPipe.CrossSectionalShape == SweptShapeType.Circular)
                        {
                            elev += newPipe.InnerDiameterOrWidth / 2;
                        }
                        else
                        {
                            elev += newPipe.InnerHeight / 2;
                        }
                    }
                }
            }
            return elev;
        }
        /// <summary>
        /// Moves both ends of a pipe vertically by adj, keeping X and Y, and commits the change.
        /// The return value counts the endpoints that were moved, so a successful call returns 2. A
        /// negative adj lowers the pipe.
        /// </summary>
        public static int ProfilePipe(Document doc, ObjectId pipeId, double adj)
        {
            int pipesprofiled = 0;
            using (Transaction transaction = doc.TransactionManager.StartTransaction())
            {
                // GetObject runs under the transaction started just above, because it is the top
                // transaction. The pipe is opened for write so that its endpoints can be
                // reassigned.
                Pipe pipe = pipeId.GetObject(OpenMode.ForWrite) as Pipe;

                // These are simply the current start and end Z values, whatever their relative
                // heights. Each one is then offset by adj.
                double pipeminelev = pipe.StartPoint.Z;
                double pipemaxelev = pipe.EndPoint.Z;
                // Make a list of the parts we are going to modify
                ObjectIdCollection updateIDs = new ObjectIdCollection();

                //STARTPOINT
                double ptoset = pipeminelev;
                Point3d pt = new Point3d(pipe.StartPoint.X,
                                          pipe.StartPoint.Y,
                                          ptoset + adj);
                pipe.StartPoint = pt;
                pipesprofiled += 1;

                //END POINT
                ptoset = pipemaxelev;
                Point3d eppt = new Point3d(pipe.EndPoint.X,
                                          pipe.EndPoint.Y,
                                          ptoset + adj);
                pipe.EndPoint = eppt;
                pipesprofiled += 1;

                // The pipe's start and end structure ids are collected only when some part is
                // connected. They are then handed to UpdateStructures while this transaction is
                // still open, before the commit.
                if (pipe.ConnectedPartCount > 0)
                {
                    ObjectId strtStructId = pipe.StartStructureId;
                    updateIDs.Add(strtStructId);
                    ObjectId endStructId = pipe.EndStructureId;
                    updateIDs.Add(endStructId);

                    UpdateStructures(updateIDs);
                }

                transaction.Commit();
            }

            return pipesprofiled;
        }

        /// <summary>
        /// Reads one of four Civil 3D pipe lengths from the active document's database, chosen by
        /// pipeLengthType. Any enum value not listed in the switch leaves the result at 0.
        /// </summary>
        public static double GetPipeLength(ObjectId pipeId, PipeLengthType pipeLengthType)
        {
            double pipeLength = 0;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            // An OpenCloseTransaction is used, and the method only reads, so it aborts at the end
            // rather than committing.
            using (OpenCloseTransaction tr = doc.TransactionManager.StartOpenCloseTransaction())
            {
                Pipe pipe = tr.GetObject(pipeId, OpenMode.ForRead) as Pipe;

                switch (pipeLengthType)
                {
                    case PipeLengthType.Center2DPipeLength:
                        pipeLength = pipe.Length2DCenterToCenter;
                        break;
                    case PipeLengthType.Center3DPipeLength:
                        pipeLength = pipe.Length3DCenterToCenter;
                        break;
                    case PipeLengthType.Edge2DPipeLength:
                        pipeLength = pipe.Length2DToInsideEdge;
                        break;
                    case PipeLengthType.Edge3DPipeLength:
                        pipeLength = pipe.Length3DToInsideEdge;
                        break;
                }

                tr.Abort();
            }
            return pipeLength;
        }

        /// <summary>
        /// Any location string other than the two listed ones returns 0.
        /// </summary>
        public static double GetStructureHeight(ObjectId structureId, string structureDepthMeasureLocation)
        {
            // Stays 0 unless one of the two localized location strings matches and the property
            // reads succeed.
            double height = 0;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            using (OpenCloseTransaction tr = doc.TransactionManager.StartOpenCloseTransaction())
            {
                Structure structure = tr.GetObject(structureId, OpenMode.ForRead) as Structure;

                // When measuring "to bottom", a Generic part uses rim-to-sump height plus floor
                // thickness. Any other part type uses Height plus HeadwallBaseThickness.
                if (structureDepthMeasureLocation == RaldaTia.Localization.ListStrings.MeasureStructureToBottom)
                {
                    try
                    {
                        if (structure.PartType == PartType.Generic)
                        {
                            height = structure.RimToSumpHeight + structure.FloorThickness;
                        }
                        else
                        {
                            height = structure.Height + structure.HeadwallBaseThickness;
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                }
                else if (structureDepthMeasureLocation == RaldaTia.Localization.ListStrings.MeasureStructureToSump)
                {
                    try
                    {
                        if (structure.PartType == PartType.Generic)
                        {
                            height = structure.RimToSumpHeight;
                        }
                        else
                        {
                            height = structure.Height;
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                tr.Abort();
            }
            return height;
        }

        /// <summary>
        /// Looks up a pipe's slope in a slope catalog by matching unit, cross-section shape and
        /// size. It returns the slope of the last matching catalog item as a string, or "n/a" when
        /// no item matched. It also returns "n/a" when catalog use is turned off in the
        /// SettingsPipeSlopeSingleMultiple settings, because then nothing is counted.
        /// </summary>
        public static string GetPipeSlopeByCatalogSize(ObjectId id, Settings.SettingsCollection settingsCollection, FlexLicense.FlexAppData appData, string RootCatalogPath)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Settings.SettingsPipeSlopeSingleMultiple pipeSlope = (Settings.SettingsPipeSlopeSingleMultiple)settingsCollection.GetSettingsByType(typeof(Settings.SettingsPipeSlopeSingleMultiple));

            string slope = "0";

            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                // This counts the matches. Only zero versus non-zero matters, since each later
                // match overwrites slope.
                int slopesfound = 0;
                if (pipeSlope.UseCatalog == true)
                {
                    Pipe pipe = id.GetObject(OpenMode.ForRead) as Pipe;
                    

                    string checkheight = null;
                    string checkwidth = null;
                    // The shape starts at an out-of-range value and is replaced only for Circular,
                    // Egg and Elliptical pipes. Other shapes keep it, and their sizes become
                    // "n/a".
                    PipeStandardData.PipeCrossShape checkshape = unchecked((PipeStandardData.PipeCrossShape)(-1));
                    PipeStandardData.MeasUnitType checkunit;
                    // The drawing units decide the catalog unit. Feet drawings compare against
                    // Imperial items, and every other unit compares against Metric items.
                    if (GenC3DFunctions.getCivil3DUnits() == Autodesk.Civil.Settings.DrawingUnitType.Feet)
                    {
                        checkunit = PipeStandardData.MeasUnitType.Imperial;
                    }
                    else
                    {
                        checkunit = PipeStandardData.MeasUnitType.Metric;
                    }

                    if (pipe.CrossSectionalShape == SweptShapeType.Circular)
                    {
                        checkshape = PipeStandardData.PipeCrossShape.Circular;
                        if (checkunit == PipeStandardData.MeasUnitType.Imperial)
                        {
                            // In Imperial mode, sizes in feet are multiplied by 12 to get inches
                            // before being turned into text. For example, a 1.5 ft diameter
                            // becomes "18". Metric sizes are used unconverted.
                            checkheight = (pipe.InnerDiameterOrWidth * 12).ToString();
                        }
                        else
                        {
                            checkheight = pipe.InnerDiameterOrWidth.ToString();
                        }
                    }
                    else if (pipe.CrossSectionalShape == SweptShapeType.Egg)
                    {
                        // An Egg-shaped pipe is looked up under the catalog shape named Eliptical.
                        // It compares both inner height and inner width.
                        checkshape = PipeStandardData.PipeCrossShape.Eliptical;
                        if (checkunit == PipeStandardData.MeasUnitType.Imperial)
                        {
                            checkheight = (pipe.InnerHeight * 12).ToString();
                            checkwidth = (pipe.InnerDiameterOrWidth * 12).ToString();
                        }
                        else
                        {
                            checkheight = pipe.InnerHeight.ToString();
                            checkwidth = pipe.InnerDiameterOrWidth.ToString();
                        }
                    }
                    else if (pipe.CrossSectionalShape == SweptShapeType.Elliptical)
                    {
                        checkshape = PipeStandardData.PipeCrossShape.Elliptical;
                        if (checkunit == PipeStandardData.MeasUnitType.Imperial)
                        {
                            checkheight = (pipe.InnerHeight * 12).ToString();
                            checkwidth = (pipe.InnerDiameterOrWidth * 12).ToString();
                        }
                        else
                        {
                            checkheight = pipe.InnerHeight.ToString();
                            checkwidth = pipe.InnerDiameterOrWidth.ToString();
                        }
                    }
                    else
                    {
                        checkheight = "n/a";
                        checkwidth = "n/a";
                    }
                    //Import Catalog Item List
                    SlopeCatalogSettings catSettings = new SlopeCatalogSettings();
                    // The catalog file is RootCatalogPath combined with the catalog name from
                    // settings. ReadSettings fills SlopeCatalogList.
                    catSettings.ReadSettings(Path.Combine(RootCatalogPath, pipeSlope.SlopeCatalogName));
                    if (catSettings.SlopeCatalogList.Count > 0)
                    {
                        foreach (PipeStandardData item in catSettings.SlopeCatalogList)
                        {
                            // An item is a candidate only if both its unit and its shape equal the
                            // pipe's. Circular items compare height alone, and the two elliptical
                            // variants compare both height and width.
                            if (checkunit == item.Unit && checkshape == item.PipeShape)
                            {
                                if (item.PipeShape == PipeStandardData.PipeCrossShape.Circular)
                                {
                                    // The comparison is an exact match on ToString text, not a
                                    // numeric tolerance. A computed size such as "17.999999" will
                                    // not match a catalog "18".
                                    if (checkheight.ToString() == item.PipeHeight.ToString())
                                    {
                                        slope = item.PipeSlope.ToString();
                                        slopesfound += 1;
                                    }
                                }
                                if(item.PipeShape == PipeStandardData.PipeCrossShape.Eliptical)
                                {
                                    if (checkheight.ToString() == item.PipeHeight.ToString()) {
                                        if(checkwidth.ToString() == item.PipeWidth.ToString()) {
                                            slope = item.PipeSlope.ToString();
                                            slopesfound += 1;
                                        }
                                    }

                                }
                                if (item.PipeShape == PipeStandardData.PipeCrossShape.Elliptical)
                                {
                                    if (checkheight.ToString() == item.PipeHeight.ToString())
                                    {
                                        if (checkwidth.ToString() == item.PipeWidth.ToString())
                                        {
                                            slope = item.PipeSlope.ToString();
                                            slopesfound += 1;
                                        }
                                    }

                                }

                            }
                        }
                    }
                }

                if (slopesfound == 0)
                {
                    slope = "n/a";
                }
                // The transaction is disposed without a commit. Only reads happen in this method,
                // so nothing is written back.
                tr.Dispose();
            }
            return slope;
        }

        /// <summary>
        /// Searches every profile view of every alignment in the active Civil document. It returns
        /// the id of a view whose geometric extents strictly contain the point. If several views
        /// contain it, the last one visited wins. If none does, ObjectId.Null is returned.
        /// </summary>
        public static ObjectId GetProfileViewId(Point2d pnt)
        {
            ObjectId profileViewId = ObjectId.Null;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                ObjectIdCollection alignIDs = civDoc.GetAlignmentIds();
                foreach (ObjectId id in alignIDs)
                {
                    Autodesk.Civil.DatabaseServices.Alignment align = id.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Alignment;
                    if (align.GetProfileViewIds().Count > 0)
                    {
                        ObjectIdCollection profIDs = align.GetProfileViewIds();
                        foreach (ObjectId propid in profIDs)
                        {
                            ProfileView prof = propid.GetObject(OpenMode.ForRead) as ProfileView;
                            // Both the X and Y tests use strict inequalities, so a point lying
                            // exactly on a view's border is not counted as inside it.
                            if (prof.GeometricExtents.MinPoint.X < pnt.X && pnt.X < prof.GeometricExtents.MaxPoint.X)
                            {
                                if (prof.GeometricExtents.MinPoint.Y < pnt.Y && pnt.Y < prof.GeometricExtents.MaxPoint.Y)
                                {
                                    profileViewId = propid;
                                }
                            }
                        }

                    }
                }
            }

            return profileViewId;
        }
        /// <summary>
        /// Replaces this application's xdata on an entity with tagged handle strings for two pipes,
        /// a profile view, a surface and an alignment. ResolveLegacyAppName runs first, outside the
        /// transaction that writes. The optional handles default to "", which stores entries such
        /// as "PVIEW|" with no value.
        /// </summary>
        public static void AddXdata(ObjectId objId, string pipe1Handle, string pipe2Handle, FlexLicense.FlexAppData appData, string pviewHandle = "", string surfHandle = "", string alignHandle = "", int counter = -1)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor editor = doc.Editor;

            ResolveLegacyAppName(objId, appData);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Entity o = objId.GetObject(OpenMode.ForWrite) as Entity;
                // AutoCAD only accepts xdata under an application name registered in the
                // RegAppTable. The table is opened for read and upgraded to write only when the
                // name has to be added.
                RegAppTable rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                if (!rat.Has(appData.AppName))
                {
                    rat.UpgradeOpen();
                    RegAppTableRecord ratr = new RegAppTableRecord();
                    ratr.Name = appData.AppName;
                    rat.Add(ratr);
                    // A new record must be added to the transaction as well as the table.
                    // Otherwise it is not managed or committed with the rest of the changes.
                    tr.AddNewlyCreatedDBObject(ratr, true);
                }

                // A negative counter, including the default -1, leaves out the COUNT entry. Zero
                // or higher appends "COUNT|n" as a sixth string.
                if (counter < 0) {
                    // Assigning XData replaces any earlier xdata this entity held under the same
                    // application name. The first value must be the application name, and the
                    // strings follow in a fixed order that readers rely on.
                    o.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appData.AppName),
                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Pipe1|" + pipe1Handle),
                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Pipe2|" + pipe2Handle),
                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, "PVIEW|" + pviewHandle),
                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, "SURF|" + surfHandle),
                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, "ALIGN|" + alignHandle)
                        );
                }
                else {
                    o.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appData.AppName),
                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Pipe1|" + pipe1Handle),
                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Pipe2|" + pipe2Handle),
                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, "PVIEW|" + pviewHandle),
                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, "SURF|" + surfHandle),
                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, "ALIGN|" + alignHandle),
                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, "COUNT|" + counter.ToString())
                        );
                }
                tr.Commit();
            }
        }


        /// <summary>
        /// Stores casing details under the application name with "-PipeCasing" appended,
        /// registering that name if needed. The source pipe handle, the calculation method and the
        /// length mode are written as strings, followed by two points as xdata coordinates. Unlike
        /// the other writers here, it does not call ResolveLegacyAppName first.
        /// </summary>
        public static void AddCasingXdata(ObjectId objId,
                                             string pipe1Handle,
                                             string calcMethod,
                                             string length,
                                             Autodesk.AutoCAD.Geometry.Point3d strtPt,
                                             Autodesk.AutoCAD.Geometry.Point3d endPt,
                                             FlexLicense.FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor editor = doc.Editor;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Entity o = objId.GetObject(OpenMode.ForWrite) as Entity;
                RegAppTable rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                if (!rat.Has(appData.AppName + "-" + "PipeCasing"))
                {
                    rat.UpgradeOpen();
                    RegAppTableRecord ratr = new RegAppTableRecord();
                    ratr.Name = appData.AppName + "-" + "PipeCasing";
                    rat.Add(ratr);
                    tr.AddNewlyCreatedDBObject(ratr, true);
                }
                o.XData = new ResultBuffer(
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, appData.AppName + "-PipeCasing"),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Pipe1|" + pipe1Handle),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Method|" + calcMethod),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Length|" + length),
                    new TypedValue((int)DxfCode.ExtendedDataXCoordinate, strtPt),
                    new TypedValue((int)DxfCode.ExtendedDataXCoordinate, endPt)
                    );
                tr.Commit();
            }
        }
        /// <summary>
        /// Used when only a start point is known. The end point is stored as the origin.
        /// </summary>
        public static void AddCasingXdata(ObjectId objId,
                                             string pipe1Handle,
                                             string calcMethod,
                                             string length,
                                             Autodesk.AutoCAD.Geometry.Point3d strtPt,
                                             FlexLicense.FlexAppData appData)
        {
            AddCasingXdata(objId, pipe1Handle, calcMethod, length, strtPt, Point3d.Origin, appData);
        }
        /// <summary>
        /// Used when neither point is known. Both stored points are the origin.
        /// </summary>
        public static void AddCasingXdata(ObjectId objId,
                                 string pipe1Handle,
                                 string calcMethod,
                                 string length,
                                 FlexLicense.FlexAppData appData)
        {
            AddCasingXdata(objId, pipe1Handle, calcMethod, length, Point3d.Origin, Point3d.Origin, appData);
        }
        /// <summary>
        /// Writes a single "Drop|value" string under the application name with "-StructureDrop"
        /// appended. It registers that name first if the drawing lacks it, and any xdata the entity
        /// held under that name is replaced.
        /// </summary>
        public static void AddStructureDropXdata(ObjectId objId,
                                            string struct1Handle,
                                            string dropVal,
                                            FlexLicense.FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor editor = doc.Editor;

            ResolveLegacyAppName(objId, appData);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Entity o = objId.GetObject(OpenMode.ForWrite) as Entity;
                RegAppTable rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                if (!rat.Has(appData.AppName + "-" + "StructureDrop"))
                {
                    rat.UpgradeOpen();
                    RegAppTableRecord ratr = new RegAppTableRecord();
                    ratr.Name = appData.AppName + "-" + "StructureDrop";
                    rat.Add(ratr);
                    tr.AddNewlyCreatedDBObject(ratr, true);
                }
                o.XData = new ResultBuffer(
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, appData.AppName + "-StructureDrop"),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Drop|" + dropVal)
                    );
                tr.Commit();
            }
        }
        /// <summary>
        /// Writes a single "PipeSlope|value" string under the application name with "-PipeSlope"
        /// appended. It follows the same pattern: resolve the legacy name, register the application
        /// name if needed, overwrite the xdata, then commit.
        /// </summary>
        public static void AddPipeSlopeXdata(ObjectId objId,
                                            string struct1Handle,
                                            string pipeSlopeDec,
                                            FlexLicense.FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor editor = doc.Editor;

            ResolveLegacyAppName(objId, appData);
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Entity o = objId.GetObject(OpenMode.ForWrite) as Entity;
                RegAppTable rat = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                if (!rat.Has(appData.AppName + "-" + "PipeSlope"))
                {
                    rat.UpgradeOpen();
                    RegAppTableRecord ratr = new RegAppTableRecord();
                    ratr.Name = appData.AppName + "-" + "PipeSlope";
                    rat.Add(ratr);
                    tr.AddNewlyCreatedDBObject(ratr, true);
                }
                o.XData = new ResultBuffer(
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, appData.AppName + "-PipeSlope"),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "PipeSlope|" + pipeSlopeDec)
                    );
                tr.Commit();
            }
        }
    }


}
