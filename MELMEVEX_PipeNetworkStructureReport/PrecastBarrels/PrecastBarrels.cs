/*
 * Civil 3D commands that pick pipe-network structures, fit precast barrels to each one's height
 * and open the result as an HTML report, plus a command that writes each named block definition to
 * its own DWG file. The report commands and RunPrecastBarrelsWithWindow all take the same path:
 * set ReportConverter.IsMetric from the drawing units, build StructureInformation objects through
 * one of the Run overloads, write them with WriteReportHTML into a temporary file, and hand that
 * file to the shell. The windowed Run overload gets sizes and tolerance from a modal dialog and
 * feeds them into the size-based Run. IsMetric is shared static state read by Barrel,
 * StructureInformation and the report code, so it has to be set before any of them run.
 */
using Autodesk.Civil.ApplicationServices;

using Autodesk.Civil.DatabaseServices;

using Autodesk.Civil.Settings;
using MELMEVEX_AppCoreResources.Api;
using MELMEVEX_Core.Modules;

using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

using PipeNetworkStructureReport.Extensions;
using PipeNetworkStructureReport.PrecastBarrels.UI.ViewModels;
using PipeNetworkStructureReport.PrecastBarrels.UI.Views;
using PipeNetworkStructureReport.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using ObjectId = Autodesk.AutoCAD.DatabaseServices.ObjectId;

namespace PipeNetworkStructureReport.PrecastBarrels
{
    public static class PrecastBarrels
    {
        public static double Tolerance { get; set; }

        /// <summary>
        /// Runs the fit with fixed sizes in inches and skips the dialog: 6 on top, 12 at the
        /// bottom, middle pieces from 3 to 48, and a tolerance of 0.2.
        /// </summary>
        [CommandMethod("TestPrecastBarrels")]
        public static void Test()
        {
            ReportConverter.IsMetric = (CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Metric);

            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            //Select object
            var filter = new List<TypedValue>
            {
                new TypedValue((int)DxfCode.Operator, "<OR"),
                new TypedValue((int)DxfCode.Start, RXObject.GetClass(typeof(Structure)).DxfName),
                new TypedValue((int)DxfCode.Operator, "OR>"),
            };
            // The filter limits the selection to entities whose DXF class name is that of a Civil
            // 3D Structure; an empty result ends the command before any report is made.
            var structureObjIds = ed.GetEntities(filter, "\nSelect structures: ");
            if (structureObjIds.Any() is false) return;

            var structInfos = Run(structureObjIds, 6.0, 12.0, new List<double> { 3.0, 4.0, 6.0, 12.0, 24.0, 36.0, 48.0 }, 0.2);
            if (structInfos.Any() is false)
                return;

            //Write report
            var tmpReportPath = ReportConverter.GetRandomTempHtmlPath();
            WriteReportHTML(tmpReportPath, structInfos);

            //Show report
            var pStartInfo = new ProcessStartInfo() { FileName = tmpReportPath, UseShellExecute = true };
            // UseShellExecute makes the shell open the .html file with its associated program,
            // usually the default browser.
            Process.Start(pStartInfo);
        }

        [CommandMethod("TestPrecastBarrelsWindow")]
        public static void TestWindow()
        {
            var myLicense = $"{ExternalApiCodes.ExternalApiName}";
            string encryptedApiLicense = Encryption.Encrypt(myLicense, true, ExternalApiCodes.ExteralApiEncryption);

            ReportConverter.IsMetric = (CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Metric);

            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            //Select object
            var filter = new List<TypedValue>
            {
                new TypedValue((int)DxfCode.Operator, "<OR"),
                new TypedValue((int)DxfCode.Start, RXObject.GetClass(typeof(Structure)).DxfName),
                new TypedValue((int)DxfCode.Operator, "OR>"),
            };
            var structureObjIds = ed.GetEntities(filter, "\nSelect structures: ");

            // Unlike Test, the sizes come from the window; cancelling it yields an empty list and
            // the command stops.
            var structInfos = Run(structureObjIds, encryptedApiLicense);
            if (structInfos.Any() is false)
                return;

            //Write report
            var tmpReportPath = ReportConverter.GetRandomTempHtmlPath();
            WriteReportHTML(tmpReportPath, structInfos);

            //Show report
            var pStartInfo = new ProcessStartInfo() { FileName = tmpReportPath, UseShellExecute = true };
            Process.Start(pStartInfo);
        }

