/*
 * Holds one node of a service-connection graph: its 3D location, the structure drawn there and its
 * name, elevation values, and the links that meet at it. Every property is a plain auto-property,
 * so changes raise no notification to bound views.
 */
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ZalteVia.Preview;
using ZalteVia.ViewModels.Linking;
using System;
using System.Collections.ObjectModel;

namespace ZalteVia.ViewModels.ServiceConnections
{
    public class VmBranchNode : BaseViewModel
    {
        public Guid Id { get; set; }
        public VmPoint3d Location { get; set; }
        public IAcadObjectId StructureObjId { get; set; }
        public string StructureName { get; set; }


        //Location
        public double SurfaceElevation { get; set; }
        public double StructureElevationDrop { get; set; }
        public double PipeCenterlineElevation { get; set; }
        public bool IsVertex { get; set; }
        public ObservableCollection<VmBranchLink> Links { get; set; }

        public bool HasBeenAdjustedForMainNode { get; set; }
        public VmPoint2d OriginalSourceLocation { get; set; }
        /// <summary>
        /// Links starts empty rather than null.
        /// </summary>
        public VmBranchNode() : base(Icons.Name)
        {
            Links = new ObservableCollection<VmBranchLink>();
        }
    }
}
