/*
 * Declares the linking work on the drawing's service connections: listing pipe networks and TIN
 * surfaces as list items, reading or finding connections as view models, removing or moving ids
 * between connection types, fixing main pipes and branches, and applying rule sets, name formats
 * and conflict checks.
 */
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ZalteVia.ViewModels;
using ZalteVia.ViewModels.Linking;
using ZalteVia.ViewModels.ServiceConnections;
using ZalteVia.ViewModels.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ServiceConnectionType = SCSettings.Enums.ServiceConnectionType;

namespace ZalteVia.Services
{
    /// <summary>
    /// Finds, links and changes the service connections of the drawing.
    /// </summary>
    public interface IServiceConnectionsLinkingService : IServiceConnectionServiceBase
    {
        List<ACADListItem> GetPipeNetworks(bool excludeReferences);
        List<ACADListItem> GetTinSurfaces();
        /// <summary>
        /// errorMessages is passed by ref, so an implementation may swap in a new list; read it
        /// after the call instead of keeping an earlier reference.
        /// </summary>
        List<VmServiceConnectionBase> GetServiceConnections(VmServiceConnectionLinking linking, ref List<string> errorMessages);
        List<VmServiceConnectionBase> ReadServiceConnections(VmServiceConnectionsSettings vmSettings);
        void RemoveServiceConnectionIds(List<(Guid id, ServiceConnectionType serviceConnectionType)> idsToRemove);
        /// <summary>
        /// Each tuple moves one connection id from fromType to toType.
        /// </summary>
        void MoveServiceConnectionIds(List<(Guid id, ServiceConnectionType fromType, ServiceConnectionType toType)> idsToSwap);
        void UpdateMainPipe(VmServiceConnectionBase vmServConn);
        void UpdateMainPipe(VmServiceConnectionBase vmServConn, IAcadObjectId networkId);
        void AddBranchToServiceConnections(List<VmServiceConnectionBase> vmServConns);
        void ApplyRuleSet(ObservableCollection<VmServiceConnectionBase> serviceConnections, List<VmServiceConnectionBase> vmSelectedServConns, IServiceConnectionsLinkingService serviceConnectionsLinkingService);
        void ApplyNameFormat(VmServiceConnectionBase vmServiceConnection);
        void UpdateConflicts(List<VmServiceConnectionBase> vmSelectedServConns);
        void SetServiceConnectionsWindowVisibility(bool isVisible);
    }
}
