using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Interfaces.Collections;
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CysaVia
{
    /// <summary>
    /// An item of a drawing collection: a name, a description and an id, marked modified when one
    /// of them changes.
    /// </summary>
    public class CollectibleBase : ICollectible, ICloneable, IXmlSerializable
    {
        private string _name = "";
        private string _description = "";

        public string Name
        {
            get { return _name; }
            set { if (_name != value) { _name = value; OnModified(); } }
        }

        public string Description
        {
            get { return _description; }
            set { if (_description != value) { _description = value; OnModified(); } }
        }

        public long ID { get; set; }

        public bool IsModified { get; protected set; }

        public event EventHandler<ICollectibleEventArgs> Modified;

        protected void OnModified()
        {
            IsModified = true;
            Modified?.Invoke(this, new CollectibleEventArgs(Name));
        }

        /// <summary>
        /// One "Key=value" string per field, the form the collections parse back.
        /// </summary>
        public virtual object ToXRecord()
        {
            return new Xrecord { Data = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "ID=" + ID), new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Name=" + Name), new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Description=" + Description)) };
        }

        public virtual object Clone()
        {
            var clone = (CollectibleBase)MemberwiseClone();
            clone.Modified = null;
            return clone;
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public virtual void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            Name = reader.GetAttribute("Name") ?? "";
            Description = reader.GetAttribute("Desc") ?? "";
            reader.Skip();
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("Name", Name);
            writer.WriteAttributeString("Desc", Description);
        }
    }

    public class CollectibleEventArgs : EventArgs, ICollectibleEventArgs
    {
        public string KeyName { get; }

        public CollectibleEventArgs(string keyName)
        {
            KeyName = keyName;
        }
    }

    /// <summary>
    /// Marks the properties the collections write as "Name=value" when an item has no ToXRecord.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DataSerializeAttribute : Attribute
    {
    }
}
