// Stand-in for the CAD host's prompt results (Autodesk.AutoCAD.EditorInput): status and the value the console host read.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// Lacks AutoCAD's Modeless and Other statuses.
    /// </summary>
    public enum PromptStatus
    {
        None = 5000,
        Error = -5001,
        Cancel = -5002,
        OK = 5100,
        Keyword = -5005
    }

    public class PromptResult
    {
        public PromptStatus Status { get; internal set; }

        public string StringResult { get; internal set; }
    }

    public class PromptPointResult : PromptResult
    {
        public Point3d Value { get; internal set; }
    }

    public class PromptDoubleResult : PromptResult
    {
        public double Value { get; internal set; }
    }

    public class PromptIntegerResult : PromptResult
    {
        public int Value { get; internal set; }
    }

    public class PromptEntityResult : PromptResult
    {
        public ObjectId ObjectId { get; internal set; }

        public Point3d PickedPoint { get; internal set; }
    }

    public class PromptSelectionResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) { Status = status; Value = value; }

        public PromptStatus Status { get; }

        public SelectionSet Value { get; }
    }

    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    public class PointMonitorEventArgs : System.EventArgs
    {
        internal PointMonitorEventArgs(Point3d point) { Context = new InputPointContext(point); }

        public InputPointContext Context { get; }
    }

    public class InputPointContext
    {
        internal InputPointContext(Point3d point) { ComputedPoint = point; }

        public Point3d ComputedPoint { get; }
    }
}
