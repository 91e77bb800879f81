// Stand-in for the CAD host's open drawings (Autodesk.AutoCAD.ApplicationServices.DocumentCollection) and their events.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class DocumentCollection
    {
        readonly List<Document> documents = new List<Document>();

        public Document MdiActiveDocument { get; private set; }

        // A drawing being opened is current (not yet active) while its DocumentCreated handlers run.
        public Document CurrentDocument => creating ?? MdiActiveDocument;

        Document creating;

        public int Count => documents.Count;

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentBecameCurrent;
        public event DocumentCollectionEventHandler DocumentToBeDeactivated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;

        internal void Add(Document doc)
        {
            documents.Add(doc);
            creating = doc;
            Raise(DocumentCreated, doc);
            creating = null;
            Activate(doc);
        }

        internal void Activate(Document doc)
        {
            if (MdiActiveDocument == doc && doc != null) return;
            if (MdiActiveDocument != null) Raise(DocumentToBeDeactivated, MdiActiveDocument);
            MdiActiveDocument = doc;
            HostApplicationServices.WorkingDatabase = doc?.Database;
            Raise(DocumentBecameCurrent, doc);
            if (doc != null) Raise(DocumentActivated, doc);
        }

        // Like the host, an exception thrown by one handler is reported and the other handlers still run.
        void Raise(DocumentCollectionEventHandler handler, Document doc)
        {
            if (handler == null) return;
            foreach (DocumentCollectionEventHandler h in handler.GetInvocationList())
            {
                try { h(this, new DocumentCollectionEventArgs(doc)); }
                catch (System.Exception e) { CadHost.CommandHost.Report(e); }
            }
        }

        internal void Close(Document doc)
        {
            try { Raise(DocumentToBeDestroyed, doc); }
            finally
            {
                documents.Remove(doc);
                if (MdiActiveDocument == doc) MdiActiveDocument = null;
                Activate(documents.Count > 0 ? documents[documents.Count - 1] : null);
                doc.Database.Dispose();
            }
        }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document) { Document = document; }

        public Document Document { get; }
    }
}
