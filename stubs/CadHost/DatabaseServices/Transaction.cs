// Stand-in for the CAD host's drawing API (Autodesk.AutoCAD.DatabaseServices): transactions that open objects and undo their changes on abort.
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class TransactionManager : RXObject
    {
        readonly Database db;
        internal readonly List<Transaction> stack = new List<Transaction>();
        internal TransactionManager(Database db) { this.db = db; }

        public Transaction TopTransaction => stack.Count == 0 ? null : stack[stack.Count - 1];
        public Transaction StartTransaction() { var t = new Transaction(this); stack.Add(t); return t; }
        /// <summary>
        /// This is pushed on the same stack as StartTransaction, so it becomes TopTransaction,
        /// nests, and hands its writes to the outer transaction on commit. AutoCAD keeps its
        /// OpenCloseTransaction out of the transaction manager's stack and out of TopTransaction.
        /// </summary>
        public OpenCloseTransaction StartOpenCloseTransaction() { var t = new OpenCloseTransaction(this); stack.Add(t); return t; }
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) => TopTransaction?.AddNewlyCreatedDBObject(obj, add);

        internal DBObject Open(ObjectId id, OpenMode mode, bool openErased, Transaction t)
        {
            var o = id.db == db ? db.Lookup(id.handle) : id.Object;
            if (o == null) throw new Runtime.Exception(ErrorStatus.NullObjectId, "invalid object id " + id);
            if (o.erased && !openErased) throw new Runtime.Exception(ErrorStatus.WasErased);
            if (mode == OpenMode.ForWrite) { Snapshot(o); t?.written.Add(o); }
            o.openMode = mode;
            return o;
        }

        /// Records the object's state in every active transaction that has not recorded it yet, so an abort can restore it.
        internal void Snapshot(DBObject o)
        {
            foreach (var t in stack)
                if (!t.created.Contains(o) && !t.saved.ContainsKey(o)) t.saved[o] = o.CloneState();
            if (stack.Count > 0) stack[stack.Count - 1].written.Add(o);
        }

        internal void Created(DBObject o) { foreach (var t in stack) t.created.Add(o); }

        internal void End(Transaction t, bool commit)
        {
            stack.Remove(t);
            if (commit)
            {
                if (stack.Count == 0)
                    foreach (var o in t.written.Where(o => !t.created.Contains(o) && !o.erased && o.database == db)) db.OnModified(o);
                else TopTransaction.written.UnionWith(t.written);
                return;
            }
            foreach (var kv in t.saved) DBObject.CopyFields(kv.Value, kv.Key);
            foreach (var o in t.created) db.RemoveObject(o);
        }
    }

    public class Transaction : RXObject
    {
        readonly TransactionManager manager;
        bool ended;
        internal readonly Dictionary<DBObject, DBObject> saved = new Dictionary<DBObject, DBObject>();
        internal readonly HashSet<DBObject> created = new HashSet<DBObject>();
        internal readonly HashSet<DBObject> written = new HashSet<DBObject>();
        internal Transaction(TransactionManager manager) { this.manager = manager; }

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => manager.Open(id, mode, openErased, this);

        /// The object is already in the database (AppendEntity, SetAt, Add); adding it here only ties it to this transaction.
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add) created.Add(obj); else created.Remove(obj);
        }

        public void Commit() { if (ended) return; ended = true; manager.End(this, true); }
        public void Abort() { if (ended) return; ended = true; manager.End(this, false); }
        protected override void DeleteUnmanagedObject() => Abort();
    }

    public class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(TransactionManager manager) : base(manager) { }
    }
}
