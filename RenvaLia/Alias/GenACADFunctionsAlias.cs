/*
 * Thin wrappers over the AutoCAD API for the active drawing. They clear highlights on a set of
 * entities, select and zoom to objects, and fetch block references by name or all structures
 * through Editor extension methods.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using RenvaLia.Extensions.AutoCAD;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenvaLia.Alias
{
	/// <summary>
	/// AutoCAD functions used in PipeNetworkTools.PipeNetworkToolsServiceConnectionsCore
	/// </summary>
	public static class GenACADFunctionsAlias
	{
		public static void UnHighlightSelectedEntities(ObjectIdCollection idColl)
		{
			using (Transaction transaction = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
			{
				// Invalid ids are dropped, and entities on locked layers are skipped, so those
				// keep their highlight.
				var entities = idColl
					.OfType<ObjectId>()
					.Where(id => ObjectIdExtensions.IsValid(id))
					.Select(e => e.GetObject(OpenMode.ForRead) as Entity)
					.Where(e => !((LayerTableRecord)e.LayerId.GetObject(OpenMode.ForRead)).IsLocked);

				foreach (Entity entity in entities)
				{
					// Each entity is upgraded and unhighlighted on its own, so a failure on one
					// still lets the rest be processed.
					try
					{
						entity.UpgradeOpen();
						entity.Unhighlight();
					}
					catch (Exception ex) { }
				}

				transaction.Commit();
			}
		}

		public static void ZoomToEntities(IEnumerable<ObjectId> objIds)
		{
			// An empty sequence returns before the active document is touched.
			if (objIds.Count() == 0)
			{
				return;
			}

			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

			using (Transaction tr = doc.TransactionManager.StartTransaction())
			{
				// The objects become the current selection first, and the zoom call follows it.
				Autodesk.AutoCAD.Internal.Utils.SelectObjects(objIds.ToArray());
				Autodesk.AutoCAD.Internal.Utils.ZoomObjects(true);

				tr.Commit();
			}
		}

		public static List<ObjectId> GetBlockReferencesByName(string name)
		{
			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			return doc.Editor.GetBlockReferencesByName(name);
		}

		public static List<ObjectId> GetAllStructures()
		{
			Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			return doc.Editor.GetAllStructures();
		}
	}
}
