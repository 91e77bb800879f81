/*
 * Returns the dynamic properties of a block definition as view models for a block settings screen.
 * A non-dynamic block gives an empty list. Otherwise a temporary reference to the definition is
 * built only to read its dynamic property collection, and each property becomes a VmDynamic under
 * the given parent.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using PipeNetworkStructureReport.StructureReport.UI.ViewModels.Blocks;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;

namespace PipeNetworkStructureReport.Extensions
{
  public static class BlockTableRecordExtensions
  {
    public static List<VmDynamic> GetDynamics(this BlockTableRecord blkTblRec, BaseViewModel<Pipe_Network_Structure_Report_Settings.SettingsSRBlock> parent)
    {
      if (!blkTblRec.IsDynamicBlock)
      {
        return new List<VmDynamic>();
      }

      // The reference is placed at the origin and never added to the database. The transaction is
      // disposed without a commit, so nothing is written back.
      using (HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
      using (var blkRef = new BlockReference(default(Point3d), blkTblRec.ObjectId))
      {
        return blkRef.DynamicBlockReferencePropertyCollection
          .Cast<DynamicBlockReferenceProperty>()
          .Select(x => new VmDynamic(parent, x))
          .ToList();
      }
    }
  }
}
