// Stand-in for the CAD host's civil extension (Autodesk.Civil.DatabaseServices): alignments, profiles, profile views, feature lines and sites.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CadHost;

namespace Autodesk.Civil.DatabaseServices
{
    /// A plan polyline: child elements <Vertex P="x,y"/>; attribute StartingStation. Offsets are positive to the right.
    public class Alignment : Entity
    {
        /// <summary>
        /// Vertices are joined by straight tangents only, so stations, offsets and the ending
        /// station here are measured along that chain of lines; alignments in the host can also
        /// hold circular curves and spirals, which this stub cannot represent.
        /// </summary>
        internal List<Point3d> vertices = new List<Point3d>();
        internal double startingStation;

        public double StartingStation => startingStation;
        public double EndingStation => startingStation + Enumerable.Range(1, Math.Max(0, vertices.Count - 1)).Sum(i => Flat(vertices[i - 1]).GetDistanceTo(Flat(vertices[i])));

        static Point2d Flat(Point3d p) => new Point2d(p.X, p.Y);

        /// Station and offset of the nearest point of the alignment; inside is false when the foot lies beyond the start or the end.
        void Locate(double x, double y, out double station, out double offset, out bool inside)
        {
            station = offset = 0; inside = false;
            double best = double.MaxValue, run = startingStation;
            for (int i = 1; i < vertices.Count; i++)
            {
                Point2d a = Flat(vertices[i - 1]), b = Flat(vertices[i]);
                double dx = b.X - a.X, dy = b.Y - a.Y, len = Math.Sqrt(dx * dx + dy * dy);
                if (len == 0) continue;
                double t = ((x - a.X) * dx + (y - a.Y) * dy) / (len * len);
                bool before = t < 0 && i == 1, after = t > 1 && i == vertices.Count - 1;
                double tc = before || after ? t : Math.Max(0, Math.Min(1, t));
                double px = a.X + dx * tc, py = a.Y + dy * tc, dist = Math.Sqrt((x - px) * (x - px) + (y - py) * (y - py));
                if (dist < best - 1e-12)
                {
                    best = dist;
                    station = run + tc * len;
                    offset = ((x - a.X) * dy - (y - a.Y) * dx) / len;
                    inside = !before && !after;
                }
                run += len;
            }
        }

        public void StationOffset(double easting, double northing, ref double station, ref double offset)
        {
            Locate(easting, northing, out var s, out var o, out var inside);
            if (!inside) throw new PointNotOnEntityException("The point is beyond the ends of the alignment " + Name + ".");
            station = s; offset = o;
        }

        public void StationOffsetAcceptOutOfRange(double easting, double northing, ref double station, ref double offset, ref bool insideConstraint)
        {
            Locate(easting, northing, out station, out offset, out insideConstraint);
        }

        public void PointLocation(double station, double offset, ref double easting, ref double northing)
        {
            if (station < startingStation - 1e-9 || station > EndingStation + 1e-9) throw new ArgumentException("The station is outside the alignment " + Name + ".");
            double run = startingStation;
            for (int i = 1; i < vertices.Count; i++)
            {
                Point2d a = Flat(vertices[i - 1]), b = Flat(vertices[i]);
                double len = a.GetDistanceTo(b);
                if (len == 0) continue;
                if (station <= run + len + 1e-9 || i == vertices.Count - 1)
                {
                    double t = (station - run) / len, ux = (b.X - a.X) / len, uy = (b.Y - a.Y) / len;
                    easting = a.X + (b.X - a.X) * t + uy * offset;
                    northing = a.Y + (b.Y - a.Y) * t - ux * offset;
                    return;
                }
                run += len;
            }
        }

        public ObjectIdCollection GetProfileIds() => new ObjectIdCollection(database.Objects.OfType<Profile>().Where(p => !p.IsErased && p.alignmentId == ObjectId).OrderBy(p => p.Handle.Value).Select(p => p.ObjectId).ToArray());
        public ObjectIdCollection GetProfileViewIds() => new ObjectIdCollection(database.Objects.OfType<ProfileView>().Where(p => !p.IsErased && p.alignmentId == ObjectId).OrderBy(p => p.Handle.Value).Select(p => p.ObjectId).ToArray());

