using ACSMCOMPONENTS24Lib;
using PipeNetworkStructureReport.StructureReport.UI.ViewModels;
using System.Collections.Generic;

namespace PipeNetworkStructureReport.StructureReport
{
    /// <summary>
    /// Lists the sheet sets open in the sheet set manager and adds report layouts to them as sheets.
    /// </summary>
    public class SheetSet
    {
        public static List<VmSheetSet> GetSheetSets(VmSheetSets parent)
        {
            var sheetSets = new List<VmSheetSet>();
            IAcSmEnumDatabase dbEnum = new AcSmSheetSetMgr().GetDatabaseEnumerator();
            AcSmDatabase db;
            while ((db = dbEnum.Next()) != null)
                sheetSets.Add(new VmSheetSet(parent, db, null));
            return sheetSets;
        }

        /// <summary>
        /// Adds the layout layoutName of the drawing fileName as a sheet to subSet, or to the sheet
        /// set itself when subSet is null. The database stays locked if this throws; the caller
        /// unlocks it.
        /// </summary>
        public void AddSheet(IAcSmSubset subSet, string layoutName, string title, string number, AcSmDatabase db, string fileName)
        {
            db.LockDb(db);
            var layoutRef = new AcSmAcDbLayoutReference();
            layoutRef.SetFileName(fileName);
            layoutRef.SetName(layoutName);
            IAcSmSubset owner = subSet ?? db.GetSheetSet();
            AcSmSheet sheet = owner.ImportSheet(layoutRef);
            sheet.SetTitle(title);
            sheet.SetNumber(number);
            owner.InsertComponent(sheet, null);
            db.UnlockDb(db, true);
        }
    }
}
