/*
 * Ties one pipe crossing to the multileader that shows its label. Identity, the crossing number
 * and the surface and alignment references live in the multileader's XData and are read on each
 * access. The text comes from a style chosen in this order: the label's own style, then a
 * per-label override, then a name from the crossing label settings. Update fills the style's
 * content: each property code is looked up in Properties or among the label expressions, then
 * formatted by its modifiers. Every multileader access goes through Leader, which gives null once
 * the multileader is erased, so most members then do nothing.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CysaVia;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using PipeNetworkTools.UI;
using RaldaTia.Modules;
using Settings;
using Settings.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Pipe = Autodesk.Civil.DatabaseServices.Pipe;
using Alignment = Autodesk.Civil.DatabaseServices.Alignment;

namespace PipeNetworkToolsCore.Objects.Labels
{
    /// <summary>
    /// A multileader that labels a pipe crossing. Its crossing number and references sit in the
    /// multileader's XData; its text is the label style's content with every "&lt;[Property(modifiers)]&gt;"
    /// replaced by the value worked out from the crossing.
    /// </summary>
    public class CrossingLabel : IPipeCrossingLabel
    {
        public ObjectId ObjectId { get; }

        public IPipeCrossing PipeCrossing => crossing;

        /// <summary>
        /// The crossing supplies pipe handles, location, elevations and separation; the label keeps
        /// no copies of these values.
        /// </summary>
        private readonly PipeCrossing crossing;
        /// <summary>
        /// Null means no style of the label's own; Style then falls back to the settings.
        /// </summary>
        private ICrossingLabelStyle style;
        /// <summary>
        /// Caches filled lazily by the Surface and Alignment getters. A failed lookup leaves the
        /// field null, so the search runs again on the next read.
        /// </summary>
        private ISurface surface;
        private IAlignment alignment;

        public CrossingLabel(PipeCrossing pipeCrossing, ObjectId mleaderId, string styleName = null)
        {
            crossing = pipeCrossing;
            ObjectId = mleaderId;
            // A name that matches no style in the collection also leaves the style null, just like
            // passing no name.
            style = styleName == null ? null : FindStyle(styleName);
        }

        public long ID => ObjectId.Handle.Value;

        public long Handle => ID;

        /// <summary>
        /// For example, crossing "X" with number 3 gives "X 3"; an unreadable number shows as -1.
        /// </summary>
        public string Name => string.Format("{0} {1}", crossing.Name, CrossingNumber);

        public string Description => crossing.Description;

        public bool IsModified { get; private set; }

        public event EventHandler Modified;

        /// <summary>
        /// Both the Surface and Alignment setters and the Style and CrossingNumber setters call
        /// this method. Only a successful Update clears the flag again.
        /// </summary>
        private void OnModified()
        {
            IsModified = true;
            Modified?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns null for an erased or null id, which is why callers use ?. and quietly skip
        /// writes to a label that is no longer drawn.
        /// </summary>
        private MLeader Leader(OpenMode mode) => IsDrawn ? ObjectId.GetObject(mode) as MLeader : null;

        public bool IsDrawn => !ObjectId.IsNull && !ObjectId.IsErased;

        public bool IsReadOnly => !IsDrawn;

        public bool IsInXRef => false;

        public ReferenceType ReferenceType => ReferenceType.None;

        public IDrawing ParentDrawing => Globals.Drawing;

        public IXData XData { get; set; }

        public ILayer Layer { get; set; }

        /// <summary>
        /// The surface and alignment chosen for the label; each is written into the label's
        /// SURF| or ALIGN| XData as it is set, and read back from there.
        /// </summary>
        public ISurface Surface
        {
            // Handles are compared as uppercase hex without leading zeros; handle 675 becomes
            // "2A3", which must match the text after "SURF|" exactly.
            get { return surface ?? (surface = Globals.Drawing.Surfaces.FirstOrDefault(s => s.Handle.ToString("X") == ReferenceHandle("SURF"))); }
            set
            {
                surface = value;
                // An empty string is written when the value is null. UpdateXData treats null as
                // "keep the stored one", so the empty string is what clears the reference.
                UpdateXData(CrossingNumber, value?.Handle.ToString("X") ?? "");
                OnModified();
            }
        }

        public IAlignment Alignment
        {
            get { return alignment ?? (alignment = Globals.Drawing.Alignments.FirstOrDefault(a => a.Handle.ToString("X") == ReferenceHandle("ALIGN"))); }
            set
            {
                alignment = value;
                // Passes null for the surface, so the stored surface reference is kept and only
                // the alignment is replaced.
                UpdateXData(CrossingNumber, null, value?.Handle.ToString("X") ?? "");
                OnModified();
            }
        }

        public LabelType Type => LabelType.PipeCrossing;

        public SettingsCrossingPipeLabel CrossingPipeLabelSettings { get; set; }

        /// <summary>
        /// Settings are resolved in three steps: the ones set on the label, then the drawing's
        /// settings collection, then a new default instance. The result is never null.
        /// </summary>
        private SettingsCrossingPipeLabel LabelSettings => CrossingPipeLabelSettings ?? (Globals.Drawing as Drawing)?.SettingsCollection?.GetSettingsByType(typeof(SettingsCrossingPipeLabel)) as SettingsCrossingPipeLabel ?? new SettingsCrossingPipeLabel();

        /// <summary>
        /// Kept by the legacy update when the label of a crossing that no longer exists is deleted.
        /// </summary>
        public bool Keep { get; set; }

        public bool PipesCross => crossing.PipesCross;

        public Pipe Pipe1 => PipeOf(crossing.Pipe1Handle);

        public Pipe Pipe2 => PipeOf(crossing.Pipe2Handle);

        private static Pipe PipeOf(long handle)
        {
            ObjectId id = PipeNetworkToolsCore.Classes.AutoCAD.GetObjectId(handle);
            // Gives null for a handle that resolves to no object or to an erased one, so Update
            // can refuse to run when a pipe is gone.
            return id.IsNull || id.IsErased ? null : id.GetObject(OpenMode.ForRead) as Pipe;
        }

        public int CrossingNumber
        {
            get
            {
                // Not drawn, or a counter that is missing or not an integer, gives -1.
                string counter = IsDrawn ? GenPipeNetworkFunctions.XDATAGetAssociatedCounter(ObjectId, Globals.AppData) : null;
                return int.TryParse(counter, out int number) ? number : -1;
            }
            set
            {
                // Setting the current number again writes nothing and raises no Modified event.
                if (value == CrossingNumber) return;
                UpdateXData(value);
                OnModified();
            }
        }

        public void UpdateXData()
        {
            UpdateXData(CrossingNumber);
        }

        /// <summary>
        /// Rewrites the label's XData with the crossing's pipes, keeping the profile view, surface
        /// and alignment references already stored there unless new ones are given.
        /// </summary>
        private void UpdateXData(int counter, string surfaceHandle = null, string alignmentHandle = null)
        {
            // Writes nothing for an erased label; the surface and alignment fields may still have
            // changed in memory.
            if (!IsDrawn) return;
            var appData = Globals.AppData;
            // The whole XData is rewritten. The profile view handle is always carried over, and
            // the surface and alignment are carried over unless a handle is passed. Pipe handles
            // are taken fresh from the crossing each time.
            GenPipeNetworkFunctions.AddXdata(ObjectId, crossing.Pipe1Handle.ToString("X"), crossing.Pipe2Handle.ToString("X"), appData,
                GenPipeNetworkFunctions.XDATAGetAssociatedPVIEWHandle(ObjectId, appData) ?? "",
                surfaceHandle ?? GenPipeNetworkFunctions.XDATAGetAssociatedSurface(ObjectId, appData) ?? "",
                alignmentHandle ?? ReferenceHandle("ALIGN") ?? "", counter);
        }

        private string ReferenceHandle(string key)
        {
            var leader = Leader(OpenMode.ForRead);
            using (var rb = leader?.GetXDataForApplication(Globals.AppData.AppName))
            {
                // Scans every XData value for one starting with "KEY|" and returns the rest, e.g.
                // "SURF|2A3" gives "2A3". When the key appears more than once, the last entry
                // wins. The result is null with no multileader, no XData or no match.
                return rb?.AsArray().Select(v => v.Value.ToString()).Where(v => v.StartsWith(key + "|")).Select(v => v.Substring(key.Length + 1)).LastOrDefault();
            }
        }

        internal static ICrossingLabelStyle FindStyle(string name)
        {
            // Matches style names exactly and case-sensitively; the first match in the collection
            // wins.
            return StylesCollections.CrossingLabelStylesCollection.OfType<ICrossingLabelStyle>().FirstOrDefault(s => s.Name == name);
        }

        /// <summary>
        /// The name of the style chosen for the label, kept in the crossing's record; null when
        /// the label takes its style from the settings.
        /// </summary>
        internal string ChosenStyleName => style?.Name;

        public ICrossingLabelStyle PlanStyle { get; set; }

        public ICrossingLabelStyle ProfileStyle { get; set; }

        public ICrossingLabelStyle ProximityStyle { get; set; }

        public ICrossingLabelStyle ConflictStyle { get; set; }

        /// <summary>
        /// The style chosen for the label, or else the conflict, proximity or plan style from the
        /// crossing label settings, by the state of the crossing.
        /// </summary>
        public ICrossingLabelStyle Style
        {
            get
            {
                // The label's own style overrides everything, including the conflict style.
                if (style != null) return style;
                var settings = LabelSettings;
                // A conflict outranks proximity. Proximity counts only when the settings enable
                // the proximity check; otherwise a nearby pair gets the plan style.
                if (crossing.PipesConflict)
                    return ConflictStyle ?? FindStyle(settings.ConflictStyleName);
                if (settings.ProximityCheck && crossing.PipesInProximity)
                    return ProximityStyle ?? FindStyle(settings.ProximityStyleName);
                return PlanStyle ?? FindStyle(settings.LabelStyleName);
            }
            set
            {
                style = value;
                OnModified();
            }
        }

        IStyle ILabelBase.Style
        {
            get { return Style; }
            // A style that is not a crossing label style becomes null here, which sends Style back
            // to the settings-based choice.
            set { Style = value as ICrossingLabelStyle; }
        }

        public ObjectId LabelStyleId
        {
            get { return Leader(OpenMode.ForRead)?.MLeaderStyle ?? ObjectId.Null; }
            set { var leader = Leader(OpenMode.ForWrite); if (leader != null) leader.MLeaderStyle = value; }
        }

        public double Rotation
        {
            get { return Leader(OpenMode.ForRead)?.MText?.Rotation ?? 0; }
            set
            {
                var leader = Leader(OpenMode.ForWrite);
                var text = leader?.MText;
                if (text == null) return;
                text.Rotation = value;
                // The edited text is set back on the multileader, as Update does, so the rotation
                // reaches the drawing.
                leader.MText = text;
            }
        }

        public IPoint InsertionLocation
        {
            get { return crossing.CrossingLocation; }
            set { }
        }

        public IPoint DraggedLocation
        {
            get
            {
                // Falls back to the crossing's location when the multileader is gone.
                var at = Leader(OpenMode.ForRead)?.TextLocation ?? crossing.Location;
                return new PointLocation(at.X, at.Y, at.Z, false);
            }
            set
            {
                var leader = Leader(OpenMode.ForWrite);
                if (leader != null) leader.TextLocation = new Point3d(value.X, value.Y, value.Z);
            }
        }

        public void SetLayer(string layerName)
        {
            var leader = Leader(OpenMode.ForWrite);
            if (leader != null) leader.Layer = layerName;
        }

        /// <summary>
        /// Writes the style's content, worked out anew, into the multileader; false when the
        /// multileader, a pipe or the style is missing, or when the pipes no longer cross.
        /// </summary>
        public bool Update()
        {
            var labelStyle = Style;
            // Style is read first because it may come from the settings. All five conditions must
            // hold; if any fails, nothing is written and IsModified stays as it was.
            if (!IsDrawn || Pipe1 == null || Pipe2 == null || labelStyle == null || !PipesCross) return false;
            var leader = Leader(OpenMode.ForWrite);
            // A multileader without text gets a new MText, which then receives the worked-out
            // content.
            var text = leader.MText ?? new MText();
            text.Contents = ProcessLabelContentString(labelStyle.LabelContent);
            leader.MText = text;
            IsModified = false;
            return true;
        }

        public void UpdateMLeader()
        {
            Update();
        }

        public void DeleteMLeader()
        {
            Erase();
        }

        public void Erase()
        {
            Leader(OpenMode.ForWrite)?.Erase();
        }

        public IEntity Copy()
        {
            // Produces a new label for the same crossing from the current settings. The style
            // chosen for this label and the per-label style overrides are not carried over.
            return crossing.CreateLabel(LabelSettings);
        }

        public int CompareTo(object obj)
        {
            // Labels sort by crossing number. Anything that is not a crossing label counts as
            // int.MinValue, so labels sort after it.
            return CrossingNumber.CompareTo((obj as IPipeCrossingLabel)?.CrossingNumber ?? int.MinValue);
        }

        /// <summary>
        /// Matches "&lt;[Name]&gt;" or "&lt;[Name(mods)]&gt;"; "&lt;[Separation
        /// Distance(P3|Uin)]&gt;" gives the name "Separation Distance" and the mods "P3|Uin". A
        /// name cannot contain "(" or "]".
        /// </summary>
        private static readonly Regex propertyCode = new Regex(@"<\[(?<name>[^\(\]]+)(\((?<mods>[^\)]*)\))?\]>");

        /// <summary>
        /// The values a label content can name, in drawing units.
        /// </summary>
        internal static readonly Dictionary<string, Func<CrossingLabel, object>> Properties = new Dictionary<string, Func<CrossingLabel, object>>
        {
            { "Counter", l => l.CrossingNumber },
            { "Separation Distance", l => l.crossing.SeparationDistance },
            { "Alignment Name", l => l.ReferencedAlignment?.Name },
            { "Alignment Station", l => l.StationOffset(true) },
            { "Alignment Offset", l => l.StationOffset(false) },
            { "Higher Pipe", l => l.crossing.HigherPipeAt?.Item1.Name },
            { "Lower Pipe", l => l.crossing.LowerPipeAt?.Item1.Name },
            { "Higher Pipe Size", l => l.crossing.HigherPipeAt?.Item1.PartSizeName },
            { "Lower Pipe Size", l => l.crossing.LowerPipeAt?.Item1.PartSizeName },
            { "Higher Pipe Material", l => l.crossing.HigherPipe?.Material },
            { "Lower Pipe Material", l => l.crossing.LowerPipe?.Material },
            { "Surface Elevation", l => l.SurfaceElevation },
            { "Higher Pipe Inner Pipe Diameter", l => l.crossing.HigherPipeAt?.Item1.InnerDiameterOrWidth },
            { "Lower Pipe Inner Pipe Diameter", l => l.crossing.LowerPipeAt?.Item1.InnerDiameterOrWidth },
            { "Higher Pipe Inner Pipe Height", l => l.crossing.HigherPipeAt == null ? (double?)null : Objects.PipeCrossing.InnerHeightOf(l.crossing.HigherPipeAt.Item1) },
            { "Lower Pipe Inner Pipe Height", l => l.crossing.LowerPipeAt == null ? (double?)null : Objects.PipeCrossing.InnerHeightOf(l.crossing.LowerPipeAt.Item1) },
            { "Higher Pipe Invert Elevation", l => l.crossing.GetHigherPipeElevation(AlignMode.Invert) },
            { "Lower Pipe Invert Elevation", l => l.crossing.GetLowerPipeElevation(AlignMode.Invert) },
            { "Higher Pipe Crown Elevation", l => l.crossing.GetHigherPipeElevation(AlignMode.Crown) },
            { "Lower Pipe Crown Elevation", l => l.crossing.GetLowerPipeElevation(AlignMode.Crown) },
            { "Higher Pipe Centerline Elevation", l => l.crossing.GetHigherPipeElevation(AlignMode.Centerline) },
            { "Lower Pipe Centerline Elevation", l => l.crossing.GetLowerPipeElevation(AlignMode.Centerline) },
            { "Higher Pipe Top Elevation", l => l.crossing.GetHigherPipeElevation(AlignMode.Top) },
            { "Lower Pipe Top Elevation", l => l.crossing.GetLowerPipeElevation(AlignMode.Top) },
            { "Higher Pipe Bottom Elevation", l => l.crossing.GetHigherPipeElevation(AlignMode.Bottom) },
            { "Lower Pipe Bottom Elevation", l => l.crossing.GetLowerPipeElevation(AlignMode.Bottom) },
        };

        /// <summary>
        /// Reads the alignment straight from the handle stored after ALIGN| in the XData, not from
        /// the cached Alignment property.
        /// </summary>
        private Alignment ReferencedAlignment => Referenced("ALIGN") as Alignment;

        private DBObject Referenced(string key)
        {
            string handle = ReferenceHandle(key);
            // The stored text is parsed as hex, so "2A3" becomes handle 675. An empty or absent
            // handle gives null without a lookup.
            ObjectId id = string.IsNullOrEmpty(handle) ? ObjectId.Null : PipeNetworkToolsCore.Classes.AutoCAD.GetObjectId(Convert.ToInt64(handle, 16));
            return id.IsNull || id.IsErased ? null : id.GetObject(OpenMode.ForRead);
        }

        /// <summary>
        /// The elevation of the referenced surface at the crossing; null without a surface or
        /// outside it.
        /// </summary>
        private double? SurfaceElevation
        {
            get
            {
                var referencedSurface = Referenced("SURF") as Autodesk.Civil.DatabaseServices.Surface;
                Point3d at = crossing.Location;
                try
                {
                    // Both X and Y come from the crossing's location. Without a surface the result
                    // is null; a point outside the surface also gives null, through the catch
                    // below.
                    return referencedSurface?.FindElevationAtXY(at.X, at.Y);
                }
                catch (Autodesk.Civil.PointNotOnEntityException)
                {
                    return null;
                }
            }
        }

        private double? StationOffset(bool station)
        {
            var alignment = ReferencedAlignment;
            if (alignment == null) return null;
            double sta = 0, off = 0;
            Point3d at = crossing.Location;
            try
            {
                alignment.StationOffset(at.X, at.Y, ref sta, ref off);
            }
            catch (Autodesk.Civil.PointNotOnEntityException)
            {
                return null;
            }
            // One call to StationOffset serves both properties; the flag chooses station or
            // offset, and offset is signed by side.
            return station ? sta : off;
        }

        /// <summary>
        /// Replaces each property code by its value: "Pn" sets n decimals, "Uin"/"Umm" turn feet
        /// or metres into inches or millimetres, "CU" writes capitals. An expression name is
        /// worked out from its expression string, whose "{Property}" parts are property values.
        /// Codes that name nothing known give "???".
        /// </summary>
        public string ProcessLabelContentString(string labelContent)
        {
            // A code without modifiers yields one empty modifier, which matches no rule, so the
            // plain default format applies.
            return propertyCode.Replace(labelContent ?? "", m => Format(Value(m.Groups["name"].Value), m.Groups["mods"].Value.Split('|')));
        }

        private object Value(string name)
        {
            // Built-in properties are checked first; an expression with the same name as a
            // property is never reached.
            if (Properties.TryGetValue(name, out var property)) return property(this);
            var expression = Globals.Application?.GetExpressionsForLabel(CollectionKeys.PipeCrossingLabelExpressionsKey).FirstOrDefault(e => e.Name == name);
            if (expression == null) return null;
            // Each "{Name}" is replaced by that value, itself resolved through Value, so
            // expressions may use other expressions. Values are written in invariant culture, so a
            // separation of 1.25 with "{Separation Distance} * 12" gives "1.25 * 12" and then 15.
            string formula = Regex.Replace(expression.ExpressionString ?? "", @"\{(?<p>[^\}]+)\}", m => Convert.ToString(Value(m.Groups["p"].Value) ?? double.NaN, CultureInfo.InvariantCulture));
            try
            {
                // DataTable.Compute evaluates the arithmetic. A formula it cannot parse or
                // evaluate, or a result that is not a number, gives null, which Format shows as
                // "???".
                return Convert.ToDouble(new System.Data.DataTable().Compute(formula, null), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string Format(object value, string[] modifiers)
        {
            // Null covers a missing pipe, surface or alignment, and a failed expression. A
            // nullable double that holds no value boxes to null, so it lands here too.
            if (value == null || (value is double d0 && double.IsNaN(d0))) return "???";
            string text;
            if (value is double || value is int)
            {
                double number = Convert.ToDouble(value);
                // Each unit modifier applies only in its matching drawing unit: "Uin" multiplies
                // by 12 only in feet drawings, "Umm" by 1000 only in metre drawings, and otherwise
                // the value is left unchanged.
                if (modifiers.Contains("Uin") && Globals.Drawing.UnitIsFeet) number *= 12;
                if (modifiers.Contains("Umm") && !Globals.Drawing.UnitIsFeet) number *= 1000;
                string precision = modifiers.FirstOrDefault(m => Regex.IsMatch(m, @"^P\d+$"));
                // Without a "Pn" modifier, integers show no decimals and doubles show two; 2.5 ft
                // with "Uin|P1" gives "30.0". The first "Pn" found wins.
                text = number.ToString("F" + (precision?.Substring(1) ?? (value is int ? "0" : "2")), CultureInfo.InvariantCulture);
            }
            else
            {
                text = value.ToString();
            }
            // "CU" applies to numbers too, but only changes letters, as in text values such as
            // pipe names.
            return modifiers.Contains("CU") ? text.ToUpperInvariant() : text;
        }
    }
}
