using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Structure object interface
    /// </summary>
    public interface IStructure : ICivilEntity
    {
        /// <summary>
        /// Gets the pipe network of this structure
        /// </summary>
        IPipeNetwork Network { get; }

        /// <summary>
        /// Gets the pipes associated with the structure.
        /// </summary>
        List<IPipe> ConnectedPipes { get; }

        /// <summary>
        /// Connects the structure to the specified pipe.
        /// </summary>
        /// <param name="pipe">The pipe to try to connect to the structure.</param>
        bool ConnectToPipe(IPipe pipe);

        /// <summary>
        /// Disconnects the structure from the specified pipe.
        /// </summary>
        /// <param name="pipe">The pipe to try to disconnect from the structure.</param>
        bool DisconnectFromPipe(IPipe pipe);

        /// <summary>
        /// Gets or sets the structure's location.
        /// </summary>
        IPoint Location { get; set; }
    }
}
