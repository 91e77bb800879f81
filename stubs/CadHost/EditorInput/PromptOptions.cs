// Stand-in for the CAD host's prompt options (Autodesk.AutoCAD.EditorInput): messages, keywords and what an empty answer means.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public class Keyword
    {
        internal Keyword(string name) { DisplayName = name; }

        public string DisplayName { get; }
    }

    public class KeywordCollection : System.Collections.IEnumerable
    {
        readonly List<Keyword> items = new List<Keyword>();

        public Keyword this[int index] => items[index];

        public int Count => items.Count;

        public string Default { get; set; }

        public void Add(string globalName) => items.Add(new Keyword(globalName));

        public void Clear() => items.Clear();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => items.GetEnumerator();

        public string GetDisplayString(bool showNoDefault)
        {
            var list = "[" + string.Join("/", items.Select(k => k.DisplayName)) + "]";
            return showNoDefault || Default == null ? list : list + " <" + Default + ">";
        }

        // The keyword an answer names: its whole name or an unambiguous start of it, any case.
        internal string Match(string answer)
        {
            var exact = items.FirstOrDefault(k => k.DisplayName.Equals(answer, StringComparison.OrdinalIgnoreCase));
            if (exact != null) return exact.DisplayName;
            var starts = items.Where(k => k.DisplayName.StartsWith(answer, StringComparison.OrdinalIgnoreCase)).ToList();
            return starts.Count == 1 ? starts[0].DisplayName : null;
        }
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }

        public string Message { get; set; }

        public KeywordCollection Keywords { get; } = new KeywordCollection();

        public bool AppendKeywordsToMessage { get; set; } = true;

        public bool AllowNone { get; set; }

        internal virtual string DefaultText => Keywords.Default;

        // The message as the host shows it: keywords in brackets and the default in angle brackets, unless the message has them.
        internal string FullMessage()
        {
            var keywords = AppendKeywordsToMessage && Keywords.Count > 0 && !Message.Contains("[") ? " " + Keywords.GetDisplayString(true) : "";
            var def = DefaultText != null && !Message.Contains("<") ? " <" + DefaultText + ">" : "";
            return keywords.Length + def.Length == 0 ? Message : Message.TrimEnd(' ', ':') + keywords + def + ": ";
        }
    }

    public class PromptDoubleOptions : PromptOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }

        public double DefaultValue { get; set; }

        public bool UseDefaultValue { get; set; }

        public bool AllowNegative { get; set; } = true;

        internal override string DefaultText => UseDefaultValue ? DefaultValue.ToString(System.Globalization.CultureInfo.InvariantCulture) : base.DefaultText;
    }

    public class PromptIntegerOptions : PromptOptions
    {
        public PromptIntegerOptions(string message) : base(message) { }

        public int DefaultValue { get; set; }

        public bool UseDefaultValue { get; set; }

        internal override string DefaultText => UseDefaultValue ? DefaultValue.ToString(System.Globalization.CultureInfo.InvariantCulture) : base.DefaultText;
    }

    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }

        public bool AllowArbitraryInput { get; set; }
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }

        public Point3d BasePoint { get; set; }

        /// <summary>
        /// Stored but ignored: no rubber-band line is drawn here, as AutoCAD draws one from the
        /// base point during the prompt.
        /// </summary>
        public bool UseDashedLine { get; set; }
    }

    public class PromptEntityOptions : PromptOptions
    {
        readonly List<KeyValuePair<Type, bool>> allowed = new List<KeyValuePair<Type, bool>>();

        public PromptEntityOptions(string message) : base(message) { }

        public bool AllowObjectOnLockedLayer { get; set; }

        internal string RejectMessage { get; private set; }

        public void SetRejectMessage(string message) => RejectMessage = message;

        public void AddAllowedClass(Type type, bool exactMatch) => allowed.Add(new KeyValuePair<Type, bool>(type, exactMatch));

        internal bool Allows(Type type) => allowed.Count == 0 || allowed.Any(a => a.Value ? a.Key == type : a.Key.IsAssignableFrom(type));
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "Select objects: ";

        /// <summary>
        /// Never shown by this stub, which has no remove mode, whereas AutoCAD shows it while the
        /// user removes objects from the selection.
        /// </summary>
        public string MessageForRemoval { get; set; } = "Remove objects: ";

        public bool AllowDuplicates { get; set; }

        public KeywordCollection Keywords { get; } = new KeywordCollection();

        public event SelectionTextInputEventHandler KeywordInput;

        internal void OnKeywordInput(string keyword) => KeywordInput?.Invoke(this, new SelectionTextInputEventArgs(keyword));
    }

    public delegate void SelectionTextInputEventHandler(object sender, SelectionTextInputEventArgs e);

    public class SelectionTextInputEventArgs : EventArgs
    {
        internal SelectionTextInputEventArgs(string input) { Input = input; }

        public string Input { get; }
    }
}
