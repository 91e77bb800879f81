using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;

namespace PipeNetworkToolsCore.Classes
{
    public static class Civil3D
    {
        /// <summary>
        /// Ids of the gravity pipe networks of the active civil document.
        /// </summary>
        public static ObjectIdCollection PipeNetworks()
        {
            return CivilApplication.ActiveDocument.GetPipeNetworkIds();
        }
    }
}
