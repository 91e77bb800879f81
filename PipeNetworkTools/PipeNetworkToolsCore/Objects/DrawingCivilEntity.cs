using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Enums;
using LorroRen.Interfaces;
using RaldaTia.Modules;
using System;

namespace PipeNetworkToolsCore.Objects
{
    /// <summary>
    /// A civil object of the drawing (pipe, surface, alignment) as the plug-in's model sees it;
    /// its name and description are read from the object as it is now.
    /// </summary>
    public abstract class DrawingCivilEntity<T> : ICivilEntity where T : Autodesk.Civil.DatabaseServices.Entity
    {
        private readonly ObjectId objectId;

        protected DrawingCivilEntity(ObjectId objectId)
        {
            this.objectId = objectId;
        }

        protected T Part(OpenMode mode = OpenMode.ForRead) => objectId.GetObject(mode) as T;

        public long Handle => objectId.Handle.Value;

        public string Name
        {
            get { return Part().Name; }
            set { Part(OpenMode.ForWrite).Name = value; }
        }

        public IDrawing ParentDrawing => Globals.Drawing;

        public bool IsDrawn => !objectId.IsNull && !objectId.IsErased;

        public IXData XData { get; set; }

        public ReferenceType ReferenceType => ReferenceType.None;

        public ILayer Layer { get; set; }

        public bool IsInXRef => false;

        public event EventHandler Modified;

        public int CompareTo(object obj) => Handle.CompareTo((obj as IEntity)?.Handle ?? long.MinValue);

        public string Description
        {
            get { return Part().Description; }
            set { Part(OpenMode.ForWrite).Description = value; }
        }

        public void Erase() => Part(OpenMode.ForWrite).Erase();

        // Copying the object is what nothing asks for.
        public IEntity Copy() => throw new NotSupportedException();
    }
}
