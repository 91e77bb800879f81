// Stand-in for the CAD host's selection sets and filters (Autodesk.AutoCAD.EditorInput): filters are evaluated on the objects' class, layer, block and xdata.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.EditorInput
{
    public class SelectionSet
    {
        readonly ObjectId[] ids;

        internal SelectionSet(IEnumerable<ObjectId> ids) { this.ids = ids.ToArray(); }

        public int Count => ids.Length;

        public ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();

        public static SelectionSet FromObjectIds(ObjectId[] ids) => new SelectionSet(ids);
    }

    public class SelectionFilter
    {
        readonly TypedValue[] values;

        public SelectionFilter(TypedValue[] value) { values = value; }

        internal bool Matches(DBObject o)
        {
            int i = 0;
            return Group(o, ref i, "AND");
        }

        // Evaluates the items up to the closing "-4" operator of the group opened with op ("<OR" ... "OR>").
        bool Group(DBObject o, ref int i, string op)
        {
            var results = new List<bool>();
            while (i < values.Length)
            {
                var v = values[i++];
                if (v.TypeCode != (int)DxfCode.Operator) results.Add(Test(o, v));
                else if (((string)v.Value).Trim().StartsWith("<")) results.Add(Group(o, ref i, ((string)v.Value).Trim().Substring(1).ToUpperInvariant()));
                else break;
            }
            switch (op)
            {
                case "OR": return results.Any(r => r);
                case "NOT": return !results.All(r => r);
                case "XOR": return results.Count(r => r) == 1;
                default: return results.All(r => r);
            }
        }

        static bool Test(DBObject o, TypedValue v)
        {
            var pattern = System.Convert.ToString(v.Value);
            switch ((DxfCode)v.TypeCode)
            {
                case DxfCode.Start: return Wild(RXClass.GetClass(o.GetType()).DxfName, pattern);
                case DxfCode.LayerName: return o is Entity e && Wild(e.Layer, pattern);
                case DxfCode.BlockName: return o is BlockReference br && Wild(br.Name, pattern);
                case DxfCode.ExtendedDataRegAppName: return o.xdata.Any(x => Wild(x.Key, pattern));
                // Only class, layer, block name and xdata application codes are evaluated here and
                // any other code throws, whereas AutoCAD filters on many more codes, such as color
                // and linetype, and also supports relational operators for numbers.
                default: throw new Runtime.Exception(ErrorStatus.InvalidInput, "selection filter code " + v.TypeCode);
            }
        }

        // The host's wildcards: comma-separated alternatives, '~' negates, '*' any text, '?' one character, '#' a digit, '@' a letter.
        static bool Wild(string text, string pattern)
        {
            foreach (var alt in pattern.Split(','))
            {
                bool negate = alt.StartsWith("~");
                var rx = "^" + string.Concat((negate ? alt.Substring(1) : alt).Select(c => c == '*' ? ".*" : c == '?' ? "." : c == '#' ? "[0-9]" : c == '@' ? "[A-Za-z]" : Regex.Escape(c.ToString()))) + "$";
                if (Regex.IsMatch(text ?? "", rx, RegexOptions.IgnoreCase) != negate) return true;
            }
            return false;
        }
    }
}
