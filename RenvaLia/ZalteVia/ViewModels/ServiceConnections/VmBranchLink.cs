/*
 * Holds one link of a branch as bindable state: its curve geometry (length, bulge, midpoint, both
 * end locations and their parameters), the drawing ids of its curve and pipe, the node at each end
 * and the conflicts found on it. Length, Bulge, MidPoint, LocationA, LocationB, NodeA and NodeB
 * raise change notifications through SetProperty. The ids, GUIDs and ParamA/ParamB are plain
 * auto-properties, so changing them does not update bound views.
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
    public class VmBranchLink : BaseViewModel
    {
        public Guid Id { get; set; }
        public Guid GraphId { get; set; }
        public Guid BranchId { get; set; }
        public double Length { get { return _length; } set { SetProperty(ref _length, value); } }
        public IAcadObjectId CurveObjId { get; set; }
        public double Bulge { get { return _bulge; } set { SetProperty(ref _bulge, value); } }
        public VmPoint2d MidPoint { get { return _midPoint; } set { SetProperty(ref _midPoint, value); } }
        public VmPoint2d LocationA { get { return _locationA; } set { SetProperty(ref _locationA, value); } }
        public VmPoint2d LocationB { get { return _locationB; } set { SetProperty(ref _locationB, value); } }
        public double ParamA { get; set; }
        public double ParamB { get; set; }
        public IAcadObjectId PipeObjId { get; set; }
        public VmBranchNode NodeA { get { return _nodeA; } set { SetProperty(ref _nodeA, value); } }
        public VmBranchNode NodeB { get { return _nodeB; } set { SetProperty(ref _nodeB, value); } }
        public ObservableCollection<VmConflict> Conflicts { get; set; }

        private double _length;
        private double _bulge;
        private VmPoint2d _midPoint;
        private VmPoint2d _locationA;
        private VmPoint2d _locationB;
        private VmBranchNode _nodeA;
        private VmBranchNode _nodeB;
        /// <summary>
        /// Conflicts is created empty here, so a new link never starts with a null collection.
        /// </summary>
        public VmBranchLink() : base(Icons.Name)
        {
            Conflicts = new ObservableCollection<VmConflict>();
        }
    }
}
