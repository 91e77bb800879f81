/*
 * Holds a graph of branch nodes and branches for one custom service connection, with an optional
 * main-node id and a conflict list. It is a plain class, so it raises no change notifications. The
 * constructor creates Graph and Branches, while Conflicts stays null until a caller assigns it.
 */
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ZalteVia.ViewModels.Linking;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZalteVia.ViewModels.ServiceConnections
{
    public class VmCustomPartGraph
    {
        public VmServiceConnectionCustom Parent { get; set; }
        public Guid Id { get; set; }
        
        public Guid? MainNodeId { get; set; }

        public ObservableCollection<VmBranchNode> Graph { get; set; }
        public ObservableCollection<VmBranch> Branches { get; set; }
        public List<VmConflict> Conflicts { get; set; }

        public VmCustomPartGraph(VmServiceConnectionCustom parent)
        {
            Parent = parent;
            Graph = new ObservableCollection<VmBranchNode>();
            Branches = new ObservableCollection<VmBranch>();
        }
    }
}
