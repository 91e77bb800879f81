/*
 * Keeps one conflict index per drawing, keyed by the database's FingerprintGuid, and passes
 * drawing change notifications on to it. GetConflictTree builds an index the first time a database
 * asks for one. The Add* methods look up the index of the current working database and forward the
 * id to it. They do nothing if no index exists for that database yet. RemoveMutableSTRtree
 * disposes the index and forgets it, so a later GetConflictTree builds a fresh one.
 */
using Autodesk.AutoCAD.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts.Elements;
using RenvaLia;
using System.Collections.Generic;


namespace PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts
{
    public static class ConflictDWGManager
    {
        /// <summary>
        /// Shared by every caller for the life of the process; an entry stays until
        /// RemoveMutableSTRtree is called for its database.
        /// </summary>
        public static Dictionary<string, MutableSTRtree> ConflictTrees { get; } =
            new Dictionary<string, MutableSTRtree>();

        public static MutableSTRtree GetConflictTree(Database db)
        {
            if (!ConflictTrees.TryGetValue(
                db.FingerprintGuid, out var result))
            {
                // Building reads every matching model-space object, so it happens only on the
                // first request per fingerprint; later calls reuse the cached tree.
                result = MutableSTRtree.CreateFromDatabase(db);
                ConflictTrees.Add(db.FingerprintGuid, result);
            }

            return result;
        }

        public static void AddObjectErased(ObjectId id)
        {
            // Notifications are matched to the working database rather than to the object's own
            // database, so they reach whichever tree belongs to the current drawing.
            if (!ConflictTrees.TryGetValue(
                HostApplicationServices.WorkingDatabase.FingerprintGuid, out var result))
            {
                return;
            }

            result.Remove(id);
        }

        public static void AddObjectErasedUndo(ObjectId id)
        {
            if (!ConflictTrees.TryGetValue(
                HostApplicationServices.WorkingDatabase.FingerprintGuid, out var result))
            {
                return;
            }

            result.RemoveUndo(id);
        }

        public static void AddNewObject(ObjectId id)
        {
            if (!ConflictTrees.TryGetValue(
                HostApplicationServices.WorkingDatabase.FingerprintGuid, out var result))
            {
                return;
            }

            result.Insert(id);
        }

        public static void AddModifiedObject(ObjectId id)
        {
            if (!ConflictTrees.TryGetValue(
                HostApplicationServices.WorkingDatabase.FingerprintGuid, out var result))
            {
                return;
            }

            result.Update(id);
        }

        public static void AddErasedObject(ObjectId id)
        {
            if (!ConflictTrees.TryGetValue(
                HostApplicationServices.WorkingDatabase.FingerprintGuid, out var result))
            {
                return;
            }

            result.Remove(id);
        }

        public static void AddErasedUndoObject(ObjectId id)
        {
            if (!ConflictTrees.TryGetValue(
                HostApplicationServices.WorkingDatabase.FingerprintGuid, out var result))
            {
                return;
            }

            result.RemoveUndo(id);
        }

        public static void RemoveMutableSTRtree(Database db)
        {
            if (!ConflictTrees.TryGetValue(
                db.FingerprintGuid, out var result))
            {
                return;
            }

            result?.Dispose();
            ConflictTrees.Remove(db.FingerprintGuid);
        }
    }
}
