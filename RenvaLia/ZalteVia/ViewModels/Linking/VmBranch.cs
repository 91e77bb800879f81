namespace ZalteVia.ViewModels.Linking
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using ObroTia.Abstractions.AutoCAD.DatabaseServices;

    using PipeNetworkTools.Graphics;

    using ZalteVia.ViewModels.ServiceConnections;

    /// <summary>
    /// Definition of the <see cref="VmBranch" />
    /// </summary>
    public class VmBranch : BaseViewModel
    {
        /// <summary>
        /// Gets or sets the Id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the Length
        /// </summary>
        public double Length { get; set; }

        /// <summary>
        /// Gets or sets the StartNode
        /// </summary>
        public VmBranchNode StartNode { get; set; }

        /// <summary>
        /// Gets or sets the CustomParts
        /// </summary>
        public ObservableCollection<VmCustomPart> CustomParts { get; set; }

        /// <summary>
        /// Gets or sets the StartCenterlinePipeElevation
        /// </summary>
        public double StartCenterlinePipeElevation { get; set; }

        /// <summary>
        /// Gets or sets the Links
        /// </summary>
        public ObservableCollection<VmBranchLink> Links { get; set; }

        /// <summary>
        /// Gets or sets the Conflicts
        /// </summary>
        public ObservableCollection<VmConflict> Conflicts { get; set; }

        /// <summary>
        /// Gets or sets the ProfileViewObjIds
        /// </summary>
        public HashSet<IAcadObjectId> ProfileViewObjIds { get; set; } = new HashSet<IAcadObjectId>();

        /// <summary>
        /// Initializes a new instance of the <see cref="VmBranch" /> class.
        /// </summary>
        public VmBranch()
            : base(Icons.Name)
        {
            // CustomParts and Links start empty and never null, but Conflicts is not created here
            // and stays null until assigned.
            CustomParts = new ObservableCollection<VmCustomPart>();
            // Links is filled by the caller; the connection view models read each link's
            // CurveObjId to decide what to highlight.
            Links = new ObservableCollection<VmBranchLink>();
        }
    }
}
