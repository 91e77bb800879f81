using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using RenvaLia.ServiceConnections.Conflicts.Geometry;
using SCSettings.Enums;

namespace PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts.Elements
{
    /// <summary>
    /// A network pipe.
    /// </summary>
    public class ElementPipe : ElementPart
    {
        /// <summary>
        /// Gets or sets the start point.
        /// </summary>
        /// <value>
        /// The start point.
        /// </value>
        public Point3d StartPoint { get; set; }

        /// <summary>
        /// Gets or sets the end point.
        /// </summary>
        /// <value>
        /// The end point.
        /// </value>
        public Point3d EndPoint { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementPipe"/> class.
        /// </summary>
        /// <param name="pressurePipe">The pressure pipe.</param>
        public ElementPipe(PressurePipe pressurePipe) : base(pressurePipe)
        {
            // End points are copied at construction, and Name takes the pipe's own name instead of
            // the "Type: name" form.
            StartPoint = pressurePipe.StartPoint;
            EndPoint = pressurePipe.EndPoint;
            Name = pressurePipe.Name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementPipe"/> class.
        /// </summary>
        /// <param name="pipe">The pipe.</param>
        public ElementPipe(Pipe pipe) : base(pipe)
        {
            // The Part constructor marks this pipe as a gravity part, whereas the pressure pipe
            // constructor marks it as a pressure part.
            StartPoint = pipe.StartPoint;
            EndPoint = pipe.EndPoint;
            Name = pipe.Name;
        }
    }
}
