/*
 * Maintains a spatial index of drawing elements for conflict checks that takes in edits without
 * rebuilding on every change. Built content lives in builtTree and builtItems, while Insert,
 * Update and Remove only record ids in three pending sets. Query answers from the built tree minus
 * any pending id, plus a temporary tree built from the pending ids. Building that tree reads each
 * changed object once and caches its elements in pendingInserts or pendingUpdates. Rebuild folds
 * the surviving built entries and the cached elements into a new built tree and resets the pending
 * id sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using NetTopologySuite.Geometries;
using NetTopologySuite.Index.Strtree;
using PipeNetworkToolsServiceConnectionsCore.Extensions.MSCorLib;
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts.Elements;
using ZalteVia.ViewModels;
using RenvaLia;
using RenvaLia.Extensions.AutoCAD;

namespace PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts
{
    public class MutableSTRtree : IDisposable
    {
        /// <summary>
        /// Replaced as a whole by Rebuild; builtItems holds the same (envelope, element) pairs so
        /// the next Rebuild can carry them into a new tree.
        /// </summary>
        private STRtree<ElementBase> builtTree = new STRtree<ElementBase>();

        private List<(Envelope Envelope, ElementBase element)> builtItems =
            new List<(Envelope Envelope, ElementBase element)>();

        /// <summary>
        /// Elements already read from the drawing since the last Rebuild, kept so later queries and
        /// Rebuild do not read them again. An object can give several elements (the segments of a
        /// polyline), so each id keeps a list.
        /// </summary>
        private Dictionary<ObjectId, List<(Envelope Envelope, ElementBase element)>> pendingInserts =
            new Dictionary<ObjectId, List<(Envelope Envelope, ElementBase element)>>();

        /// <summary>
        /// Same shape as pendingInserts but for objects changed after being queued or indexed; an
        /// id here hides its entry in builtItems and wins over its entry in pendingInserts.
        /// </summary>
        private Dictionary<ObjectId, List<(Envelope Envelope, ElementBase element)>> pendingUpdates =
            new Dictionary<ObjectId, List<(Envelope Envelope, ElementBase element)>>();


        private HashSet<ObjectId> pendingObjIdInserts = new HashSet<ObjectId>();
        private HashSet<ObjectId> pendingObjIdUpdates = new HashSet<ObjectId>();
        /// <summary>
        /// Ids erased since the last Rebuild; they stay here until Rebuild so that built entries
        /// for them keep being filtered out of queries.
        /// </summary>
        private HashSet<ObjectId> pendingObjIdRemovals = new HashSet<ObjectId>();

        public void Insert(ObjectId objId)
        {
            if (!objId.IsValid())
            {
                return;
            }

            pendingObjIdInserts.Add(objId);
        }

        public void Remove(ObjectId objId)
        {
            pendingObjIdRemovals.Add(objId);

            // Dropping the pending insert means a new object erased before it is read is never
            // read at all; for example, Insert(B) then Remove(B) leaves B only in the removal set.
            pendingObjIdInserts.Remove(objId);
        }

        public void RemoveUndo(ObjectId objId)
        {
            // Only cancels the removal: a built entry for the id shows in queries again, but an
            // object whose pending insert was dropped by Remove is not queued again.
            pendingObjIdRemovals.Remove(objId);
        }

        public void Update(ObjectId objId)
        {
            pendingObjIdUpdates.Add(objId);
            // The update path re-reads the object, so a pending insert for it would add nothing.
            pendingObjIdInserts.Remove(objId);
        }

        public IList<ElementBase> Query(Envelope envelope, VmConflictParameters conflictParams, ObjectId networkId, ObjectId partObjId, ObjectId mainPipeObjId)
        {
            var list = new List<ElementBase>();
            if (builtTree != null)
            {
                // Built entries whose id is pending in any set or cache are skipped, because their
                // current state comes from the temporary tree below. For example, after Update(A)
                // the built A is hidden and the freshly read A is returned instead.
                list.AddRange(builtTree.Query(envelope).Where(i => i.ShouldQuery(conflictParams)
                                                                   && !i.IsPartOfNetwork(networkId)
                                                                   && partObjId != i.ObjId
                                                                   && mainPipeObjId != i.ObjId
                                                                   && !pendingObjIdRemovals.Contains(i.ObjId)
                                                                   && !pendingObjIdUpdates.Contains(i.ObjId)
                                                                   && !pendingObjIdInserts.Contains(i.ObjId)
                                                                   && !pendingUpdates.ContainsKey(i.ObjId)
                                                                   && !pendingInserts.ContainsKey(i.ObjId)));
            }

            var tempTree = new STRtree<ElementBase>();
            // Reads the queued ids now and moves them into the caches, so the next Query reuses
            // those elements instead of reading the objects again.
            ProcessObjIds(tempTree);
            tempTree.Build();
            list.AddRange(tempTree.Query(envelope).Where(i=> i.ShouldQuery(conflictParams)
                                                    && !i.IsPartOfNetwork(networkId)
                                                    && partObjId != i.ObjId
                                                    && mainPipeObjId != i.ObjId));
            return list;
        }

        public void Rebuild()
        {
            var tempTree = new STRtree<ElementBase>();
            // Called with a throwaway tree only so that all queued ids are read into
            // pendingInserts and pendingUpdates; tempTree is filled from nextItems instead.
            ProcessObjIds(new STRtree<ElementBase>());

            // Next content is the built entries not removed or updated, plus cached inserts
            // without a newer cached update, plus all cached updates, so an updated object
            // contributes only its freshly read elements.
            var nextItems = Enumerable.Concat(builtItems.Where(x =>
                                                  !pendingObjIdRemovals.Contains(x.element.ObjId)
                                                  && !pendingObjIdUpdates.Contains(x.element.ObjId)
                                                  && !pendingUpdates.ContainsKey(x.element.ObjId)),
                                              pendingInserts
                                    .Where(i => !pendingUpdates.ContainsKey(i.Key))
                                    .SelectMany(x => x.Value))
                             .Concat(pendingUpdates.SelectMany(x => x.Value))
                             .ToList();
            foreach (var (envelope, element) in nextItems)
            {
                tempTree.Insert(envelope, element);
            }

            tempTree.Build();
            builtTree = tempTree;

            builtItems = nextItems;


            pendingInserts.DisposeAndClear();
            pendingUpdates.DisposeAndClear();
            pendingObjIdInserts.Clear();
            pendingObjIdUpdates.Clear();
            pendingObjIdRemovals.Clear();
        }

        private void ProcessObjIds(STRtree<ElementBase> tempTree)
        {
            // Prunes before reading: a removal cancels any pending insert or update of the same
            // id, and an update supersedes an insert.
            pendingObjIdInserts.RemoveWhere((ObjectId o) =>
                                                pendingObjIdRemovals.Contains(o) ||
                                                pendingObjIdUpdates.Contains(o));
            pendingObjIdUpdates.RemoveWhere(o => pendingObjIdRemovals.Contains(o));


            // Cached elements for an id that was removed, or queued again for update, are dropped,
            // so the object is either read anew or left out.
            pendingUpdates.RemoveWhere(x =>
                                           pendingObjIdRemovals.Contains(x.Key) ||
                                           pendingObjIdUpdates.Contains(x.Key));

            pendingInserts.RemoveWhere(x =>
                                           pendingObjIdRemovals.Contains(x.Key) ||
                                           pendingObjIdUpdates.Contains(x.Key));


            // Inserts are handled first; inserts that also appear among updates were pruned above,
            // so no id is read by both calls.
            HandlePendingObjIds(tempTree, ref pendingInserts, ref pendingObjIdInserts);
            HandlePendingObjIds(tempTree, ref pendingUpdates, ref pendingObjIdUpdates);
        }

        /// <summary>
        /// Adds every cached element to tempTree, then reads the queued ids into the cache and the
        /// tree, and finally empties the queue so those ids are not read again.
        /// </summary>
        private static void HandlePendingObjIds(STRtree<ElementBase> tempTree,
                                                ref Dictionary<ObjectId, List<(Envelope Envelope, ElementBase element)>> pendingDictionary,
                                                ref HashSet<ObjectId> pendingObjIds)
        {
            foreach (var objIdEnvelopeElem in pendingDictionary.Values.SelectMany(x => x))
            {
                tempTree.Insert(objIdEnvelopeElem.Envelope, objIdEnvelopeElem.element);
            }

            // Reads each pending id, which may yield several elements; all are cached under that id
            // and added to the tree. Ids that fail validity or creation are dropped.
            foreach (var objId in pendingObjIds.Where(o => o.IsValid()))
            {
                if (!ElementBase.TryCreateFromObjectId(objId, out var elements))
                {
                    continue;
                }
                pendingDictionary[objId] = new List<(Envelope Envelope, ElementBase element)>();

                foreach (var element in elements)
                {
                    var envelope = element.GetEnvelope2D(0.1);

                    pendingDictionary[objId].Add((envelope, element));
                    tempTree.Insert(envelope, element);
                }
            }

            pendingObjIds.Clear();
        }

        public static MutableSTRtree CreateFromDatabase(Database db)
        {
            var result = new MutableSTRtree();
            var blockTable = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
            var blkTableRecord = blockTable[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForRead) as BlockTableRecord;
            // Only model-space objects whose DXF class name is listed in
            // SelleNorApp.ConflictDxfNames are indexed; they are queued as inserts and read by the
            // Rebuild that follows.
            var modelSpaceEnumerator = blkTableRecord!.Cast<ObjectId>().Where(objId =>
                 SelleNorApp.ConflictDxfNames.Contains(objId.ObjectClass.DxfName));
            result.pendingObjIdInserts.UnionWith(modelSpaceEnumerator);
            result.Rebuild();
            return result;
        }

        public void Dispose()
        {
            // Disposes every element the index holds, both built and cached; the collections
            // themselves are left as they are.
            foreach (var (_, element) in builtItems)
            {
                element.Dispose();
            }

            foreach (var (_, element) in pendingInserts.Values.SelectMany(x => x))
            {
                element.Dispose();
            }

            foreach (var (_, element) in pendingUpdates.Values.SelectMany(x => x))
            {
                element.Dispose();
            }
        }
    }
}
