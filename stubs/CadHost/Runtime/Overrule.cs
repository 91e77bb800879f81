// Stand-in for the CAD host's drawing API (Autodesk.AutoCAD.Runtime, ...DatabaseServices): overrules that take over Erase and DeepClone of filtered objects.
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Runtime
{
    public abstract class Overrule : RXObject
    {
        static readonly List<(RXClass cls, Overrule rule)> rules = new List<(RXClass, Overrule)>();
        string xdataFilter;

        public static bool Overruling { get; set; }
        public static void AddOverrule(RXClass targetClass, Overrule overrule, bool addAtLast)
        {
            if (addAtLast) rules.Add((targetClass, overrule)); else rules.Insert(0, (targetClass, overrule));
        }
        public void SetXDataFilter(string appName) => xdataFilter = appName;

        bool Applies(DBObject o, RXClass cls) =>
            RXClass.GetClass(o.GetType()).IsDerivedFrom(cls) && (xdataFilter == null || o.HasXDataFor(xdataFilter));

        /// The first registered overrule of type T that applies to the object, after the given one (null = from the start).
        internal static T Find<T>(DBObject o, Overrule after) where T : Overrule
        {
            if (!Overruling) return null;
            int start = after == null ? 0 : rules.FindIndex(r => r.rule == after) + 1;
            for (int i = start; i < rules.Count; i++)
                if (rules[i].rule is T t && t.Applies(o, rules[i].cls)) return t;
            return null;
        }
    }

}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class ObjectOverrule : Overrule
    {
        /// Passes the erase on to the next overrule, or erases the object.
        public virtual void Erase(DBObject dbObject, bool erasing)
        {
            var next = Find<ObjectOverrule>(dbObject, this);
            if (next != null) next.Erase(dbObject, erasing); else dbObject.EraseCore(erasing);
        }

        public virtual DBObject DeepClone(DBObject dbObject, DBObject ownerObject, IdMapping idMap, bool isPrimary)
        {
            var next = Find<ObjectOverrule>(dbObject, this);
            return next != null ? next.DeepClone(dbObject, ownerObject, idMap, isPrimary) : dbObject.DeepCloneCore(ownerObject, idMap, isPrimary);
        }
    }
}
