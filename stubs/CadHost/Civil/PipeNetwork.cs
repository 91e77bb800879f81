// Stand-in for the CAD host's civil extension (Autodesk.Civil.DatabaseServices): gravity pipe networks with their pipes and structures.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices.Styles;
using CadHost;

namespace Autodesk.Civil.DatabaseServices
{
    /// Saved attribute: PartsList (handle). Its parts name it by their Network attribute.
    public class Network : Entity
    {
        ObjectId partsListId;
        public ObjectId PartsListId { get => partsListId; set { Changing(); partsListId = value; } }
        public string PartsListName => (partsListId.Object as PartsList)?.Name ?? "";

        /// Adds a network to the document's drawing; a name already in use gets a number appended.
        public static ObjectId Create(CivilDocument civilDocument, ref string name)
        {
            var db = civilDocument.Database;
            var used = new HashSet<string>(db.Objects.OfType<Network>().Where(n => !n.IsErased).Select(n => n.Name), StringComparer.OrdinalIgnoreCase);
            var unique = name;
            for (int i = 1; used.Contains(unique); i++) unique = name + " (" + i + ")";
            name = unique;
            return CivilSpace.Append(db, new Network { Name = unique });
        }

        IEnumerable<Part> Parts => database.Objects.OfType<Part>().Where(p => !p.IsErased && p.networkId == ObjectId).OrderBy(p => p.Handle.Value);
        public ObjectIdCollection GetPipeIds() => new ObjectIdCollection(Parts.OfType<Pipe>().Select(p => p.ObjectId).ToArray());
        public ObjectIdCollection GetStructureIds() => new ObjectIdCollection(Parts.OfType<Structure>().Select(p => p.ObjectId).ToArray());

        T NewPart<T>(T part, ObjectId familyId, ObjectId sizeId) where T : Part
        {
            part.networkId = ObjectId;
            part.SetFamilyAndSize(familyId, sizeId);
            part.Name = (part is Pipe ? "Pipe - (" : "Structure - (") + (Parts.Count(p => p is T) + 1) + ")";
            CivilSpace.Append(database, part);
            return part;
        }

        public void AddLinePipe(ObjectId partFamilyId, ObjectId partSizeId, LineSegment3d line, ref ObjectId newPipeId, bool applyRules)
        {
            var pipe = NewPart(new Pipe { start = line.StartPoint, end = line.EndPoint }, partFamilyId, partSizeId);
            if (applyRules) pipe.ApplyRules();
            newPipeId = pipe.ObjectId;
        }

        public ObjectId AddCurvePipe(ObjectId partFamilyId, ObjectId partSizeId, PipeCurveGeometry curve, bool applyRules)
        {
            var pipe = NewPart(new Pipe { start = curve.start, end = curve.end, mid = curve.mid }, partFamilyId, partSizeId);
            if (applyRules) pipe.ApplyRules();
            return pipe.ObjectId;
        }

        /// The rim takes the location's Z; the sump lies the structure's inner diameter below it until pipes or rules set it.
        public void AddStructure(ObjectId partFamilyId, ObjectId partSizeId, Point3d location, double rotation, ref ObjectId newStructureId, bool applyRules)
        {
            var s = new Structure { location = location, rotation = rotation, rim = location.Z };
            NewPart(s, partFamilyId, partSizeId);
            s.sump = s.rim - Math.Max(s.InnerDiameterOrWidth, 1.0);
            if (applyRules) s.ApplyRules();
            newStructureId = s.ObjectId;
        }

        /// Splits the pipe at the plan point nearest to breakPoint; the first half keeps the start, a new pipe takes the rest; both meet at the structure.
        public void BreakPipe(ObjectId pipeId, Point3d breakPoint, ObjectId structureId, ref ObjectId newPipeId)
        {
            var pipe = (Pipe)pipeId.Object;
            var t = pipe.ClosestParam(breakPoint);
            if (t <= 1e-9 || t >= 1 - 1e-9) throw new ArgumentException("the break point is at an end of the pipe");
            var at = pipe.GetPointAtParameter(t);
            var second = new Pipe { start = at, end = pipe.end };
            if (pipe.mid.HasValue) second.mid = pipe.PlanPointAt((1 + t) / 2);
            NewPart(second, pipe.familyId, pipe.sizeId);
            second.StyleId = pipe.StyleId; second.ruleSetStyleId = pipe.ruleSetStyleId; second.refAlignmentId = pipe.refAlignmentId; second.refSurfaceId = pipe.refSurfaceId;
            pipe.Changing();
            if (pipe.mid.HasValue) pipe.mid = pipe.PlanPointAt(t / 2);
            second.endStructureId = pipe.endStructureId;
            pipe.end = at; pipe.endStructureId = ObjectId.Null;
            if (!structureId.IsNull)
            {
                pipe.ConnectToStructure(ConnectorPositionType.End, structureId);
                second.ConnectToStructure(ConnectorPositionType.Start, structureId);
            }
            newPipeId = second.ObjectId;
        }