        /// <summary>
        /// Exports all block definitions to a unique DWG file
        /// within a user-selected folder. Each DWG file contains
        /// a single block.
        /// </summary>
        [CommandMethod("ExportAllBlocks")]
        public static void ExportAllBlocks()
        {
            ReportConverter.IsMetric = (CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Metric);

            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            using (FolderBrowserDialog acFolderBrowser = new FolderBrowserDialog())
            {
                acFolderBrowser.Description = "Select Output Folder for Block DWGs";
                acFolderBrowser.ShowNewFolderButton = true;

                DialogResult result = acFolderBrowser.ShowDialog();
                // A cancelled dialog or an empty path stops here, so this command never passes an
                // empty path to the overload below.
                if (result != DialogResult.OK || string.IsNullOrEmpty(acFolderBrowser.SelectedPath))
                {
                    Utils.WriteMessage("No folder selected. Command cancelled.");
                    return;
                }

                ExportAllBlocks(acFolderBrowser.SelectedPath);
            }
        }

        /// <summary>
        /// Writes each block definition of the active drawing to sFol, the folder chosen in the dialog.
        /// </summary>
        public static void ExportAllBlocks(string sFol)
        {
            Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
            // Appending the separator keeps sFol usable as a folder prefix; Path.Combine below
            // would join correctly either way.
            if (!sFol.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) sFol += System.IO.Path.DirectorySeparatorChar;

            // The transaction is needed for the GetObject calls below; nothing in the current
            // drawing is changed, so the Commit only closes the reads.
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl =
                    acCurDb.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                if (acBlkTbl == null)
                {
                    Utils.WriteMessage("\nUnable to open Block Table.");
                    return;
                }

                int exportedCnt = 0;
                foreach (ObjectId blockId in acBlkTbl)
                {
                    BlockTableRecord
                        acBlkTblRec = blockId.GetObject(OpenMode.ForRead)
                            as BlockTableRecord;

                    if (acBlkTblRec == null) continue;
                    // Layouts, anonymous blocks (names starting with *), xref blocks and the model
                    // and paper space records are skipped, so only ordinary named definitions are
                    // written.
                    if (acBlkTblRec.IsLayout ||
                        acBlkTblRec.IsAnonymous ||
                        acBlkTblRec.IsFromExternalReference ||
                        acBlkTblRec.Name.StartsWith("*Model_Space") ||
                        acBlkTblRec.Name.StartsWith("*Paper_Space")
                        ) continue;
                    // Write the block definition to a
                    // new DWG file
                    string blkName = acBlkTblRec.Name;
                    // Every character that Path.GetInvalidFileNameChars lists is replaced with an
                    // underscore, so a block named Pipe:Top is written as Pipe_Top.dwg; an
                    // exception for one block is logged and the loop moves on to the next.
                    try
                    {
                        // clean illegal filename
                        blkName = System.IO.Path.GetInvalidFileNameChars().Aggregate(blkName,
                                        (current, c) =>
                                        current.Replace(c.ToString(), "_"));

                        string sFileName = System.IO.Path.Combine(sFol, blkName + ".dwg");

                        // An existing file is never overwritten; two blocks whose names clean to
                        // the same text, such as A:B and A?B, produce one file and the second is
                        // skipped.
                        if (System.IO.File.Exists(sFileName))
                        {
                            Utils.WriteMessage("\nSkipping " + blkName + ": File already exists.");
                            continue;
                        }

                        // new Database(true, true) gives an empty drawing with default tables,
                        // which receives a copy of just this one block table record.
                        using (Database acDbNew = new Database(true, true))
                        {
                            IdMapping acIdMap = new IdMapping();
                            ObjectIdCollection acObjIdColl = new ObjectIdCollection { blockId };

                            // WblockCloneObjects copies the definition and what it references into
                            // the new database's block table; Replace lets the copies overwrite
                            // same-named records already there.
                            acCurDb.WblockCloneObjects(acObjIdColl, acDbNew.BlockTableId,
                                                       acIdMap, DuplicateRecordCloning.Replace, false);
                            acDbNew.SaveAs(sFileName, DwgVersion.Newest);

                            exportedCnt++;
                            Utils.WriteMessage("Exported block: " + blkName + " to " + sFileName);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Utils.WriteMessage("Error exporting " + blkName + ": " + ex.Message);
                    }
                }

                acTrans.Commit();
                // The count includes only files actually saved, not skipped or failed blocks.
                Utils.WriteMessage($"Successfully exported {exportedCnt} block definitions.");
            }
        }

