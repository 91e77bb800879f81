/*
 * Snapshots a custom part as plain data, built from either a view-model VmCustomPart or a linking
 * CustomPart, and turns it back into a VmCustomPart. Each constructor copies the ids, part name
 * and type. It hands a fresh processed-links dictionary to MBranchNode, so whatever that
 * constructor collects stays scoped to this one node. ToVmCustomPart does not store the part
 * itself; it looks the part up again by PartId in the parent's template.
 */
#region Using Directives

using ZalteVia.ViewModels.ServiceConnections;
using ZalteVia.ViewModels.Settings.Templates;

using SCSettings.Enums;

using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace RenvaLia.ServiceConnections.Models
{
    public class MCustomPart
    {
        public Guid Id { get; set; }
        public MBranchNode Node { get; set; }
        public Guid PartId { get; set; }
        public string PartName { get; set; }
        public ServiceConnectionPartType PartType { get; set; }
        public MCustomPartGraph PipeGraph { get; set; }


        public MCustomPart()
        {
        }

        public MCustomPart(VmCustomPart vmCustomPart, Guid templateId, string templateName)
        {
            Id = vmCustomPart.Id;
            PartId = vmCustomPart.PartId;

            var mBranchLinksProcessed = new Dictionary<Guid, MBranchLink>();
            Node = vmCustomPart.Node is null ? null : new MBranchNode(vmCustomPart.Node, mBranchLinksProcessed);

            // With no Part, construction stops here: Id, PartId and Node are set, PartName stays
            // null, PartType stays default and PipeGraph stays null.
            if (vmCustomPart.Part is null )
                return;

            PartName = vmCustomPart.Part.Name;
            PartType = vmCustomPart.Part.PartType;
            PipeGraph = vmCustomPart?.PipeGraph != null ? new MCustomPartGraph(vmCustomPart.PipeGraph) : null;

        }


        /// <summary>
        /// Unlike the view-model constructor, this reads customPart.Part with no null check, so
        /// Part must be set. The template id and name are passed on to the graph.
        /// </summary>
        public MCustomPart(Linking.CustomPart customPart, Guid templateId, string templateName)
        {
            Id = customPart.Id;
            PartId = customPart.PartId;
            var mBranchLinksProcessed = new Dictionary<Guid, MBranchLink>();
            Node = customPart.Node == null ? null : new MBranchNode(customPart.Node, mBranchLinksProcessed);
            PartName = customPart.Part.Name;
            PartType = customPart.Part.PartType;
            PipeGraph = customPart.PipeGraph != null ? new MCustomPartGraph(customPart.PipeGraph, templateId, templateName) : null;

        }




        /// <summary>
        /// Part is found by matching PartId against the parts of the parent's template. It is null
        /// when the parent is null, when the template is not a VmTemplateCustom, or when no part
        /// has that id.
        /// </summary>
        public VmCustomPart ToVmCustomPart(VmServiceConnectionCustom vmServConnCustom)
        {
            return new VmCustomPart(vmServConnCustom)
            { 
                Id = Id,
                PartId = PartId,
                Node = Node?.CustomPartNodeToVmBranchNode(),
                Part = (vmServConnCustom?.Template as VmTemplateCustom)?.Parts?.Where(p => p.Id == PartId)?.FirstOrDefault(),
                PipeGraph = PipeGraph?.ToVmCustomPartGraph(vmServConnCustom)

            };
        }
 
    }
}