        public void MoveParts(ObjectIdCollection partIds, ObjectId targetNetworkId)
        {
            foreach (ObjectId id in partIds)
                if (id.Object is Part p) { p.Changing(); p.networkId = targetNetworkId; }
        }

        internal override IEnumerable<Point3d> ExtentPoints() => Parts.SelectMany(p => p.ExtentPoints());

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            CivilXml.SetId(e, "PartsList", partsListId);
        }
        internal override void LoadFrom(XElement e, DrawingReader r)
        {
            base.LoadFrom(e, r);
            partsListId = r.Id((string)e.Attribute("PartsList"));
        }
    }

    /// A pipe or structure of a network. Saved attributes: Network, Family, Size, RuleSet, RefAlignment, RefSurface (handles), PartDescription.
    /// Its dimensions are those of its catalogue size.
    public abstract class Part : Entity
    {
        internal ObjectId networkId, familyId, sizeId, ruleSetStyleId, refAlignmentId, refSurfaceId;
        internal string partDescription = "";
        internal Dictionary<PartContextType, object> partData = new Dictionary<PartContextType, object>();

        internal PartFamily Family => familyId.Object as PartFamily;

        /// A name that another pipe (or structure) of the same network has is refused.
        internal override void CheckName(string value)
        {
            if (database != null && database.Objects.OfType<Part>().Any(p => p != this && !p.IsErased && p.networkId == networkId && p.GetType() == GetType() && string.Equals(p.Name, value, StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentException("the name " + value + " is already used in the network");
        }
        internal PartSize Size => sizeId.Object as PartSize;

        public ObjectId NetworkId => networkId;
        public string NetworkName => (networkId.Object as Network)?.Name ?? "";
        public ObjectId PartFamilyId => familyId;
        public string PartSizeName => Size?.Name ?? "";
        public string PartDescription => partDescription;
        public PartType PartType => Family?.partType ?? (this is Pipe ? PartType.Pipe : PartType.StructNull);
        public double WallThickness => Size?.wallThickness ?? 0;
        public abstract Point3d Position { get; }
        public abstract int ConnectedPartCount { get; }

        public ObjectId RuleSetStyleId { get => ruleSetStyleId; set { Changing(); ruleSetStyleId = value; } }
        public string RuleSetStyleName => (ruleSetStyleId.Object as StyleBase)?.Name ?? "";
        public ObjectId RefAlignmentId { get => refAlignmentId; set { Changing(); refAlignmentId = value; } }
        public string RefAlignmentName => (refAlignmentId.Object as Entity)?.Name ?? "";
        public virtual ObjectId RefSurfaceId { get => refSurfaceId; set { Changing(); refSurfaceId = value; } }
        public string RefSurfaceName => (refSurfaceId.Object as Entity)?.Name ?? "";

        internal void SetFamilyAndSize(ObjectId partFamilyId, ObjectId partSizeId)
        {
            Changing();
            familyId = partFamilyId; sizeId = partSizeId;
            var size = Size;
            if (size == null) return;
            partDescription = size.Name;
            if (!size.PartStyleId.IsNull) StyleId = size.PartStyleId;
            if (!size.RulesStyleId.IsNull) ruleSetStyleId = size.RulesStyleId;
            if (!size.MaterialStyleId.IsNull) MaterialId = size.MaterialStyleId;
        }

        public PartDataRecord PartData => new PartDataRecord(this);

        public void SwapPartFamilyAndSize(ObjectId newPartFamilyId, ObjectId newPartSizeId) => SetFamilyAndSize(newPartFamilyId, newPartSizeId);

        public abstract void ApplyRules();

        /// The part's body as a solid (a cylinder of its outer size).
        public abstract Solid3d Solid3dBody { get; }

        internal static Solid3d Cylinder(Point3d from, Point3d to, double radius)
        {
            var axis = to - from;
            var solid = new Solid3d();
            solid.CreateFrustum(Math.Max(axis.Length, 1e-6), radius, radius, radius);
            Vector3d z = axis.IsZeroLength() ? Vector3d.ZAxis : axis.GetNormal(), x = z.GetPerpendicularVector();
            solid.TransformBy(Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, from + axis / 2, x, z.CrossProduct(x), z));
            return solid;
        }

        IEnumerable<ProfileViewPart> ViewParts => database == null ? Enumerable.Empty<ProfileViewPart>() :
            database.Objects.OfType<ProfileViewPart>().Where(v => !v.IsErased && v.modelPartId == ObjectId).OrderBy(v => v.Handle.Value);
        public ObjectId ProfileViewPartId => ViewParts.FirstOrDefault()?.ObjectId ?? ObjectId.Null;
        public ObjectIdCollection GetProfileViewsDisplayingMe() => new ObjectIdCollection(ViewParts.Select(v => v.profileViewId).Distinct().ToArray());

        public void AddToProfileView(ObjectId profileViewId)
        {
            if (ViewParts.Any(v => v.profileViewId == profileViewId)) return;
            CivilSpace.Append(database, new ProfileViewPart { modelPartId = ObjectId, profileViewId = profileViewId });
        }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            CivilXml.SetId(e, "Network", networkId); CivilXml.SetId(e, "Family", familyId); CivilXml.SetId(e, "Size", sizeId);
            CivilXml.SetId(e, "RuleSet", ruleSetStyleId); CivilXml.SetId(e, "RefAlignment", refAlignmentId); CivilXml.SetId(e, "RefSurface", refSurfaceId);
            if (partDescription != "") e.SetAttributeValue("PartDescription", partDescription);
            foreach (var kv in partData) e.Add(new XElement("Data", new XAttribute("Context", kv.Key), new XAttribute("Value", Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture))));
        }
        internal override void LoadFrom(XElement e, DrawingReader r)
        {
            base.LoadFrom(e, r);
            networkId = r.Id((string)e.Attribute("Network")); familyId = r.Id((string)e.Attribute("Family")); sizeId = r.Id((string)e.Attribute("Size"));
            ruleSetStyleId = r.Id((string)e.Attribute("RuleSet")); refAlignmentId = r.Id((string)e.Attribute("RefAlignment")); refSurfaceId = r.Id((string)e.Attribute("RefSurface"));
            partDescription = (string)e.Attribute("PartDescription") ?? "";
            partData = e.Elements("Data").ToDictionary(d => CivilXml.Enum(d, "Context", PartContextType.FlowAnalysisManning), d => (object)CivilXml.Number(d, "Value"));
        }
    }

    /// Start and End are the centreline points ("x,y,z"; the invert is Z less half the inner height); Mid ("x,y") makes it a curved pipe;
    /// StartStructure/EndStructure are handles.
    public class Pipe : Part
    {
        internal Point3d start, end;
        internal Point2d? mid;
        internal ObjectId startStructureId, endStructureId;
        internal double flowRate, junctionLoss, returnPeriod;

        public override Point3d StartPoint { get => start; set { Changing(); start = value; } }
        public override Point3d EndPoint { get => end; set { Changing(); end = value; } }
        public ObjectId StartStructureId { get => startStructureId; set => Connect(ConnectorPositionType.Start, value); }
        public ObjectId EndStructureId { get => endStructureId; set => Connect(ConnectorPositionType.End, value); }
        public override Point3d Position => GetPointAtParameter(0.5);
        public override int ConnectedPartCount => (startStructureId.IsNull ? 0 : 1) + (endStructureId.IsNull ? 0 : 1);

        public SweptShapeType CrossSectionalShape => Size?.shape ?? SweptShapeType.Circular;
        public double InnerDiameterOrWidth => Size?.innerDiameterOrWidth ?? 0;
        public double InnerHeight => Size?.innerHeight ?? 0;
        public double FlowRate { get => flowRate; set { Changing(); flowRate = value; } }
        public double JunctionLoss { get => junctionLoss; set { Changing(); junctionLoss = value; } }
        public double ReturnPeriod { get => returnPeriod; set { Changing(); returnPeriod = value; } }

        /// Rise over plan length from start to end.
        public double Slope => Length2D == 0 ? 0 : (end.Z - start.Z) / Length2D;
        public void SetSlopeHoldStart(double slope) { Changing(); end = new Point3d(end.X, end.Y, start.Z + slope * Length2D); }
        public void SetSlopeHoldEnd(double slope) { Changing(); start = new Point3d(start.X, start.Y, end.Z - slope * Length2D); }
        /// <summary>
        /// Always derived from the slope here: end-to-start only when the end is higher,
        /// start-to-end for a level or falling pipe; in the host the direction can also be set
        /// through the pipe's flow direction method.
        /// </summary>
        public FlowDirectionType FlowDirection => end.Z > start.Z ? FlowDirectionType.EndToStart : FlowDirectionType.StartToEnd;

        public double Length2D => Arc(out _, out var r, out _, out var sweep) ? r * Math.Abs(sweep) : Flat(start).GetDistanceTo(Flat(end));
        Point3d CentreAt(ObjectId structureId, Point3d otherwise) => structureId.Object is Structure s && !s.IsErased ? s.location : otherwise;
        double InnerRadiusOf(ObjectId structureId) => structureId.Object is Structure s && !s.IsErased ? s.InnerDiameterOrWidth / 2 : 0;
        public double Length2DCenterToCenter => Flat(CentreAt(startStructureId, start)).GetDistanceTo(Flat(CentreAt(endStructureId, end)));
        public double Length3DCenterToCenter => Math.Sqrt(Math.Pow(Length2DCenterToCenter, 2) + Math.Pow(end.Z - start.Z, 2));
        public double Length2DToInsideEdge => Math.Max(0, Length2DCenterToCenter - InnerRadiusOf(startStructureId) - InnerRadiusOf(endStructureId));
        public double Length3DToInsideEdge => Math.Sqrt(Math.Pow(Length2DToInsideEdge, 2) + Math.Pow(end.Z - start.Z, 2));

        public PipeSubEntityType SubEntityType => mid.HasValue ? PipeSubEntityType.Curved : PipeSubEntityType.Straight;
        public PipeCurveGeometry CurveGeometry => new PipeCurveGeometry(start, PlanPointAt(0.5), end);
        public Curve2d Curve2d => mid.HasValue ? new CircularArc2d(Flat(start), mid.Value, Flat(end)) : (Curve2d)new LineSegment2d(Flat(start), Flat(end));
        public Curve BaseCurve
        {
            get
            {
                if (!Arc(out var c, out var r, out var a0, out var sweep)) return new Line(start, end);
                var a1 = a0 + sweep;
                return new Arc(new Point3d(c.X, c.Y, start.Z), r, Math.Min(a0, a1), Math.Max(a0, a1));
            }
        }

        /// Parameters run from 0 at the start to 1 at the end.
        public override double StartParam => 0;
        public override double EndParam => 1;
        public override Point3d GetPointAtParameter(double param)
        {
            var p = PlanPointAt(param);
            return new Point3d(p.X, p.Y, start.Z + (end.Z - start.Z) * param);
        }

        internal Point2d PlanPointAt(double t)
        {
            if (!Arc(out var c, out var r, out var a0, out var sweep)) return new Point2d(start.X + (end.X - start.X) * t, start.Y + (end.Y - start.Y) * t);
            var a = a0 + sweep * t;
            return new Point2d(c.X + r * Math.Cos(a), c.Y + r * Math.Sin(a));
        }

        internal double ClosestParam(Point3d p)
        {
            if (!Arc(out var c, out _, out var a0, out var sweep))
            {
                double dx = end.X - start.X, dy = end.Y - start.Y, l2 = dx * dx + dy * dy;
                return l2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - start.X) * dx + (p.Y - start.Y) * dy) / l2));
            }
            var d = (Math.Atan2(p.Y - c.Y, p.X - c.X) - a0) * Math.Sign(sweep);
            while (d < 0) d += 2 * Math.PI;
            return Math.Min(1, d / Math.Abs(sweep));
        }

        static Point2d Flat(Point3d p) => new Point2d(p.X, p.Y);

        /// The plan circle through start, mid and end: centre, radius, start angle and signed sweep (counter-clockwise positive).
        internal bool Arc(out Point2d centre, out double radius, out double startAngle, out double sweep)
        {
            centre = default; radius = startAngle = sweep = 0;
            if (!mid.HasValue) return false;
            return PipeCurveGeometry.Circle(Flat(start), mid.Value, Flat(end), out centre, out radius, out startAngle, out sweep);
        }

        public void ConnectToStructure(ConnectorPositionType connectorPosition, ObjectId structureId) => ConnectToStructure(connectorPosition, structureId, false);
        public void ConnectToStructure(ConnectorPositionType connectorPosition, ObjectId structureId, bool applyRules)
        {
            if (!(structureId.Object is Structure s)) throw new ArgumentException("not a structure");
            Connect(connectorPosition, structureId);
            var at = connectorPosition == ConnectorPositionType.Start ? start : end;
            var moved = new Point3d(s.location.X, s.location.Y, at.Z);
            if (connectorPosition == ConnectorPositionType.Start) start = moved; else end = moved;
            if (applyRules) ApplyRules();
        }

        public void Disconnect(ConnectorPositionType connectorPosition) => Connect(connectorPosition, ObjectId.Null);

        void Connect(ConnectorPositionType position, ObjectId structureId)
        {
            Changing();
            if (position == ConnectorPositionType.Start) startStructureId = structureId; else endStructureId = structureId;
        }

        /// <summary>
        /// A round cylinder whatever the cross-section, its radius the larger of inner width and
        /// inner height halved plus the wall; the host's body follows the pipe's actual shape, such
        /// as an egg or a box.
        /// </summary>
        public override Solid3d Solid3dBody => Cylinder(start, end, Math.Max(InnerDiameterOrWidth, InnerHeight) / 2 + WallThickness);

        public override void TransformBy(Matrix3d transform)
        {
            base.TransformBy(transform);
            start = start.TransformBy(transform); end = end.TransformBy(transform);
            if (mid.HasValue) { var m = new Point3d(mid.Value.X, mid.Value.Y, 0).TransformBy(transform); mid = new Point2d(m.X, m.Y); }
        }

        /// Brings both ends onto the plan position of the structures they are connected to.
        public override void ApplyRules()
        {
            // The pipe's rule set is not evaluated in this stub; the host's ApplyRules also
            // applies those rules, such as slope and cover limits, which can change the pipe's
            // elevations.
            Changing();
            var s = CentreAt(startStructureId, start); start = new Point3d(s.X, s.Y, start.Z);
            var e = CentreAt(endStructureId, end); end = new Point3d(e.X, e.Y, end.Z);
        }

        internal override IEnumerable<Seg> Segs()
        {
            if (!Arc(out var c, out var r, out var a0, out var sweep)) { yield return new LineSeg(start, end, 0, 1); yield break; }
            var n = sweep > 0 ? Vector3d.ZAxis : -Vector3d.ZAxis;
            var refv = new Vector3d(start.X - c.X, start.Y - c.Y, 0);
            yield return new ArcSeg(new Point3d(c.X, c.Y, start.Z), r, n, refv, 0, Math.Abs(sweep), 0, 1);
        }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("Start", start.ToXml()); e.SetAttributeValue("End", end.ToXml());
            if (mid.HasValue) e.SetAttributeValue("Mid", new Point3d(mid.Value.X, mid.Value.Y, 0).ToXml());
            CivilXml.SetId(e, "StartStructure", startStructureId); CivilXml.SetId(e, "EndStructure", endStructureId);
            CivilXml.SetNumbers(e, ("FlowRate", flowRate), ("JunctionLoss", junctionLoss), ("ReturnPeriod", returnPeriod));
        }
        internal override void LoadFrom(XElement e, DrawingReader r)
        {
            base.LoadFrom(e, r);
            start = CivilXml.Point(e, "Start"); end = CivilXml.Point(e, "End");
            if (e.Attribute("Mid") != null) { var m = CivilXml.Point(e, "Mid"); mid = new Point2d(m.X, m.Y); }
            startStructureId = r.Id((string)e.Attribute("StartStructure")); endStructureId = r.Id((string)e.Attribute("EndStructure"));
            flowRate = CivilXml.Number(e, "FlowRate"); junctionLoss = CivilXml.Number(e, "JunctionLoss"); returnPeriod = CivilXml.Number(e, "ReturnPeriod");
        }
    }

    /// A part's data fields by context: saved as child elements <Data Context=".." Value=".."/>.
    public class PartDataRecord
    {
        readonly Part part;
        internal PartDataRecord(Part part) { this.part = part; }
        public PartDataField GetDataFieldBy(PartContextType context) => new PartDataField(part, context);
    }

    public class PartDataField
    {
        readonly Part part;
        readonly PartContextType context;
        internal PartDataField(Part part, PartContextType context) { this.part = part; this.context = context; }
        public object Value
        {
            get => part.partData.TryGetValue(context, out var v) ? v : null;
            set { part.Changing(); part.partData[context] = value; }
        }
    }

    /// The plan arc of a curved pipe through its start, a middle point and its end.
    public class PipeCurveGeometry
    {
        internal readonly Point3d start, end;
        internal readonly Point2d mid;
        public PipeCurveGeometry(Point3d startPoint, Point2d pointOnCurve, Point3d endPoint) { start = startPoint; mid = pointOnCurve; end = endPoint; }

        /// tan(sweep / 4), positive when the arc turns counter-clockwise from start to end.
        public double Bulge => Circle(new Point2d(start.X, start.Y), mid, new Point2d(end.X, end.Y), out _, out _, out _, out var sweep) ? Math.Tan(sweep / 4) : 0;

        internal static bool Circle(Point2d p1, Point2d p2, Point2d p3, out Point2d centre, out double radius, out double startAngle, out double sweep)
        {
            centre = default; radius = startAngle = sweep = 0;
            double d = 2 * (p1.X * (p2.Y - p3.Y) + p2.X * (p3.Y - p1.Y) + p3.X * (p1.Y - p2.Y));
            if (Math.Abs(d) < 1e-12) return false;
            double s1 = p1.X * p1.X + p1.Y * p1.Y, s2 = p2.X * p2.X + p2.Y * p2.Y, s3 = p3.X * p3.X + p3.Y * p3.Y;
            centre = new Point2d((s1 * (p2.Y - p3.Y) + s2 * (p3.Y - p1.Y) + s3 * (p1.Y - p2.Y)) / d, (s1 * (p3.X - p2.X) + s2 * (p1.X - p3.X) + s3 * (p2.X - p1.X)) / d);
            radius = centre.GetDistanceTo(p1);
            double a1 = Math.Atan2(p1.Y - centre.Y, p1.X - centre.X), a2 = Math.Atan2(p2.Y - centre.Y, p2.X - centre.X), a3 = Math.Atan2(p3.Y - centre.Y, p3.X - centre.X);
            double ccw(double a, double b) { var x = b - a; while (x < 0) x += 2 * Math.PI; return x; }
            startAngle = a1;
            sweep = ccw(a1, a2) < ccw(a1, a3) ? ccw(a1, a3) : -ccw(a3, a1);
            return true;
        }
    }

    /// Location ("x,y,z"), Rotation, Rim, Sump, SumpDepth, ControlSumpBy, AutomaticRimSurfaceAdjustment, SurfaceAdjustmentValue.
    public class Structure : Part
    {
        internal Point3d location;
        internal double rotation, rim, sump, sumpDepth, surfaceAdjustment;
        internal StructureControlSumpType controlSumpBy = StructureControlSumpType.SumpElevation;
        internal bool automaticRim;

        public Point3d Location
        {
            get => location;
            set
            {
                Changing();
                location = value;
                foreach (var p in Pipes())
                {
                    p.Changing();
                    if (p.startStructureId == ObjectId) p.start = new Point3d(value.X, value.Y, p.start.Z);
                    if (p.endStructureId == ObjectId) p.end = new Point3d(value.X, value.Y, p.end.Z);
                }
                AdjustRim();
            }
        }
        public override Point3d Position => location;
        public override Point3d StartPoint => location;
        public double Rotation => rotation;
        public override int ConnectedPartCount => ConnectedPipesCount;

        public double InnerDiameterOrWidth => Size?.innerDiameterOrWidth ?? 0;
        public double InnerLength => Size?.innerLength ?? 0;
        public double Length => InnerLength + 2 * WallThickness;
        public double FloorThickness => Size?.floorThickness ?? 0;
        public double HeadwallBaseWidth => Size?.headwallBaseWidth ?? 0;
        public double HeadwallBaseThickness => Size?.headwallBaseThickness ?? 0;
        public BoundingShapeType BoundingShape => Size?.boundingShape ?? BoundingShapeType.Cylinder;

        public double RimElevation { get => rim; set { Changing(); rim = value; } }
        public double RimToSumpHeight => rim - sump;
        public double Height => rim - sump;
        public StructureControlSumpType ControlSumpBy { get => controlSumpBy; set { Changing(); controlSumpBy = value; } }
        public double SumpElevation
        {
            get => sump;
            set { Changing(); sump = value; var low = LowestInvert(); if (!double.IsNaN(low)) sumpDepth = low - value; }
        }
        public double SumpDepth
        {
            get => sumpDepth;
            set { Changing(); sumpDepth = value; var low = LowestInvert(); if (!double.IsNaN(low)) sump = low - value; }
        }
        public bool AutomaticRimSurfaceAdjustment { get => automaticRim; set { Changing(); automaticRim = value; AdjustRim(); } }
        public double SurfaceAdjustmentValue { get => surfaceAdjustment; set { Changing(); surfaceAdjustment = value; AdjustRim(); } }
        public override ObjectId RefSurfaceId { get => base.RefSurfaceId; set { base.RefSurfaceId = value; AdjustRim(); } }

        /// Connected pipes in handle order.
        internal List<Pipe> Pipes() => database == null ? new List<Pipe>() :
            database.Objects.OfType<Pipe>().Where(p => !p.IsErased && (p.startStructureId == ObjectId || p.endStructureId == ObjectId)).OrderBy(p => p.Handle.Value).ToList();
        public int ConnectedPipesCount => Pipes().Count;
        public ObjectId get_ConnectedPipe(int index) => Pipes()[index].ObjectId;

        /// The lowest inner invert of the connected pipes at this structure; NaN without pipes.
        double LowestInvert()
        {
            var inverts = Pipes().Select(p => (p.startStructureId == ObjectId ? p.start.Z : p.end.Z) - p.InnerHeight / 2).ToList();
            return inverts.Count == 0 ? double.NaN : inverts.Min();
        }

        /// With the sump controlled by depth the sump follows the lowest connected invert.
        public void ResizeByPipeDepths()
        {
            var low = LowestInvert();
            if (double.IsNaN(low)) return;
            Changing();
            if (controlSumpBy == StructureControlSumpType.SumpDepth) sump = low - sumpDepth; else sumpDepth = low - sump;
        }

        void AdjustRim()
        {
            if (!automaticRim || !(refSurfaceId.Object is Surface s)) return;
            var z = s.ElevationAt(location.X, location.Y);
            if (!double.IsNaN(z)) rim = z + surfaceAdjustment;
        }

        /// <summary>
        /// Only the rim surface adjustment and the sump follow-up run here; the rule set named by
        /// RuleSetStyleId is not evaluated, unlike in the host.
        /// </summary>
        public override void ApplyRules() { AdjustRim(); ResizeByPipeDepths(); }

        /// <summary>
        /// Always a cylinder around the location from the floor's underside to the rim, even for
        /// box-shaped structures, which the host builds with their actual shape.
        /// </summary>
        public override Solid3d Solid3dBody => Cylinder(new Point3d(location.X, location.Y, sump - FloorThickness), new Point3d(location.X, location.Y, rim), InnerDiameterOrWidth / 2 + WallThickness);

        /// Moves the structure with the ends of its pipes; the rim and sump follow a vertical move.
        public override void TransformBy(Matrix3d transform)
        {
            base.TransformBy(transform);
            var moved = location.TransformBy(transform);
            rim += moved.Z - location.Z; sump += moved.Z - location.Z;
            Location = moved;
        }

        /// The outline in plan (outer wall), at rim and at sump level.
        internal override IEnumerable<Point3d> ExtentPoints()
        {
            double hx = (BoundingShape == BoundingShapeType.Box ? InnerLength : InnerDiameterOrWidth) / 2 + WallThickness, hy = InnerDiameterOrWidth / 2 + WallThickness;
            foreach (var z in new[] { rim, sump - FloorThickness })
                foreach (var (x, y) in new[] { (-hx, -hy), (hx, -hy), (hx, hy), (-hx, hy) })
                    yield return new Point3d(location.X + x * Math.Cos(rotation) - y * Math.Sin(rotation), location.Y + x * Math.Sin(rotation) + y * Math.Cos(rotation), z);
        }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            e.SetAttributeValue("Location", location.ToXml());
            CivilXml.SetNumbers(e, ("Rotation", rotation), ("Rim", rim), ("Sump", sump), ("SumpDepth", sumpDepth), ("SurfaceAdjustmentValue", surfaceAdjustment));
            e.SetAttributeValue("ControlSumpBy", controlSumpBy);
            if (automaticRim) e.SetAttributeValue("AutomaticRimSurfaceAdjustment", true);
        }
        internal override void LoadFrom(XElement e, DrawingReader r)
        {
            base.LoadFrom(e, r);
            location = CivilXml.Point(e, "Location");
            rotation = CivilXml.Number(e, "Rotation"); rim = CivilXml.Number(e, "Rim", location.Z); sump = CivilXml.Number(e, "Sump", rim);
            sumpDepth = CivilXml.Number(e, "SumpDepth"); surfaceAdjustment = CivilXml.Number(e, "SurfaceAdjustmentValue");
            controlSumpBy = CivilXml.Enum(e, "ControlSumpBy", StructureControlSumpType.SumpElevation);
            automaticRim = (bool?)e.Attribute("AutomaticRimSurfaceAdjustment") ?? false;
        }
    }

    /// A part drawn in a profile view: saved attributes ModelPart and ProfileView (handles).
    public class ProfileViewPart : Entity
    {
        internal ObjectId modelPartId, profileViewId;
        public ObjectId ModelPartId => modelPartId;

        internal override IEnumerable<Point3d> ExtentPoints() => modelPartId.Object is Part p && profileViewId.Object is ProfileView v ? v.ProfilePoints(p) : Enumerable.Empty<Point3d>();

        internal override void SaveTo(XElement e) { base.SaveTo(e); CivilXml.SetId(e, "ModelPart", modelPartId); CivilXml.SetId(e, "ProfileView", profileViewId); }
        internal override void LoadFrom(XElement e, DrawingReader r) { base.LoadFrom(e, r); modelPartId = r.Id((string)e.Attribute("ModelPart")); profileViewId = r.Id((string)e.Attribute("ProfileView")); }

        /// The host's ADDNETWORKPARTSTOPROF: "S" and the parts, then the profile views; each part not yet in a view is drawn in it.
        internal static void AddNetworkPartsToProfile(Autodesk.AutoCAD.ApplicationServices.Document doc)
        {
            var options = new Autodesk.AutoCAD.EditorInput.PromptSelectionOptions { MessageForAdding = "Select network parts to add to the profile view or [Selection set]: " };
            options.Keywords.Add("Selection");
            var parts = doc.Editor.GetSelection(options, null);
            if (parts.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) return;
            var views = doc.Editor.GetSelection(new Autodesk.AutoCAD.EditorInput.PromptSelectionOptions { MessageForAdding = "Select profile view: " }, null);
            if (views.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) return;
            var drawn = doc.Database.Objects.OfType<ProfileViewPart>().Where(p => !p.IsErased).Select(p => Tuple.Create(p.modelPartId, p.profileViewId)).ToList();
            foreach (var view in views.Value.GetObjectIds().Where(id => id.Object is ProfileView))
                foreach (var part in parts.Value.GetObjectIds().Where(id => id.Object is Part && !drawn.Contains(Tuple.Create(id, view))))
                    CivilSpace.Append(doc.Database, new ProfileViewPart { modelPartId = part, profileViewId = view });
        }
    }

    /// Pressure network parts: saved attributes Network (handle), OuterDiameter.
    public abstract class PressurePart : Entity
    {
        internal ObjectId networkId;
        internal double outerDiameter = 0.1;
        public ObjectId NetworkId => networkId;
        public string NetworkName => (networkId.Object as Entity)?.Name ?? "";

        /// A cylinder of the part's outer diameter: along a pipe, one diameter long at a fitting or appurtenance.
        public Solid3d Get3dBody()
        {
            var (a, b) = Axis();
            return Part.Cylinder(a, b, outerDiameter / 2);
        }
        internal abstract (Point3d, Point3d) Axis();

        internal override void SaveTo(XElement e) { base.SaveTo(e); CivilXml.SetId(e, "Network", networkId); CivilXml.SetNumbers(e, ("OuterDiameter", outerDiameter)); }
        internal override void LoadFrom(XElement e, DrawingReader r) { base.LoadFrom(e, r); networkId = r.Id((string)e.Attribute("Network")); outerDiameter = CivilXml.Number(e, "OuterDiameter", 0.1); }
    }

    /// Start, End ("x,y,z").
    public class PressurePipe : PressurePart
    {
        internal Point3d start, end;
        public override Point3d StartPoint => start;
        public override Point3d EndPoint => end;
        internal override (Point3d, Point3d) Axis() => (start, end);
        internal override IEnumerable<Seg> Segs() { yield return new LineSeg(start, end, 0, 1); }

        internal override void SaveTo(XElement e) { base.SaveTo(e); e.SetAttributeValue("Start", start.ToXml()); e.SetAttributeValue("End", end.ToXml()); }
        internal override void LoadFrom(XElement e, DrawingReader r) { base.LoadFrom(e, r); start = CivilXml.Point(e, "Start"); end = CivilXml.Point(e, "End"); }
    }

    /// Location ("x,y,z").
    public class PressureFitting : PressurePart
    {
        internal Point3d location;
        public Point3d Location => location;
        internal override (Point3d, Point3d) Axis() => (location - Vector3d.XAxis * (outerDiameter / 2), location + Vector3d.XAxis * (outerDiameter / 2));
        internal override IEnumerable<Point3d> ExtentPoints() { yield return location; }
        internal override void SaveTo(XElement e) { base.SaveTo(e); e.SetAttributeValue("Location", location.ToXml()); }
        internal override void LoadFrom(XElement e, DrawingReader r) { base.LoadFrom(e, r); location = CivilXml.Point(e, "Location"); }
    }

    /// Location ("x,y,z").
    public class PressureAppurtenance : PressurePart
    {
        internal Point3d location;
        public Point3d Location => location;
        internal override (Point3d, Point3d) Axis() => (location - Vector3d.XAxis * (outerDiameter / 2), location + Vector3d.XAxis * (outerDiameter / 2));
        internal override IEnumerable<Point3d> ExtentPoints() { yield return location; }
        internal override void SaveTo(XElement e) { base.SaveTo(e); e.SetAttributeValue("Location", location.ToXml()); }
        internal override void LoadFrom(XElement e, DrawingReader r) { base.LoadFrom(e, r); location = CivilXml.Point(e, "Location"); }
    }

    static class CivilSpace
    {
        internal static ObjectId Append(Database db, Autodesk.AutoCAD.DatabaseServices.Entity e) => ((BlockTableRecord)db.ModelSpaceId.Object).AppendEntity(e);
    }
}
