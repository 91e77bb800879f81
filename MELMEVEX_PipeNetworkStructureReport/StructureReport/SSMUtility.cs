/*
 * Adds layouts of the active drawing as sheets of the sheet set held by a VmSheetSet view model.
 * AddLayoutsToSSM opens each layout, takes the drawing path from DrawingPath and passes both, with
 * the chosen subset, to SheetSet.AddSheet. Any exception unlocks the sheet set database and
 * returns false.
 */
using ACSMCOMPONENTS24Lib;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using PipeNetworkStructureReport.StructureReport.UI.ViewModels;
using PipeNetworkStructureReport.Utilities;
using System;
using System.Collections.Generic;

namespace PipeNetworkStructureReport.StructureReport
{
    static class SSMUtility
    {
        /// <summary>
        /// Returns false at once for a null view model; an id that does not open as a Layout is
        /// only reported and skipped.
        /// </summary>
        public static bool AddLayoutsToSSM(List<ObjectId> oLayoutObjIds, VmSheetSet ssModel)
        {
            if (ssModel == null)
            {
                return false;
            }
            AcSmDatabase pDb = ssModel.SS.GetDatabase();
            try
            {
                // Walks the ids from last to first, so the final id is added first.
                for (int i = oLayoutObjIds.Count - 1; i >= 0; i--)
                {
                    ObjectId lId = oLayoutObjIds[i];
                    Document pDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    Editor pEditor = pDocument.Editor;
                    Database pDatabase = pDocument.Database;
                    Autodesk.AutoCAD.DatabaseServices.TransactionManager pTransactionManager = pDatabase.TransactionManager;
                    // Each layout has its own transaction, committed only after AddSheet returns.
                    using (Transaction pTransaction = pTransactionManager.StartTransaction())
                    {
                        try
                        {
                            Layout pLayout = pTransaction.GetObject(lId, OpenMode.ForRead) as Layout;
                            if (pLayout == null)
                            {
                                Utils.WriteMessage("\nLayout not found to add to sheet set \n");
                                continue;
                            }

                            string sName = pLayout.LayoutName;

                            string filePath;
                            filePath = SSMUtility.DrawingPath();

                            SheetSet sheetSet = new SheetSet();
                            // A missing subset or one named "<Parent>" gives null, placing the
                            // sheet at the top level; otherwise the view model resolves the chosen
                            // subset.
                            IAcSmSubset pSubSet = ssModel.SubSet == null ? null : ssModel.SubSet.Name == "<Parent>" ? null : ssModel.GetSubSet(ssModel.SubSet);
                            // Layout "C-101" passes "C-101", "C-101ST" and "C-101" as the three
                            // text arguments.
                            sheetSet.AddSheet(pSubSet, sName, sName + "ST", sName, pDb, filePath);
                        }
                        catch (Exception ex2)
                        {
                            Utils.WriteMessage($"\nLayout not added to sheet set \n");
                            // One failed layout stops the whole run, leaving the remaining ids
                            // unadded.
                            pDb.UnlockDb(pDb, true);

                            return false;
                        }
                        pTransaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                pDb.UnlockDb(pDb, true);
                Utils.WriteErrorMessage(ex, "AddLayoutsToSSM");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resolves the active document's name to a full path through the host file search.
        /// </summary>
        private static string DrawingPath()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            HostApplicationServices pHostAppService = HostApplicationServices.Current;
            return pHostAppService.FindFile(acDoc.Name, acDoc.Database, FindFileHint.Default);
        }
    }
}
