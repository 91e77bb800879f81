using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.Extensions.AutoCAD;
using PipeNetworkToolsServiceConnectionsCore.Extensions.AutoCAD.Solid3ds;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.ServiceConnections.Conflicts.Geometry;
using SCSettings.Enums;
using System.Collections.Generic;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts.Elements
{
    /// <summary>
    /// A civil network part.
    /// </summary>
    public class ElementPart : ElementBase
    {
        /// <summary>
        /// Gets or sets the network identifier.
        /// </summary>
        /// <value>
        /// The network identifier.
        /// </value>
        public ObjectId NetworkId { get; set; }

        /// <summary>
        /// Gets or sets the name of the network.
        /// </summary>
        /// <value>
        /// The name of the network.
        /// </value>
        public string NetworkName { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementPart"/> class.
        /// </summary>
        /// <param name="part">The part.</param>
        public ElementPart(PressurePart part) : base(part, ServiceConnectionConflictStatus.PressureNetworkPart)
        {
            // Pressure parts are marked so ShouldQuery follows the pressure network setting.
            NetworkId = part.NetworkId;
            NetworkName = part.NetworkName;
            Name = part.Name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementPart"/> class.
        /// </summary>
        /// <param name="part">The part.</param>
        public ElementPart(Part part) : base(part, ServiceConnectionConflictStatus.GravityNetworkPart)
        {
            // Gravity parts are marked so ShouldQuery follows the gravity network setting.
            NetworkId = part.NetworkId;
            NetworkName = part.NetworkName;
            Name = part.Name;
        }

        /// <summary>
        /// Gets the edges of an element.
        /// </summary>
        /// <returns>
        /// A list of 3d curves and 2d curves.
        /// </returns>
        public override List<(MELMEVEXCurve3d curve3d, MELMEVEXCurve curve)> GetEdges()
        {
            // An invalid id returns an empty list without caching it, so a later call tries again.
            if (!ObjId.IsValid()) return new List<(MELMEVEXCurve3d curve3d, MELMEVEXCurve curve)>();
            // Edges are cached after the first build, so later changes to the part are not picked
            // up.
            if (Edges != null) return Edges;

            var entity = ObjId.GetObject(OpenMode.ForRead) as Entity;
            switch (entity)
            {
                case PressurePart part:
                    // A body already fetched by GetBody is reused rather than fetched again.
                    if (Body == null)
                        Body = part.Get3dBody();
                    Edges = Body.GetEdges();
                    break;
                case Part part1:
                    if (Body == null)
                        Body = part1.Solid3dBody;
                    Edges = part1.Solid3dBody.GetEdges();
                    break;
            }

            // When no case matched or no edges came back, an empty list is cached so the database
            // is not read again.
            if (Edges == null) Edges = new List<(MELMEVEXCurve3d curve3d, MELMEVEXCurve curve)>();
            return Edges;
        }

        /// <summary>
        /// Gets the body.
        /// </summary>
        /// <returns>
        /// A solid3d.
        /// </returns>
        public override Solid3d? GetBody()
        {
            if (Body != null) return Body;

            // Body stays null when the entity is neither a pressure nor a gravity part.
            var entity = ObjId.GetObject(OpenMode.ForRead) as Entity;
            switch (entity)
            {
                case PressurePart part:
                    Body = part.Get3dBody();
                    break;
                case Part part1:
                    Body = part1.Solid3dBody;
                    break;
            }

            return Body;
        }
    }
}
