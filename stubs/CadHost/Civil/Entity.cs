// Stand-in for the CAD host's civil extension (Autodesk.Civil.DatabaseServices): the named, styled civil entity base.
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using CadHost;

namespace Autodesk.Civil.DatabaseServices
{
    /// Saved attributes: Name, Description, Style (handle).
    public abstract class Entity : Autodesk.Aec.DatabaseServices.Entity
    {
        string name = "", description = "";
        ObjectId styleId;
        public string Name { get => name; set { CheckName(value); Changing(); name = value; } }
        public string Description { get => description; set { Changing(); description = value; } }
        public ObjectId StyleId { get => styleId; set { Changing(); styleId = value; } }
        public bool IsReferenceObject => false;

        /// Records the state for an abort; civil objects accept changes also when opened for read.
        internal void Changing() => database?.TransactionManager.Snapshot(this);

        internal virtual void CheckName(string value) { }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("Name", name);
            if (description != "") e.SetAttributeValue("Description", description);
            CivilXml.SetId(e, "Style", styleId);
        }

        internal override void LoadFrom(XElement e, DrawingReader r)
        {
            base.LoadFrom(e, r);
            name = (string)e.Attribute("Name") ?? "";
            description = (string)e.Attribute("Description") ?? "";
            styleId = r.Id((string)e.Attribute("Style"));
        }
    }
}
