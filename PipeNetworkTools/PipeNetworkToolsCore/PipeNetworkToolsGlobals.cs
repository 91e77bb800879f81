using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace PipeNetworkToolsCore
{
    /// <summary>
    /// Session-wide values shared by the commands: the last selection set, the network picked,
    /// the last structure drop, the profile parts picked and the cursor point.
    /// </summary>
    public static class PipeNetworkToolsGlobals
    {
        public static SelectionSet acSSet;
        public static ObjectId selNetworkId = ObjectId.Null;
        public static double lastSetElevAdj;
        public static ObjectIdCollection profPartIdColl = new ObjectIdCollection();
        public static Point3d m_cursorPos = Point3d.Origin;

        /// <summary>
        /// While attached, every cursor point the editor computes is kept in m_cursorPos.
        /// </summary>
        public static void StartPointMonitor(Editor ed)
        {
            ed.PointMonitor += OnPointMonitor;
        }

        public static void StopPointMonitor(Editor ed)
        {
            ed.PointMonitor -= OnPointMonitor;
        }

        static void OnPointMonitor(object sender, PointMonitorEventArgs e)
        {
            m_cursorPos = e.Context.ComputedPoint;
        }
    }
}
