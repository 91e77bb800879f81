// Stand-in for the CAD host's command registration (Autodesk.AutoCAD.Runtime): the console host finds commands by these attributes.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags
    {
        NoUndoMarker = 0x100,
        NoBlockEditor = 0x40000,
        UsePickSet = 0x2,
        NoActionRecording = 0x20000000
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }

        /// <summary>
        /// The flags are dropped and the attribute has no Flags property, unlike the host's
        /// attribute, which keeps them.
        /// </summary>
        public CommandMethodAttribute(string globalName, CommandFlags flags) : this(globalName) { }

        public string GlobalName { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class LispFunctionAttribute : Attribute
    {
        public LispFunctionAttribute(string globalName) { GlobalName = globalName; }

        public string GlobalName { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();

        void Terminate();
    }
}
