/*
 * Holds a table layout (header text, target table style and layer, wrap and sort settings, and a
 * column list) and converts it to and from three stored forms: a key/value list, an Xrecord of
 * "Key=value" ASCII strings, and XML. The Xrecord writer leaves out values equal to the defaults a
 * new TableStyle already holds, so the reader starts from a fresh instance and overwrites only
 * what it finds. The key/value constructor and the Xrecord reader parse the same bracketed column
 * string. Two factory methods build the stock seven- and six-column layouts, and TableStyleColumn
 * carries one column along with the XML element that TableStyle delegates to for each column.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using CysaVia;
using RaldaTia.Modules;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using RaldaTia.Localization;

namespace BelteRix
{
    public class TableStyle : CollectibleBase, ITableStyle
    {
        public bool WrapTextInColumns { get; set; }
        /// <summary>
        /// The default here is 1, but ReadXml sets 0 when the SortDataByColumnNumber attribute is
        /// missing.
        /// </summary>
        public int SortDataByColumnNumber { get; set; } = 1;
        public string TableHeader { get; set; }
        /// <summary>
        /// "Standard" and "0" are also the values the Xrecord writer leaves out, so changing these
        /// defaults changes how existing records read back.
        /// </summary>
        public string AcadTableStyleName { get; set; } = "Standard";
        public string AcadTableLayerName { get; set; } = "0";
        /// <summary>
        /// Created here so the collection initializers in the factory methods can add to it
        /// directly, and so the Xrecord writer has a list whose Count it can read.
        /// </summary>
        public IList<ITableStyleColumn> Columns { get; set; } = new List<ITableStyleColumn>();
        private IList<IProperty> _properties;
        public IList<IProperty> Properties
        {
            get
            {
                // On every read, a null or empty backing list falls back to the application's
                // property list for the named label, so assigning an empty list brings back the
                // fallback rather than clearing it.
                if (_properties != null && _properties.Count > 0)
                    return _properties;
                return Globals.Application.GetPropertiesForLabel("Melmevex_PipeCrossingTableStyles");
            }
            set
            {
                _properties = value;
            }
        }

        private IList<IExpression> _expressions;
        public IList<IExpression> Expressions
        {
            get
            {
                // Like Properties, a null or empty backing list falls back to the application's
                // expression list for the named label on each read.
                if (_expressions != null && _expressions.Count > 0)
                    return _expressions;
                    return Globals.Application.GetExpressionsForLabel("Melmevex_PipeCrossingLabelExpressions");
            }
            set
            {
                _expressions = value;
            }
        }
        public TableStyle()
        {
        }
        /// <summary>
        /// Builds a style from key/value pairs. Unrecognized keys are ignored and a repeated key
        /// overwrites the earlier value. Values go through ToString, and ID, Wrap and Sort use
        /// Parse, so malformed text throws FormatException.
        /// </summary>
        public TableStyle(List<KeyValuePair<string, object>> data)
        {
            foreach (var itemdata in data)
            {
                switch (itemdata.Key)
                {
                    case "ID":
                        ID = long.Parse(itemdata.Value.ToString());
                        break;
                    case "Name":
                        Name = itemdata.Value.ToString();
                        break;
                    case "Desc":
                        Description = itemdata.Value.ToString();
                        break;
                    case "TS":
                        AcadTableStyleName = itemdata.Value.ToString();
                        break;
                    case "Layer":
                        AcadTableLayerName = itemdata.Value.ToString();
                        break;
                    case "Wrap":
                        WrapTextInColumns = bool.Parse(itemdata.Value.ToString());
                        break;
                    case "Sort":
                        SortDataByColumnNumber = int.Parse(itemdata.Value.ToString());
                        break;
                    case "Header":
                        TableHeader = itemdata.Value.ToString();
                        break;
                    // The value has the same shape as the Xrecord form after "Columns=", for
                    // example "[(Order=0)(Header=No.)(Width=0);(Order=1)(Value=x)(Width=0)]", with
                    // ';' separating the columns.
                    case "Columns":
                        if (Columns == null)
                        {
                            Columns = new List<ITableStyleColumn>();
                        }
                        // Clearing makes a repeated Columns key replace the list rather than
                        // append to it.
                        Columns.Clear();
                        foreach (var part in itemdata.Value.ToString().Split(';'))
                        {
                            // Turning each ")(" into a backtick splits one column into its
                            // Key=value pieces. Only the first piece keeps a leading '[' or '('
                            // and only the last keeps a trailing ')' or ']'. For example,
                            // "[(Order=0)(Width=5)" becomes "[(Order=0" and "Width=5)".
                            string[] xdatas = part.Replace(")(", "`").Split('`');
                            // A key missing from a column leaves these values as they are;
                            // InvalidText therefore defaults to empty here, not "N/A".
                            int colorder = 0;
                            string heading = "";
                            string value = "";
                            string invalidtext = "";
                            int colwidth = 0;
                            foreach (var xdata in xdatas)
                            {
                                // '[' is trimmed before '(' and ']' before ')' because the outer
                                // bracket wraps the parentheses. "[(Order=0" becomes "Order=0",
                                // and a last piece such as "Width=0)]" becomes "Width=0".
                                string colproperty = xdata.TrimStart('[').TrimStart('(').TrimEnd(']').TrimEnd(')');
                                if (colproperty.StartsWith("Order"))
                                {
                                    // Each Substring offset is the key length plus the '=': 6 for
                                    // Order, Value and Width, 7 for Header and 8 for Invalid.
                                    colorder = int.Parse(colproperty.Substring(6));
                                    continue;
                                }
                                if (colproperty.StartsWith("Header"))
                                {
                                    heading = colproperty.Substring(7);
                                    continue;
                                }

                                if (colproperty.StartsWith("Value"))
                                {
                                    value = colproperty.Substring(6);
                                    continue;
                                }
                                if (colproperty.StartsWith("Width"))
                                {
                                    colwidth = int.Parse(colproperty.Substring(6));
                                    continue;
                                }

                                if (colproperty.StartsWith("Invalid"))
                                {
                                    invalidtext = colproperty.Substring(8);
                                    continue;
                                }

                            }
                            // Columns are added in the order they appear in the string;
                            // ColumnOrder is stored but not used for sorting here.
                            ITableStyleColumn col = new TableStyleColumn(colorder, colwidth, value, heading, invalidtext);
                            Columns.Add(col);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Decodes the record through the explicit Xrecord operator and copies the result field by
        /// field. Columns takes the decoded list itself. Properties and Expressions are not copied,
        /// so they use their fallbacks.
        /// </summary>
        public TableStyle(Xrecord data)
        {
            TableStyle style = (TableStyle)data;
            ID = style.ID;
            Name = style.Name;
            Description = style.Description;
            AcadTableStyleName = style.AcadTableStyleName;
            AcadTableLayerName = style.AcadTableLayerName;
            WrapTextInColumns = style.WrapTextInColumns;
            SortDataByColumnNumber = style.SortDataByColumnNumber;
            TableHeader = style.TableHeader;
            Columns = style.Columns;
        }

        /// <summary>
        /// The seven columns are added by a collection initializer to the list the Columns field
        /// initializer created. Every column has width 0 and "N/A" as its invalid text, and each
        /// ColumnText template is stored exactly as written.
        /// </summary>
        public static ITableStyle CreateStandardStyle()
        {

            ITableStyle style = new TableStyle 
            { 
                Name = "Standard", 
                AcadTableStyleName = "Standard",
                AcadTableLayerName = "0",
                TableHeader = UIStrings.LabelTableHeading,
                Columns =
                {
                    new TableStyleColumn
                    {
                        ColumnOrder = 0,
                        ColumnWidth = 0,
                        ColumnText = "<[Counter(P0|PR0|RN|AP|GP|UN|Sn|OF)]>",
                        HeaderText = UIStrings.DataGridColumnHeaderCounter,
                        InvalidText = "N/A"
                    },
                    new TableStyleColumn
                    { 
                        ColumnOrder = 1,
                        ColumnWidth = 0, 
                        ColumnText = "<[Alignment Station(Uft|FS|P2|RN|AP|Sn|TP|B2|E0|OF)]>",
                        HeaderText = UIStrings.DataGridColumnHeaderAlignment,
                        InvalidText = "N/A"
                    },
                    new TableStyleColumn
                    { 
                        ColumnOrder = 2, 
                        ColumnWidth = 0, 
                        ColumnText = "<[Alignment Offset(Uft|P2|RN|AP|GP|UN|Sn|OF)]>",
                        HeaderText = UIStrings.DataGridColumnHeaderOffset,
                        InvalidText = "N/A"
                    },
                    new TableStyleColumn
                    { 
                        ColumnOrder = 3, 
                        ColumnWidth = 0, 
                        ColumnText = "<[Surface Elevation(Uft|P2|RN|AP|GP|UN|Sn|OF)]>",
                        HeaderText = UIStrings.DataGridColumnHeaderSurface,
                        InvalidText = "N/A"
                    },
                    new TableStyleColumn
                    { 
                        ColumnOrder = 4, 
                        ColumnWidth = 0, 
                        ColumnText = "<[Higher Pipe Inner Pipe Height(Uin|P0|RN|AP|GP|UN|Sn|OF)]>\" <[Higher Pipe Material(CU)]>" + Environment.NewLine + "FL=<[Higher Pipe Invert Elevation(Uft|P2|RN|AP|GP|UN|Sn|OF)]>",
                        HeaderText = UIStrings.DataGridColumnHeaderHigherPipe,
                        InvalidText = "N/A"
                    },
                    new TableStyleColumn
                    { 
                        ColumnOrder = 5, 
                        ColumnWidth = 0, 
                        ColumnText = "<[Lower Pipe Inner Pipe Height(Uin|P0|RN|AP|GP|UN|Sn|OF)]>\" <[Lower Pipe Material(CU)]>" + Environment.NewLine + "FL=<[Lower Pipe Invert Elevation(Uft|P2|RN|AP|GP|UN|Sn|OF)]>",
                        HeaderText = UIStrings.DataGridColumnHeaderLowerPipe,
                        InvalidText = "N/A"
                    },
                    new TableStyleColumn
                    { 
                        ColumnOrder = 6,
                        ColumnWidth = 0, 
                        ColumnText = "<[Separation Distance(Uft|P0|RN|AP|GP|UN|Sn|OF)]>' - <[SeparationDecimalAsInches(P1|PR0|RN|AP|GP|UN|Sn|OF)]>\"",
                        HeaderText = UIStrings.DataGridColumnHeaderSeparation,
                        InvalidText = "N/A"
                    }
                }
            };
            return style;
        }

        /// <summary>
        /// Follows CreateStandardStyle, but with different unit tokens in the templates, an "mm"
        /// suffix in place of the inch mark, and no Separation column, which leaves six columns.
        /// </summary>
        public static ITableStyle CreateStandardMetricStyle()
        {

            ITableStyle style = new TableStyle
            {
                Name = "Standard",
                AcadTableStyleName = "Standard",
                AcadTableLayerName = "0",
                TableHeader = UIStrings.LabelTableHeading,
                Columns =
                {
                    new TableStyleColumn
                    {
                        ColumnOrder = 0,
                        ColumnWidth = 0,
                        ColumnText = "<[Counter(P0|PR0|RN|AP|GP|UN|Sn|OF)]>",
                        HeaderText = UIStrings.DataGridColumnHeaderCounter,
                        InvalidText = "N/A"
                    },
                    new TableStyleColumn
                    {
                        ColumnOrder = 1,
                        ColumnWidth = 0,
                        ColumnText = "<[Alignment Station(Um|FS|P2|RN|AP|Sn|TP|B2|E0|OF)]>",
                        HeaderText = UIStrings.DataGridColumnHeaderAlignment,
                        InvalidText = "N/A"
                    },
                    new TableStyleColumn
                    {
                        ColumnOrder = 2,
                        ColumnWidth = 0,
                        ColumnText = "<[Alignment Offset(Um|P2|RN|AP|GP|UN|Sn|OF)]>",
                        HeaderText = UIStrings.DataGridColumnHeaderOffset,
                        InvalidText = "N/A"
                    },
                    new TableStyleColumn
                    {
                        ColumnOrder = 3,
                        ColumnWidth = 0,
                        ColumnText = "<[Surface Elevation(Um|P2|RN|AP|GP|UN|Sn|OF)]>",
                        HeaderText = UIStrings.DataGridColumnHeaderSurface,
                        InvalidText = "N/A"
                    },
                    new TableStyleColumn
                    {
                        ColumnOrder = 4,
                        ColumnWidth = 0,
                        ColumnText = "<[Higher Pipe Inner Pipe Height(Umm|P0|RN|AP|GP|UN|Sn|OF)]>mm <[Higher Pipe Material(CU)]>" + Environment.NewLine + "FL=<[Higher Pipe Invert Elevation(Um|P2|RN|AP|GP|UN|Sn|OF)]>",
                        HeaderText = UIStrings.DataGridColumnHeaderHigherPipe,
                        InvalidText = "N/A"
                    },
                    new TableStyleColumn
                    {
                        ColumnOrder = 5,
                        ColumnWidth = 0,
                        ColumnText = "<[Lower Pipe Inner Pipe Height(Umm|P0|RN|AP|GP|UN|Sn|OF)]>mm <[Lower Pipe Material(CU)]>" + Environment.NewLine + "FL=<[Lower Pipe Invert Elevation(Um|P2|RN|AP|GP|UN|Sn|OF)]>",
                        HeaderText = UIStrings.DataGridColumnHeaderLowerPipe,
                        InvalidText = "N/A"
                    }
                }
            };

            return style;
        }

        /// <summary>
        /// Writes each field as one ExtendedDataAsciiString entry of the form "Key=value". ID, Name
        /// and Sort are written every time. Desc, TS, Layer, Wrap and Header are skipped when they
        /// are empty, "Standard", "0", false and empty respectively, because the reader's fresh
        /// TableStyle already holds those values.
        /// </summary>
        public static implicit operator Xrecord(TableStyle style)
        {
            Xrecord record = new Xrecord();
            ResultBuffer rb = new ResultBuffer();
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "ID=" + style.ID.ToString()));
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Name=" + style.Name));
            if (!string.IsNullOrEmpty(style.Description))
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Desc=" + style.Description));

            if (style.AcadTableStyleName != "Standard")
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "TS=" + style.AcadTableStyleName));

            if (style.AcadTableLayerName != "0")
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Layer=" + style.AcadTableLayerName));

            if (style.WrapTextInColumns)
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Wrap=" + style.WrapTextInColumns.ToString()));

            // Sort is always written, as the reader's default of 1 would turn a missing 0 into 1.
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Sort=" + style.SortDataByColumnNumber.ToString()));

            if (!string.IsNullOrEmpty(style.TableHeader))
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Header=" + style.TableHeader));

            // All columns go into a single entry: "Columns=[" followed by
            // "(Order=n)(Header=..)(Value=..)(Width=n)(Invalid=..);" for each column, with the
            // final ';' trimmed and "]" appended. Two columns with orders 0 and 1, width 0 and
            // empty texts give "Columns=[(Order=0)(Width=0);(Order=1)(Width=0)]".
            if (style.Columns.Count > 0)
            {
                string colstr = "Columns=[";
                // The cast requires every column to be a TableStyleColumn; any other
                // implementation throws InvalidCastException.
                foreach (TableStyleColumn col in style.Columns)
                {
                    colstr += $"(Order={col.ColumnOrder.ToString()})";
                    if (!string.IsNullOrEmpty(col.HeaderText))
                        colstr += "(Header=" + col.HeaderText + ")";
                    if (!string.IsNullOrEmpty(col.ColumnText))
                        colstr += "(Value=" + col.ColumnText + ")";
                    colstr += $"(Width={col.ColumnWidth})";
                    if (!string.IsNullOrEmpty(col.InvalidText))
                        colstr += "(Invalid=" + col.InvalidText + ")";
                    colstr += ";";
                }
                colstr = colstr.TrimEnd(';');
                colstr += "]";
                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, colstr));
            }

            record.Data = rb;
            return record;
        }

        /// <summary>
        /// Starts from a new TableStyle so that omitted entries keep the constructor defaults, and
        /// a null record returns that default style. Each entry is matched by its key prefix in a
        /// fixed order, and continue makes the first matching prefix win.
        /// </summary>
        public static explicit operator TableStyle(Xrecord data)
        {
            TableStyle style = new TableStyle();
            if (data != null)
                foreach (TypedValue tv in data.Data)
                {
                    if (tv.Value.ToString().StartsWith("ID"))
                    {
                        // Trim with a character set strips any 'I', 'D' or '=' from both ends and
                        // leaves the digits, so "ID=42" gives "42". Wrap and Sort are read the
                        // same way.
                        style.ID = long.Parse(tv.Value.ToString().Trim("ID=".ToCharArray()));
                        continue;
                    }
                    if (tv.Value.ToString().StartsWith("Name"))
                    {
                        // Substring(5) skips "Name=". The other string keys skip their own
                        // prefixes the same way: "Desc=" (5), "TS=" (3), "Layer=" (6) and
                        // "Header=" (7).
                        style.Name = tv.Value.ToString().Substring(5);
                        continue;
                    }
                    if (tv.Value.ToString().StartsWith("Desc"))
                    {
                        style.Description = tv.Value.ToString().Substring(5);
                        continue;
                    }
                    if (tv.Value.ToString().StartsWith("TS"))
                    {
                        style.AcadTableStyleName = tv.Value.ToString().Substring(3);
                        continue;
                    }
                    if (tv.Value.ToString().StartsWith("Layer"))
                    {
                        style.AcadTableLayerName = tv.Value.ToString().Substring(6);
                        continue;
                    }
                    if (tv.Value.ToString().StartsWith("Wrap"))
                    {
                        style.WrapTextInColumns = bool.Parse(tv.Value.ToString().Trim("Wrap=".ToCharArray()));
                        continue;
                    }
                    if (tv.Value.ToString().StartsWith("Sort"))
                    {
                        style.SortDataByColumnNumber = int.Parse(tv.Value.ToString().Trim("Sort=".ToCharArray()));
                        continue;
                    }

                    if (tv.Value.ToString().StartsWith("Header"))
                    {
                        style.TableHeader = tv.Value.ToString().Substring(7);
                        continue;
                    }

                    if (tv.Value.ToString().StartsWith("Columns"))
                    {
                        if (style.Columns == null)
                        {
                            style.Columns = new List<ITableStyleColumn>();
                        }
                        style.Columns.Clear();
                        // Substring(8) drops "Columns=" and leaves "[...]". From there the parsing
                        // matches the key/value constructor, except that Order and Width are read
                        // with a character-set Trim instead of Substring.
                        string[] brackets = tv.Value.ToString().Substring(8).Split(';');
                        for (int i = 0; i < brackets.Length; i++)
                        {
                            string[] xdatas = brackets[i].Replace(")(", "`").Split('`');
                            int colorder = 0;
                            string heading = "";
                            string value = "";
                            string invalidtext = "";
                            int colwidth = 0;
                            foreach (var xdata in xdatas)
                            {
                                char[] ec_start = { '(', '[' };
                                char[] ec_end = { ')', ']' };
                                string colproperty = xdata.TrimStart(ec_start).TrimEnd(ec_end);
                                if (colproperty.StartsWith("Order"))
                                {
                                    colorder = int.Parse(colproperty.ToString().Trim("Order=".ToCharArray()));
                                    continue;
                                }
                                if (colproperty.StartsWith("Header"))
                                {
                                    heading = colproperty.Substring(7);
                                    continue;
                                }

                                if (colproperty.StartsWith("Value"))
                                {
                                    value = colproperty.Substring(6);
                                    continue;
                                }
                                if (colproperty.StartsWith("Width"))
                                {
                                    colwidth = int.Parse(colproperty.ToString().Trim("Width=".ToCharArray()));
                                    continue;
                                }

                                if (colproperty.StartsWith("Invalid"))
                                {
                                    invalidtext = colproperty.Substring(8);
                                    continue;
                                }

                            }
                            ITableStyleColumn col = new TableStyleColumn(colorder, colwidth, value, heading, invalidtext);
                            style.Columns.Add(col);
                        }
                    }
                }
            return style;

        }

        /// <summary>
        /// ID is not read from the XML; it is set to the current tick count, so each load gets a
        /// new value. Missing attributes give null for Name and "", "Standard", "0", false, 0 and
        /// "" for the rest. bool.Parse and int.Parse throw on malformed text.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            ID = DateTime.Now.Ticks;
            reader.MoveToContent();
            if (reader.Name == "TableStyle")
            {
                // XNode.ReadFrom consumes the whole element and leaves the reader positioned after
                // it.
                XElement xElement = XNode.ReadFrom(reader) as XElement;
                if (xElement != null)
                {
                    Name = xElement.Attribute("Name")?.Value;
                    Description = xElement.Attribute("Desc")?.Value ?? "";
                    AcadTableStyleName = xElement.Attribute("AcadTableStyleName")?.Value ?? "Standard";
                    AcadTableLayerName = xElement.Attribute("AcadTableLayerName")?.Value ?? "0";
                    WrapTextInColumns = bool.Parse(xElement.Attribute("WrapTextInColumns")?.Value ?? "false");
                    SortDataByColumnNumber = int.Parse(xElement.Attribute("SortDataByColumnNumber")?.Value ?? "0");
                    TableHeader = xElement.Attribute("TableHeader")?.Value ?? "";
                    XElement colsElement = xElement.Element("Columns");
                    // The column list is replaced only when a Columns element exists; otherwise
                    // the current list stays.
                    if (colsElement != null)
                    {
                        IList<ITableStyleColumn> columns = new List<ITableStyleColumn>();
                        foreach (XElement colElement in colsElement.Elements("Column"))
                        {
                            var col = new TableStyleColumn();
                            // Each Column element gets its own reader, so TableStyleColumn.ReadXml
                            // sees that element as the content it moves to.
                            using(var xreader = colElement.CreateReader())
                            {
                                col.ReadXml(xreader);
                            }
                            columns.Add(col);
                        }
                        Columns = columns;
                    }
                }
            }
        }
        /// <summary>
        /// Writes its own TableStyle start tag, which ReadXml checks for. ID is not written. Desc
        /// and TableHeader are left out when empty, and ReadXml reads them back as "".
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("TableStyle");
            writer.WriteAttributeString("Name", Name);
            if (!string.IsNullOrEmpty(Description))
                writer.WriteAttributeString("Desc", Description);
            writer.WriteAttributeString("AcadTableStyleName", AcadTableStyleName);
            writer.WriteAttributeString("AcadTableLayerName", AcadTableLayerName);
            writer.WriteAttributeString("WrapTextInColumns", WrapTextInColumns.ToString());
            writer.WriteAttributeString("SortDataByColumnNumber", SortDataByColumnNumber.ToString());
            if (!string.IsNullOrEmpty(TableHeader))
                writer.WriteAttributeString("TableHeader", TableHeader);

            writer.WriteStartElement("Columns");
            // Every column must be a TableStyleColumn for this cast to succeed.
            foreach (ITableStyleColumn col in Columns)
            {
                ((TableStyleColumn)col).WriteXml(writer);
            }

            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        public override object ToXRecord()
        {
            // Goes through the implicit Xrecord operator above.
            return (Xrecord)this;
        }
    }
    /// <summary>
    /// One table column: its order, width, text template, header, and the text shown when a value
    /// is invalid. Its XML form is a single Column element whose values are all attributes.
    /// </summary>
    public class TableStyleColumn : ITableStyleColumn, IXmlSerializable
    {
        public int ColumnOrder { get; set; }
        public int ColumnWidth { get; set; }
        public string ColumnText { get; set; } = "";
        public string HeaderText { get; set; } = "";
        /// <summary>
        /// The parameterless constructor sets "N/A", while the parameterized one defaults to "",
        /// which is what both TableStyle parsers pass when a column has no Invalid piece.
        /// </summary>
        public string InvalidText { get; set; } = "N/A";
        public TableStyleColumn()
        {
        }
        public TableStyleColumn(int columnOrder, int columnWidth = 0, string columnText = "", string headerText = "", string invalidText = "")
        {
            ColumnOrder = columnOrder;
            ColumnWidth = columnWidth;
            ColumnText = columnText;
            HeaderText = headerText;
            InvalidText = invalidText;
        }
        public XmlSchema GetSchema()
        {
            // No schema is supplied; null is the usual return for IXmlSerializable.
            return null;
        }
        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            if (reader.Name == "Column")
            {
                XElement xElement = XNode.ReadFrom(reader) as XElement;
                if (xElement != null)
                {
                    // The explicit XAttribute-to-int conversion throws when the attribute is
                    // absent, so ColumnOrder and ColumnWidth are required. The string attributes
                    // fall back to "", "" and "N/A".
                    ColumnOrder = (int)xElement.Attribute("ColumnOrder");
                    ColumnWidth = (int)xElement.Attribute("ColumnWidth");
                    ColumnText = (string)xElement.Attribute("ColumnText") ?? "";
                    HeaderText = (string)xElement.Attribute("HeaderText") ?? "";
                    InvalidText = (string)xElement.Attribute("InvalidText") ?? "N/A";
                }
            }
        }

        /// <summary>
        /// Empty strings are left out, so an empty InvalidText reads back through ReadXml as "N/A".
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Column");
            writer.WriteAttributeString("ColumnOrder", ColumnOrder.ToString());
            writer.WriteAttributeString("ColumnWidth", ColumnWidth.ToString());
            if (!string.IsNullOrEmpty(ColumnText))
                writer.WriteAttributeString("ColumnText", ColumnText);
            if (!string.IsNullOrEmpty(HeaderText))
                writer.WriteAttributeString("HeaderText", HeaderText);
            if (!string.IsNullOrEmpty(InvalidText))
                writer.WriteAttributeString("InvalidText", InvalidText);
            writer.WriteEndElement();
        }
    }
}
