// Stand-in for the CAD host's windows and palette sets (Autodesk.AutoCAD.Windows): the console host keeps their state but shows nothing.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Autodesk.AutoCAD.Windows
{
    public class Window : Runtime.DisposableWrapper
    {
        static readonly Dictionary<IntPtr, Window> windows = new Dictionary<IntPtr, Window>();

        internal Window()
        {
            Handle = new IntPtr(windows.Count + 1);
            windows[Handle] = this;
        }

        public IntPtr Handle { get; }

        public static Window FromHandle(IntPtr handle) => windows.TryGetValue(handle, out var w) ? w : null;

        /// <summary>
        /// Setting this shows nothing and raises no StateChanged, which the host's palette set
        /// raises when it is shown or hidden.
        /// </summary>
        public bool Visible { get; set; }

        public Size Size { get; set; }

        public Icon Icon { get; set; }

        // The console host has no screen, so there is no keyboard focus to move.
        public void Focus() { }
    }

    [Flags]
    public enum DockSides
    {
        None = 0,
        Left = 0x1000,
        Right = 0x2000
    }

    [Flags]
    public enum PaletteSetStyles
    {
        ShowPropertiesMenu = 0x2,
        ShowAutoHideButton = 0x4,
        ShowCloseButton = 0x8,
        NameEditable = 0x10,
        ShowTabForSingle = 0x40,
        Snappable = 0x20,
        SingleRowDock = 0x200,
        SingleColDock = 0x1000
    }

    public enum StateEventIndex
    {
        Hide = 1
    }

    public class Palette
    {
        internal Palette(string name) { Name = name; }

        public string Name { get; }
    }

    public class PaletteSet : Window
    {
        readonly List<Palette> palettes = new List<Palette>();
        Palette active;

        /// <summary>
        /// Both arguments are ignored, whereas the host keeps the name as the set's title and uses
        /// the id to save its layout.
        /// </summary>
        public PaletteSet(string name, Guid toolId) { }

        public Size MinimumSize { get; set; }

        public DockSides DockEnabled { get; set; }

        public DockSides Dock { get; set; }

        public PaletteSetStyles Style { get; set; }

        public bool KeepFocus { get; set; }

        public int Count => palettes.Count;

        public Palette this[int index] => palettes[index];

        public event PaletteActivatedEventHandler PaletteActivated;

        public event PaletteSetStateEventHandler StateChanged;

        /// <summary>
        /// The control is dropped and nothing is shown; only the name is kept.
        /// </summary>
        public Palette Add(string name, System.Windows.Forms.Control control)
        {
            var p = new Palette(name);
            palettes.Add(p);
            return p;
        }

        public void Remove(int index)
        {
            if (palettes[index] == active) active = null;
            palettes.RemoveAt(index);
        }

        public void Activate(int index)
        {
            var old = active;
            active = palettes[index];
            if (old != active) PaletteActivated?.Invoke(this, new PaletteActivatedEventArgs(active, old));
        }
    }

    public delegate void PaletteActivatedEventHandler(object sender, PaletteActivatedEventArgs e);

    public class PaletteActivatedEventArgs : EventArgs
    {
        internal PaletteActivatedEventArgs(Palette activated, Palette deactivated) { Activated = activated; Deactivated = deactivated; }

        public Palette Activated { get; }

        public Palette Deactivated { get; }
    }

    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);

    public class PaletteSetStateEventArgs : EventArgs
    {
        public StateEventIndex NewState { get; internal set; }
    }

    public class PaletteSetFocusedEventArgs : EventArgs
    {
    }
}
