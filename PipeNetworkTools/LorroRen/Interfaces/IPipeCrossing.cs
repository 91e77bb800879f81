using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Labels;
using Settings.Enums;
using System.Collections.ObjectModel;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Pipe Crossing interface
    /// </summary>
    public interface IPipeCrossing : ICollectible
    {
        /// <summary>
        /// Gets the type of the crossing.
        /// </summary>
        CrossingType CrossingType { get; }

        /// <summary>
        /// Gets or sets the identifier of the crossing.
        /// </summary>
        long ID { get; set; }

        /// <summary>
        /// Gets or sets the crossing's labels.
        /// </summary>
        ObservableCollection<IPipeCrossingLabel> CrossingLabels { get; set; }

        /// <summary>
        /// Gets the location of the crossing.
        /// </summary>
        IPoint CrossingLocation { get; }

        /// <summary>
        /// Gets the parent pipe reference
        /// </summary>
        IPipe HigherPipe { get; }

        /// <summary>
        /// Gets the subsequent pipe reference
        /// </summary>
        IPipe LowerPipe { get; }

        /// <summary>
        /// Gets the top entity 
        /// </summary>
        IEntity HigherEntity { get; }

        /// <summary>
        /// Gets the lower entity
        /// </summary>
        IEntity LowerEntity { get; }

        /// <summary>
        /// Gets the separation distance between pipe 1 and pipe 2
        /// </summary>
        double SeparationDistance { get; }

        /// <summary>
        /// Gets whether the two pipes cross
        /// </summary>
        bool PipesCross { get; }

        /// <summary>
        /// Gets whether the two pipes conflict
        /// </summary>
        bool PipesConflict { get; }

        /// <summary>
        /// Gets whether the two pipes are in proximity to one another
        /// </summary>
        bool PipesInProximity { get; }

        /// <summary>
        /// Gets the pipe proximity distance
        /// </summary>
        double ProximityDistance { get; }

        /// <summary>
        /// Gets the adjusted invert elevation of the start of the first pipe
        /// </summary>
        /// <param name="alignMode">The vertical offset type to use</param>
        double GetHigherPipeElevation(AlignMode alignMode);

        /// <summary>
        /// Gets the adjusted invert elevation of the start of the second pipe
        /// </summary>
        /// <param name="alignMode">The vertical offset type to use</param>
        double GetLowerPipeElevation(AlignMode alignMode);

        /// <summary>
        /// Gets a value indicating whether the pipe network containing the pipe has been modified.
        /// </summary>
        bool IsModified { get; }

        /// <summary>
        /// Creates a Pipe Crossing Label for use in this crossing
        /// </summary>
        /// <param name="CrossingPipeLabelSettings">The settings object for the label</param>
        IPipeCrossingLabel CreateLabel(object CrossingPipeLabelSettings);

        /// <summary>
        /// Adds a label to the pipe crossing object
        /// </summary>
        /// <param name="newLabel">The label to add</param>
        int AddLabel(IPipeCrossingLabel newLabel);

        /// <summary>
        /// Removes a specific label from the pipe crossing object
        /// </summary>
        /// <param name="newLabel">The label to remove</param>
        void RemoveLabel(IPipeCrossingLabel newLabel);

        /// <summary>
        /// Removes a label from the pipe crossing at the specified index
        /// </summary>
        /// <param name="index">The index to remove</param>
        void RemoveLabelAt(int index);
    }
}
