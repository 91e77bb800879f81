// Stand-in for the CAD host's editor (Autodesk.AutoCAD.EditorInput.Editor): prompts are answered from the console host's input lines, messages go to its output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using CadHost;

namespace Autodesk.AutoCAD.EditorInput
{
    public class Editor : DisposableWrapper
    {
        readonly Document document;
        ObjectId[] implied = new ObjectId[0];
        Point2d viewCenter;
        double viewWidth = 1000, viewHeight = 1000;

        internal Editor(Document document) { this.document = document; }

        /// <summary>
        /// Always the identity in this stub, whereas AutoCAD returns the current UCS matrix, so
        /// code that converts between UCS and world coordinates sees no change here.
        /// </summary>
        public Matrix3d CurrentUserCoordinateSystem => Matrix3d.Identity;

        public event PointMonitorEventHandler PointMonitor;

        public event EventHandler EnteringQuiescentState;

        internal void OnEnteringQuiescentState() => EnteringQuiescentState?.Invoke(this, EventArgs.Empty);

        public void WriteMessage(string message) => HostConsole.Write(message);

        public void WriteMessage(string message, params object[] parameter) => HostConsole.Write(string.Format(message, parameter));

        // One prompt: reads answers until one is a keyword, empty, cancelled or accepted by parse (which prints why it refuses one).
        T Ask<T>(PromptOptions options, Func<string, T> parse, PromptStatus onEmpty, Func<T> useDefault = null) where T : PromptResult, new()
        {
            while (true)
            {
                var line = Prompt.Ask(options.FullMessage());
                if (line == null || line == Prompt.CancelAnswer) return new T { Status = PromptStatus.Cancel };
                if (line.Length == 0)
                {
                    var d = useDefault?.Invoke();
                    if (d != null) { d.Status = PromptStatus.OK; return d; }
                    if (options.Keywords.Default != null) return new T { Status = PromptStatus.Keyword, StringResult = options.Keywords.Match(options.Keywords.Default) ?? options.Keywords.Default };
                    if (options.AllowNone) return new T { Status = PromptStatus.None, StringResult = "" };
                    if (onEmpty != PromptStatus.OK) return new T { Status = onEmpty };
                    continue;
                }
                var keyword = options.Keywords.Match(line);
                if (keyword != null) return new T { Status = PromptStatus.Keyword, StringResult = keyword };
                var result = parse(line);
                if (result != null) { result.Status = PromptStatus.OK; return result; }
            }
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            var r = Ask(options, line =>
            {
                if (options.AllowArbitraryInput) return new PromptResult { StringResult = line };
                HostConsole.WriteLine("Invalid option keyword.");
                return null;
            }, PromptStatus.OK);
            if (r.Status == PromptStatus.Keyword) r.Status = PromptStatus.OK;
            return r;
        }

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            var r = Ask(options, line =>
            {
                if (TryParsePoint(line, out var p)) return new PromptPointResult { Value = p };
                HostConsole.WriteLine("Invalid point.");
                return null;
            }, PromptStatus.OK);
            // PointMonitor fires once here, only for the accepted point, while in AutoCAD it fires
            // repeatedly as the cursor moves during the prompt.
            if (r.Status == PromptStatus.OK) PointMonitor?.Invoke(this, new PointMonitorEventArgs(r.Value));
            return r;
        }

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            return Ask(options, line =>
            {
                if (!double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) HostConsole.WriteLine("Requires numeric value.");
                else if (v < 0 && !options.AllowNegative) HostConsole.WriteLine("Value must be positive.");
                else return new PromptDoubleResult { Value = v };
                return null;
            }, PromptStatus.OK, () => options.UseDefaultValue ? new PromptDoubleResult { Value = options.DefaultValue } : null);
        }

        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            return Ask(options, line =>
            {
                if (int.TryParse(line, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v)) return new PromptIntegerResult { Value = v };
                HostConsole.WriteLine("Requires an integer value.");
                return null;
            }, PromptStatus.OK, () => options.UseDefaultValue ? new PromptIntegerResult { Value = options.DefaultValue } : null);
        }

        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));

        // Answer: the entity's handle, optionally followed by the picked point ("1F 10,5").
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            var r = Ask(options, line =>
            {
                var parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                var id = FindHandle(parts[0]);
                if (!(id.Object is Entity ent) || ent.IsErased) { HostConsole.WriteLine("*Invalid selection*"); return null; }
                // AllowObjectOnLockedLayer is never checked, so entities on locked layers are
                // accepted here even when it is false, which AutoCAD would reject.
                if (!options.Allows(ent.GetType())) { HostConsole.WriteLine(options.RejectMessage ?? "*Invalid selection*"); return null; }
                Point3d picked;
                if (parts.Length < 2 || !TryParsePoint(parts[1], out picked))
                {
                    var ext = ent.GeometricExtents;
                    picked = ext.MinPoint + (ext.MaxPoint - ext.MinPoint) / 2;
                }
                return new PromptEntityResult { ObjectId = id, PickedPoint = picked };
            }, PromptStatus.Error);
            if (r.Status == PromptStatus.OK) PointMonitor?.Invoke(this, new PointMonitorEventArgs(r.PickedPoint));
            return r;
        }

        // Answer: handles separated by spaces or commas, "ALL", or a keyword (raises KeywordInput and asks again); an empty line ends the selection.
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            var selected = new List<ObjectId>();
            while (true)
            {
                var line = Prompt.Ask(options.MessageForAdding);
                if (line == null || line == Prompt.CancelAnswer) return new PromptSelectionResult(PromptStatus.Cancel, null);
                if (line.Length == 0) break;
                var keyword = options.Keywords.Match(line);
                if (keyword != null) { options.OnKeywordInput(keyword); continue; }
                var found = line.Equals("ALL", StringComparison.OrdinalIgnoreCase) ? Candidates().ToList()
                    : line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(FindHandle).Where(id => id.Object is Entity && !id.IsErased).ToList();
                var taken = found.Where(id => filter == null || filter.Matches(id.Object)).ToList();
                HostConsole.WriteLine(found.Count + " found" + (found.Count > taken.Count ? ", " + (found.Count - taken.Count) + (found.Count - taken.Count == 1 ? " was" : " were") + " filtered out" : ""));
                selected.AddRange(options.AllowDuplicates ? taken : taken.Where(id => !selected.Contains(id)));
            }
            return selected.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(selected));
        }

        public PromptSelectionResult SelectAll() => SelectAll(null);

        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            var ids = Candidates().Where(id => filter == null || filter.Matches(id.Object)).ToList();
            return ids.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        public PromptSelectionResult SelectImplied()
        {
            var ids = implied.Where(id => id.Object != null && !id.IsErased).ToList();
            return ids.Count == 0 ? new PromptSelectionResult(PromptStatus.Error, null) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        public void SetImpliedSelection(ObjectId[] selectedObjects) => implied = selectedObjects ?? new ObjectId[0];

        // The console host draws nothing, so there is no display to regenerate.
        public void Regen() { }

        // Runs a command as if typed; the further values answer its prompts (a selection set or id by handles, a point as x,y,z, "" as Enter).
        public void Command(params object[] parameter)
        {
            var answers = parameter.Skip(1).Select(ToInput).ToList();
            HostConsole.EndLine();
            HostConsole.WriteLine("Command: " + string.Join(" ", parameter.Select(ToInput)));
            CommandHost.RunNested(ToInput(parameter[0]), answers);
        }

        /// <summary>
        /// Only center, width and height are kept, so the record's other view properties such as
        /// view direction, target and twist stay at their defaults, unlike AutoCAD, which returns
        /// the full current view.
        /// </summary>
        public ViewTableRecord GetCurrentView() => new ViewTableRecord { CenterPoint = viewCenter, Width = viewWidth, Height = viewHeight };

        public void SetCurrentView(ViewTableRecord value)
        {
            viewCenter = value.CenterPoint;
            viewWidth = value.Width;
            viewHeight = value.Height;
        }

        internal void Zoom(Extents3d extents)
        {
            viewCenter = new Point2d((extents.MinPoint.X + extents.MaxPoint.X) / 2, (extents.MinPoint.Y + extents.MaxPoint.Y) / 2);
            viewWidth = Math.Max(extents.MaxPoint.X - extents.MinPoint.X, 1e-6);
            viewHeight = Math.Max(extents.MaxPoint.Y - extents.MinPoint.Y, 1e-6);
        }

        internal ObjectId[] ImpliedSelection => implied;

        ObjectId FindHandle(string hex)
        {
            long h;
            return long.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out h) && document.Database.Lookup(h) != null ? new ObjectId(document.Database, h) : ObjectId.Null;
        }

        // Every entity of the drawing's layouts (model space and paper spaces).
        IEnumerable<ObjectId> Candidates()
        {
            foreach (ObjectId btrId in (BlockTable)document.Database.BlockTableId.Object)
                if (btrId.Object is BlockTableRecord btr && btr.IsLayout)
                    foreach (ObjectId id in btr)
                        if (!id.IsErased) yield return id;
        }

        /// <summary>
        /// Accepts only absolute x,y or x,y,z, while AutoCAD also accepts relative input with @ and
        /// polar distance&lt;angle input, which count as invalid points here.
        /// </summary>
        static bool TryParsePoint(string text, out Point3d p)
        {
            var c = text.Split(',').Select(s => double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
            p = c.Length >= 2 && c.Length <= 3 && !c.Any(double.IsNaN) ? new Point3d(c[0], c[1], c.Length == 3 ? c[2] : 0) : Point3d.Origin;
            return c.Length >= 2 && c.Length <= 3 && !c.Any(double.IsNaN);
        }

        static string ToInput(object value)
        {
            switch (value)
            {
                case SelectionSet ss: return string.Join(" ", ss.GetObjectIds().Select(id => id.Handle.ToString()));
                case ObjectId id: return id.Handle.ToString();
                case Point3d p: return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", p.X, p.Y, p.Z);
                default: return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
