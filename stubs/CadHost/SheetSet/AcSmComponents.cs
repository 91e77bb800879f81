// Stand-in for the CAD host's sheet-set library (ACSMCOMPONENTS24Lib): the types that the plug-in's own interop file
// (015 ACSMCOMPONENTS24Lib/AcSmComponents.cs) names but does not declare. They extend that file's interfaces, so this file is
// compiled with it into the structure-report assembly, not into CadHost. The console host has no sheet sets.
namespace ACSMCOMPONENTS24Lib
{
    public interface IAcSmComponent : IAcSmPersist { }
    public interface AcSmDatabase : IAcSmDatabase { }
    public interface AcSmSheetSet : IAcSmSheetSet { }
    public interface AcSmSubset : IAcSmSubset { }
    public interface AcSmSheet : IAcSmComponent { }
    public interface AcSmSheetSelSets { }
    public interface AcSmAcDbLayoutReference { }
    public enum AcSmEvent { }
    public enum AcSmLockStatus { }
}
