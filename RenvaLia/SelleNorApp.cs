/*
 * An AutoCAD extension application that hooks document-manager events when it loads, installs the
 * erase and copy overrules, and wires each document so that its command activity and its object
 * changes are tracked. Document creation and activation both go through ProcessDocument, which
 * subscribes per-document and per-database handlers without creating duplicates. Appends,
 * modifications and erasures of the entity classes in ConflictDxfNames are reported to
 * ConflictDWGManager. When the editor becomes quiescent and no command is running,
 * EraseOverrule.ProcessErase and CopyOverrule.ProcessCopy are called. Deactivating or destroying a
 * document closes both static windows, and destroying one also removes its database's entry from
 * ConflictDWGManager.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.ServiceConnections;
using ZalteVia.Views;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace RenvaLia
{
    public class SelleNorApp : IExtensionApplication
    {
        public void Initialize()
        {
            // Add a default trace listener for safety reasons. If the .dll is loaded without CAD running (e.g., standalone .exe execution using mstest)
            // no listener is added by default. This will cause an AssertFialed exception when trying to write json log data
            if (!(Trace.Listeners["Default"] is DefaultTraceListener))
                Trace.Listeners.Add(new DefaultTraceListener());

            // The drawing and command-line debug switches in Utils are all turned off whenever the
            // extension loads.
            Utilities.Utils.DebugWriteBranchLinkToCommandLine = false;
            Utilities.Utils.DebugWriteLinksToCommandLine = false;
            Utilities.Utils.DebugDrawPolyline = false;

            // Documents already open at load time raise no creation event, which is why the active
            // one is passed to ProcessDocument at the end of Initialize.
            Application.DocumentManager.DocumentCreated += DocumentManager_DocumentCreated;
            Application.DocumentManager.DocumentActivated += DocumentManager_DocumentActivated;
            Application.DocumentManager.DocumentToBeDeactivated += DocumentManager_DocumentToBeDeactivated;
            Application.DocumentManager.DocumentToBeDestroyed += DocumentManager_DocumentToBeDestroyed;

            EraseOverrule.AddOverrule();
            CopyOverrule.AddOverrule();

            // MdiActiveDocument can be null when no drawing is open; ProcessDocument returns at
            // once in that case.
            ProcessDocument(Application.DocumentManager.MdiActiveDocument);
        }

        public void Terminate()
        {

        }

        // The windows are held, and closed, as object so that the class loads and runs where WPF cannot (the console host under Mono).
        public static ZalteVia.Views.ServiceConnectionsManagerWindow ServiceConnectionsManagerWindow { get => (ZalteVia.Views.ServiceConnectionsManagerWindow)serviceConnectionsManagerWindow; set => serviceConnectionsManagerWindow = value; }
        /// <summary>
        /// This is null while no manager window is open, and CloseWindows sets it back to null
        /// after closing the window.
        /// </summary>
        static object serviceConnectionsManagerWindow;

        public static ZalteVia.Views.ServiceConnectionsWindow ServiceConnectionsWindow{ get => (ZalteVia.Views.ServiceConnectionsWindow)serviceConnectionsWindow; set => serviceConnectionsWindow = value; }
        static object serviceConnectionsWindow;


        public static void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            var doc = e.Document;
            if (doc == null)
                return;

            ProcessDocument(doc);
        }

        public static void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            var doc = e.Document;
            if (doc == null)
                return;

            ProcessDocument(doc);
        }

        public static void DocumentManager_DocumentToBeDeactivated(object sender, DocumentCollectionEventArgs e)
        {
            // The windows are closed before the document is checked, so they close even when the
            // event carries no document.
            CloseWindows();
              
            var doc = e.Document;
            if (doc == null)
                return;
        }

        public static void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            var doc = e.Document;
            if (doc == null)
                return;

            // ConflictDWGManager's state for this database is removed first, and then the windows
            // are closed.
            ConflictDWGManager.RemoveMutableSTRtree(doc.Database);
            CloseWindows();
        }

        /// <summary>
        /// Close is called through dynamic so the window type is bound only at run time. Each field
        /// is cleared afterward, so a second call does nothing.
        /// </summary>
        private static void CloseWindows()
        {
            if (serviceConnectionsManagerWindow != null)
            {
                ((dynamic)serviceConnectionsManagerWindow).Close();
                serviceConnectionsManagerWindow = null;
            }

            if (serviceConnectionsWindow != null)
            {
                ((dynamic)serviceConnectionsWindow).Close();                
                serviceConnectionsWindow = null;
            }
        }

        /// <summary>
        /// This runs on every creation and activation. Handlers are removed before being added, so a
        /// document that is activated again keeps a single subscription.
        /// </summary>
        private static void ProcessDocument(Document doc)
        {
            if (doc == null)
                return;

            // All subscriptions for the document are made while it is locked, and the lock is
            // released when the using block ends.
            using (doc.LockDocument())
            {

                doc.CommandWillStart -= OnCommandStarted;
                doc.CommandWillStart += OnCommandStarted;
                doc.CommandEnded -= OnCommandEnded;
                doc.CommandEnded += OnCommandEnded;
                doc.Editor.EnteringQuiescentState -= OnEnteringQuiescentState;
                doc.Editor.EnteringQuiescentState += OnEnteringQuiescentState;

                // Database events follow the same remove-then-add pattern, so activating a
                // document repeatedly leaves one handler per event.
                RegisterObjectEvents(doc.Database);

            }
        }

        /// <summary>
        /// This is one static flag shared by every document, because the command handlers are
        /// static and are attached to each processed document.
        /// </summary>
        public static bool IsCommandRunning { get; set; }

        /// <summary>
        /// These are the DXF class names of the seven entity types whose database changes are
        /// reported to ConflictDWGManager.
        /// </summary>
        private static List<string> conflictDxfNames = new List<string>()
        {
            RXObject.GetClass(typeof(Pipe)).DxfName,
            RXObject.GetClass(typeof(Structure)).DxfName,
            RXObject.GetClass(typeof(PressurePipe)).DxfName,
            RXObject.GetClass(typeof(PressureFitting)).DxfName,
            RXObject.GetClass(typeof(PressureAppurtenance)).DxfName,
            RXObject.GetClass(typeof(FeatureLine)).DxfName,
            RXObject.GetClass(typeof(Polyline3d)).DxfName,
        };

        /// <summary>
        /// Assigning a new list changes which classes every later append, modify and erase check
        /// accepts.
        /// </summary>
        public static List<string> ConflictDxfNames { get => conflictDxfNames; set => conflictDxfNames = value; }

        private static void OnCommandStarted(object sender, CommandEventArgs e)
        {
            IsCommandRunning = true;
        }

        private static void OnCommandEnded(object sender, CommandEventArgs e)
        {
            IsCommandRunning = false;
        }

        private static void OnEnteringQuiescentState(object sender, EventArgs e)
        {
            // While a command is running, processing is deferred to a later quiescent event that
            // comes after CommandEnded clears the flag.
            if (IsCommandRunning)
                return;

            EraseOverrule.ProcessErase();
            CopyOverrule.ProcessCopy();
        }

        public static void RegisterObjectEvents(Database db)
        {
            db.ObjectAppended -= OnObjectAppended;
            db.ObjectAppended += OnObjectAppended;
            db.ObjectModified -= OnObjectModified;
            db.ObjectModified += OnObjectModified;
            db.ObjectErased -= OnObjectErased;
            db.ObjectErased += OnObjectErased;

        }
          
        private static void OnObjectAppended(object sender, ObjectEventArgs e)
        {
            ObjectId id = e.DBObject.ObjectId;

            // Only appended objects are checked with IsValid before their class is tested; the
            // modified and erased handlers test the class directly.
            if (!ObjectIdExtensions.IsValid(id) || !CheckConflictDxfName(id))            
                return;

            ConflictDWGManager.AddNewObject(id);
        }

        private static void OnObjectModified(object sender, ObjectEventArgs e)
        {

            ObjectId id = e.DBObject.ObjectId;

            if (!CheckConflictDxfName(id))
                return;

            ConflictDWGManager.AddModifiedObject(id);
        }

        private static bool CheckConflictDxfName(ObjectId id)
        {
            // The object's class DXF name must match a list entry exactly under default string
            // equality. For example, a Pipe passes the check, while a plain Line is ignored.
            return conflictDxfNames.Contains(id.ObjectClass.DxfName);
        }

        private static void OnObjectErased(object sender, ObjectErasedEventArgs e)
        {
           ObjectId id = e.DBObject.ObjectId;
            
            if (!CheckConflictDxfName(id))
                return;

            // Erased is true for an erase and false when an erase is undone, so the two cases are
            // recorded through different ConflictDWGManager calls.
            if (e.Erased)
            {
                ConflictDWGManager.AddObjectErased(id);
            }
            else                           
                ConflictDWGManager.AddObjectErasedUndo(id);
        }
    }
}
