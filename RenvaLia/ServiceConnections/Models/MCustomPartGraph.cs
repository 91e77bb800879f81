/*
 * Holds a custom part's pipe graph as flat lists of branch nodes, branch links and branches. It is
 * built from a view-model graph or a linking ServiceConnectionGraph and converted back to a
 * VmCustomPartGraph. When building, one dictionary is shared by every MBranchNode constructor, and
 * BranchLinks is taken from its values only after all nodes exist. When converting back, node and
 * branch conversion share processed-node and processed-link collections. Because object
 * initializer assignments run in order, Graph is filled before Branches reads those collections.
 */
#region Using Directives

using RenvaLia.ServiceConnections.Linking;
using ZalteVia.ViewModels.Linking;
using ZalteVia.ViewModels.ServiceConnections;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

#endregion

namespace RenvaLia.ServiceConnections.Models
{
    public class MCustomPartGraph
    {
        public Guid Id { get; set; }
        public Guid? MainNodeId { get; set; }

        public List<MBranchNode> BranchNodes { get; set; }
        public List<MBranchLink> BranchLinks { get; set; }
        public List<MBranch> Branches { get; set; }


        /// <summary>
        /// A new graph gets a random Id, a null MainNodeId and empty lists, so the lists are never
        /// null.
        /// </summary>
        public MCustomPartGraph()
        {
            Id = Guid.NewGuid();
            BranchNodes = new List<MBranchNode>();
            BranchLinks = new List<MBranchLink>();
            Branches = new List<MBranch>();
        }

        public MCustomPartGraph(VmCustomPartGraph vmCustomPartGraph)
        {
            Id = vmCustomPartGraph.Id;
            MainNodeId = vmCustomPartGraph.MainNodeId;
            var mBranchLinksProcessed = new Dictionary<Guid, MBranchLink>();
            BranchNodes = vmCustomPartGraph.Graph.Select(x => new MBranchNode(x, mBranchLinksProcessed)).ToList();
            // This runs after the ToList above has forced every node constructor, so the
            // dictionary already holds every link those constructors added. Each Guid key appears
            // once.
            BranchLinks = mBranchLinksProcessed.Values.ToList();
            // The parent and its template must be set; a null one throws.
            Branches = vmCustomPartGraph.Branches.Select(
                x => new MBranch(x, 
                vmCustomPartGraph.Parent.Template.Id,
                vmCustomPartGraph.Parent.Template.Name)).ToList();

        }


        /// <summary>
        /// Id and MainNodeId are copied from the linking graph.
        /// </summary>
        public MCustomPartGraph(ServiceConnectionGraph graph, Guid templateId, string templateName)
        {
            Id = graph.Id;
            MainNodeId = graph.MainNodeId;
            var mBranchLinksProcessed = new Dictionary<Guid, MBranchLink>();
            BranchNodes = graph.Graph.Select(n => new MBranchNode(n, mBranchLinksProcessed)).ToList();
            BranchLinks = mBranchLinksProcessed.Values.ToList();
            // The template id and name are passed to each branch as given. The view-model
            // constructor reads them from Parent.Template instead.
            Branches = graph.Branches.Select(x => new MBranch(x, templateId, templateName)).ToList();
        }



        /// <summary>
        /// Graph must stay before Branches in the initializer, because branch conversion reuses the
        /// nodes and links that node conversion recorded in the two dictionaries. Conflicts is one
        /// flat list gathered from all branches, in branch order.
        /// </summary>
        public VmCustomPartGraph ToVmCustomPartGraph(VmServiceConnectionCustom parent)
        {
            var processedVmBranchNodes = new Dictionary<Guid, VmBranchNode>();
            var processedVmBranchLinks = new Dictionary<Guid, VmBranchLink>();

            return new VmCustomPartGraph(parent) {
                Id = Id,
                MainNodeId = MainNodeId,
                Graph = new ObservableCollection<VmBranchNode>(BranchNodes.Select(x => x.ToVmBranchNode(BranchNodes, BranchLinks, processedVmBranchNodes, processedVmBranchLinks))),
                Branches = new ObservableCollection<VmBranch>(Branches.Select(x => x.ToVmBranch(parent, processedVmBranchNodes, processedVmBranchLinks))),
                Conflicts = Branches.SelectMany(b => b.Conflicts.Select(c => c.ToVmConflict())).ToList()

            };
        }

        /// <summary>
        /// Converts straight from a linking graph without building an MCustomPartGraph first.
        /// Processed nodes are kept in a List rather than a dictionary. Parent is passed to the
        /// constructor and also assigned explicitly.
        /// </summary>
        public static VmCustomPartGraph ToVmCustomPartGraph(VmServiceConnectionCustom parent, ServiceConnectionGraph pipeGraph)
        {
            var processedVmBranchNodes = new List<VmBranchNode>();
            var processedVmBranchLinks = new Dictionary<Guid, VmBranchLink>();

            return new VmCustomPartGraph(parent) {
                Id = pipeGraph.Id,
                MainNodeId = pipeGraph.MainNodeId,
                Graph = new ObservableCollection<VmBranchNode>(pipeGraph.Graph.Select(x => x.ToVmBranchNode(processedVmBranchNodes, processedVmBranchLinks))),
                Branches = new ObservableCollection<VmBranch>(pipeGraph.Branches.Select(x => x.ToVmBranch(processedVmBranchNodes, processedVmBranchLinks, parent))),
                Parent = parent,
                Conflicts = pipeGraph.Branches.SelectMany(b => b.Conflicts.Select(c => c.ToVmConflict())).ToList()
            };

        }
    }
}
