/*
 * Builds list items for the pipe networks in the working database, optionally leaving out
 * reference networks. Each item carries the network name, the pipe network icon and an adapter
 * around the network's ObjectId.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using MELMEVEX_AppCoreResources.UI;
using ZalteVia.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace RenvaLia.Alias
{
	/// <summary>
	/// Functions from PipeNetworkTools PipeNetwork used in PipeNetworkTools.PipeNetworkToolsServiceConnectionsCore
	/// </summary>
	public class GenPipeNetworkFunctionsAlias
	{
		public static List<ACADListItem> GetPipeNetworkACADListItemsInDwg(bool excludeReferences = false)
		{
			using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
			{
				ObjectIdCollection pipeNetworkIds = CivilApplication.ActiveDocument.GetPipeNetworkIds();

				// Ids that don't open as a Network are dropped.
				var networks = pipeNetworkIds
						.OfType<ObjectId>()
						.Select(o => o.GetObject(OpenMode.ForRead) as Network)
						.Where(n => n != null)
						.ToList();

				string imageSource = PipeNetworkTools.Graphics.Icons.PipeNetwork;

				List<ACADListItem> items;
				// When excludeReferences is true, networks with IsReferenceObject set are left
				// out; otherwise every network found is listed.
				if (excludeReferences)
				{
					items = networks
						.Where(n => !n.IsReferenceObject)
						.Select(n => new ACADListItem(n.Name, imageSource, new ObjectIdAdapter(n.ObjectId), ""))
						.ToList<ACADListItem>();
				}
				else
				{
					items = networks
						.Select(n => new ACADListItem(n.Name, imageSource, new ObjectIdAdapter(n.ObjectId), ""))
						.ToList<ACADListItem>();
				}

				// Items are built from the name and ObjectId, not the opened Network, and the
				// transaction is disposed on return without a commit because only reads were made.
				return items;
			}
		}
	}
}
