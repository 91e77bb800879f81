/*
 * Keeps the drawing's crossing table styles and moves them to and from XML along with the crossing
 * label expressions. Construction loads the styles with IsLoading set, so one standard table
 * style, in feet or metric, is added and saved when the drawing holds none. Stored records become
 * TableStyle objects. ReadXml appends imported TableStyle elements with clashing names given a
 * numbered suffix, imports the expressions that follow and saves, while WriteXml writes each style
 * and then an Expressions element holding only names and expression strings.
 */
using RaldaTia.Modules;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using BelteRix;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using static RaldaTia.Modules.Globals;

namespace CysaVia
{
    /// <summary>
    /// Collection of crossing table styles kept in the drawing under the
    /// "Melmevex_PipeCrossingTableStyles" key.
    /// </summary>
    [XmlRoot(ElementName = "CrossingTableStyles")]
    public class CrossingTableStylesCollection : PnptStyleCollectionBase
    {
        /// <summary>
        /// The storage key is paired with the ITableStyle type, and a new list is built on every
        /// get.
        /// </summary>
        public override List<KeyValuePair<string, System.Type>> CollectibleKeys
        {
            get
            {
                return new List<KeyValuePair<string, System.Type>>
                {
                    new KeyValuePair<string, System.Type>("Melmevex_PipeCrossingTableStyles", typeof(ITableStyle))
                };
            }
        }
 
        public CrossingTableStylesCollection() : base("Melmevex_PipeCrossingTableStyles")
        {
            // While IsLoading is true, ReadFromDrawing may add the default style, and the save
            // that follows stores it.
            IsLoading = true;
            collectibleKey = "Melmevex_PipeCrossingTableStyles";
            GetCollectibles();
            SaveToDrawing(collectibles, collectibleKey);
            IsLoading = false;
        }
        /// <summary>
        /// Only records whose runtime type is exactly TableStyle are returned, and any other key
        /// yields an empty list.
        /// </summary>
        protected override List<ICollectible> ReadFromDrawing(string styleKey)
        {
            List<ICollectible> retval = new List<ICollectible>();
            if (styleKey == "Melmevex_PipeCrossingTableStyles")
            {
                var allCollectibles = ReadFromDrawing();
                if (styleKey == "Melmevex_PipeCrossingTableStyles")
                    retval = allCollectibles.Where(s => s.GetType() == typeof(TableStyle)).ToList();

                // Exactly one default is added, chosen by whether the drawing uses feet.
                if (IsLoading && retval.Count == 0)
                {
                    if (Drawing.UnitIsFeet)
                    {
                        retval.Add((ICollectible)TableStyle.CreateStandardStyle());
                    }
                    else
                    {
                        retval.Add((ICollectible)TableStyle.CreateStandardMetricStyle());
                    }
                }
            }
            return retval;
        }
        /// <summary>
        /// Keys other than this collection's produce a bare CollectibleBase rather than null.
        /// </summary>
        protected override ICollectible ConvertXrecordDataToCollectible(List<KeyValuePair<string, object>> data, KeyValuePair<string, System.Type> contentKeyPair)
        {
            ICollectible collectible = null;
            if (contentKeyPair.Key == "Melmevex_PipeCrossingTableStyles")
            {
                collectible = new TableStyle(data);
            }
            else
            {
                collectible = new CollectibleBase();
            }
            return collectible;
        }
        public override void ReadXml(XmlReader reader)
        {
            GetCollectibles();
            reader.MoveToContent();
            reader.MoveToContent();
            // Any root name other than CrossingTableStyles leaves the collection unchanged and
            // unsaved.
            if (reader.Name == "CrossingTableStyles")
            {
                reader.ReadToFollowing("TableStyle");
                var _styles =new List<ITableStyle>();
                // Each TableStyle's ReadXml has to move the reader past its element for this loop
                // to end.
                while (reader.NodeType == XmlNodeType.Element & reader.Name == "TableStyle")
                {
                    TableStyle style = new TableStyle();
                    style.ReadXml(reader);
                    _styles.Add(style);
                }
                // With "Grid" already present, an imported "Grid" becomes "Grid - (1)"; styles
                // added earlier in the same import count as existing names.
                foreach (TableStyle tableStyle in _styles)
                {
                    int i = 0;
                    string newName = tableStyle.Name;
                    while (collectibles.Any(x => x.Name == newName))
                    {
                        i++;
                        newName = tableStyle.Name + string.Format(" - ({0})", i);
                    }
                    if (i > 0) { tableStyle.Name = newName; }
                    
                    collectibles.Add(tableStyle);
                }
                // The one flag decides both steps: a self-closing Expressions element skips the
                // search and is stepped over by Read, while a non-empty one is searched for
                // Expression children and its closing tag is consumed by ReadEndElement.
                bool emptyExpressions = reader.MoveToContent() == XmlNodeType.Element && reader.Name == "Expressions" && reader.IsEmptyElement;
                if (!emptyExpressions) reader.ReadToFollowing("Expression");
                while (reader.NodeType == XmlNodeType.Element & reader.Name == "Expression")
                {
                    // Expressions go under the same key WriteXml reads them from, so an exported
                    // file imports back into the same set.
                    Application.ImportExpressionsFromXml(reader, "Melmevex_PipeCrossingLabelExpressions");
                }
                if (emptyExpressions) reader.Read(); else reader.ReadEndElement();
                SaveToDrawing(collectibles, collectibleKey);
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            GetCollectibles();
            foreach (var style in collectibles)
            {
                (style as TableStyle).WriteXml(writer);
            }
            // Only Name and ExpressionString are written for each expression, with no description
            // or result format.
            var expressions = Application.GetExpressionsForLabel("Melmevex_PipeCrossingLabelExpressions");
            writer.WriteStartElement("Expressions");
            foreach (var expression in expressions)
            {
                writer.WriteStartElement("Expression");
                writer.WriteStartAttribute("Name");
                writer.WriteValue(expression.Name);
                writer.WriteStartAttribute("ExpressionString");
                writer.WriteValue(expression.ExpressionString);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
