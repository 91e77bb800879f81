/*
 * Builds pipe-network structure reports in a Civil 3D drawing from structures the user picks or an
 * AutoLISP caller passes in. Report settings are kept as an XML string stored in the drawing under
 * SettingsKey; each entry point reads them, or falls back to a new settings object edited in the
 * settings window, and wraps them in a VmStructureReport model. CreateReports then places one
 * border block per group of structures in model space, draws a structure block and its outgoing
 * and incoming pipe blocks inside each border, and can copy a template layout per border and fit
 * its viewport. After the outer transaction commits, the new layouts can be added to a sheet set,
 * which first saves the drawing. ReportConverter.IsMetric is static, so each entry point
 * recomputes it from the active drawing's units before doing any work.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.Settings;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;

using PipeNetworkStructureReport.Utilities;
using PipeNetworkStructureReport.Resources;
using PipeNetworkStructureReport.StructureReport.UI.Views;
using PipeNetworkStructureReport.StructureReport.UI.ViewModels;
using PipeNetworkStructureReport.StructureReport;
using PipeNetworkStructureReport.Extensions;
using Pipe_Network_Structure_Report_Settings.Extensions;
using MELMEVEX_AppCoreResources.Api;
using MELMEVEX_Core.Modules;

namespace PipeNetworkStructureReport.StructureReport
{
    /// <summary>
    /// Exposes AutoCAD commands and Lisp functions; settings persist only as a string in the
    /// drawing, and everything else is rebuilt from the drawing on each call.
    /// </summary>
    public static class StructureReport
    {
        /// <summary>
        /// Name of the drawing string that holds the serialized settings; the readers and the
        /// writer in GetSettingsFromUser share this key, so changing it hides settings already
        /// saved in existing drawings.
        /// </summary>
        internal static string SettingsKey = "Melmevex_SettingsStructureReport";

        /// <summary>
        /// Compared with the active drawing's DrawingUnits to set ReportConverter.IsMetric; any
        /// other unit value makes the flag false.
        /// </summary>
        private const DrawingUnitType MetricDrawingUnits = (DrawingUnitType)2;
        /// <summary>
        /// These casts name the enum values that CreateReports switches on to choose which
        /// structure block to draw.
        /// </summary>
        private const BoundingShapeType RectangularBoundingShape = (BoundingShapeType)2;
        private const BoundingShapeType RoundBoundingShape = (BoundingShapeType)0;
        private const BoundingShapeType IrregularBoundingShape = (BoundingShapeType)3;
        /// <summary>
        /// Only structures with a rectangular bounding shape and this part type get the
        /// end-structure block; other rectangular structures get the rectangular block.
        /// </summary>
        private const PartType EndStructurePartType = (PartType)103;

        /// <summary>
        /// This is the structure report command. This will prompt the user to select structures and will then
        /// create the corresponding structure report.
        /// </summary>
        [CommandMethod("CreateStructureReport")]
        public static void Create()
        {
            //references to current doc, db and editor
            var db = HostApplicationServices.WorkingDatabase;
            var ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var doc = Core.Application.DocumentManager.MdiActiveDocument;
            var civildoc = CivilApplication.ActiveDocument;
            try
            {
                // Set first because the flag is static and could still hold the value computed for
                // another drawing.
                ReportConverter.IsMetric = CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == MetricDrawingUnits;
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    //get settings saved in drawing
                    var settingsValue = CommandDefault.ReadDrawingLongString(SettingsKey, "");
                    // An empty or missing stored string skips deserialization, and a null from
                    // FromXML is handled the same way just below.
                    var goodInformation = !string.IsNullOrEmpty(settingsValue);
                    var settingsStrucReport = goodInformation ? settingsValue.FromXML<Pipe_Network_Structure_Report_Settings.SettingsStructureReport>() : null;
                    // With no usable stored settings the user edits defaults in the settings
                    // window; if that window is cancelled, the unchanged defaults are used for
                    // this run.
                    if (settingsStrucReport == null)
                    {
                        settingsStrucReport = new Pipe_Network_Structure_Report_Settings.SettingsStructureReport();
                        GetSettingsFromUser(db, ref settingsStrucReport);
                    }

                    // Null means the selection was cancelled or failed; the model comes back from
                    // the same call so edits made through the Settings keyword during selection
                    // are included.
                    var objIds = GetStructures(UIStringsAlias.SelectStructuresPrompt, db, settingsStrucReport, out VmStructureReport model)?.ToList();
                    if (objIds == null)
                    {
                        // The transaction is committed before the early return, and the using
                        // block then disposes it.
                        tr.Commit();
                        return;
                    }

                    //get base point
                    var ppo = new PromptPointOptions("\nEnter base point for the report ")
                    {
                        BasePoint = new Point3d(1.0, 1.0, 1.0),
                        UseDashedLine = true,
                        Message = "\nEnter base point of report "
                    };

                    var ppr = ed.GetPoint(ppo);
                    var basePt = ppr.Value;
                    // Pressing Escape at the point prompt ends the command without drawing
                    // anything.
                    if (ppr.Status == PromptStatus.Cancel)
                    {
                        tr.Commit();
                        return;
                    }

                    // Guards the model member accesses in CreateReports; GetStructures returns a
                    // null model together with null ids.
                    if (model == null)
                    {
                        tr.Commit();
                        Utils.WriteMessage("Unable to find the model information!");
                        return;
                    }

                    //create the structure reports
                    CreateReports(model, basePt, tr, objIds, out var layoutObjIds);

                    // Blocks, attributes and copied layouts become permanent here; the sheet-set
                    // step runs after this, so the drawing it saves already contains them.
                    tr.Commit();

                    //check to add to sheet set
                    if (model.SheetSets.AddToSS && model.SheetSets.SheetSet != null)
                    {
                        // Only layouts that were actually created are passed, and AddLayoutsToSSM
                        // returns at once when there are none.
                        AddLayoutsToSSM(model.SheetSets.SheetSet, layoutObjIds);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // If an exception reaches this point, the transaction was not committed, so
                // disposing it rolls back any blocks placed so far.
                Utils.WriteMessage("Error Creating Block: " + ex.Message);
            }
        }

        /// <summary>
        /// Shows the structure report settings to the user.
        /// </summary>
        [CommandMethod("TestSettingsStructureReport")]
        public static void TestSettingsStructureReport()
        {
            // Opens the settings window even when no settings are stored, and saves only when the
            // window is confirmed.
            GetSettingsFromUserApi();
        }

        /// <summary>
        /// This is the structure report api command.
        /// </summary>
        /// <param name="args">The objectids of the structures selected</param>
        /// <returns></returns>
        [LispFunction("CreateStructureReportApi")]
        public static ResultBuffer CreateStructureReportApiTest(ResultBuffer args)
        {
            // CreateApi decrypts its license argument and does nothing unless the result equals
            // ExternalApiName again, so this wrapper builds that value with the same key.
            var externalApiCode = Encryption.Encrypt(ExternalApiCodes.ExternalApiName, true, ExternalApiCodes.ExteralApiEncryption);

            //check arguments exist
            if (args == null)
            {
                // Lisp callers receive a text result instead of an exception when they pass no
                // arguments.
                return new ResultBuffer(new TypedValue(1, "Make sure to pass object ids!"));
            }

            //get object ids if exist
            var objIds = args.AsArray()
                    .Select(tv => tv.Value as SelectionSet)
                    .OfType<SelectionSet>()
                    .SelectMany(ss => ss.GetObjectIds())
                    .ToList();

            //check if any objectids exist
            if (objIds.Count == 0)
            {
                // Arguments that are not selection sets are dropped and ids from several sets are
                // joined, so an empty list means no selection set with ids was passed; repeated
                // structures are removed later by name.
                return new ResultBuffer(new TypedValue(1, "Make sure to pass object ids!"));
            }

            ReportConverter.IsMetric = CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == MetricDrawingUnits;

            //call the api
            CreateApi(objIds, externalApiCode);

            //return results
            return new ResultBuffer(new TypedValue(1, "Done processing ObjectIds"));
        }

        /// <summary>
        /// Test place resource blocks api
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [LispFunction("TestPlaceResourceBlocksApi")]
        public static ResultBuffer TestPlaceResourceBlocksApiApiTest(ResultBuffer args)
        {
            ReportConverter.IsMetric = CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == MetricDrawingUnits;
            // The Lisp result is the same whether or not placement succeeded; errors are only
            // written as messages.
            PlaceResourceBlocksApi();
            return new ResultBuffer(new TypedValue(1, "Done processing blocks"));
        }

        /// <summary>
        /// API call for structure report
        /// </summary>
        /// <param name="objIds">The objectids for the structures</param>
        /// <param name="apiLicense">The encrypted api license</param>
        public static void CreateApi(List<ObjectId> objIds, string apiLicense)
        {
            //references to current doc, db and editor
            var doc = Core.Application.DocumentManager.MdiActiveDocument;
            var civildoc = CivilApplication.ActiveDocument;
            var settings = civildoc.Settings;
            var drawingSetting = settings.DrawingSettings;
            var unitSettings = drawingSetting.UnitZoneSettings;
            var drawingUnitType = unitSettings.DrawingUnits;
            ReportConverter.IsMetric = CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == MetricDrawingUnits;

            var db = HostApplicationServices.WorkingDatabase;
            var ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;

            //check api license
            var decryptedLicense = Encryption.Decrypt(apiLicense, true, ExternalApiCodes.ExteralApiEncryption);
            // A license string that does not decrypt to ExternalApiName ends the call silently,
            // before any transaction is opened or prompt shown.
            if (decryptedLicense != ExternalApiCodes.ExternalApiName) return;

            try
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    //get settings saved in drawing
                    var settingsValue = CommandDefault.ReadDrawingLongString(SettingsKey, "");
                    var goodInformation = !string.IsNullOrEmpty(settingsValue);
                    var settingsStrucReport = goodInformation ? settingsValue.FromXML<Pipe_Network_Structure_Report_Settings.SettingsStructureReport>() : null;
                    // Same fallback as the command: stored XML when it deserializes, otherwise
                    // defaults edited in the settings window.
                    if (settingsStrucReport == null)
                    {
                        settingsStrucReport = new Pipe_Network_Structure_Report_Settings.SettingsStructureReport();
                        GetSettingsFromUser(db, ref settingsStrucReport);
                    }

                    //check objectids exists
                    if (objIds == null)
                    {
                        // This check comes after the settings step, so a null list can still open
                        // the settings window before the method returns.
                        tr.Commit();
                        return;
                    }

                    //create settings model
                    var model = new VmStructureReport(db, settingsStrucReport);
                    // Unlike the command, the API takes its structure ids from the caller and only
                    // asks the user where to place the reports.
                    var ppo = new PromptPointOptions("\nEnter base point for the report ")
                    {
                        BasePoint = new Point3d(1.0, 1.0, 1.0),
                        UseDashedLine = true,
                        Message = "\nEnter base point of report "
                    };

                    //prompt for base point
                    var ppr = ed.GetPoint(ppo);
                    var basePt = ppr.Value;
                    if (ppr.Status == PromptStatus.Cancel)
                    {
                        tr.Commit();
                        return;
                    }

                    //create reports
                    CreateReports(model, basePt, tr, objIds, out var layoutObjIds);

                    tr.Commit();

                    //add layouts to sheet set
                    if (model.SheetSets.AddToSS && model.SheetSets.SheetSet != null)
                    {
                        AddLayoutsToSSM(model.SheetSets.SheetSet, layoutObjIds);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Utils.WriteMessage("Error Creating Reports: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads the settings saved in the drawing and lets the user edit them.
        /// </summary>
        public static void GetSettingsFromUserApi()
        {
            ReportConverter.IsMetric = CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == MetricDrawingUnits;
            //document references
            var db = HostApplicationServices.WorkingDatabase;
            var ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    //get settings from user
                    var settingsValue = CommandDefault.ReadDrawingLongString(SettingsKey, "");
                    var goodInformation = !string.IsNullOrEmpty(settingsValue);
                    var settingsStrucReport = goodInformation
                        ? settingsValue.FromXML<Pipe_Network_Structure_Report_Settings.SettingsStructureReport>()
                        : null;
                    // Unlike Create, stored settings are shown too: the window opens whether or
                    // not settings were stored, and is pre-filled when they deserialize.
                    if (settingsStrucReport == null) settingsStrucReport = new Pipe_Network_Structure_Report_Settings.SettingsStructureReport();

                    GetSettingsFromUser(db, ref settingsStrucReport);
                    tr.Commit();
                }
            }
            catch (System.Exception ex)
            {
                Utils.WriteMessage("Error Creating Reports: " + ex.Message);
            }
        }

        /// <summary>
        /// Place the embedded resource blocks in model space.
        /// </summary>
        public static void PlaceResourceBlocksApi()
        {
            ReportConverter.IsMetric = CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == MetricDrawingUnits;
            BlockTableRecord btr;
            BlockTable bt;

            //document references
            var ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                var ppo = new PromptPointOptions("\nEnter base point for the resource blocks ")
                {
                    BasePoint = new Point3d(1.0, 1.0, 1.0),
                    UseDashedLine = true,
                    Message = "\nEnter base point of the resource blocks "
                };

                // The point is requested before any transaction opens, so a cancel needs no
                // cleanup.
                var ppr = ed.GetPoint(ppo);
                var basePt = ppr.Value;
                if (ppr.Status == PromptStatus.Cancel)
                {
                    return;
                }

                var db = HostApplicationServices.WorkingDatabase;
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    // Model space is opened for write to receive the block references; if either
                    // open fails, nothing is placed.
                    if (db.BlockTableId.TryGetForWrite() is BlockTable bt1 && bt1[BlockTableRecord.ModelSpace].TryGetForWrite() is BlockTableRecord btr1)
                    {
                        btr = btr1;
                        // The block table is also opened for read so block names can be checked
                        // and looked up after each import.
                        bt = db.BlockTableId.TryGetForRead() as BlockTable;
                    }
                    else
                    {
                        // Returning inside the using block leaves the transaction uncommitted, so
                        // disposing it rolls the transaction back.
                        return;
                    }

                    if (bt == null)
                    {
                        return;
                    }

                    // Each resource is a block name paired with drawing bytes; it is imported
                    // before the Has check so that its definition can be found by name.
                    foreach (var blockInformation in Utility.GetByteArrayResources())
                    {
                        var blockName = blockInformation.Item1;
                        var blockBytes = blockInformation.Item2;
                        Utility.ImportBlockResource(blockName, blockBytes);
                        if (!bt.Has(blockName))
                        {
                            // A resource whose import leaves no definition with that name is
                            // skipped, and the base point is not moved.
                            continue;
                        }

                        //get blockId
                        var blockId = bt[blockName];
                        var newStructBlockRef = Utility.CreateBlock(tr, btr, blockId, basePt);
                        if (newStructBlockRef == null) continue;

                        // Blocks run left to right: the next one starts past the right edge of the
                        // block just placed, with a gap of 1 unit when metric and 10 otherwise.
                        // For example, a block ending at X = 25 puts the next at X = 26 in a
                        // metric drawing, keeping the same Y and Z.
                        basePt = new Point3d(newStructBlockRef.GeometricExtents.MaxPoint.X + (ReportConverter.IsMetric ? 1.0 : 10.0), basePt.Y, basePt.Z);
                    }

                    tr.Commit();
                }
            }
            catch (System.Exception ex)
            {
                Utils.WriteErrorMessage(ex, nameof(PlaceResourceBlocksApi));
            }
        }

        /// <summary>
        /// This method is used to check add the report sheets to a sheet set.
        /// </summary>
        /// <param name="ssModel">The sheet set settings</param>
        /// <param name="layoutObjIds">The generated report sheet objectIds</param>
        private static void AddLayoutsToSSM(VmSheetSet ssModel, List<ObjectId> layoutObjIds)
        {
            // With no new layouts there is nothing to add, and the drawing is not saved.
            if (layoutObjIds.Count == 0)
            {
                return;
            }

            var doc = Core.Application.DocumentManager.MdiActiveDocument;
            //have to save the drawing before adding new layouts to a sheet
            try
            {
                // Writes to the drawing's own file name in the newest DWG format, reusing its
                // security parameters.
                doc.Database.SaveAs(doc.Name, true, DwgVersion.Newest, doc.Database.SecurityParameters);

                SSMUtility.AddLayoutsToSSM(layoutObjIds, ssModel);
            }
            catch (System.Exception ex)
            {
                // A failed save or sheet-set update only writes a message; the layouts stay in the
                // drawing.
                Utils.WriteMessage("Unable to save the drawing and add the layouts to the selected sheet set. " + ex.Message);
            }
        }

        /// <summary>
        /// Create new layout from the model
        /// </summary>
        /// <param name="model">The model with settings used for the template</param>
        /// <param name="layoutName">The name of the new layout</param>
        /// <returns>The new layout id</returns>
        private static ObjectId CreateNewLayout(VmStructureReport model, string layoutName)
        {
            //check if valid layout is selected
            if (model.Placements.LayoutTab == null)
            {
                // Callers test the returned id with IsValid, so ObjectId.Null skips both the
                // layout and its viewport adjustment.
                Utils.WriteMessage("Layout tab not selected, layout not created.");
                return ObjectId.Null;
            }

            var doc = Core.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            // Runs under a document lock in its own transaction; because CreateReports calls it
            // while its transaction is open, this one is nested and its changes last only if the
            // outer transaction commits.
            using (var tr = db.TransactionManager.StartTransaction())
            {
                using (doc.LockDocument())
                {
                    try
                    {
                        //get the selected layout
                        if (!(model.Placements.LayoutTab.ObjId.GetObject(OpenMode.ForRead) is Layout layout))
                        {
                            Utils.WriteMessage("Unable to find selected layout!");
                            // Returning without Commit aborts this nested transaction.
                            return ObjectId.Null;
                        }

                        var lm = LayoutManager.Current;
                        // Copies the chosen template layout under the unique name; AdjustViewport
                        // then works on the viewports that come with the copy.
                        lm.CopyLayout(layout.LayoutName, layoutName);

                        var newLayoutId = lm.GetLayoutId(layoutName);
                        if (newLayoutId.GetObject(OpenMode.ForWrite) is Layout newLayout)
                        {
                            // Setting TabOrder to LayoutCount moves the copy after the existing
                            // tabs.
                            newLayout.TabOrder = lm.LayoutCount;
                            System.Diagnostics.Debug.WriteLine($"Layout Count: {lm.LayoutCount}" + "\t" + $"TabOrder: {newLayout.TabOrder}");
                        }

                        tr.Commit();

                        return newLayoutId;
                    }
                    catch
                    {
                        // Any failure while copying or opening the layout is reported and returns
                        // ObjectId.Null, so the report run continues without this layout.
                        Utils.WriteMessage("\nLayout was not created properly\n");
                        return ObjectId.Null;
                    }
                }
            }
        }

        /// <summary>
        /// Adjust the viewport which is already part of the copied AutoCAD layout.
        /// </summary>
        /// <param name="model">The model with settings used for the template</param>
        /// <param name="layoutId">The new layout id</param>
        /// <param name="viewCenterPt">Center point of viewport</param>
        /// <param name="borderExtents">The extents of the border</param>
        private static void AdjustViewport(VmStructureReport model, ObjectId layoutId, Point2d viewCenterPt, Extents3d borderExtents)
        {
            // Opened for write in the caller's transaction; an id that is not a layout leaves
            // everything unchanged.
            var layout = layoutId.GetObject(OpenMode.ForWrite) as Layout;
            if (layout == null)
            {
                return;
            }

            var db = HostApplicationServices.WorkingDatabase;

            // grab the second viewport in the layout tab. To make this work, the layout tab has to be
            // activated before performing this command.
            var viewPorts = Enumerable.OfType<Viewport>(db.GetViewports(true).Cast<ObjectId>().Select(x => x.GetObject(OpenMode.ForRead))).Where(x => x.OwnerId == layout.BlockTableRecordId).ToList();
            // Viewports are matched to the layout by owner block; fewer than two means the copy
            // holds at most the layout's own paper-space viewport, so there is no view to fit.
            if (viewPorts.Count < 2)
            {
                ReportWriter.WriteMessage(
                    "Unable to create viewport! This is usually an indication that the selected layout has not been initialized.\nTo resolve this issue select a different layout or make the layout tab active. Also verify an existing viewport exists in the layout.");
                return;
            }

            //get viewport
            var vp = viewPorts[1];
            // The lock state is saved and restored around the view changes, so a locked template
            // viewport stays locked after it is adjusted.
            var locked = vp.Locked;
            vp.Locked = false;
            // Sets a plan view with no twist, aimed at the border center, and puts ViewCenter at
            // the origin so that target sits in the middle of the viewport.
            vp.ViewDirection = new Vector3d(0.0, 0.0, 1.0);
            vp.TwistAngle = 0.0;
            vp.ViewTarget = viewCenterPt.ToPoint3d();
            vp.ViewCenter = new Point2d(0.0, 0.0);
            vp.Locked = locked;

            //set the scale of the viewport
            var boxWidth = (borderExtents.MaxPoint.X - borderExtents.MinPoint.X) + model.Placements.PaddingLeft + model.Placements.PaddingRight;
            var boxHeight = (borderExtents.MaxPoint.Y - borderExtents.MinPoint.Y) + model.Placements.PaddingTop + model.Placements.PaddingBottom;
            // The scale fits the padded border in both directions. Example: a border 100 wide with
            // 5 padding on each side gives 110, and a viewport 11 wide gives 0.1; a height of 80 +
            // 10 = 90 against 8.5 gives about 0.094. The smaller value, 0.094, is used, so the
            // height fits exactly and the width has room to spare.
            var xFactor = vp.Width / boxWidth;
            var yFactor = vp.Height / boxHeight;
            vp.CustomScale = Math.Min(xFactor, yFactor);
        }

        /// <summary>
        /// Gets the objectIds of all the structres selected by the user
        /// </summary>
        /// <param name="sPrompt">The message when selecting objects</param>
        /// <param name="db">current database</param>
        /// <param name="settingsStrucReport">The structure settings</param>
        /// <param name="model">The model of settings to pass out</param>
        /// <returns>The objctIds of all teh selected structures</returns>
        public static ObjectId[] GetStructures(string sPrompt, Database db, Pipe_Network_Structure_Report_Settings.SettingsStructureReport settingsStrucReport, out VmStructureReport model)
        {
            ReportConverter.IsMetric = CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == MetricDrawingUnits;
            //document references
            var ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                //create a selection filter to filter only structures
                var filterType = new[] { new TypedValue((int)DxfCode.Start, "AECC_STRUCTURE") };
                // Only entities whose DXF type name is AECC_STRUCTURE pass this filter during
                // interactive selection.
                var filter = new SelectionFilter(filterType);
                // Duplicates are allowed here; repeated structures are dropped later, by name, in
                // the list overload of GetStructures.
                var pso = new PromptSelectionOptions()
                {
                    MessageForAdding = sPrompt,
                    AllowDuplicates = true
                };
                pso.Keywords.Add("Settings");
                var kws = pso.Keywords.GetDisplayString(true);
                // The keyword text is appended so that the Settings option appears in the prompt.
                pso.MessageForAdding += kws;
                // The handler reassigns the captured settingsStrucReport parameter, so settings
                // confirmed in the window during selection are the ones used to build the model
                // afterwards.
                pso.KeywordInput += (sender, eSelectionInput) =>
                {
                    switch (eSelectionInput.Input.ToUpper())
                    {
                        case "SETTINGS":
                            {
                                GetSettingsFromUser(db, ref settingsStrucReport);
                            }
                            return;
                    }
                };

                //prompt for selection
                var selRes = ed.GetSelection(pso, filter);
                // Cancel, an empty selection or any other non-OK status returns null ids and a
                // null model.
                if (selRes.Status != PromptStatus.OK)
                {
                    model = null;
                    return null;
                }

                //get the selected object ids
                var selSet = selRes.Value;
                var objIds = selSet.GetObjectIds();
                model = new VmStructureReport(db, settingsStrucReport);
                //get user selected structures
                return objIds;
            }
            catch
            {
                // Any exception is swallowed and treated like a cancelled selection.
                model = null;
                return null;
            }
        }

        /// <summary>
        /// Create the structure reports
        /// </summary>
        /// <param name="model">The model with the creation settings</param>
        /// <param name="basePt">The base point to start generating the reports</param>
        /// <param name="tr">Current transaction to commit the objects</param>
        /// <param name="objIds">The structures to generate</param>
        /// <param name="layoutObjIds">The layout object ids</param>
        private static void CreateReports(VmStructureReport model, Point3d basePt, Transaction tr, List<ObjectId> objIds, out List<ObjectId> layoutObjIds)
        {
            BlockTableRecord br;
            //references to current doc, db and editor
            var db = HostApplicationServices.WorkingDatabase;
            var ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var doc = CivilApplication.ActiveDocument;
            ReportConverter.IsMetric = CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == MetricDrawingUnits;
            //number of structures per reports
            layoutObjIds = new List<ObjectId>();
            // Structures are grouped into reports of this size. For example, 7 structures with 3
            // per report give Ceiling(7 / 3.0) = 3 reports, holding 3, 3 and 1 structures.
            var structPerBorder = model.Placements.NumberOfStructuresPerReport;
            int numReports = (int)Math.Ceiling((objIds.Count / (double)structPerBorder));
            // If model space cannot be opened for write, the method returns with an empty layout
            // list and nothing drawn.
            if (db.BlockTableId.GetObject(OpenMode.ForWrite) is BlockTable bt && bt[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) is BlockTableRecord btr) br = btr;
            else return;
            //get the list of structures
            var structures = GetStructures(objIds);
            // Recounted from the deduplicated structures, which can be fewer than the ids when ids
            // share a name or do not resolve to structures.
            numReports = (int)Math.Ceiling((structures.Count / (double)structPerBorder));

            //start of basepoint for viewport generation used later
            var startBasePt = basePt;

            //number of report generated
            int currentReportNum = 1;
            for (int j = 0; j < numReports; j++)
            {
                // Report j takes the group that starts at j times the group size, with each
                // structure wrapped as StructureInformation for the block writers.
                var tempListStruct = structures.Skip(j * model.Placements.NumberOfStructuresPerReport).Take(model.Placements.NumberOfStructuresPerReport).Select(x => new StructureInformation(x)).ToList();
                var rectBlockRef = model.ReportBorder.CreateBlock(tr, br, basePt);
                // A border that cannot be created skips the whole group: no structures, pipes or
                // layout are made for it, and basePt is not advanced.
                if (rectBlockRef == null)
                {
                    continue;
                }

                //set block dynamics and attributes for the border
                model.ReportBorder.AssignReportBorderAttributes(db, tr, rectBlockRef, tempListStruct);
                model.ReportBorder.AssignReportBorderDynamics(rectBlockRef, tempListStruct);

                // Advanced before the structures are drawn; they are positioned from
                // rectBlockRef.Position rather than basePt, so this report's contents stay inside
                // its border.
                basePt = model.Placements.GetNextBasePt(startBasePt, basePt, rectBlockRef.GeometricExtents.MaxPoint.Y - rectBlockRef.GeometricExtents.MinPoint.Y,
                    rectBlockRef.GeometricExtents.MaxPoint.X - rectBlockRef.GeometricExtents.MinPoint.X);

                for (int i = 0; i < tempListStruct.Count; i++)
                {
                    // Create the structure and pipe blocks
                    var structBasePt = model.Placements.GetStructureBlockLocation(rectBlockRef.Position, i);
                    // The bounding shape picks the block: rectangular shapes use the end-structure
                    // or rectangular block, and every other shape, listed here or not, uses the
                    // circular block.
                    switch (tempListStruct[i].Structure.BoundingShape)
                    {
                        case RectangularBoundingShape:
                            if (tempListStruct[i].Structure.PartType == EndStructurePartType)
                            {
                                var endBlockRef = model.Structures.EndStructure.CreateBlock(tr, br, structBasePt);
                                if (endBlockRef == null)
                                {
                                    // This continue skips the rest of the current structure, so
                                    // its pipe blocks are not drawn either.
                                    continue;
                                }

                                model.Structures.EndStructure.AssignStructureAttributes(db, tr, endBlockRef, tempListStruct[i]);
                                model.Structures.EndStructure.AssignStructureDynamics(endBlockRef, tempListStruct[i]);
                                break;
                            }

                            var rectBlockRefStr = model.Structures.RectangularStructure.CreateBlock(tr, br, structBasePt);
                            if (rectBlockRefStr == null)
                            {
                                continue;
                            }

                            model.Structures.RectangularStructure.AssignStructureAttributes(db, tr, rectBlockRefStr, tempListStruct[i]);
                            model.Structures.RectangularStructure.AssignStructureDynamics(rectBlockRefStr, tempListStruct[i]);
                            break;
                        case RoundBoundingShape:
                        case IrregularBoundingShape:
                        default:
                            var circBlockRef = model.Structures.CircularStructure.CreateBlock(tr, br, structBasePt);
                            if (circBlockRef == null)
                            {
                                continue;
                            }

                            model.Structures.CircularStructure.AssignStructureAttributes(db, tr, circBlockRef, tempListStruct[i]);
                            model.Structures.CircularStructure.AssignStructureDynamics(circBlockRef, tempListStruct[i]);
                            break;
                    }

                    var structInfo = tempListStruct[i];
                    // Holds the first outgoing pipe's rotation, or 0.0 when the structure has no
                    // outgoing pipes; this value is passed to every pipe block of the structure,
                    // outgoing and incoming.
                    var maxRotation = (structInfo.PipeInfosOut.Select(x => x.Rotation).DefaultIfEmpty(0.0)).FirstOrDefault();

                    for (int k = 0; k < tempListStruct[i].PipeInfosOut.Count; k++)
                    {
                        var pipe = structInfo.PipeInfosOut[k];
                        // Colors are chosen by pipe position, so the k-th outgoing pipe of every
                        // structure uses the same color entry.
                        var pipeColor = model.Pipes.Polylines.PipeColorsOut[k];

                        // Pick the pipe block to use.
                        var pipeBlkRef = model.Pipes.OutDirection.CreatePipeBlock(model, structInfo.Structure, pipe, tr, br, structBasePt, maxRotation, pipeColor);
                        if (pipeBlkRef == null)
                        {
                            continue;
                        }

                        //assign properties for the block
                        model.Pipes.OutDirection.AssignPipeAttributes(model, db, tr, pipeBlkRef, pipe, pipeColor);
                        model.Pipes.OutDirection.AssignPipeDynamics(pipeBlkRef, pipe);
                    }

                    for (int k = 0; k < structInfo.PipeInfosIn.Count; k++)
                    {
                        var pipe = structInfo.PipeInfosIn[k];
                        // Incoming pipes use their own color list, indexed the same way as
                        // outgoing pipes.
                        var pipeColor = model.Pipes.Polylines.PipeColorsIn[k];

                        // Pick the pipe block to use.
                        var pipeBlkRef = model.Pipes.InDirection.CreatePipeBlock(model, structInfo.Structure, pipe, tr, br, structBasePt, maxRotation, pipeColor);
                        if (pipeBlkRef == null)
                        {
                            continue;
                        }

                        //assign properties for the block
                        model.Pipes.InDirection.AssignPipeAttributes(model, db, tr, pipeBlkRef, pipe, pipeColor);
                        model.Pipes.InDirection.AssignPipeDynamics(pipeBlkRef, pipe);
                    }
                }

                //create layout
                if (model.Placements.CreateLayouts)
                {
                    // currentReportNum carries across reports, so each name search starts after
                    // the last name used.
                    var layoutName = GetLayoutName(ref currentReportNum);
                    var newLayoutId = CreateNewLayout(model, layoutName);
                    // Only layouts that were created are collected for the sheet set and have
                    // their viewport fitted.
                    if (newLayoutId.IsValid)
                    {
                        layoutObjIds.Add(newLayoutId);
                        // The viewport target is the midpoint of the border's extents in X and in
                        // Y.
                        AdjustViewport(model, newLayoutId, new Point2d(
                            rectBlockRef.GeometricExtents.MinPoint.X + (rectBlockRef.GeometricExtents.MaxPoint.X - rectBlockRef.GeometricExtents.MinPoint.X) / 2, //center point in X
                            rectBlockRef.GeometricExtents.MinPoint.Y + (rectBlockRef.GeometricExtents.MaxPoint.Y - rectBlockRef.GeometricExtents.MinPoint.Y) / 2 //center point in Y
                        ), rectBlockRef.GeometricExtents);
                    }
                }
            }

            // Regenerates the display once, after all reports have been placed.
            ed.Regen();
        }

        /// <summary>
        /// Get the structure CivilObjects from the objectIds
        /// </summary>
        /// <param name="objIds">The selected structures</param>
        /// <returns>A list of civil structure objects</returns>
        private static List<Structure> GetStructures(List<ObjectId> objIds)
        {
            // Structures are deduplicated by Name and the first occurrence is kept; strNames
            // records names already taken, so output order follows the input ids.
            var structures = new List<Structure>();
            var strNames = new List<string>();
            foreach (var t in objIds)
            {
                // Ids that do not open as Civil entities are skipped.
                if (!(t.TryGetForRead() is Autodesk.Civil.DatabaseServices.Entity ent)) continue;

                var normStruc = ent as Structure;

                if (normStruc != null)
                {
                    if (strNames.Contains(normStruc.Name))
                    {
                        continue;
                    }

                    structures.Add(normStruc);
                    strNames.Add(normStruc.Name);
                }
                else
                {
                    // Other entities count only if they are profile view parts whose model part is
                    // a structure, so a part picked in a profile view reports the structure
                    // itself.
                    if (!(ent is ProfileViewPart pvPart))
                        continue;

                    if (!(pvPart.ModelPartId.TryGetForRead() is Structure modelStruc))
                        continue;

                    if (strNames.Contains(modelStruc.Name))
                    {
                        continue;
                    }

                    strNames.Add(modelStruc.Name);
                    structures.Add(modelStruc);
                }
            }

            // An empty list is returned when no id resolves to a structure, and CreateReports then
            // produces no reports.
            return structures;
        }

        /// <summary>
        /// This is used to get a unique layout name that can be used to add new layouts.
        /// </summary>
        /// <param name="currentNum">The current number to increment by</param>
        /// <returns></returns>
        private static string GetLayoutName(ref int currentNum)
        {
            var lm = LayoutManager.Current;

            // Tries StructureReport_N from currentNum upward until a name has no layout. For
            // example, with StructureReport_1 existing and currentNum 1, it checks _1, moves to 2,
            // finds _2 free, sets currentNum to 3 and returns StructureReport_2.
            var template = "StructureReport_" + currentNum;
            while (true)
            {
                if (!lm.GetLayoutId(template).IsValid)
                {
                    // currentNum is left one past the returned number, so the next call does not
                    // test that name again.
                    currentNum++;
                    return template;
                }

                currentNum++;
                template = "StructureReport_" + currentNum;
            }
        }

        /// <summary>
        /// This method is to get the settings from the user and assign the settings to the settingsStruct object.
        /// </summary>
        /// <param name="settingsStrucReport">The structure settings</param>
        /// <param name="db">The current database</param>
        public static void GetSettingsFromUser(Database db, ref Pipe_Network_Structure_Report_Settings.SettingsStructureReport settingsStrucReport)
        {
            ReportConverter.IsMetric = CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == MetricDrawingUnits;
            try
            {
                //create UI model and pass into the window object
                var model = new VmStructureReport(db, settingsStrucReport);
                var view = new StructureReportWindow(model);
                // ShowModalWindow returns a nullable bool and only an explicit true counts as
                // confirmation, so closing or cancelling leaves settingsStrucReport and the stored
                // string unchanged.
                var win = Core.Application.ShowModalWindow(view);
                if (win != true)
                {
                    return;
                }

                //convert UI model back to settings and save data to the drawing
                settingsStrucReport = model.ToSetting();
                // Confirmed settings replace the caller's object through ref and are serialized
                // back under SettingsKey, so later runs in this drawing start from them.
                CommandDefault.WriteDrawingLongString(SettingsKey, settingsStrucReport.ToXML());
            }
            catch (System.Exception ex)
            {
                // Errors are reported rather than rethrown, so callers go on with whatever
                // settings object they hold.
                Utils.WriteErrorMessage(ex, nameof(GetSettingsFromUser));
            }
        }
    }
}
