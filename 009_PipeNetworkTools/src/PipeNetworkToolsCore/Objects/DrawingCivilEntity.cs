using Autodesk.AutoCAD.DatabaseServices;
using LorroRen.Enums;
using LorroRen.Interfaces;
using RaldaTia.Modules;
using System;

namespace PipeNetworkToolsCore.Objects
{
    /// <summary>
    /// A civil object of the drawing (surface, alignment) as the crossing label editor picks it;
    /// its name is read from the object as it is now.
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

        // The members below edit or copy the object, which nothing asks for.
        public string Description { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public void Erase() => throw new NotSupportedException();

        public IEntity Copy() => throw new NotSupportedException();
    }
}
