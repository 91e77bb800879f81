using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using NetTopologySuite.Geometries;
using PipeNetworkToolsServiceConnectionsCore.Extensions.AutoCAD;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.ServiceConnections.Conflicts.Geometry;
using ZalteVia.ViewModels;
using SCSettings.Enums;
using SCSettings.Extensions;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts.Elements
{
    /// <summary>
    /// Base class for elements that are tested for conflicts.
    /// </summary>
    public abstract class ElementBase : IEquatable<ElementBase>, IDisposable
    {
        /// <summary>
        /// Object id of the element.
        /// </summary>
        public ObjectId ObjId { get; set; }

        /// <summary>
        /// Name of the element.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Extents of the element.
        /// </summary>
        public Extents3d Extents { get; set; }

        /// <summary>
        /// The type of conflict.
        /// </summary>
        public ServiceConnectionConflictStatus ConflictType { get; set; }

        /// <summary>
        /// The solid3d representation of this element.
        /// </summary>
        public Solid3d? Body { get; set; }

        /// <summary>
        /// A list of edges representing the outer body's surface.
        /// Outer list is a bunch of unique curves creating the 3D edges of the body's surface. Inner list is multi-segmented curves making up those unique curves.
        /// From GetEdges.
        /// </summary>
        public List<(MELMEVEXCurve3d curve3d, MELMEVEXCurve curve)>? Edges { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ElementBase"/> class.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="conflictType">Type of the conflict.</param>
        public ElementBase(Entity entity, ServiceConnectionConflictStatus conflictType)
        {
            // Only feature lines add a name after the type, so other entities get a bare prefix
            // such as "Polyline3d: ", and subclasses overwrite Name anyway.
            var nickname = string.Empty;
            if (entity is FeatureLine) nickname = ((FeatureLine)entity).Name;
            ObjId = entity.ObjectId;
            Name = $"{entity.GetType().Name}: {nickname}";
            // Extents are read once here, so later edits to the entity do not move the envelope.
            Extents = entity.GeometricExtents;
            ConflictType = conflictType;
        }

        /// <summary>
        /// Gets the envelope2d.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <returns></returns>
        public Envelope GetEnvelope2D(double buffer = 0.1)
        {
            // The buffer widens every side, so a 10 x 4 extent with the default 0.1 gives a 10.2 x
            // 4.2 envelope.
            return GetEnvelope2D(Extents, buffer);
        }

        /// <summary>
        /// Gets the conflict information for a pair of elements.
        /// </summary>
        /// <param name="edges">The edges.</param>
        /// <param name="conflictParams">The conflict parameters.</param>
        /// <param name="partId">The identifier.</param>
        /// <param name="onPartName">Name of the on part.</param>
        /// <returns></returns>
        public List<Conflict> GetConflictInformation(
            List<(MELMEVEXCurve3d curve3d, MELMEVEXCurve curve)> edges,
            VmConflictParameters conflictParams,
            Guid partId,
            string onPartName)
        {
            List<Conflict> conflicts = new List<Conflict>();
            // These are this element's edges, compared pairwise against the queried part's edges
            // passed in.
            var edgesAgainst = GetEdges();
            if (edgesAgainst == null) return conflicts;
            // Starting at MaxValue lets the first pair always set the minimum, and if no curve
            // pair can be built it stays there and no conflict is reported.
            var minSoFar = Double.MaxValue;
            Point3d minPt1 = Point3d.Origin;
            Point3d minPt2 = Point3d.Origin;

            foreach (var compareEdge in edgesAgainst)
            {
                // Each pass builds a fresh curve that the using block disposes, so the queried
                // curves are rebuilt once per compare edge.
                using (Curve3d compareCurve = compareEdge.curve3d.GetCurve3d())
                {
                    if (compareCurve == null) continue;
                    foreach (var edge in edges)
                    {
                        using (Curve3d queriedCurve = edge.curve3d.GetCurve3d())
                        {
                            if (queriedCurve == null) continue;
                            // pt1 lies on this element's edge and pt2 on the queried edge, and
                            // Conflict receives them in reverse order, the part point first.
                            compareCurve.GetClosestPointTo(queriedCurve, out var pt1, out var pt2);
                            var dist = pt1.DistanceTo(pt2);
                            if (dist < minSoFar)
                            {
                                minSoFar = dist;
                                minPt1 = pt1;
                                minPt2 = pt2;
                            }

                            // A touching pair cannot be beaten, so the inner loop stops and the
                            // matching check below ends the outer loop.
                            if (minSoFar.IsClose(0)) break;
                        }
                    }
                }

                if (minSoFar.IsClose(0)) break;
            }

            // The test distance is inclusive, and at most one conflict is returned per call,
            // placed at the closest pair found.
            if (minSoFar.IsLessThanOrEqual(conflictParams.TestDistance))
            {
                conflicts.Add(new Conflict(partId, onPartName, Name, ObjId, minPt2, minPt1, ConflictType));
            }

            return conflicts;
        }

        /// <summary>
        /// Determines whether this element is part of the specified network.
        /// </summary>
        /// <param name="networkId">The network identifier.</param>
        /// <returns>
        ///   <c>true</c> if this element is part of the network; otherwise, <c>false</c>.
        /// </returns>
        public bool IsPartOfNetwork(ObjectId networkId)
        {
            // Only network parts carry a network id, so segments of polylines and feature lines
            // never belong to a network.
            if (this is ElementPart elementPart)
            {
                return elementPart.NetworkId == networkId;
            }

            return false;
        }

        /// <summary>
        /// Determines whether this element should be queried.
        /// </summary>
        /// <param name="conflictParams">The conflict parameters.</param>
        public bool ShouldQuery(VmConflictParameters conflictParams)
        {
            // None and any status not listed are always queried, and the four element kinds follow
            // their switches in the parameters.
            switch (ConflictType)
            {
                case ServiceConnectionConflictStatus.None:
                    return true;
                case ServiceConnectionConflictStatus.GravityNetworkPart:
                    return conflictParams.UseGravityNetworks;
                case ServiceConnectionConflictStatus.PressureNetworkPart:
                    return conflictParams.UsePressureNetworks;
                case ServiceConnectionConflictStatus.FeatureLine:
                    return conflictParams.UseFeatureLines;
                case ServiceConnectionConflictStatus.Polyline3d:
                    return conflictParams.UsePolyline3d;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Gets the envelope2d.
        /// </summary>
        /// <param name="extents">The extents.</param>
        /// <param name="buffer">The buffer.</param>
        /// <returns></returns>
        public static Envelope GetEnvelope2D(Extents3d extents, double buffer = 0.1)
        {
            // Z is dropped, and the Envelope arguments run min X, max X, min Y, max Y.
            return new Envelope(
                extents.MinPoint.X - buffer,
                extents.MaxPoint.X + buffer,
                extents.MinPoint.Y - buffer,
                extents.MaxPoint.Y + buffer);
        }

        /// <summary>
        /// Tries to create an element
        /// </summary>
        public static bool TryCreateFromObjectId(ObjectId objId, out List<ElementBase>? elements)
        {
            // GetObject needs an active transaction, and an id that is not an entity falls through
            // to the default case.
            var civilObj = objId.GetObject(OpenMode.ForRead) as Entity;
            // The list is never null after this, and on an unsupported type it stays empty and
            // false is returned.
            elements = new List<ElementBase>();
            switch (civilObj)
            {
                case Pipe pipe:
                    elements.Add(new ElementPipe(pipe));
                    break;
                case PressurePipe pressPipe:
                    elements.Add(new ElementPipe(pressPipe));
                    break;
                case Structure structure:
                    elements.Add(new ElementNode(structure));
                    break;
                case PressureFitting fitting:
                    elements.Add(new ElementNode(fitting));
                    break;
                case PressureAppurtenance appurtenance:
                    elements.Add(new ElementNode(appurtenance));
                    break;
                // One element is made per segment, so n vertices give n - 1 elements sharing one
                // ObjectId, and fewer than two vertices still return true with none.
                case Polyline3d poly3d:
                    elements.AddRange(ElementSegment3d.CreateFromPolyline3d(poly3d));
                    break;
                case FeatureLine featureLine:
                    elements.AddRange(ElementSegment3d.CreateFromFeatureLine(featureLine));
                    break;
                default:
                    return false;
            }

            return true;
        }

        #region Equality

        /// <summary>
        /// Equality via ObjectId.
        /// </summary>
        /// <param name="other">Other element.</param>
        /// <returns>If elements have same ObjectId.</returns>
        public virtual bool Equals(ElementBase other)
        {
            if (other is null) return false;

            // Only the ObjectId is compared here, while segments override this to also compare
            // index and end points.
            return ObjId == other.ObjId;
        }

        /// <summary>
        /// Uses ObjectId for equality.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as ElementBase);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // This must agree with Equals, so only the ObjectId feeds the hash.
            return ObjId.GetHashCode();
        }

        #endregion

        /// <summary>
        /// Cleans up things.
        /// </summary>
        public void Dispose()
        {
            // A body disposed elsewhere is skipped, so calling Dispose twice does no harm.
            if(Body != null && !Body.IsDisposed)
                Body.Dispose();
        }

        /// <summary>
        /// Gets the edges of an element.
        /// </summary>
        /// <returns>A list of 3d curves and 2d curves.</returns>
        public abstract List<(MELMEVEXCurve3d curve3d, MELMEVEXCurve curve)> GetEdges();

        /// <summary>
        /// Gets the body.
        /// </summary>
        /// <returns>A solid3d.</returns>
        public abstract Solid3d? GetBody();
    }
}
