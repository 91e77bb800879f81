/*
 * Models one crossing of two pipes that is stored in the drawing as an Xrecord of "Key=value"
 * strings. The constructor reads that record and ToXRecord writes it back, with handles as
 * hexadecimal text. Each geometric answer looks up the pipes again by handle in the active
 * database. The plan intersection gives the location. Each pipe's centerline elevation is
 * interpolated there, and these elevations decide which pipe is higher, the clearance between them
 * and the conflict and proximity flags. Labels are multileaders that are drawn, added and removed
 * through CrossingLabels, and any change to that collection marks the crossing modified.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CysaVia;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using PipeNetworkTools.UI;
using PipeNetworkToolsCore.Objects.Labels;
using RaldaTia.Modules;
using Settings;
using Settings.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Pipe = Autodesk.Civil.DatabaseServices.Pipe;
using AutoCAD = PipeNetworkToolsCore.Classes.AutoCAD;

namespace PipeNetworkToolsCore.Objects
{
    /// <summary>
    /// Two pipes that cross in plan, with the multileader labels placed on the crossing. The
    /// drawing keeps the pipe handles and the label handles; everything else is worked out from
    /// the pipes as they are now.
    /// </summary>
    public class PipeCrossing : CollectibleBase, IPipeCrossing
    {
        public long Pipe1Handle { get; set; }

        public long Pipe2Handle { get; set; }

        public ObservableCollection<IPipeCrossingLabel> CrossingLabels { get; set; } = new ObservableCollection<IPipeCrossingLabel>();

        /// <summary>
        /// Reads the "Key=value" pairs of the crossing's Xrecord; labels whose multileader no
        /// longer exists are left out. A label handle may carry its chosen style as "handle:style".
        /// </summary>
        public PipeCrossing(List<KeyValuePair<string, object>> data)
        {
            // Keys not matched below are ignored, so an entry with an unknown key does no harm.
            foreach (var entry in data)
            {
                string value = entry.Value?.ToString() ?? "";
                switch (entry.Key)
                {
                    case "ID": ID = long.Parse(value); break;
                    case "Name": Name = value; break;
                    case "Description": Description = value; break;
                    // Pipe handles are stored as hexadecimal text, for example "Pipe1=1A3F" gives
                    // 0x1A3F = 6719.
                    case "Pipe1": Pipe1Handle = Convert.ToInt64(value, 16); break;
                    case "Pipe2": Pipe2Handle = Convert.ToInt64(value, 16); break;
                    case "Labels":
                        foreach (var handle in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            // Splitting into at most two parts keeps any further ':' inside the
                            // style name, so "2B:Style:A" gives handle "2B" and style "Style:A".
                            string[] handleAndStyle = handle.Split(new[] { ':' }, 2);
                            ObjectId labelId = AutoCAD.GetObjectId(Convert.ToInt64(handleAndStyle[0], 16));
                            // Labels whose multileader is missing or erased are dropped here, so
                            // the next ToXRecord no longer lists them.
                            if (!labelId.IsNull && !labelId.IsErased)
                                CrossingLabels.Add(new CrossingLabel(this, labelId, handleAndStyle.Length > 1 ? handleAndStyle[1] : null));
                        }
                        break;
                }
            }
            // The flag is reset after loading so a freshly read crossing starts unmodified. The
            // handler is attached only after this, so the labels added during loading do not raise
            // OnModified.
            IsModified = false;
            CrossingLabels.CollectionChanged += (s, e) => OnModified();
        }

        public override object ToXRecord()
        {
            // Handles are written with ToString("X") so that the constructor's
            // Convert.ToInt64(value, 16) reads them back. Labels are joined by ';', each with an
            // optional ":style".
            return new Xrecord
            {
                Data = new ResultBuffer(
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "ID=" + ID),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Name=" + Name),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Pipe1=" + Pipe1Handle.ToString("X")),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Pipe2=" + Pipe2Handle.ToString("X")),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Labels=" + string.Join(";", CrossingLabels.OfType<CrossingLabel>().Select(l => l.ID.ToString("X") + (l.ChosenStyleName == null ? "" : ":" + l.ChosenStyleName)))))
            };
        }

        public CrossingType CrossingType => CrossingType.PipePipe;

        /// <summary>
        /// The pipe and its centerline elevation at the crossing; null when the pipe is gone.
        /// </summary>
        internal Tuple<Pipe, double> PipeAtCrossing(long handle)
        {
            ObjectId id = AutoCAD.GetObjectId(handle);
            if (id.IsNull || id.IsErased) return null;
            var pipe = id.GetObject(OpenMode.ForRead) as Pipe;
            if (pipe == null) return null;
            Point3d at = Location;
            // t projects the crossing point onto the pipe's plan line and is not clamped. For
            // start (0,0,10), end (10,0,8) and crossing (4,3): planLength2 = 100, t = 0.4,
            // elevation = 10 − 0.8 = 9.2. A pipe with no plan length uses its start Z.
            Vector3d run = pipe.EndPoint - pipe.StartPoint;
            double planLength2 = run.X * run.X + run.Y * run.Y;
            double t = planLength2 == 0 ? 0 : ((at.X - pipe.StartPoint.X) * run.X + (at.Y - pipe.StartPoint.Y) * run.Y) / planLength2;
            return Tuple.Create(pipe, pipe.StartPoint.Z + t * run.Z);
        }

        /// <summary>
        /// A pipe reporting no positive inner height falls back to its inner diameter or width.
        /// </summary>
        internal static double InnerHeightOf(Pipe pipe) => pipe.InnerHeight > 0 ? pipe.InnerHeight : pipe.InnerDiameterOrWidth;

        /// <summary>
        /// The elevation of the pipe at the crossing for the given part of its section.
        /// </summary>
        internal static double ElevationOf(Tuple<Pipe, double> pipeAt, AlignMode alignMode)
        {
            if (pipeAt == null) return double.NaN;
            // For centerline 9.2, inner height 0.6 and wall 0.05, the results are Invert 8.9,
            // Crown 9.5, Top 9.55 and Bottom 8.85. Any other mode returns the centerline.
            double half = InnerHeightOf(pipeAt.Item1) / 2, wall = pipeAt.Item1.WallThickness;
            switch (alignMode)
            {
                case AlignMode.Invert: return pipeAt.Item2 - half;
                case AlignMode.Crown: return pipeAt.Item2 + half;
                case AlignMode.Top: return pipeAt.Item2 + half + wall;
                case AlignMode.Bottom: return pipeAt.Item2 - half - wall;
                default: return pipeAt.Item2;
            }
        }

        private Tuple<Pipe, double> Pipe1At => PipeAtCrossing(Pipe1Handle);

        private Tuple<Pipe, double> Pipe2At => PipeAtCrossing(Pipe2Handle);

        internal Tuple<Pipe, double> HigherPipeAt
        {
            get
            {
                var p1 = Pipe1At;
                var p2 = Pipe2At;
                // A missing pipe yields the other one. On equal elevations pipe 1 counts as higher
                // and pipe 2 as lower, so with both present the two properties never return the
                // same pipe.
                return p1 == null || (p2 != null && p2.Item2 > p1.Item2) ? p2 : p1;
            }
        }

        internal Tuple<Pipe, double> LowerPipeAt
        {
            get
            {
                var p1 = Pipe1At;
                var p2 = Pipe2At;
                return p1 == null || (p2 != null && p2.Item2 > p1.Item2) ? p1 : p2;
            }
        }

        /// <summary>
        /// Where the two pipe lines meet in plan, with the parameters along pipe 1 and pipe 2
        /// (0 at the start, 1 at the end); the middle of pipe 1 when they are parallel.
        /// </summary>
        private Point3d Intersection(out double t1, out double t2)
        {
            // The NaN outputs make PipesCross false when a pipe is missing or the lines are
            // parallel, because every comparison with NaN is false.
            t1 = t2 = double.NaN;
            var id1 = AutoCAD.GetObjectId(Pipe1Handle);
            var id2 = AutoCAD.GetObjectId(Pipe2Handle);
            var pipe1 = id1.IsNull ? null : id1.GetObject(OpenMode.ForRead) as Pipe;
            var pipe2 = id2.IsNull ? null : id2.GetObject(OpenMode.ForRead) as Pipe;
            // With either pipe gone, the origin is returned as the location.
            if (pipe1 == null || pipe2 == null) return Point3d.Origin;
            Vector3d d1 = pipe1.EndPoint - pipe1.StartPoint, d2 = pipe2.EndPoint - pipe2.StartPoint, w = pipe2.StartPoint - pipe1.StartPoint;
            // This is the plan cross product used for Cramer's rule. For pipe 1 (0,0)→(10,0) and
            // pipe 2 (4,−2)→(4,3): cross = 50, t1 = 20/50 = 0.4, t2 = 20/50 = 0.4, giving the
            // point (4,0).
            double cross = d1.X * d2.Y - d1.Y * d2.X;
            if (Math.Abs(cross) < 1e-12)
                return new Point3d((pipe1.StartPoint.X + pipe1.EndPoint.X) / 2, (pipe1.StartPoint.Y + pipe1.EndPoint.Y) / 2, 0);
            t1 = (w.X * d2.Y - w.Y * d2.X) / cross;
            t2 = (w.X * d1.Y - w.Y * d1.X) / cross;
            return new Point3d(pipe1.StartPoint.X + t1 * d1.X, pipe1.StartPoint.Y + t1 * d1.Y, 0);
        }

        /// <summary>
        /// The location is recomputed from both pipes on each access and always has Z = 0.
        /// </summary>
        internal Point3d Location => Intersection(out _, out _);

        public IPoint CrossingLocation
        {
            get
            {
                Point3d at = Location;
                return new PointLocation(at.X, at.Y, 0, false);
            }
        }

        /// <summary>
        /// Each access wraps the pipe in a new NetworkPipe that reads its values live.
        /// </summary>
        public IPipe HigherPipe => HigherPipeAt == null ? null : new NetworkPipe(HigherPipeAt.Item1.ObjectId);

        public IPipe LowerPipe => LowerPipeAt == null ? null : new NetworkPipe(LowerPipeAt.Item1.ObjectId);

        public IEntity HigherEntity => HigherPipe;

        public IEntity LowerEntity => LowerPipe;

        /// <summary>
        /// Clear distance from the outside bottom of the higher pipe down to the outside top of
        /// the lower one; negative when they overlap.
        /// </summary>
        public double SeparationDistance => ElevationOf(HigherPipeAt, AlignMode.Bottom) - ElevationOf(LowerPipeAt, AlignMode.Top);

        public bool PipesCross
        {
            get
            {
                Intersection(out double t1, out double t2);
                // The crossing counts only when the meeting point lies within both pipe segments,
                // ends included.
                return t1 >= 0 && t1 <= 1 && t2 >= 0 && t2 <= 1;
            }
        }

        public bool PipesConflict => PipesCross && SeparationDistance < 0;

        /// <summary>
        /// Conflicts are excluded here, so a crossing is never both in conflict and in proximity.
        /// </summary>
        public bool PipesInProximity => PipesCross && !PipesConflict && SeparationDistance < ProximityDistance;

        /// <summary>
        /// The value 2.0 is used when the drawing has no crossing-pipe label settings.
        /// </summary>
        public double ProximityDistance => ((Globals.Drawing as Drawing)?.SettingsCollection?.GetSettingsByType(typeof(SettingsCrossingPipeLabel)) as SettingsCrossingPipeLabel)?.ProximityCheckDistance ?? 2.0;

        public double GetHigherPipeElevation(AlignMode alignMode) => ElevationOf(HigherPipeAt, alignMode);

        public double GetLowerPipeElevation(AlignMode alignMode) => ElevationOf(LowerPipeAt, alignMode);

        /// <summary>
        /// Draws a multileader from the crossing point, with the label style's multileader style
        /// and layer, and adds it to the crossing as a new label.
        /// </summary>
        public IPipeCrossingLabel CreateLabel(object CrossingPipeLabelSettings)
        {
            // A null argument, or one of another type, falls back to default settings. A style
            // that is not found falls back to the "Standard" multileader style and layer "0".
            var settings = CrossingPipeLabelSettings as SettingsCrossingPipeLabel ?? new SettingsCrossingPipeLabel();
            var style = CrossingLabel.FindStyle(settings.LabelStyleName);
            Point3d at = Location;
            var arrow = new Point3dCollection { at };
            // The text point is placed 10 drawing units right of and above the arrow point.
            var text = new Point3dCollection { at + new Vector3d(10, 10, 0) };
            ObjectId labelId = GenACADFunctions.CreateMultileader(arrow, text, style?.AcadObjectStyleName ?? "Standard", "", style?.LabelLayerName ?? "0");
            var label = new CrossingLabel(this, labelId) { CrossingPipeLabelSettings = settings };
            label.UpdateXData();
            // Adding the label raises CollectionChanged, which marks the crossing modified. Update
            // runs only after the label belongs to the crossing.
            AddLabel(label);
            label.Update();
            return label;
        }

        public int AddLabel(IPipeCrossingLabel newLabel)
        {
            CrossingLabels.Add(newLabel);
            // The new label is always last, so its index is Count − 1.
            return CrossingLabels.Count - 1;
        }

        public void RemoveLabel(IPipeCrossingLabel newLabel)
        {
            CrossingLabels.Remove(newLabel);
        }

        public void RemoveLabelAt(int index)
        {
            CrossingLabels.RemoveAt(index);
        }
    }
}