        /// <summary>
        /// Entry for callers that already hold the structure ids; otherwise it matches TestWindow,
        /// including the dialog shown by Run.
        /// </summary>
        public static void RunPrecastBarrelsWithWindow(List<ObjectId> structureObjIds, string apiLicense)
        {
            ReportConverter.IsMetric = (CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Metric);

            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            var structInfos = Run(structureObjIds, apiLicense);
            if (structInfos.Any() is false)
                return;

            //Write report
            var tmpReportPath = ReportConverter.GetRandomTempHtmlPath();
            WriteReportHTML(tmpReportPath, structInfos);

            //Show report
            var pStartInfo = new ProcessStartInfo() { FileName = tmpReportPath, UseShellExecute = true };
            Process.Start(pStartInfo);
        }

        public static List<StructureInformation> Run(List<ObjectId> structureObjIds, string apiLicense)
        {
            ReportConverter.IsMetric = (CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Metric);

            // The view model starts with no saved settings; its values are read only after the
            // modal window closes.
            var vm = new VmPrecastBarrels(null);
            var window = new PrecastBarrelsWindow(vm);
            Application.ShowModalWindow(window);

            // DialogResult is a nullable bool, so closing the window without OK (false or null)
            // gives an empty list that callers treat as a cancel.
            if (window.DialogResult != true) { return new List<StructureInformation>(); }
            // A missing top or bottom size becomes 0, and only middle sizes marked IsSelected are
            // passed on.
            return Run(structureObjIds,
                vm.TopBarrelSize?.HeightMMorInch ?? 0,
                vm.BottomBarrelSize?.HeightMMorInch ?? 0,
                vm.MiddleBarrelSizes.Where(x => x.IsSelected).Select(x => x.HeightMMorInch).ToList(),
                vm.Tolerance);
        }

        public static List<StructureInformation> Run(List<ObjectId> structureObjIds,
            double topBarrelSize,
            double bottomBarrelSize,
            List<double> middleBarrelSizes,
            double tolerance)
        {
            ReportConverter.IsMetric = (CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Metric);

            Tolerance = tolerance;
            // The transaction stays open until ToList has built every StructureInformation, since
            // each constructor opens its structure with GetObject; a lazy Select returned without
            // ToList would read after the transaction is disposed.
            using (Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                Tolerance = tolerance;
                return structureObjIds.Select(x => new StructureInformation(middleBarrelSizes, x, topBarrelSize, bottomBarrelSize, tolerance)).ToList();
            }
        }

        /// <summary>
        /// The thread culture is swapped for a fresh CultureInfo of the same name while the report
        /// is written, then restored; number formatting in the report follows that culture.
        /// </summary>
        private static void WriteReportHTML(string fileName, List<StructureInformation> structInfos)
        {
            //Current culture
            var currCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            var newCulture = new System.Globalization.CultureInfo(currCulture.Name);
            System.Threading.Thread.CurrentThread.CurrentCulture = newCulture;

            var oHtmlWriter = new ReportWriter(fileName);
            oHtmlWriter.HtmlBegin();

            oHtmlWriter.RenderH("Structure Report", 1, "center");
            oHtmlWriter.BodyBegin();
            oHtmlWriter.RenderDateInfo();
            AppendReportHTML(oHtmlWriter, structInfos);
            oHtmlWriter.BodyEnd();
            oHtmlWriter.HtmlEnd();

            System.Threading.Thread.CurrentThread.CurrentCulture = currCulture;
        }

