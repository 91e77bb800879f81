// Stand-in for the CAD host's internal utilities (Autodesk.AutoCAD.Internal.Utils): selection and zoom act on the active editor; the console host has no graphics to flush.
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.Internal
{
    public static class Utils
    {
        public static void SelectObjects(ObjectId[] selection) => Application.DocumentManager.MdiActiveDocument.Editor.SetImpliedSelection(selection);

        // Zooms to the selected objects' extents.
        public static void ZoomObjects(bool onlySelected)
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var ents = ed.ImpliedSelection.Select(id => id.Object).OfType<Entity>().ToList();
            if (ents.Count == 0) return;
            var ext = ents[0].GeometricExtents;
            foreach (var e in ents.Skip(1)) { ext.AddPoint(e.GeometricExtents.MinPoint); ext.AddPoint(e.GeometricExtents.MaxPoint); }
            ed.Zoom(ext);
        }

        public static void FlushGraphics() { }
    }
}
