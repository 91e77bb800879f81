using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace PipeNetworkTools
{
    /// <summary>
    /// Transient markers of the point previews. They are only shown on screen and never become
    /// part of the drawing; their size follows the height of the current view.
    /// </summary>
    public static class GraphicUtils
    {
        private static readonly List<Entity> crossMarks = new List<Entity>();

        private static readonly List<Entity> circleMarks = new List<Entity>();

        /// <summary>
        /// Replaces the cross marker by one at the point, with the text at its upper right arm.
        /// </summary>
        public static void DrawNewCrossMarker(Document doc, Point3d point, string text, int colorIndex)
        {
            ClearCrossMarks();
            double size = MarkerSize(doc);
            Vector3d arm = new Vector3d(size, size, 0);
            Vector3d otherArm = new Vector3d(size, -size, 0);
            crossMarks.Add(new Line(point - arm, point + arm));
            crossMarks.Add(new Line(point - otherArm, point + otherArm));
            crossMarks.Add(new MText { Location = point + arm, TextHeight = size, Contents = text ?? "" });
            Show(crossMarks, colorIndex);
        }

        /// <summary>
        /// Replaces the circle markers by one circle at each point.
        /// </summary>
        public static void DrawNewMultiCircleMarker(Document doc, Point3dCollection points)
        {
            ClearCircleMarks();
            foreach (Point3d point in points)
            {
                circleMarks.Add(new Circle(point, Vector3d.ZAxis, MarkerSize(doc)));
            }
            Show(circleMarks, 1);
        }

        public static void ClearCrossMarks()
        {
            Clear(crossMarks);
        }

        public static void ClearCircleMarks()
        {
            Clear(circleMarks);
        }

        private static double MarkerSize(Document doc)
        {
            return doc.Editor.GetCurrentView().Height / 50;
        }

        private static void Show(List<Entity> marks, int colorIndex)
        {
            foreach (Entity mark in marks)
            {
                mark.ColorIndex = colorIndex;
                TransientManager.CurrentTransientManager.AddTransient(mark, TransientDrawingMode.DirectShortTerm, 128, new IntegerCollection());
            }
        }

        private static void Clear(List<Entity> marks)
        {
            foreach (Entity mark in marks)
            {
                TransientManager.CurrentTransientManager.EraseTransient(mark, new IntegerCollection());
                mark.Dispose();
            }
            marks.Clear();
        }
    }
}
