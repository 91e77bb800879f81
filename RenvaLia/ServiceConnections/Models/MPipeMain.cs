/*
 * Stores a main pipe's centreline elevation, size, wall thickness and name, and refers to the pipe
 * and its network by handle strings rather than object ids. Building from a VmPipeMain reads each
 * ObjectId's Handle. ToVmPipeMain turns the handles back into ids with ToObjectId and wraps them
 * in ObjectIdAdapter.
 */
#region Using Directives

using Autodesk.AutoCAD.DatabaseServices;

using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using RenvaLia.Extensions;
using ZalteVia.ViewModels.Linking;

#endregion

namespace RenvaLia.ServiceConnections.Models
{
    public class MPipeMain
    {
        public double ElevationCenterline { get; set; }
        public string PipeHandle { get; set; }
        public double DiameterOrHeight { get; set; }
        public double Width { get; set; }
        public double WallThickness { get; set; }
        public string NetworkHandle { get; set; }
        public string Name { get; set; }

        public MPipeMain()
        {
        }

        public MPipeMain(VmPipeMain vmPipeMain)
        {
            ElevationCenterline = vmPipeMain.ElevationCenterline;
            // Only the handle string is kept; the ObjectId itself is not stored.
            PipeHandle = vmPipeMain.PipeObjectId.Handle;
            NetworkHandle = vmPipeMain.NetworkObjectId.Handle;
            DiameterOrHeight = vmPipeMain.DiameterOrHeight;
            Width = vmPipeMain.Width;
            WallThickness = vmPipeMain.WallThickness;
            Name = vmPipeMain.Name;
        }

        /// <summary>
        /// Both handles go through ToObjectId, so PipeHandle and NetworkHandle must be set before
        /// calling this, for example after the VmPipeMain constructor.
        /// </summary>
        public VmPipeMain ToVmPipeMain()
        {
            return new VmPipeMain
            {
                ElevationCenterline = ElevationCenterline,
                PipeObjectId = new ObjectIdAdapter(PipeHandle.ToObjectId()),
                NetworkObjectId = new ObjectIdAdapter(NetworkHandle.ToObjectId()),
                DiameterOrHeight = DiameterOrHeight,
                Width = Width,
                WallThickness = WallThickness,
                Name = Name
            };
        }
    }
}
