/*
 * Stores a service connection as plain data, with drawing objects kept as handle strings, and
 * moves it between this form and the view-model form. The view-model constructor copies the
 * identity, main pipe, graph nodes, branches and conflicts, and each subclass supplies the reverse
 * conversion. Static helpers load a stored connection from the drawing by id, picking the concrete
 * type from the given connection type or probing each type in turn. GetExisingObjectIds lists the
 * drawing objects the connection already references.
 */
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Models;
using RenvaLia.Extensions;
using RenvaLia.Services;
using ZalteVia.ViewModels.ServiceConnections;
using ZalteVia.ViewModels.Settings;
using SCSettings.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenvaLia.ServiceConnections.Models
{
    /// <summary>
    /// Plain class, base of ServiceConnection Elevation, ServiceConnection Slope or ServiceConnection Custom
    /// </summary>
    public abstract class MServiceConnectionBase
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid? MainNodeId { get; set; }
        public MPipeMain PipeMain { get; set; }
        public List<MBranchNode> BranchNodes { get; set; }
        public List<MBranchLink> BranchLinks { get; set; }
        public List<MBranch> Branches { get; set; }
        public string LateralNetworkHandle { get; set; }
        public string SurfaceHandle { get; set; }
        public Guid? SettingId { get; set; }
        public Guid? RuleSetId { get; set; }
        public Guid? TemplateId { get; set; }
        public List<MConflict> Conflicts { get; set; }
        public MConflictParameters ConflictParams { get; set; }
        /// <summary>
        /// The parameterless constructor starts every collection empty so callers can add to them
        /// without null checks; the scalar members keep their defaults.
        /// </summary>
        public MServiceConnectionBase()
        {
            BranchNodes = new List<MBranchNode>();
            BranchLinks = new List<MBranchLink>();
            Branches = new List<MBranch>();
            Conflicts = new List<MConflict>();
        }
        public MServiceConnectionBase(VmServiceConnectionBase vmServiceConnectionBase)
        {
            this.Id = vmServiceConnectionBase.Id;
            this.Conflicts = new List<MConflict>();
            this.Name = vmServiceConnectionBase.Name;
            this.MainNodeId = vmServiceConnectionBase.MainNodeId;
            this.PipeMain = new MPipeMain(vmServiceConnectionBase.PipeMain);
            // Every MBranchNode constructor call receives this one dictionary, and its values
            // later become BranchLinks; because it is keyed by Guid, the link list holds at most
            // one entry per link id.
            var mBranchLinksProcessed = new Dictionary<Guid, MBranchLink>();

            this.BranchNodes = vmServiceConnectionBase.Graph.Select(x => new MBranchNode(x, mBranchLinksProcessed)).ToList();
            this.Branches = vmServiceConnectionBase.Branches
                .Select(x => new MBranch(x, vmServiceConnectionBase.Template.Id, vmServiceConnectionBase.Template.Name)).ToList();

            // Must run after BranchNodes is built, since the dictionary is only handed to those
            // constructor calls; read earlier it would give an empty list.
            this.BranchLinks = mBranchLinksProcessed.Values.ToList();

            // Drawing objects are kept as handle strings, which GetExisingObjectIds and the
            // subclass conversions turn back into ids with ToObjectId.
            this.LateralNetworkHandle = vmServiceConnectionBase.LateralNetworkObjId.Handle;
            this.SurfaceHandle = vmServiceConnectionBase.SurfaceObjId.Handle;
            // A missing setting, rule set or template leaves the matching id null instead of
            // throwing.
            this.SettingId = vmServiceConnectionBase.Setting?.Id;
            this.RuleSetId = vmServiceConnectionBase.RuleSet?.Id;
            this.TemplateId = vmServiceConnectionBase.Template?.Id;
            this.Conflicts = new List<MConflict>(vmServiceConnectionBase?.Conflicts.Select(c => new MConflict(c)));
            this.ConflictParams = new MConflictParameters(vmServiceConnectionBase?.ConflictParams);
        }
        /// <summary>
        /// Collects ids in a fixed order: curve then pipe for each link, then node structures when
        /// includeNodes is set, then for each custom part its node structure, its pipe graph's
        /// pipes and, with includeNodes, that graph's structures; duplicates are not removed. For
        /// example, two links and three nodes with no custom parts give four ids without nodes and
        /// seven with them.
        /// </summary>
        public List<Autodesk.AutoCAD.DatabaseServices.ObjectId> GetExisingObjectIds(bool includeNodes)
        {
            var existingIds = new List<Autodesk.AutoCAD.DatabaseServices.ObjectId>();
            foreach (var branchLink in this.BranchLinks)
            {
                existingIds.Add(branchLink.CurveHandle.ToObjectId());
                existingIds.Add(branchLink.PipeHandle.ToObjectId());
            }
            if (includeNodes)
                existingIds.AddRange(this.BranchNodes.Select(n => n.StructureHandle.ToObjectId()));
            foreach (var branch in this.Branches)
            {
                foreach (var customPart in branch.CustomParts)
                {
                    if (includeNodes)
                        existingIds.Add(customPart?.Node?.StructureHandle?.ToObjectId() ?? Autodesk.AutoCAD.DatabaseServices.ObjectId.Null);
                    // A part without a pipe graph contributes only its node entry.
                    if (customPart.PipeGraph is null)
                        continue;
                    existingIds.AddRange(customPart.PipeGraph.BranchLinks.Select(x => x.PipeHandle.ToObjectId()));
                    if (includeNodes)
                        existingIds.AddRange(customPart.PipeGraph.BranchNodes.Select(x => x.StructureHandle.ToObjectId()));
                }
            }
            return existingIds;
        }
        public abstract VmServiceConnectionBase ToVmServiceConnection(VmServiceConnectionsSettings settings);
        /// <summary>
        /// Each known type reads the drawing with its own model class; the default case breaks out
        /// of the switch and falls through to the probing below.
        /// </summary>
        public static MServiceConnectionBase GetMServiceConnection(Guid id, ServiceConnectionType servConnType)
        {
            switch (servConnType)
            {
                case ServiceConnectionType.SLOPE:
                    return ServiceConnectionsLinkingService.GetServiceConnectionFromDrawing<MServiceConnectionSlope>(id);
                case ServiceConnectionType.ELEVATION:
                    return ServiceConnectionsLinkingService.GetServiceConnectionFromDrawing<MServiceConnectionElevation>(id);
                case ServiceConnectionType.CUSTOM:
                    return ServiceConnectionsLinkingService.GetServiceConnectionFromDrawing<MServiceConnectionCustom>(id);
                default:
                    break;
            }
            // Reached only for a type outside the three cases: Slope is tried first, then
            // Elevation, then Custom, and the first non-null result is returned, so an id readable
            // as several types resolves to the slope model; null comes back when none match.
            MServiceConnectionBase serv = ServiceConnectionsLinkingService.GetServiceConnectionFromDrawing<MServiceConnectionSlope>(id);
            if (serv != null)
            {
                return serv;
            }
            else
            {
                MServiceConnectionElevation servElev = ServiceConnectionsLinkingService.GetServiceConnectionFromDrawing<MServiceConnectionElevation>(id);
                if (servElev != null)
                {
                    return servElev;
                }
                else
                {
                    MServiceConnectionCustom servConnCustom = ServiceConnectionsLinkingService.GetServiceConnectionFromDrawing<MServiceConnectionCustom>(id);
                    if (servConnCustom != null)
                    {
                        return servConnCustom;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns null when no stored connection matches, because the null-conditional call skips
        /// the conversion.
        /// </summary>
        public static VmServiceConnectionBase GetVmServiceConnection(Guid id, ServiceConnectionType servConnType, VmServiceConnectionsSettings vmSettings)
        {
            return GetMServiceConnection(id, servConnType)?.ToVmServiceConnection(vmSettings);
        }
    }
}
