// Stand-in for the CAD host's transient graphics API (Autodesk.AutoCAD.GraphicsInterface): temporary markers, kept in a list (no screen here).
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public enum TransientDrawingMode { DirectShortTerm = 0 }

    public class TransientManager : RXObject
    {
        readonly List<Drawable> shown = new List<Drawable>();
        public static TransientManager CurrentTransientManager { get; } = new TransientManager();
        public bool AddTransient(Drawable drawable, TransientDrawingMode mode, int subDrawingMode, IntegerCollection viewportNumbers)
        {
            if (shown.Contains(drawable)) return false;
            shown.Add(drawable); return true;
        }
        public bool EraseTransient(Drawable drawable, IntegerCollection viewportNumbers) => shown.Remove(drawable);
    }
}
