/*
 * Pairs a branch node and a part within one custom service connection. The constructor stores the
 * owning connection and gives the part its own pipe graph tied to that same connection, so
 * PipeGraph is set on construction.
 */
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ZalteVia.ViewModels.Linking;
using ZalteVia.ViewModels.Settings.Templates;
using System;

namespace ZalteVia.ViewModels.ServiceConnections
{
    public class VmCustomPart : BaseViewModel
    {
        public VmServiceConnectionCustom Parent { get; set; }
        public Guid Id { get; set; }
        public Guid PartId { get; set; }
        public VmBranchNode Node { get; set; }
        public VmPart Part { get; set; }
        public VmCustomPartGraph PipeGraph { get; set; }

        public VmCustomPart(VmServiceConnectionCustom parent) : base(Icons.Name)
        {
            Parent = parent;
            PipeGraph = new VmCustomPartGraph(parent);
        }
    }
}