        private static void AppendReportHTML(ReportWriter oHtmlWriter, List<StructureInformation> structInfos)
        {
            oHtmlWriter.RenderHr();
            oHtmlWriter.RenderBr();
            oHtmlWriter.TableBegin("1", "100%");

            //Header
            oHtmlWriter.TrBegin();
            // Six header columns; the summary row and each structure row below also fill exactly
            // six cells in this order.
            oHtmlWriter.RenderTd("Structure Name", true, ReportWriter.HtmlAlign.left);
            oHtmlWriter.RenderTd("Elevation Difference", true, ReportWriter.HtmlAlign.left);
            oHtmlWriter.RenderTd("Bottom Barrel Size", true, ReportWriter.HtmlAlign.left);
            oHtmlWriter.RenderTd("Top Barrel Size", true, ReportWriter.HtmlAlign.left);
            oHtmlWriter.RenderTd("Middle Barrel Sizes", true, ReportWriter.HtmlAlign.left);
            oHtmlWriter.RenderTd("Tolerance", true, ReportWriter.HtmlAlign.left);
            oHtmlWriter.TrEnd();

            //Summary
            oHtmlWriter.TrBegin();
            oHtmlWriter.RenderTd("&nbsp", false, ReportWriter.HtmlAlign.left);
            oHtmlWriter.RenderTd("Total", false, ReportWriter.HtmlAlign.left);
            // Summary cells count structures with a nonzero bottom or top barrel, so Null,
            // InletOutlet and invalid structures, whose sizes stay 0, are left out.
            oHtmlWriter.RenderTd(structInfos.Where(x => x.BottomBarrelSize > 0).Count().ToString(), false, ReportWriter.HtmlAlign.left);
            oHtmlWriter.RenderTd(structInfos.Where(x => x.TopBarrelSize > 0).Count().ToString(), false, ReportWriter.HtmlAlign.left);

            // Middle barrels from all structures are totalled per size in ascending order: one
            // structure with 2 of 48 in and another with 1 of 48 in and 1 of 6 in give "1 pieces
            // of 6 in<BR>3 pieces of 48 in<BR>".
            var summaryTmp = structInfos
                .SelectMany(x => x.Barrels.Where(r => r.Count > 0))
                .GroupBy(x => x.HeightMMorInch)
                .OrderBy(x => x.Key)
                .Select(x => x.Sum(r => r.Count).ToString() + " pieces of " + x.Key.ToString() + (ReportConverter.IsMetric ? " mm" : " in") + "<BR>");

            var summary = string.Join("", summaryTmp);
            oHtmlWriter.RenderTd(summary, false, ReportWriter.HtmlAlign.left);
            oHtmlWriter.RenderTd("&nbsp", false, ReportWriter.HtmlAlign.left);
            oHtmlWriter.TrEnd();

            foreach (var strInfo in structInfos)
            {
                oHtmlWriter.TrBegin();
                oHtmlWriter.RenderTd(strInfo.Name, false, ReportWriter.HtmlAlign.left);
                // Metric drawings show three decimals and imperial ones two.
                oHtmlWriter.RenderTd(strInfo.ElevDiff.ToString(ReportConverter.IsMetric ? "0.000" : "0.00"), false, ReportWriter.HtmlAlign.left);
                oHtmlWriter.RenderTd(strInfo.BottomBarrelSizeMMorInch.ToString(ReportConverter.IsMetric ? "0.000 mm" : "0.00 in"), false, ReportWriter.HtmlAlign.left);
                oHtmlWriter.RenderTd(strInfo.TopBarrelSizeMMorInch.ToString(ReportConverter.IsMetric ? "0.000 mm" : "0.00 in"), false, ReportWriter.HtmlAlign.left);

                oHtmlWriter.RenderTd(GetMiddleBarrelNumbers(strInfo), false, ReportWriter.HtmlAlign.left);
                // The last column, headed Tolerance, shows the leftover Remainder with an explicit
                // sign: +0.00 when the barrels fill the height exactly, a negative value when they
                // exceed it.
                oHtmlWriter.RenderTd(strInfo.Remainder.ToString("+0.00;-0.00"), false, ReportWriter.HtmlAlign.left);
                oHtmlWriter.TrEnd();
            }
            oHtmlWriter.TableEnd();
            oHtmlWriter.RenderBr();
        }

        private static string GetMiddleBarrelNumbers(StructureInformation strInfo)
        {
            // Lists only used sizes, in the order of Barrels, which StructureInformation sorts
            // from largest to smallest.
            var result = string.Join("", strInfo.Barrels.Where(x => x.Count > 0).Select(x => x.Count.ToString() + " pieces of " + x.HeightMMorInch.ToString() + (ReportConverter.IsMetric ? " mm" : " in") + "<BR>"));
            // "&nbsp" keeps the table cell from collapsing when no middle barrel is used.
            if (string.IsNullOrEmpty(result)) return "&nbsp";
            return result;
        }
    }
}
