// Stand-in for the CAD host's civil extension: how the civil objects write their values into the stand-in's drawing file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace CadHost
{
    internal static class CivilXml
    {
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        internal static Point3d Point(XElement e, string name) => e.Attribute(name) == null ? Point3d.Origin : Point3d.FromXml((string)e.Attribute(name));

        internal static double Number(XElement e, string name, double otherwise = 0) =>
            e.Attribute(name) == null ? otherwise : double.Parse((string)e.Attribute(name), inv);
        internal static void SetNumbers(XElement e, params (string name, double value)[] values)
        {
            foreach (var (name, value) in values) e.SetAttributeValue(name, Entity.D(value));
        }

        internal static T Enum<T>(XElement e, string name, T otherwise) where T : struct =>
            e.Attribute(name) == null ? otherwise : (T)System.Enum.Parse(typeof(T), (string)e.Attribute(name), true);

        internal static void SetId(XElement e, string name, ObjectId id) => e.SetAttributeValue(name, id.IsNull ? null : id.Handle.ToString());
        internal static void SetIds(XElement e, string name, IEnumerable<ObjectId> ids) => e.SetAttributeValue(name, string.Join(" ", ids.Where(i => !i.IsNull).Select(i => i.Handle.ToString())));
        internal static List<ObjectId> Ids(XElement e, string name, DrawingReader r) =>
            ((string)e.Attribute(name) ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(h => r.Id(h)).ToList();

        /// Child elements of the given name, each with attribute P ("x,y,z").
        internal static List<Point3d> Points(XElement e, string child) => e.Elements(child).Select(c => Point(c, "P")).ToList();
        internal static void AddPoints(XElement e, string child, IEnumerable<Point3d> points) { foreach (var p in points) e.Add(new XElement(child, new XAttribute("P", p.ToXml()))); }
    }
}
