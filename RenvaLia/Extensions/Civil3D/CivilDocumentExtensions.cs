/*
 * Reads Civil 3D drawing data into view models and list items for the UI: parts lists with their
 * pipe and structure families, TIN surfaces, and whether the drawing uses metric units. GetNetwork
 * goes the other way and resolves a list item to a pipe network, creating the network when the
 * item has no usable id. The GetObject calls need a transaction already open on the drawing.
 */
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using ZalteVia.ViewModels;
using ZalteVia.ViewModels.Settings;
using PipeNetworkTools.Graphics;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using RenvaLia.Extensions.AutoCAD;
using System.Linq;
using System.Collections.Generic;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using MELMEVEX_AppCoreResources.Core;
using System;

namespace RenvaLia.Extensions.Civil3D
{
    public static class CivilDocumentExtensions
    {
        public static List<VmPartsList> GetPartsLists(this CivilDocument civDoc)
        {
            List<VmPartsList> partsLists = new List<VmPartsList>();

            // Each entry is opened for read in turn, and an entry that doesn't open as a PartsList
            // is skipped instead of failing the whole list.
            foreach (var partsListId in civDoc.Styles.PartsListSet.OfType<Autodesk.AutoCAD.DatabaseServices.ObjectId>())
            {
                if (!(partsListId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) is PartsList partsList))
                    continue;

                VmPartsList vmPartsList = new VmPartsList(partsList.Name, new ObjectIdAdapter(partsListId))
                {
                    PipeFamilies = partsList.GetPartFamiliesByDomain(DomainType.Pipe),
                    StructureFamilies = partsList.GetPartFamiliesByDomain(DomainType.Structure)
                };

                partsLists.Add(vmPartsList);
            }

            return partsLists;
        }

        public static bool IsMetric(this CivilDocument civDoc)
        {
            // Only meters count as metric, so any other drawing unit returns false.
            return civDoc.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == Autodesk.Civil.Settings.DrawingUnitType.Meters;
        }

        public static List<ACADListItem> GetTinSurfaces(this CivilDocument civDoc)
        {
            string imageSource = Icons.Surface;
            // Surfaces that TryGetForRead can't open, or that aren't TIN surfaces, drop out at the
            // OfType filter. Every item shares the one surface icon.
            return civDoc.GetSurfaceIds().Cast<Autodesk.AutoCAD.DatabaseServices.ObjectId>()
                .Select(x => x.TryGetForRead()).OfType<TinSurface>()
                .Select(x => new ACADListItem(x.Name, imageSource, new ObjectIdAdapter(x.ObjectId))).ToList();
        }

        public static Network GetNetwork(this ACADListItem networkItem, Autodesk.AutoCAD.DatabaseServices.OpenMode openMode = Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite)
        {
            // An existing network is reused only when the id is set, is valid and opens as a
            // Network. Otherwise the code goes on to create a new one.
            if (networkItem.ObjectId != null && networkItem.ObjectId.IsValid && networkItem.ObjectId.ToObjectId().GetObject(openMode) is Network network)
            {
                return network;
            }

            // Otherwise, create a new network
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            string networkName = networkItem.Text;
            // The name is passed by ref because Create can return a different name. That name and
            // the new id are written back into the item, so the next call finds this network
            // instead of creating another.
            Autodesk.AutoCAD.DatabaseServices.ObjectId networkId = Network.Create(civDoc, ref networkName);
            networkItem.UpdateText(networkName);
            networkItem.ObjectId = new ObjectIdAdapter(networkId);
            return networkId.GetObject(openMode) as Network ?? throw new NullReferenceException("Unable to create pipe network!");
        }
    }
}
