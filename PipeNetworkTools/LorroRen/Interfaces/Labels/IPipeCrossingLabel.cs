using LorroRen.Interfaces.Styles;

namespace LorroRen.Interfaces.Labels
{
    /// <summary>
    /// The interface for a Pipe Crossing Label object
    /// </summary>
    public interface IPipeCrossingLabel : ILabelBase, IEntity
    {
        /// <summary>
        /// Gets the id of the label.
        /// </summary>
        new long ID { get; }

        /// <summary>
        /// Gets the parent PipeCrossing object that defines the Label
        /// </summary>
        IPipeCrossing PipeCrossing { get; }

        /// <summary>
        /// Gets or sets the Surface related to the associated PipeSurfaceReference for this label
        /// </summary>
        ISurface Surface { get; set; }

        /// <summary>
        /// Gets or sets the Alignment related to the associated PipeSurfaceReference for this label
        /// </summary>
        IAlignment Alignment { get; set; }

        /// <summary>
        /// Gets or sets the unique crossing number that the associate PipeSurfaceReference is found near-by relative to any given Alignment
        /// </summary>
        int CrossingNumber { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Updates the label to the latest expected locations for the pipe crossing
        /// </summary>
        /// <returns>Whether the update was performed</returns>
        bool Update();

        /// <summary>
        /// Gets or sets the generic style of the label.
        /// </summary>
        new ICrossingLabelStyle Style { get; set; }

        /// <summary>
        /// Gets or sets the plan-oriented style of the label.
        /// </summary>
        ICrossingLabelStyle PlanStyle { get; set; }

        /// <summary>
        /// Gets or sets the profile-oriented style of the label.
        /// </summary>
        ICrossingLabelStyle ProfileStyle { get; set; }

        /// <summary>
        /// Gets or sets the proximity-oriented style of the label.
        /// </summary>
        ICrossingLabelStyle ProximityStyle { get; set; }

        /// <summary>
        /// Gets or sets the conflict-oriented style of the label.
        /// </summary>
        ICrossingLabelStyle ConflictStyle { get; set; }

        /// <summary>
        /// Gets a value indicating whether the label is modified.
        /// </summary>
        bool IsModified { get; }

        /// <summary>
        /// Sets the layer.
        /// </summary>
        /// <param name="layerName">Name of the layer.</param>
        void SetLayer(string layerName);
    }
}
