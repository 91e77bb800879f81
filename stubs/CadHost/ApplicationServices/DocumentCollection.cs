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

        public Document CurrentDocument => MdiActiveDocument;

        public int Count => documents.Count;

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentBecameCurrent;
        public event DocumentCollectionEventHandler DocumentToBeDeactivated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;

        internal void Add(Document doc)
        {
            documents.Add(doc);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            Activate(doc);
        }

        internal void Activate(Document doc)
        {
            if (MdiActiveDocument == doc && doc != null) return;
            if (MdiActiveDocument != null) DocumentToBeDeactivated?.Invoke(this, new DocumentCollectionEventArgs(MdiActiveDocument));
            MdiActiveDocument = doc;
            HostApplicationServices.WorkingDatabase = doc?.Database;
            DocumentBecameCurrent?.Invoke(this, new DocumentCollectionEventArgs(doc));
            if (doc != null) DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(doc));
        }

        internal void Close(Document doc)
        {
            try { DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(doc)); }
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
