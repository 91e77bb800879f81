using LorroRen.Enums;
using System;
using System.Linq;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The interface that defines a entity object
    /// </summary>
    public interface IEntity : IComparable
    {
        /// <summary>
        /// Gets the parent document of the entity.
        /// </summary>
        IDrawing ParentDrawing { get; }

        /// <summary>
        /// Gets a value indicating whether the entity is drawn in the model space.
        /// </summary>
        bool IsDrawn { get; }

        /// <summary>
        /// Gets the handle of the entity
        /// </summary>
        long Handle { get; }

        /// <summary>
        /// Gets or sets the extended data of the entity.
        /// </summary>
        IXData XData { get; set; }

        /// <summary>
        /// Gets the reference type of the entity
        /// </summary>
        ReferenceType ReferenceType { get; }

        /// <summary>
        /// Gets or sets the layer of the entity.
        /// </summary>
        ILayer Layer { get; set; }

        /// <summary>
        /// Gets a value indicating whether the entity is contained in an XRef.
        /// </summary>
        bool IsInXRef { get; }

        /// <summary>
        /// Erases the entity from the drawing.
        /// </summary>
        void Erase();

        /// <summary>
        /// Copies the entity and returns the new entity
        /// </summary>
        /// <returns>The copied entity</returns>
        IEntity Copy();

        /// <summary>
        /// Event that is triggered when the entity is modified
        /// </summary>
        event EventHandler Modified;
    }
}
