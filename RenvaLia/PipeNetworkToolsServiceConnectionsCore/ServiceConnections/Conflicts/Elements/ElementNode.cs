using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;

namespace PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts.Elements
{
    /// <summary>
    /// A network node.
    /// </summary>
    public class ElementNode : ElementPart
    {
        /// <summary>
        /// Gets or sets the location.
        /// </summary>
        /// <value>
        /// The location.
        /// </value>
        public Point3d Location { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementNode"/> class.
        /// </summary>
        /// <param name="appurtenance">The appurtenance.</param>
        public ElementNode(PressureAppurtenance appurtenance) : base(appurtenance)
        {
            // The base Name is replaced by the part's own name, and Location is copied once rather
            // than tracked.
            Location = appurtenance.Location;
            Name = appurtenance.Name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementNode"/> class.
        /// </summary>
        /// <param name="fitting">The fitting.</param>
        public ElementNode(PressureFitting fitting) : base(fitting)
        {
            Location = fitting.Location;
            Name = fitting.Name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementNode"/> class.
        /// </summary>
        /// <param name="structure">The structure.</param>
        public ElementNode(Structure structure) : base(structure)
        {
            // A structure goes through the Part constructor and is typed as a gravity part, while
            // fittings and appurtenances are typed as pressure parts.
            Location = structure.Location;
            Name = structure.Name;
        }
    }
}
