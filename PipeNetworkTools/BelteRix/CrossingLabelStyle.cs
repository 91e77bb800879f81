/*
 * Holds one crossing label style (label text template, layer, colour, rotation, object style name
 * and style type) and converts it between key/value lists, AutoCAD Xrecords and XML. Static
 * factory methods build six built-in styles: imperial and metric versions of Standard, Conflict
 * and Proximity. The Xrecord constructor and ToXRecord both go through the two conversion
 * operators, so the Xrecord format is defined only in those operators. The Xrecord and XML writers
 * leave out values that equal the property defaults, and the readers start from those defaults, so
 * a value that was left out is restored from its default when read back.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using CysaVia;
using LorroRen;
using LorroRen.Enums;
using LorroRen.Interfaces.Styles;
using LorroRen.Interfaces.Labels;
using static RaldaTia.Modules.Globals;
namespace BelteRix
{
    /// <summary>
    /// ID, Name and Description are not declared here; they are inherited from CollectibleBase.
    /// ToXRecord, ReadXml and WriteXml override members of that base.
    /// </summary>
    public class CrossingLabelStyle : CollectibleBase, ICrossingLabelStyle
    {
        public double LabelRotation { get; set; }
        /// <summary>
        /// Nothing is stored here: each read of Properties or Expressions queries Application again
        /// with a fixed key, and neither property can be set.
        /// </summary>
        public IList<IProperty> Properties { get { return Application.GetPropertiesForLabel("Melmevex_PipeCrossingLabelStyles"); } }
        public IList<IExpression> Expressions { get { return Application.GetExpressionsForLabel("Melmevex_PipeCrossingLabelExpressions"); } }
        /// <summary>
        /// These initial values are the ones the Xrecord and XML writers skip. Changing a default
        /// without changing the matching check in the writers and readers would change how saved
        /// styles load.
        /// </summary>
        public StyleType StyleType { get; set; } = StyleType.Labels;
        public string AcadObjectStyleName { get; set; } = "Standard";
        public string LabelContent { get; set; } = "";
        public string LabelLayerName { get; set; } = "0";
        /// <summary>
        /// Typed as object, but every assignment in this class stores a string. The writers compare
        /// Color.ToString() against "ByLayer".
        /// </summary>
        public object Color { get; set; } = "ByLayer";

        //CONSTRUCTORS
        public CrossingLabelStyle() { }
        /// <summary>
        /// Keys must match exactly, including case. Unknown keys are ignored, and a repeated key
        /// overwrites the earlier value. Each value is read through ToString(), so a null value
        /// throws.
        /// </summary>
        public CrossingLabelStyle(List<KeyValuePair<string, object>> data)
        {
            foreach (KeyValuePair<string, object> entry in data)
            {
                if (entry.Key == "ID")
                {
                    // Int64.Parse throws on a non-numeric ID, whereas StyleType and LabelRotation
                    // below use TryParse and fall back to zero.
                    this.ID = Int64.Parse(entry.Value.ToString());
                }
                if (entry.Key == "Name")
                {
                    this.Name = entry.Value.ToString();
                }
                if (entry.Key == "Description")
                {
                    this.Description = entry.Value.ToString();
                }
                if (entry.Key == "StyleType")
                {
                    // If parsing fails, type stays 0 and is cast to StyleType without a range
                    // check. For example, "abc" becomes (StyleType)0.
                    int.TryParse(entry.Value.ToString(), out int type);
                    this.StyleType = (StyleType)type;
                }
                if (entry.Key == "AcadObjectStyleName")
                {
                    this.AcadObjectStyleName = entry.Value.ToString();
                }
                if (entry.Key == "LabelRotation")
                {
                    // A value that does not parse leaves rotation at 0.0, which is also the
                    // property default.
                    double.TryParse(entry.Value.ToString(), out double rotation);
                    this.LabelRotation = rotation;
                }
                if (entry.Key == "LabelContent")
                {
                    this.LabelContent = entry.Value.ToString();
                }
                if (entry.Key == "LabelLayerName")
                {
                    this.LabelLayerName = entry.Value.ToString();
                }
                if (entry.Key == "Color")
                {
                    this.Color = entry.Value.ToString();
                }
            }
        }
        public CrossingLabelStyle(Xrecord data)
        {
            // Reuses the explicit operator and then copies each field onto this instance. A null
            // Xrecord therefore yields an instance with default values.
            CrossingLabelStyle style = (CrossingLabelStyle)data;
            this.ID = style.ID;
            this.Name = style.Name;
            this.Description = style.Description;
            this.StyleType = style.StyleType;
            this.LabelLayerName = style.LabelLayerName;
            this.LabelRotation = style.LabelRotation;
            this.LabelContent = style.LabelContent;
            this.AcadObjectStyleName = style.AcadObjectStyleName;
            this.Color = style.Color;
        }

        /// <summary>
        /// Serialization is done by the implicit Xrecord operator; the result is returned as object
        /// to match the base signature.
        /// </summary>
        public override object ToXRecord() 
        { 
            return (Xrecord)this; 
        }
       
        //STATIC METHODS
        public static ICrossingLabelStyle CreateStandardStyle()
        {
            // Imperial Standard style. Color is left at "ByLayer", so it is not written when the
            // style is saved.
            ICrossingLabelStyle labelStyle = new CrossingLabelStyle
            {
                StyleType = StyleType.Labels,
                AcadObjectStyleName = "Standard",
                LabelLayerName = "0",
                LabelRotation = 0.0,
                Name = "Standard",
                Description = "Default label, showing the crossing number, station at crossing, higher and lower pipe crossing flow lines, and separation distance in feed and inches.",
                LabelContent = "CROSSING <[Counter(P0|PR0|RN|AP|GP|UN|Sn|OF)]>" + Environment.NewLine +
                "STA. <[Alignment Station(Uft|FS|P2|RN|AP|Sn|TP|B2|E0|OF)]> <[Alignment Name(CU)]>" + Environment.NewLine +
                "<[Higher Pipe Inner Pipe Height(Uin|P0|RN|AP|GP|UN|Sn|OF)]>\" <[Higher Pipe Material(CU)]> FL=<[Higher Pipe Invert Elevation(Uft|P2|RN|AP|GP|UN|Sn|OF)]>" + Environment.NewLine +
                "<[Lower Pipe Inner Pipe Height(Uin|P0|RN|AP|GP|UN|Sn|OF)]>\" <[Lower Pipe Material(CU)]> FL=<[Lower Pipe Invert Elevation(Uft|P2|RN|AP|GP|UN|Sn|OF)]>" + Environment.NewLine +
                "SEPARATION= <[Separation Distance(Uft|P0|RN|AP|GP|UN|Sn|OF)]>' - <[SeparationDecimalAsInches(P1|PR0|RN|AP|GP|UN|Sn|OF)]>\""
            };

            return labelStyle;
        }
        public static ICrossingLabelStyle CreateConflictStyle()
        {
            // Conflict sets an explicit Color string. Because it differs from "ByLayer", both
            // writers store it, unlike the Standard style.
            ICrossingLabelStyle labelStyle = new CrossingLabelStyle
            {
                StyleType = StyleType.Labels,
                AcadObjectStyleName = "Standard",
                LabelLayerName = "0",
                LabelRotation = 0.0,
                Color = "255,0,0",
                Name = "Conflict",
                Description = "Default conflict label, showing the crossing number, station at crossing, and higher and lower pipe crossing flow lines.",
                LabelContent = "!!!CROSSING CONFLICT!!!" + Environment.NewLine + "CROSSING <[Counter(P0|PR0|RN|AP|GP|UN|Sn|OF)]>" + Environment.NewLine +
                "STA. <[Alignment Station(Uft|FS|P2|RN|AP|Sn|TP|B2|E0|OF)]> <[Alignment Name(CU)]>" + Environment.NewLine +
                "<[Higher Pipe Inner Pipe Height(Uin|P0|RN|AP|GP|UN|Sn|OF)]>\" <[Higher Pipe Material(CU)]> FL=<[Higher Pipe Invert Elevation(Uft|P2|RN|AP|GP|UN|Sn|OF)]>" + Environment.NewLine +
                "<[Lower Pipe Inner Pipe Height(Uin|P0|RN|AP|GP|UN|Sn|OF)]>\" <[Lower Pipe Material(CU)]> FL=<[Lower Pipe Invert Elevation(Uft|P2|RN|AP|GP|UN|Sn|OF)]>"
            };

            return labelStyle;
        }
        public static ICrossingLabelStyle CreateProximityStyle()
        {
            // Same layout as Conflict apart from the first text line, the Name and the Color
            // string.
            ICrossingLabelStyle labelStyle = new CrossingLabelStyle
            {
                StyleType = StyleType.Labels,
                AcadObjectStyleName = "Standard",
                LabelLayerName = "0",
                LabelRotation = 0.0,
                Color = "255,255,0",
                Name = "Proximity",
                Description = "Default proximity label, showing the crossing number, station at crossing, and higher and lower pipe crossing flow lines.",
                LabelContent = "!!PROXIMITY ERROR!!" + Environment.NewLine + "CROSSING <[Counter(P0|PR0|RN|AP|GP|UN|Sn|OF)]>" + Environment.NewLine +
                "STA. <[Alignment Station(Uft|FS|P2|RN|AP|Sn|TP|B2|E0|OF)]> <[Alignment Name(CU)]>" + Environment.NewLine +
                "<[Higher Pipe Inner Pipe Height(Uin|P0|RN|AP|GP|UN|Sn|OF)]>\" <[Higher Pipe Material(CU)]> FL=<[Higher Pipe Invert Elevation(Uft|P2|RN|AP|GP|UN|Sn|OF)]>" + Environment.NewLine +
                "<[Lower Pipe Inner Pipe Height(Uin|P0|RN|AP|GP|UN|Sn|OF)]>\" <[Lower Pipe Material(CU)]> FL=<[Lower Pipe Invert Elevation(Uft|P2|RN|AP|GP|UN|Sn|OF)]>"
            };

            return labelStyle;
        }
        public static ICrossingLabelStyle CreateStandardMetricStyle()
        {
            // Uses the same Name and Description as the imperial Standard style and differs only
            // in the unit codes and suffixes inside LabelContent. Code that looks styles up by
            // Name cannot tell the two apart.
            ICrossingLabelStyle labelStyle = new CrossingLabelStyle
            {
                StyleType = StyleType.Labels,
                AcadObjectStyleName = "Standard",
                LabelLayerName = "0",
                LabelRotation = 0.0,
                Name = "Standard",
                Description = "Default label, showing the crossing number, station at crossing, higher and lower pipe crossing flow lines, and separation distance in feed and inches.",
                LabelContent = "CROSSING <[Counter(P0|PR0|RN|AP|GP|UN|Sn|OF)]>" + Environment.NewLine +
                "STA. <[Alignment Station(Um|FS|P2|RN|AP|Sn|TP|B2|E0|OF)]>  <[Alignment Name(CU)]>" + Environment.NewLine +
                "<[Higher Pipe Inner Pipe Height(Umm|P0|RN|AP|GP|UN|Sn|OF)]>mm <[Higher Pipe Material(CU)]> FL=<[Higher Pipe Invert Elevation(Um|P2|RN|AP|GP|UN|Sn|OF)]>" + Environment.NewLine +
                "<[Lower Pipe Inner Pipe Height(Umm|P0|RN|AP|GP|UN|Sn|OF)]>mm <[Lower Pipe Material(CU)]> FL=<[Lower Pipe Invert Elevation(Um|P2|RN|AP|GP|UN|Sn|OF)]>" + Environment.NewLine +
                "SEPARATION= <[Separation Distance(Umm|P0|RN|AP|GP|UN|Sn|OF)]>mm"
            };

            return labelStyle;
        }
        public static ICrossingLabelStyle CreateConflictMetricStyle()
        {
            // Metric counterpart of CreateConflictStyle: the same Name, Color and description,
            // with metric unit codes in the content.
            ICrossingLabelStyle labelStyle = new CrossingLabelStyle
            {
                StyleType = StyleType.Labels,
                AcadObjectStyleName = "Standard",
                LabelLayerName = "0",
                LabelRotation = 0.0,
                Color = "255,0,0",
                Name = "Conflict",
                Description = "Default conflict label, showing the crossing number, station at crossing, and higher and lower pipe crossing flow lines.",
                LabelContent = "!!!CROSSING CONFLICT!!!" + Environment.NewLine + "CROSSING <[Counter(P0|PR0|RN|AP|GP|UN|Sn|OF)]>" + Environment.NewLine +
                "STA. <[Alignment Station(Um|FS|P2|RN|AP|Sn|TP|B2|E0|OF)]> <[Alignment Name(CU)]>" + Environment.NewLine +
                "<[Higher Pipe Inner Pipe Height(Umm|P0|RN|AP|GP|UN|Sn|OF)]>mm <[Higher Pipe Material(CU)]> FL=<[Higher Pipe Invert Elevation(Um|P2|RN|AP|GP|UN|Sn|OF)]>" + Environment.NewLine +
                "<[Lower Pipe Inner Pipe Height(Umm|P0|RN|AP|GP|UN|Sn|OF)]>mm <[Lower Pipe Material(CU)]> FL=<[Lower Pipe Invert Elevation(Um|P2|RN|AP|GP|UN|Sn|OF)]>"
            };

            return labelStyle;
        }
        public static ICrossingLabelStyle CreateProximityMetricStyle()
        {
            // Metric counterpart of CreateProximityStyle, built the same way as the other metric
            // factories.
            ICrossingLabelStyle labelStyle = new CrossingLabelStyle
            {
                StyleType = StyleType.Labels,
                AcadObjectStyleName = "Standard",
                LabelLayerName = "0",
                LabelRotation = 0.0,
                Color = "255,255,0",
                Name = "Proximity",
                Description = "Default proximity label, showing the crossing number, station at crossing, and higher and lower pipe crossing flow lines.",
                LabelContent = "!!PROXIMITY ERROR!!" + Environment.NewLine + "CROSSING <[Counter(P0|PR0|RN|AP|GP|UN|Sn|OF)]>" + Environment.NewLine +
                "STA. <[Alignment Station(Um|FS|P2|RN|AP|Sn|TP|B2|E0|OF)]> <[Alignment Name(CU)]>" + Environment.NewLine +
                "<[Higher Pipe Inner Pipe Height(Umm|P0|RN|AP|GP|UN|Sn|OF)]>mm <[Higher Pipe Material(CU)]> FL=<[Higher Pipe Invert Elevation(Um|P2|RN|AP|GP|UN|Sn|OF)]>" + Environment.NewLine +
                "<[Lower Pipe Inner Pipe Height(Umm|P0|RN|AP|GP|UN|Sn|OF)]>mm <[Lower Pipe Material(CU)]> FL=<[Lower Pipe Invert Elevation(Um|P2|RN|AP|GP|UN|Sn|OF)]>"
            };

            return labelStyle;
        }
       
        //CAD CONVERSIONS
        public static implicit operator Xrecord(CrossingLabelStyle style)
        {
            // Each field is stored as a single ASCII string of the form "Key=value" in one
            // ResultBuffer. The explicit operator below identifies entries by their key prefix,
            // not by their position.
            Xrecord dataXrecord = new Xrecord();
            ResultBuffer style_data = new ResultBuffer();

            // ID, Name and Type are always written. The remaining keys are written only when their
            // value differs from its default.
            style_data.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "ID=" + style.ID.ToString()));

            style_data.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Name=" + style.Name));

            // Description is omitted when it is null or empty, so reading back leaves whatever
            // Description the new instance starts with.
            if (!string.IsNullOrEmpty(style.Description) && style.Description.Length > 0)
                style_data.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Desc=" + style.Description));

            style_data.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Type=" + ((int)style.StyleType).ToString()));

            // An empty object style name is omitted. On reading it comes back as "Standard", the
            // constructor default, not as empty.
            if (!string.IsNullOrEmpty(style.AcadObjectStyleName) && style.AcadObjectStyleName.Length > 0)
                style_data.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "ObjStyle=" + style.AcadObjectStyleName));

            // A rotation of exactly 0 is omitted, and the reader leaves LabelRotation at its 0.0
            // default.
            if (style.LabelRotation != 0)
                style_data.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Rotation=" + style.LabelRotation.ToString()));

            if (!string.IsNullOrEmpty(style.LabelContent) && style.LabelContent.Length > 0)
                style_data.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Content=" + style.LabelContent));

            // Layer "0" or empty is omitted. The reader restores "0" in both cases, so the round
            // trip holds.
            if (!string.IsNullOrEmpty(style.LabelLayerName) && style.LabelLayerName != "0")
                style_data.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Layer=" + style.LabelLayerName));

            // A Color whose text is "ByLayer" is omitted, matching the property default that the
            // reader starts from.
            if (style.Color.ToString() != "ByLayer")
                style_data.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Color=" + style.Color.ToString()));

            dataXrecord.Data = style_data;

            return dataXrecord;
        }
        /// <summary>
        /// Starts from a default instance and overwrites only the fields whose keys are present. A
        /// null Xrecord returns a style with all defaults.
        /// </summary>
        public static explicit operator CrossingLabelStyle(Xrecord data)
        {
            CrossingLabelStyle style = new CrossingLabelStyle();
            if (data != null)
            {
                foreach (TypedValue entry in data.Data)
                {
                    // Each entry is tested against every prefix with independent if statements. No
                    // key is a prefix of another key, so at most one branch matches each entry.
                    if (entry.Value.ToString().StartsWith("ID"))
                    {
                        // Trim strips the characters 'I', 'D' and '=' from both ends, not the
                        // literal prefix. For example, "ID=42" becomes "42", and Int64.Parse then
                        // reads 42.
                        style.ID = Int64.Parse(entry.Value.ToString().Trim("ID=".ToCharArray()));
                    }
                    if (entry.Value.ToString().StartsWith("Name"))
                    {
                        // Each Substring offset is the key length plus one for '='. For example,
                        // "Name=Conflict".Substring(5) gives "Conflict", and "Desc=", "Type=" use
                        // 5 as well.
                        style.Name = entry.Value.ToString().Substring(5);
                    }
                    if (entry.Value.ToString().StartsWith("Desc"))
                    {
                        style.Description = entry.Value.ToString().Substring(5);
                    }
                    if (entry.Value.ToString().StartsWith("Type"))
                    {
                        // A Type value that does not parse gives 0, cast to StyleType, the same as
                        // in the list constructor.
                        int.TryParse(entry.Value.ToString().Substring(5), out int type);
                        style.StyleType = (StyleType)type;
                    }
                    if (entry.Value.ToString().StartsWith("ObjStyle"))
                    {
                        // Offset 9 skips "ObjStyle="; "Rotation=" below is also nine characters
                        // long.
                        style.AcadObjectStyleName = entry.Value.ToString().Substring(9);
                    }
                    if (entry.Value.ToString().StartsWith("Rotation"))
                    {
                        double.TryParse(entry.Value.ToString().Substring(9), out double rotation);
                        style.LabelRotation = rotation;
                    }
                    if (entry.Value.ToString().StartsWith("Content"))
                    {
                        // Offset 8 skips "Content=". The content itself may contain newlines and
                        // '=' because only the prefix is examined.
                        style.LabelContent = entry.Value.ToString().Substring(8);
                    }
                    if (entry.Value.ToString().StartsWith("Layer"))
                    {
                        // Offset 6 skips "Layer="; the same length applies to "Color=" below.
                        style.LabelLayerName = entry.Value.ToString().Substring(6);
                    }
                    if (entry.Value.ToString().StartsWith("Color"))
                    {
                        style.Color = entry.Value.ToString().Substring(6);
                    }
                }

                // Covers an entry written as "Layer=" with an empty value, so the layer name is
                // never left empty after a read.
                if (string.IsNullOrEmpty(style.LabelLayerName))
                {
                    style.LabelLayerName = "0";
                }
            }
            return style;
        }
       
        //XML CONVERSIONS
        public override void ReadXml(XmlReader reader)
        {
            // The ID is taken from the current clock ticks, not from the XML, because WriteXml
            // never writes an ID. Each read therefore produces a new ID.
            this.ID = DateTime.Now.Ticks;
            reader.MoveToContent();
            // If the current element is not CrossingLabelStyle, only the ID is set and the reader
            // is left on that element.
            if (reader.Name == "CrossingLabelStyle")
            {
                // ReadFrom consumes the whole element and moves the reader past it.
                XElement element = XNode.ReadFrom(reader) as XElement;
                if (element != null)
                {
                    this.Name = element.Attribute("Name")?.Value ?? "";
                    this.Description = element.Attribute("Desc")?.Value ?? "";
                    string type = element.Attribute("Type")?.Value;
                    // Accepts the Comments type either by enum name or by its integer value, since
                    // WriteXml writes the integer. Any other value, including a missing attribute,
                    // becomes Labels.
                    if (type == StyleType.Comments.ToString() || type == ((int)StyleType.Comments).ToString())
                    {
                        this.StyleType = StyleType.Comments;
                    }
                    else
                    {
                        this.StyleType = StyleType.Labels;
                    }
                    // Missing attributes fall back to the same defaults that WriteXml omits, so
                    // omitted values round-trip.
                    this.AcadObjectStyleName = element.Attribute("ObjStyle")?.Value ?? "Standard";
                    // Double.Parse throws on a malformed Rotation attribute, unlike the Xrecord
                    // path, which uses TryParse and falls back to 0.
                    this.LabelRotation = Double.Parse(element.Attribute("Rotation")?.Value ?? "0");
                    this.LabelContent = element.Attribute("Content")?.Value ?? "";
                    this.LabelLayerName = element.Attribute("Layer")?.Value ?? "0";
                    this.Color = element.Attribute("Color")?.Value ?? "ByLayer";
                }
            }
        }
        /// <summary>
        /// Follows the same omission rules as the Xrecord operator: Desc, ObjStyle and Content are
        /// skipped when empty, Rotation when 0, Layer when "0" or empty, and Color when "ByLayer".
        /// ID is not written.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("CrossingLabelStyle");
            writer.WriteAttributeString("Name", Name);
            if (!string.IsNullOrEmpty(Description))
                writer.WriteAttributeString("Desc", Description);
            // Type is written as its integer value; ReadXml accepts either the name or the number.
            writer.WriteAttributeString("Type", ((int)StyleType).ToString());
            if (!string.IsNullOrEmpty(AcadObjectStyleName))
                writer.WriteAttributeString("ObjStyle", AcadObjectStyleName);
            if (LabelRotation != 0)
                writer.WriteAttributeString("Rotation", LabelRotation.ToString());
            if (!string.IsNullOrEmpty(LabelContent))
                writer.WriteAttributeString("Content", LabelContent);
            if (!string.IsNullOrEmpty(LabelLayerName) && LabelLayerName != "0")
                writer.WriteAttributeString("Layer", LabelLayerName);
            if (Color.ToString() != "ByLayer")
                writer.WriteAttributeString("Color", Color.ToString());
            writer.WriteEndElement();
        }
    }

}
