using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Leader object interface
    /// </summary>
    public interface IMLeader : IEntity
    {
        /// <summary>
        /// Gets or sets the location of the leader text block.
        /// </summary>
        IPoint Location { get; set; }

        /// <summary>
        /// Gets or sets the string value of the leader.
        /// </summary>
        string Content { get; set; }

        /// <summary>
        /// Gets or sets the style name of the leader.
        /// </summary>
        string StyleName { get; set; }

        /// <summary>
        /// Gets or sets the style handle of the leader.
        /// </summary>
        long StyleHandle { get; set; }

        /// <summary>
        /// Gets or sets the estimated width of the MLeader.
        /// </summary>
        double Width { get; set; }

        /// <summary>
        /// Gets or sets the estimated height of the MLeader.
        /// </summary>
        double Height { get; set; }

        /// <summary>
        /// Gets or sets the estimate text height of the MLeader.
        /// </summary>
        double TextHeight { get; set; }

        /// <summary>
        /// Gets or sets the leader points along the leader line.
        /// </summary>
        List<IPoint> LeaderPoints { get; set; }

        /// <summary>
        /// Gets or sets the rotation of the leader text block.
        /// </summary>
        double Rotation { get; set; }
    }
}
