using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PipeNetworkToolsCore.Classes
{
    /// <summary>
    /// Shortcuts to the active document and a transaction helper that commits when the action
    /// returns without an exception.
    /// </summary>
    public static class AutoCAD
    {
        public static class Active
        {
            public static Document Document => AcAp.DocumentManager.MdiActiveDocument;

            public static Editor Editor => Document?.Editor;

            public static Database Database => Document?.Database;

            public static void WriteMessage(string message)
            {
                Editor?.WriteMessage(message);
            }
        }

        public static void UsingTransactionCommit(Database database, Action<Transaction> action)
        {
            using (Transaction tr = database.TransactionManager.StartTransaction())
            {
                action(tr);
                tr.Commit();
            }
        }

        /// <summary>
        /// The id of the object whose handle value is given, in the database or else the active
        /// one; ObjectId.Null when no such object exists.
        /// </summary>
        public static ObjectId GetObjectId(long handle, Database database = null)
        {
            database = database ?? Active.Database;
            return database == null ? ObjectId.Null : database.GetObjectId(false, new Handle(handle), 0);
        }
    }
}
