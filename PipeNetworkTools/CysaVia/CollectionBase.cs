/*
 * A derived collection supplies the drawing storage through ReadFromDrawing, SaveToDrawing and
 * ConvertXrecordDataToCollectible, and names its item types in CollectibleKeys. Each public member
 * goes through GetCollectibles, so the first use reads the drawing. Every change then goes through
 * Save, which writes the whole list under collectibleKey and raises Modified.
 */
using LorroRen.Interfaces.Collections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CysaVia
{
    /// <summary>
    /// Items kept in the drawing under collectibleKey. They are read on first use and written back
    /// whole after every change; InvalidateCache makes the next use read them again.
    /// </summary>
    public abstract class CollectionBase : ICollectionBase, IEnumerable<ICollectible>, IXmlSerializable
    {
        /// <summary>
        /// The cached items; GetCollectibles replaces this list on each read from the drawing.
        /// </summary>
        protected List<ICollectible> collectibles = new List<ICollectible>();
        protected string collectibleKey;
        /// <summary>
        /// False until the first read and again after InvalidateCache.
        /// </summary>
        private bool _isRead;

        protected bool IsLoading { get; set; }

        public event EventHandler<ICollectibleEventArgs> Modified;

        protected CollectionBase() { }

        protected CollectionBase(string keyName)
        {
            collectibleKey = keyName;
        }

        public virtual List<KeyValuePair<string, Type>> CollectibleKeys => new List<KeyValuePair<string, Type>>();

        /// <summary>
        /// Counting also triggers the first read from the drawing.
        /// </summary>
        public int Count => GetCollectibles().Count;

        public ICollectible this[int index] => GetCollectibles()[index];

        public List<ICollectible> GetCollectibles()
        {
            if (!_isRead)
            {
                collectibles = ReadFromDrawing(collectibleKey);
                _isRead = true;
            }
            return collectibles;
        }

        public void InvalidateCache()
        {
            _isRead = false;
        }

        protected abstract void SaveToDrawing<T>(List<T> allCollectibles, string keyName) where T : ICollectible;

        protected abstract List<ICollectible> ReadFromDrawing();

        /// <summary>
        /// The default ignores the key, so a collection only needs to override one of the two
        /// overloads.
        /// </summary>
        protected virtual List<ICollectible> ReadFromDrawing(string styleKey)
        {
            return ReadFromDrawing();
        }

        protected abstract ICollectible ConvertXrecordDataToCollectible(List<KeyValuePair<string, object>> data, KeyValuePair<string, Type> contentKeyPair);

        /// <summary>
        /// keyName only names the Modified event argument; the data is always saved under
        /// collectibleKey.
        /// </summary>
        private void Save(string keyName)
        {
            SaveToDrawing(GetCollectibles(), collectibleKey);
            Modified?.Invoke(this, new CollectibleEventArgs(keyName));
        }

        public void Add(ICollectible newCollectible)
        {
            GetCollectibles().Add(newCollectible);
            Save(newCollectible.Name);
        }

        public void Clear()
        {
            GetCollectibles().Clear();
            Save(collectibleKey);
        }

        public bool Contains(string keyName) => GetCollectibles().Any(x => x.Name == keyName);

        public bool Contains(long id) => GetCollectibles().Any(x => x.ID == id);

        public bool Contains(ICollectible collectible) => GetCollectibles().Contains(collectible);

        /// <summary>
        /// An index out of range throws before anything is saved.
        /// </summary>
        public void Remove(int index)
        {
            GetCollectibles().RemoveAt(index);
            Save(collectibleKey);
        }

        /// <summary>
        /// Removes every item with that name and saves even when none matched.
        /// </summary>
        public void Remove(string keyName)
        {
            GetCollectibles().RemoveAll(x => x.Name == keyName);
            Save(keyName);
        }

        /// <summary>
        /// Replaces the item with the same ID, or adds it when there is none.
        /// </summary>
        public void Update(ICollectible collectible)
        {
            var all = GetCollectibles();
            // With items whose IDs are 5 and 9, an item with ID 9 replaces the second one, while
            // ID 7 gives -1 and is appended.
            int index = all.FindIndex(x => x.ID == collectible.ID);
            if (index < 0)
                all.Add(collectible);
            else
                all[index] = collectible;
            Save(collectible.Name);
        }

        /// <summary>
        /// Picks the item type registered under collectibleKey and builds the item from a single
        /// Name entry; the ID comes from the current clock ticks.
        /// </summary>
        public ICollectible NewCollectible(string collectibleName = "")
        {
            var keyPair = CollectibleKeys.FirstOrDefault(k => k.Key == collectibleKey);
            var collectible = ConvertXrecordDataToCollectible(new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("Name", collectibleName) }, keyPair);
            collectible.ID = DateTime.Now.Ticks;
            return collectible;
        }

        /// <summary>
        /// Any failure while writing or serializing gives false instead of throwing.
        /// </summary>
        public bool ExportAsXML(string fileName)
        {
            try
            {
                using (var writer = new StreamWriter(fileName))
                {
                    new XmlSerializer(GetType()).Serialize(writer, this);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Enumerates a copy, so the collection can be changed during a loop over it.
        /// </summary>
        public IEnumerator<ICollectible> GetEnumerator() => GetCollectibles().ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public XmlSchema GetSchema()
        {
            return null;
        }

        public virtual void ReadXml(XmlReader reader)
        {
            reader.Skip();
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            // Only items that implement IXmlSerializable are written; other items are left out of
            // the XML.
            foreach (var collectible in GetCollectibles().OfType<IXmlSerializable>())
            {
                collectible.WriteXml(writer);
            }
        }
    }
}
