// Stand-in for the CAD host's civil extension (Autodesk.Civil.DatabaseServices): plan and profile labels of pipe network parts.
using System.Collections.Generic;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CadHost;

namespace Autodesk.Civil.DatabaseServices
{
    /// Attributes Part and ProfileView (handles), Ratio, DimensionAnchorOption, DimensionAnchorValue, and Location once the label was moved.
    public abstract class Label : Entity
    {
        internal ObjectId partId, profileViewId;
        internal double ratio = 0.5, anchorValue;
        internal DimensionAnchorOptionType anchorOption;
        internal Point3d? location;

        /// Where the label sits when it was not moved: worked out from its part.
        internal abstract Point3d DefaultLocation();

        public Point3d LabelLocation { get => location ?? DefaultLocation(); set { Changing(); location = value; } }
        public void ResetLocation() { Changing(); location = null; }
        public DimensionAnchorOptionType DimensionAnchorOption { get => anchorOption; set { Changing(); anchorOption = value; } }
        public double DimensionAnchorValue { get => anchorValue; set { Changing(); anchorValue = value; } }

        internal override IEnumerable<Point3d> ExtentPoints() { yield return LabelLocation; }

        internal static ObjectId Add(Label label, ObjectId partId, ObjectId profileViewId, ObjectId styleId)
        {
            label.partId = partId; label.profileViewId = profileViewId; label.StyleId = styleId;
            return CivilSpace.Append(partId.Database, label);
        }

        internal override void SaveTo(XElement e)
        {
            base.SaveTo(e);
            CivilXml.SetId(e, "Part", partId); CivilXml.SetId(e, "ProfileView", profileViewId);
            CivilXml.SetNumbers(e, ("Ratio", ratio), ("DimensionAnchorValue", anchorValue));
            e.SetAttributeValue("DimensionAnchorOption", anchorOption);
            if (location.HasValue) e.SetAttributeValue("Location", location.Value.ToXml());
        }
        internal override void LoadFrom(XElement e, DrawingReader r)
        {
            base.LoadFrom(e, r);
            partId = r.Id((string)e.Attribute("Part")); profileViewId = r.Id((string)e.Attribute("ProfileView"));
            ratio = CivilXml.Number(e, "Ratio", 0.5); anchorValue = CivilXml.Number(e, "DimensionAnchorValue");
            anchorOption = CivilXml.Enum(e, "DimensionAnchorOption", DimensionAnchorOptionType.StructureTopElevation);
            if (e.Attribute("Location") != null) location = CivilXml.Point(e, "Location");
        }
    }

    /// Sits above the structure in the profile view, at the elevation its anchor option names.
    public class StructureProfileLabel : Label
    {
        public static ObjectId Create(ObjectId profileViewId, ObjectId profileViewPartId, ObjectId styleId) =>
            Add(new StructureProfileLabel(), (profileViewPartId.Object as ProfileViewPart)?.modelPartId ?? ObjectId.Null, profileViewId, styleId);

        internal override Point3d DefaultLocation()
        {
            if (!(partId.Object is Structure s) || !(profileViewId.Object is ProfileView v)) return Point3d.Origin;
            double station = 0, offset = 0; bool inside = false;
            (v.alignmentId.Object as Alignment)?.StationOffsetAcceptOutOfRange(s.location.X, s.location.Y, ref station, ref offset, ref inside);
            var z = anchorOption == DimensionAnchorOptionType.StructureSumpElevation ? s.sump : anchorOption == DimensionAnchorOptionType.FixedElevation ? anchorValue : s.rim;
            return v.At(station, z);
        }
    }

    /// Sits on the pipe's crown in the profile view at its ratio along the pipe.
    public class PipeProfileLabel : Label
    {
        public static ObjectId Create(ObjectId profileViewPartId, ObjectId profileViewId, double ratio, ObjectId styleId)
        {
            var label = new PipeProfileLabel { ratio = ratio };
            return Add(label, (profileViewPartId.Object as ProfileViewPart)?.modelPartId ?? ObjectId.Null, profileViewId, styleId);
        }

        internal override Point3d DefaultLocation()
        {
            if (!(partId.Object is Pipe p) || !(profileViewId.Object is ProfileView v)) return Point3d.Origin;
            var at = p.GetPointAtParameter(ratio);
            double station = 0, offset = 0; bool inside = false;
            (v.alignmentId.Object as Alignment)?.StationOffsetAcceptOutOfRange(at.X, at.Y, ref station, ref offset, ref inside);
            return v.At(station, at.Z + p.InnerHeight / 2 + p.WallThickness);
        }
    }

    /// Sits on the pipe in plan at its ratio along the pipe.
    public class PipeLabel : Label
    {
        /// <summary>
        /// With no style argument this stub leaves the label's style null, whereas the host's
        /// overload without a style gives the label the drawing's default pipe label style.
        /// </summary>
        public static ObjectId Create(ObjectId pipeId, double ratio) => Add(new PipeLabel { ratio = ratio }, pipeId, ObjectId.Null, ObjectId.Null);

        internal override Point3d DefaultLocation() => partId.Object is Pipe p ? p.GetPointAtParameter(ratio) : Point3d.Origin;
    }
}
