// Stand-in for the CAD host's sheet-set library (ACSMCOMPONENTS24Lib): the types that the plug-in's own interop file
// (015 ACSMCOMPONENTS24Lib/AcSmComponents.cs) names but does not declare. They extend that file's interfaces, so this file is
// compiled with it into the structure-report assembly, not into CadHost. The console host has no sheet sets.
using System.Collections.Generic;

namespace ACSMCOMPONENTS24Lib
{
    public interface IAcSmComponent : IAcSmPersist { }
    public interface AcSmDatabase : IAcSmDatabase { }
    public interface AcSmSheetSet : IAcSmSheetSet { }
    public interface AcSmSubset : IAcSmSubset { }
    public interface AcSmSheet : IAcSmComponent
    {
        void SetTitle(string title);
        void SetNumber(string number);
    }
    public interface AcSmSheetSelSets { }
    public enum AcSmEvent { }
    public enum AcSmLockStatus { }

    /// The drawing file and layout a new sheet is made from.
    public class AcSmAcDbLayoutReference
    {
        string fileName, name;
        public void SetFileName(string fileName) { this.fileName = fileName; }
        public void SetName(string name) { this.name = name; }
    }

    /// The sheet set manager: it lists the sheet set files open in the host; the console host opens none.
    public class AcSmSheetSetMgr
    {
        internal static readonly List<AcSmDatabase> OpenDatabases = new List<AcSmDatabase>();

        public IAcSmEnumDatabase GetDatabaseEnumerator() => new DatabaseEnumerator();

        private class DatabaseEnumerator : IAcSmEnumDatabase
        {
            private int next;
            public AcSmDatabase Next() => next < OpenDatabases.Count ? OpenDatabases[next++] : null;
            public void Reset() { next = 0; }
        }
    }
}
