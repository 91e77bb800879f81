using LorroRen.Enums;
using System.Collections.Generic;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Pipe Network object interface
    /// </summary>
    public interface IPipeNetwork : ICivilEntity, IDataShortcut
    {
        /// <summary>
        /// Gets the type of pipe network that is instantiated.
        /// </summary>
        NetworkType NetworkType { get; }

        /// <summary>
        /// Gets the pipes.
        /// </summary>
        List<IPipe> Pipes { get; }

        /// <summary>
        /// Gets the structures.
        /// </summary>
        List<IStructure> Structures { get; }
    }
}