        internal override IEnumerable<Seg> Segs()
        {
            double run = startingStation;
            for (int i = 1; i < vertices.Count; i++)
            {
                var len = Flat(vertices[i - 1]).GetDistanceTo(Flat(vertices[i]));
                yield return new LineSeg(new Point3d(vertices[i - 1].X, vertices[i - 1].Y, 0), new Point3d(vertices[i].X, vertices[i].Y, 0), run, run + len);
                run += len;
            }
        }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            CivilXml.SetNumbers(e, ("StartingStation", startingStation));
            CivilXml.AddPoints(e, "Vertex", vertices);
        }
        internal override void LoadFrom(XElement e, DrawingReader r)
        {
            base.LoadFrom(e, r);
            startingStation = CivilXml.Number(e, "StartingStation");
            vertices = CivilXml.Points(e, "Vertex");
        }
    }

    /// Attribute Alignment (handle); child elements <PVI Station=".." Elevation=".."/>.
    public class Profile : Entity
    {
        internal ObjectId alignmentId;
        internal List<Point2d> pvis = new List<Point2d>();
        public ProfilePVICollection PVIs => new ProfilePVICollection(this);

        /// <summary>
        /// labelSetId is ignored in this stub, while the host applies that label set to the new
        /// layout profile.
        /// </summary>
        public static ObjectId CreateByLayout(string profileName, ObjectId alignmentId, ObjectId layerId, ObjectId styleId, ObjectId labelSetId)
        {
            var p = new Profile { Name = profileName, alignmentId = alignmentId, StyleId = styleId };
            if (layerId.Object is LayerTableRecord layer) p.Layer = layer.Name;
            return CivilSpace.Append(alignmentId.Database, p);
        }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            CivilXml.SetId(e, "Alignment", alignmentId);
            foreach (var v in pvis) e.Add(new XElement("PVI", new XAttribute("Station", Entity.D(v.X)), new XAttribute("Elevation", Entity.D(v.Y))));
        }
        internal override void LoadFrom(XElement e, DrawingReader r)
        {
            base.LoadFrom(e, r);
            alignmentId = r.Id((string)e.Attribute("Alignment"));
            pvis = e.Elements("PVI").Select(v => new Point2d(CivilXml.Number(v, "Station"), CivilXml.Number(v, "Elevation"))).ToList();
        }
    }

    public class ProfilePVICollection
    {
        readonly Profile profile;
        internal ProfilePVICollection(Profile profile) { this.profile = profile; }

        /// Inserts the point of vertical intersection in station order.
        public void AddPVI(double station, double elevation)
        {
            // The host's AddPVI returns the new ProfilePVI; this stub's version returns nothing.
            profile.Changing();
            var i = profile.pvis.FindIndex(v => v.X > station);
            profile.pvis.Insert(i < 0 ? profile.pvis.Count : i, new Point2d(station, elevation));
        }
    }

    /// Attributes Alignment (handle), Location (the drawing point of StationStart at ElevationMin), StationStart, StationEnd,
    /// ElevationMin, ElevationMax, VerticalScale (drawing units per elevation unit).
    public class ProfileView : Entity
    {
        internal ObjectId alignmentId;
        internal Point3d location;
        internal double stationStart, stationEnd, elevationMin, elevationMax, verticalScale = 10;

        public ObjectId AlignmentId => alignmentId;
        public Point3d Location => location;

        public bool FindStationAndElevationAtXY(double x, double y, ref double station, ref double elevation)
        {
            double s = stationStart + (x - location.X), z = elevationMin + (y - location.Y) / verticalScale;
            if (s < stationStart - 1e-9 || s > stationEnd + 1e-9 || z < elevationMin - 1e-9 || z > elevationMax + 1e-9) return false;
            station = s; elevation = z;
            return true;
        }

        internal Point3d At(double station, double elevation) => new Point3d(location.X + station - stationStart, location.Y + (elevation - elevationMin) * verticalScale, 0);

        double StationOf(Point3d p)
        {
            double s = 0, o = 0; bool inside = false;
            (alignmentId.Object as Alignment)?.StationOffsetAcceptOutOfRange(p.X, p.Y, ref s, ref o, ref inside);
            return s;
        }

        /// The drawing points of a part in this view: a pipe's crown and invert at both ends, a structure's rim and sump.
        internal IEnumerable<Point3d> ProfilePoints(Part part)
        {
            if (part is Pipe p)
                foreach (var end in new[] { p.start, p.end })
                {
                    var s = StationOf(end);
                    yield return At(s, end.Z + p.InnerHeight / 2 + p.WallThickness);
                    yield return At(s, end.Z - p.InnerHeight / 2 - p.WallThickness);
                }
            else if (part is Structure st)
            {
                var s = StationOf(st.location);
                yield return At(s, st.rim);
                yield return At(s, st.sump);
            }
        }

        public PipeOverrideCollection PipeOverrides => new PipeOverrideCollection(database.Objects.OfType<ProfileViewPart>()
            .Where(v => !v.IsErased && v.profileViewId == ObjectId && v.modelPartId.Object is Pipe).OrderBy(v => v.Handle.Value).Select(v => new PipeOverride(v.modelPartId)).ToList());

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            yield return At(stationStart, elevationMin);
            yield return At(stationEnd, elevationMax);
        }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            CivilXml.SetId(e, "Alignment", alignmentId);
            e.SetAttributeValue("Location", location.ToXml());
            CivilXml.SetNumbers(e, ("StationStart", stationStart), ("StationEnd", stationEnd), ("ElevationMin", elevationMin), ("ElevationMax", elevationMax), ("VerticalScale", verticalScale));
        }
        internal override void LoadFrom(XElement e, DrawingReader r)
        {
            base.LoadFrom(e, r);
            alignmentId = r.Id((string)e.Attribute("Alignment"));
            location = CivilXml.Point(e, "Location");
            var al = alignmentId.Object as Alignment;
            stationStart = CivilXml.Number(e, "StationStart", al?.StartingStation ?? 0);
            stationEnd = CivilXml.Number(e, "StationEnd", al?.EndingStation ?? 0);
            elevationMin = CivilXml.Number(e, "ElevationMin"); elevationMax = CivilXml.Number(e, "ElevationMax", elevationMin + 10);
            verticalScale = CivilXml.Number(e, "VerticalScale", 10);
        }
    }

    public class PipeOverride
    {
        internal PipeOverride(ObjectId pipeId) { PipeId = pipeId; }
        public ObjectId PipeId { get; }
    }

    public class PipeOverrideCollection : IEnumerable<PipeOverride>
    {
        readonly List<PipeOverride> items;
        internal PipeOverrideCollection(List<PipeOverride> items) { this.items = items; }
        public IEnumerator<PipeOverride> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// Child elements <Point P="x,y,z"/>; Elevation="true" marks an elevation point (the others are PI points).
    public class FeatureLine : Entity
    {
        internal List<Point3d> points = new List<Point3d>();
        internal List<bool> elevationPoint = new List<bool>();

        /// A feature line through the vertices (PI points) of the 3D polyline entityId names, in model space.
        public static ObjectId Create(string featureLineName, ObjectId entityId)
        {
            var line = new FeatureLine { Name = featureLineName };
            // Only a 3D polyline yields points here; any other entity gives a feature line with no
            // points, whereas the host also builds feature lines from lines, arcs and 2D
            // polylines.
            if (entityId.Object is Polyline3d poly) line.points = poly.Vertices.Select(v => v.Position).ToList();
            line.elevationPoint = line.points.Select(p => false).ToList();
            return CivilSpace.Append(entityId.Database, line);
        }

        public Point3dCollection GetPoints(FeatureLinePointType pointType)
        {
            var result = new Point3dCollection();
            for (int i = 0; i < points.Count; i++)
                if ((pointType == FeatureLinePointType.ElevationPoint) == elevationPoint[i]) result.Add(points[i]);
            return result;
        }

        internal override IEnumerable<Seg> Segs()
        {
            for (int i = 1; i < points.Count; i++) yield return new LineSeg(points[i - 1], points[i], i - 1, i);
        }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            for (int i = 0; i < points.Count; i++)
                e.Add(new XElement("Point", new XAttribute("P", points[i].ToXml()), elevationPoint[i] ? new XAttribute("Elevation", true) : null));
        }
        internal override void LoadFrom(XElement e, DrawingReader r)
        {
            base.LoadFrom(e, r);
            points = CivilXml.Points(e, "Point");
            elevationPoint = e.Elements("Point").Select(p => (bool?)p.Attribute("Elevation") ?? false).ToList();
        }
    }

    public class Site : Entity { }
}
