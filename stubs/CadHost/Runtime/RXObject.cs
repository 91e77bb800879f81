// Stand-in for the CAD host's runtime API (Autodesk.AutoCAD.Runtime): disposable wrappers, runtime classes, host exceptions.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    public abstract class DisposableWrapper : IDisposable
    {
        public bool IsDisposed { get; private set; }
        public void Dispose() { if (IsDisposed) return; IsDisposed = true; DeleteUnmanagedObject(); GC.SuppressFinalize(this); }
        protected virtual void DeleteUnmanagedObject() { }
    }

    public abstract class RXObject : DisposableWrapper, ICloneable
    {
        public static RXClass GetClass(Type type) => RXClass.GetClass(type);
        /// <summary>
        /// This is a shallow copy of the managed object alone, whereas the host's Clone copies the
        /// underlying native object.
        /// </summary>
        public virtual object Clone() => MemberwiseClone();
    }

    public class RXClass : RXObject
    {
        static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();
        internal readonly Type Type;
        RXClass(Type t) { Type = t; }

        public static RXClass GetClass(Type type)
        {
            lock (classes)
            {
                if (!classes.TryGetValue(type, out var c)) classes[type] = c = new RXClass(type);
                return c;
            }
        }
        /// <summary>
        /// The .NET type's short name, such as Line, where the host gives the native class name,
        /// such as AcDbLine.
        /// </summary>
        public string Name => Type.Name;
        /// <summary>
        /// Taken from the fixed table below, else the upper-cased type name (Line gives LINE), not
        /// from the registered class as in the host.
        /// </summary>
        public string DxfName => DxfNames.TryGetValue(Type.Name, out var n) ? n : Type.Name.ToUpperInvariant();
        public bool IsDerivedFrom(RXClass other) => other != null && other.Type.IsAssignableFrom(Type);
        static readonly Dictionary<string, string> DxfNames = new Dictionary<string, string>
        {
            { "Polyline", "LWPOLYLINE" }, { "Polyline3d", "POLYLINE" }, { "Polyline2d", "POLYLINE" }, { "BlockReference", "INSERT" },
            { "Table", "ACAD_TABLE" }, { "MLeader", "MULTILEADER" }, { "Solid3d", "3DSOLID" }, { "DBText", "TEXT" },
            { "AttributeReference", "ATTRIB" }, { "AttributeDefinition", "ATTDEF" }, { "Xrecord", "XRECORD" }, { "DBDictionary", "DICTIONARY" },
            { "Pipe", "AECC_PIPE" }, { "Structure", "AECC_STRUCTURE" }, { "Alignment", "AECC_ALIGNMENT" }, { "Profile", "AECC_PROFILE" },
            { "ProfileView", "AECC_PROFILE_VIEW" }, { "FeatureLine", "AECC_FEATURE_LINE" }, { "TinSurface", "AECC_TIN_SURFACE" },
            { "Network", "AECC_NETWORK" }, { "PressurePipe", "AECC_PRESSURE_PIPE" }, { "PressureFitting", "AECC_FITTING" },
            { "PressureAppurtenance", "AECC_APPURTENANCE" }, { "GridSurface", "AECC_GRID_SURFACE" },
        };
        public override string ToString() => Name;
    }

    public enum ErrorStatus { NotApplicable, NoDatabase, InvalidInput, InvalidIndex, WasErased, KeyNotFound, DuplicateRecordName, DuplicateKey, NullObjectId, NullExtents, FileNotFound, RegappIdNotFound, AlreadyInDb }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus status) : base(status.ToString()) { ErrorStatus = status; }
        public Exception(ErrorStatus status, string message) : base(message) { ErrorStatus = status; }
        public ErrorStatus ErrorStatus { get; }
    }
}
