/*
 * Builds picker lists from an AutoCAD drawing. One method returns the drawing's own layers, sorted
 * by name. The other returns the paper-space layout tabs that already hold at least two viewports,
 * reporting each layout it rejects. Both open objects through ObjectId.GetObject, so the caller
 * must already have a transaction running.
 */
using System.Collections.Generic;
using System.Linq;
using PipeNetworkStructureReport.StructureReport.UI.ViewModels;
using PipeNetworkStructureReport.Utilities;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;
using Autodesk.AutoCAD.DatabaseServices;

namespace PipeNetworkStructureReport.Extensions
{
  public static class DatabaseExtensions
  {
    public static List<VmLayer> GetLayers(this Database db)
    {
      // A missing layer table gives an empty list. Names containing '|' are dropped, since AutoCAD
      // uses that separator for layers that come from external references.
      return !(db.LayerTableId.GetObject(OpenMode.ForRead) is LayerTable layerTable)
        ? new List<VmLayer>()
        : layerTable
          .Cast<ObjectId>()
          .Select(x => x.GetObject(OpenMode.ForRead) as LayerTableRecord)
          .OfType<LayerTableRecord>()
          .Where(x => !x.Name.Contains("|"))
          .Select(l => new VmLayer(l))
          .OrderBy(x => x.Name)
          .ToList();
    }

    public static List<VmLayoutTab> GetLayouts(this Database db, BaseViewModel parent)
    {
      if (!(db.LayoutDictionaryId.GetObject(OpenMode.ForRead) is DBDictionary layouts))
      {
        return new List<VmLayoutTab>();
      }

      // Viewports are grouped by owner, which is each layout's block table record. This lets each
      // layout look up its own viewports below.
      var layoutViewports = db.GetViewports(true).Cast<ObjectId>()
        .Select(x => x.GetObject(OpenMode.ForRead))
        .OfType<Viewport>()
        .GroupBy(x => x.OwnerId)
        .ToDictionary(g => g.Key, g => g.ToList());


      var ret = new List<VmLayoutTab>();
      foreach (DBDictionaryEntry entry in layouts)
      {
        // The Model tab is skipped whatever its case, so only paper-space layouts are offered.
        if (entry.Key.Equals("Model", System.StringComparison.OrdinalIgnoreCase))
        {
          continue;
        }

        if (!(entry.Value.GetObject(OpenMode.ForRead) is Layout layout))
        {
          continue;
        }

        // A layout with no viewport entry, or with only one, is not added. It is named in a report
        // message and the loop moves on to the next layout.
        if (!layoutViewports.TryGetValue(layout.BlockTableRecordId, out var viewports) || viewports.Count < 2)
        {
          ReportWriter.WriteMessage($"Unable use Layout \"{entry.Key}\"!\n" +
                                    "\tThis is usually an indication that the layout has not been initialized.\n" +
                                    "\tTo resolve this issue make the layout tab active before running the command.\n" +
                                    "\tAlso verify an existing viewport exists in the layout.");
          continue;
        }

        ret.Add(new VmLayoutTab(parent, entry.Key, entry.Value));
      }

      return ret.OrderBy(x => x.Name).ToList();
    }
  }
}
