/*
 * Keeps the drawing's crossing label styles and moves them, together with the crossing label
 * expressions, to and from XML. Construction calls GetCollectibles while IsLoading is true, and
 * ReadFromDrawing adds three default styles (standard, conflict and proximity, in feet or metric)
 * only in that state and only when the drawing holds none; the result is then saved back. Stored
 * records become CrossingLabelStyle objects through ConvertXrecordDataToCollectible. ReadXml
 * appends imported styles to the existing ones, renaming clashes, imports expressions and saves,
 * while WriteXml writes every style followed by one Expressions element.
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
    /// Collection of crossing label styles kept in the drawing under the
    /// "Melmevex_PipeCrossingLabelStyles" key, with their label expressions carried along on XML
    /// import and export.
    /// </summary>
    [XmlRoot(ElementName = "CrossingLabelStyles")]
    public class CrossingLabelStylesCollection : PnptStyleCollectionBase
    {
        /// <summary>
        /// Pairs the storage key with the CrossingLabelStyle type; a new list is built on every
        /// get.
        /// </summary>
        public override List<KeyValuePair<string, System.Type>> CollectibleKeys
        {
            get
            {
                return new List<KeyValuePair<string, System.Type>>
                {
                    new KeyValuePair<string, System.Type>("Melmevex_PipeCrossingLabelStyles", typeof(CrossingLabelStyle) )
                };
            }
        }

        public CrossingLabelStylesCollection() : base("Melmevex_PipeCrossingLabelStyles")
        {
            // IsLoading is true only for the rest of construction, so later reads of an empty
            // drawing return an empty list instead of defaults.
            IsLoading = true;
            collectibleKey = "Melmevex_PipeCrossingLabelStyles";
            GetCollectibles();
            // Saving straight after the load persists any default styles added during it.
            SaveToDrawing(collectibles, collectibleKey);
            IsLoading = false;
        }
        /// <summary>
        /// Any key other than this collection's yields an empty list.
        /// </summary>
        protected override List<ICollectible> ReadFromDrawing(string styleKey)
        {
            List<ICollectible> retval = new List<ICollectible>();
            if (styleKey == "Melmevex_PipeCrossingLabelStyles")
            {
                // The filter compares exact runtime types, so only records that are exactly
                // CrossingLabelStyle are kept.
                var allCollectibles = ReadFromDrawing();
                if (styleKey == "Melmevex_PipeCrossingLabelStyles")
                    retval = allCollectibles.Where(s => s.GetType() == typeof(CrossingLabelStyle)).ToList();

                if (IsLoading && retval.Count == 0)
                {
                    // A feet drawing gets the imperial defaults, any other unit the metric ones.
                    if (Drawing.UnitIsFeet)
                    {
                        retval.Add(CrossingLabelStyle.CreateStandardStyle());
                        retval.Add(CrossingLabelStyle.CreateConflictStyle());
                        retval.Add(CrossingLabelStyle.CreateProximityStyle());
                    }
                    else
                    {
                        retval.Add(CrossingLabelStyle.CreateStandardMetricStyle());
                        retval.Add(CrossingLabelStyle.CreateConflictMetricStyle());
                        retval.Add(CrossingLabelStyle.CreateProximityMetricStyle());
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
            if (contentKeyPair.Key == "Melmevex_PipeCrossingLabelStyles")
            {
                collectible = new CrossingLabelStyle(data);
            }
            else
            {
                collectible = new CollectibleBase();
            }
            return collectible;
        }
        public override void ReadXml(XmlReader reader)
        {
            // The current styles are loaded first so imported names can be checked against them.
            GetCollectibles();
            reader.MoveToContent();
            // A different root name or an empty root element leaves the collection unchanged and
            // nothing is saved.
            if (reader.Name == "CrossingLabelStyles" && !reader.IsEmptyElement)
            {
                reader.ReadToFollowing("CrossingLabelStyle");
                var _styles = new List<CrossingLabelStyle>();
                // The loop ends only when the reader stops on a CrossingLabelStyle element, so
                // each style's ReadXml has to move the reader past its own element.
                while (reader.NodeType == XmlNodeType.Element & reader.Name == "CrossingLabelStyle")
                {
                    CrossingLabelStyle style = new CrossingLabelStyle();
                    style.ReadXml(reader);
                    _styles.Add(style);
                }
                foreach (var crossingLabelStyle in _styles)
                {

                    // Each style is added before the next is checked, so names from the same
                    // import also clash; with "Standard" and "Standard - (1)" present, an imported
                    // "Standard" becomes "Standard - (2)", the suffix always going on the original
                    // name.
                    int i = 0;
                    string newName = crossingLabelStyle.Name;
                    while (collectibles.Any(x=> x.Name == newName))
                    {
                        i++;
                        newName = crossingLabelStyle.Name + string.Format(" - ({0})", i);
                    }
                    if (i > 0) { crossingLabelStyle.Name = newName; }

                    collectibles.Add(crossingLabelStyle);
                }
                reader.MoveToContent();
                // A self-closing Expressions element is just stepped over; otherwise each
                // Expression is imported and the closing tag is consumed.
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Expressions" && reader.IsEmptyElement)
                {
                    reader.Read();
                }
                else
                {
                    reader.ReadToFollowing("Expression");
                    while (reader.NodeType == XmlNodeType.Element & reader.Name == "Expression")
                    {
                        // Like the style loop, this only ends if the import call moves the reader
                        // past each Expression element.
                        Application.ImportExpressionsFromXml(reader, "Melmevex_PipeCrossingLabelExpressions");
                    }
                    reader.ReadEndElement();
                }
                // Saving happens once, after both the styles and the expressions have been read.
                SaveToDrawing(collectibles, collectibleKey);
            }
        }

        /// <summary>
        /// Each style writes its own element, and the Expressions element that follows carries the
        /// attributes ReadXml hands to ImportExpressionsFromXml.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        { 
            GetCollectibles();
            foreach (var style in collectibles)
            {
                (style as CrossingLabelStyle).WriteXml(writer);                
            }
            var expressions = Application.GetExpressionsForLabel("Melmevex_PipeCrossingLabelExpressions");
            writer.WriteStartElement("Expressions");
            foreach (var expression in expressions)
            {
                writer.WriteStartElement("Expression");
                // No WriteEndAttribute is needed, because the next WriteStartAttribute or
                // WriteEndElement closes the open attribute.
                writer.WriteStartAttribute("Name");
                writer.WriteValue(expression.Name);
                // A null or empty description leaves out the Desc attribute.
                if (!string.IsNullOrEmpty(expression.Description))
                {
                    writer.WriteStartAttribute("Desc");
                    writer.WriteValue(expression.Description);
                }
                writer.WriteStartAttribute("ExpressionString");
                writer.WriteValue(expression.ExpressionString);
                writer.WriteStartAttribute("FormatResultAs");
                writer.WriteValue(expression.FormatResultAs);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
