/*
 * Hooks into AutoCAD at load time to track edits to Civil 3D pipe-network parts, feature lines and
 * 3D polylines. Initialize registers the document-collection handlers and the erase and copy
 * overrules, then wires up the active document. Documents created or activated later are wired the
 * same way through ProcessDocument. In each document, database append, modify and erase events are
 * filtered by the object's class DXF name and passed to ConflictDWGManager. The editor's
 * quiescent-state event lets EraseOverrule and CopyOverrule process what they gathered, but only
 * while IsCommandRunning is false. Deactivating or destroying a document closes both static tool
 * windows.
 */
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using MELMEVEX_AppCoreResources.Core;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.ServiceConnections;
using RenvaLia.Utilities;
using ObroTia.Alias;
using ZalteVia.Views;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Polyline3d = Autodesk.AutoCAD.DatabaseServices.Polyline3d;

namespace RenvaLia
{
    public class SelleNorApp : IExtensionApplication
    {
        /// <summary>
        /// DXF class names of the seven object types whose database events are forwarded.
        /// CheckConflictDxfName only tests membership in this list, so a type left out of it is not
        /// reported to ConflictDWGManager by these handlers.
        /// </summary>
        private static List<string>? conflictDxfNames = new(7)
        {
            RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Pipe)).DxfName,
            RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.Structure)).DxfName,
            RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.PressurePipe)).DxfName,
            RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.PressureFitting)).DxfName,
            RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.PressureAppurtenance)).DxfName,
            RXObject.GetClass(typeof(Autodesk.Civil.DatabaseServices.FeatureLine)).DxfName,
            RXObject.GetClass(typeof(Polyline3d)).DxfName,
        };

        public void Initialize()
        {
            // Ensures Trace.Listeners["Default"] is available in AutoCAD's .NET host.
            if (Trace.Listeners["Default"] is not DefaultTraceListener)
            {
                Trace.Listeners.Add(new DefaultTraceListener());
            }

            Utils.DebugWriteBranchLinkToCommandLine = false;
            Utils.DebugWriteLinksToCommandLine = false;
            Utils.DebugDrawPolyline = false;

            // From here on, new documents are wired through DocumentCreated, while deactivation
            // and destruction close the tool windows.
            Application.DocumentManager.DocumentCreated += DocumentManager_DocumentCreated;
            Application.DocumentManager.DocumentActivated += DocumentManager_DocumentActivated;
            Application.DocumentManager.DocumentToBeDeactivated += DocumentManager_DocumentToBeDeactivated;
            Application.DocumentManager.DocumentToBeDestroyed += DocumentManager_DocumentToBeDestroyed;

            // The overrules are added once per session, whereas the event handlers are attached to
            // each document.
            EraseOverrule.AddOverrule();
            CopyOverrule.AddOverrule();

            // The document that is active at load is wired directly here. If there is no active
            // document, ProcessDocument returns on the null.
            ProcessDocument(Application.DocumentManager.MdiActiveDocument);
        }

        public void Terminate()
        {
        }

        public static void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            var doc = e.Document;
            if (doc == null)
            {
                return;
            }

            ProcessDocument(doc);
        }

        /// <summary>
        /// Activation hooks the document again as well; ProcessDocument removes its handlers before
        /// adding them, so a document activated more than once still gets them only once.
        /// </summary>
        public static void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            var doc = e.Document;
            if (doc == null)
            {
                return;
            }

            ProcessDocument(doc);
        }

        public static void DocumentManager_DocumentToBeDeactivated(object sender, DocumentCollectionEventArgs e)
        {
            CloseWindows();
            var doc = e.Document;
            if (doc == null)
            {
                return;
            }
        }

        public static void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            var doc = e.Document;
            if (doc == null)
            {
                return;
            }

            // The closing document's database is handed to ConflictDWGManager.RemoveMutableSTRtree
            // while it still exists, before the windows are closed.
            ConflictDWGManager.RemoveMutableSTRtree(doc.Database);

            CloseWindows();
        }

        /// <summary>
        /// Closes whichever of the two tool windows is open and clears its reference. A second call
        /// then does nothing, and other code can test the properties for null.
        /// </summary>
        private static void CloseWindows()
        {
            if (ServiceConnectionsManagerWindow != null)
            {
                ServiceConnectionsManagerWindow.Close();
                ServiceConnectionsManagerWindow = null;
            }
            if (ServiceConnectionsWindow != null)
            {
                ServiceConnectionsWindow.Close();
                ServiceConnectionsWindow = null;
            }
        }

        private static void ProcessDocument(Document doc)
        {
            if (doc == null)
            {
                return;
            }

            using (doc.LockDocument())
            {
                // Each handler is removed before it is added, so a document and its database keep
                // exactly one subscription no matter how often Initialize, DocumentCreated or
                // DocumentActivated reach this point.
                doc.CommandEnded -= OnCommandEnded;
                doc.CommandEnded += OnCommandEnded;
                doc.Editor.EnteringQuiescentState -= OnEnteringQuiescentState;
                doc.Editor.EnteringQuiescentState += OnEnteringQuiescentState;
                RegisterObjectEvents(doc.Database);
            }
        }

        public static ServiceConnectionsManagerWindow? ServiceConnectionsManagerWindow { get; set; }
        public static ServiceConnectionsWindow? ServiceConnectionsWindow { get; set; }

        public SelleNorApp()
        {
        }

        /// <summary>
        /// The CommandEnded handler sets this to false. While it is true, quiescent-state
        /// processing is skipped.
        /// </summary>
        public static bool IsCommandRunning { get; set; }

        public static List<string>? ConflictDxfNames
        {
            get => conflictDxfNames;
            set => conflictDxfNames = value;
        }

        private static void OnCommandStarted(object sender, CommandEventArgs e)
        {
            IsCommandRunning = true;
        }

        private static void OnCommandEnded(object sender, CommandEventArgs e)
        {
            IsCommandRunning = false;
        }

        /// <summary>
        /// Erase and copy work collected by the overrules is processed only after the editor
        /// reaches idle, and not at all while IsCommandRunning is true.
        /// </summary>
        private static void OnEnteringQuiescentState(object sender, EventArgs e)
        {
            if (IsCommandRunning)
            {
                return;
            }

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
            // Only appended objects have their id checked for validity before the class lookup.
            var id = e.DBObject.ObjectId;
            if (!id.IsValid())
            {
                return;
            }

            if (!CheckConflictDxfName(id))
            {
                return;
            }

            ConflictDWGManager.AddNewObject(id);
        }

        private static void OnObjectModified(object sender, ObjectEventArgs e)
        {
            var id = e.DBObject.ObjectId;
            if (!CheckConflictDxfName(id))
            {
                return;
            }
            ConflictDWGManager.AddModifiedObject(id);
        }

        /// <summary>
        /// Compares the runtime class DXF name of the object with the list. ConflictDxfNames must
        /// not be set to null while handlers are hooked, because the null-forgiving access would
        /// then throw on every database event.
        /// </summary>
        private static bool CheckConflictDxfName(ObjectId id)
        {
            return conflictDxfNames!.Contains(id.ObjectClass.DxfName);
        }

        private static void OnObjectErased(object sender, ObjectErasedEventArgs e)
        {
            var id = e.DBObject.ObjectId;
            if (!CheckConflictDxfName(id))
            {
                return;
            }

            // Erased is true for an erase and false when the object is unerased, for example by
            // undo, so the two cases are recorded separately.
            if (e.Erased)
            {
                ConflictDWGManager.AddObjectErased(id);
            }
            else
            {
                ConflictDWGManager.AddObjectErasedUndo(id);
            }
        }
    }
}
