/*
 * Holds a named arithmetic formula over label properties, which CrossingLabel evaluates when a
 * label's content names it. The list constructor rebuilds an expression from key/value pairs, and
 * ToXRecord writes the same keys as "Key=value" strings into an Xrecord. AsProperty presents the
 * expression under its name like any other label property.
 */
using Autodesk.AutoCAD.DatabaseServices;
using CysaVia;
using LorroRen.Interfaces.Labels;
using System.Collections.Generic;

namespace PipeNetworkToolsCore.Objects.Labels
{
    /// <summary>
    /// A named formula of label properties, e.g. "({Separation Distance} % 1) * 12", that label
    /// contents can use like a property.
    /// </summary>
    public class Expression : CollectibleBase, IExpression
    {
        public int FormatResultAs { get; set; }

        public string ExpressionString { get; set; } = "";

        public Expression() { }

        public Expression(List<KeyValuePair<string, object>> data)
        {
            foreach (var entry in data)
            {
                string value = entry.Value?.ToString() ?? "";
                switch (entry.Key)
                {
                    // ID and FormatResultAs are parsed strictly, so a non-numeric value throws and
                    // stops the load. Keys not listed here are ignored.
                    case "ID": ID = long.Parse(value); break;
                    case "Name": Name = value; break;
                    case "Description": Description = value; break;
                    case "ExpressionString": ExpressionString = value; break;
                    case "FormatResultAs": FormatResultAs = int.Parse(value); break;
                }
            }
            // Reset after loading so that a freshly read expression starts unmodified.
            IsModified = false;
        }

        public override object ToXRecord()
        {
            // Each field is written as one string "Key=value", using the same keys the list
            // constructor reads.
            return new Xrecord
            {
                Data = new ResultBuffer(
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "ID=" + ID),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Name=" + Name),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Description=" + Description),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "ExpressionString=" + ExpressionString),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "FormatResultAs=" + FormatResultAs))
            };
        }

        public IProperty AsProperty()
        {
            // Only the name is passed on; the formula stays here and is looked up by name when a
            // label is updated.
            return new LabelProperty(Name);
        }
    }
}
