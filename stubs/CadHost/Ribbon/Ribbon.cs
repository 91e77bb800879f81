// Stand-in for the CAD host's ribbon (Autodesk.Windows, Autodesk.Internal.Windows, Autodesk.AutoCAD.Ribbon): the items keep what the plug-in sets; the console host has no ribbon control.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.Internal.Windows;

namespace Autodesk.Internal.Windows
{
    public enum HighlightMode
    {
        None,
        New,
        Updated,
        Command,
        Income
    }
}

namespace Autodesk.AutoCAD.Ribbon
{
    public static class RibbonServices
    {
        // Raised when the host creates its ribbon palette, which the console host never does.
        public static event EventHandler RibbonPaletteSetCreated;
    }
}

namespace Autodesk.Windows
{
    public enum RibbonItemSize
    {
        Standard,
        Large
    }

    public enum RibbonImageSize
    {
        Large
    }

    public static class ComponentManager
    {
        // The console host is headless: it has no ribbon control, so this stays null and ItemInitialized is never raised.
        public static RibbonControl Ribbon => null;

        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;
    }

    public class RibbonItemEventArgs : EventArgs
    {
    }

    public class RibbonControl
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
    }

    public class RibbonItemCollection : ObservableCollection<RibbonItem>
    {
    }

    public class RibbonItem
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Text { get; set; }

        public string Description { get; set; }

        public HighlightMode Highlight { get; set; }

        // WPF-typed values are held as object so the console host (Mono, no WPF) can load the class.
        object orientation, largeImage, image;

        public Orientation Orientation { get => orientation is Orientation o ? o : Orientation.Horizontal; set => orientation = value; }

        public RibbonItemSize Size { get; set; }

        public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }

        public ImageSource Image { get => (ImageSource)image; set => image = value; }

        public bool ShowImage { get; set; }

        public bool ShowText { get; set; }

        public Uri HelpSource { get; set; }

        internal virtual RibbonItemCollection Children => null;
    }

    public class RibbonCommandItem : RibbonItem
    {
        public object CommandParameter { get; set; }

        public ICommand CommandHandler { get; set; }
    }

    public class RibbonButton : RibbonCommandItem
    {
        /// <summary>
        /// In this stub, which has no ribbon control, these events and the DropDownOpened and
        /// DropDownClosed events below are declared but never raised; in the host they fire when
        /// the user points at the button or opens its drop-down.
        /// </summary>
        public event EventHandler MouseEntered;

        public event EventHandler MouseLeft;
    }

    public class RibbonListButton : RibbonButton
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();

        public bool IsSplit { get; set; }

        public bool IsSynchronizedWithCurrentItem { get; set; }

        public RibbonImageSize ListImageSize { get; set; }

        internal override RibbonItemCollection Children => Items;
    }

    public class RibbonSplitButton : RibbonListButton
    {
        public HighlightMode HighlightDropDown { get; set; }

        public event EventHandler DropDownOpened;

        public event EventHandler DropDownClosed;
    }

    public class RibbonRowPanel : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();

        internal override RibbonItemCollection Children => Items;
    }

    public class RibbonRowBreak : RibbonItem
    {
    }

    public class RibbonPanelBreak : RibbonItem
    {
    }

    public class RibbonSeparator : RibbonItem
    {
    }

    public class RibbonPanelSource : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();

        public string Title { get; set; }
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }

        public bool HighlightPanelTitleBar { get; set; }

        public bool IsVisible { get; set; } = true;
    }

    public class RibbonTab
    {
        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();

        public string Id { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public bool IsVisible { get; set; } = true;

        // Tabs the plug-in makes carry no aliases; only the host's own tabs would.
        public bool HasAlias(string alias) => false;

        public RibbonItem FindItem(string id, bool searchInSubPanels)
        {
            RibbonPanel panel = null;
            return FindItem(id, ref panel, searchInSubPanels);
        }

        public RibbonItem FindItem(string id, ref RibbonPanel parentPanel, bool searchInSubPanels)
        {
            foreach (var panel in Panels.Where(p => p.Source != null))
            {
                var item = Find(panel.Source.Items, id, searchInSubPanels);
                if (item != null) { parentPanel = panel; return item; }
            }
            return null;
        }

        static RibbonItem Find(RibbonItemCollection items, string id, bool deep)
        {
            foreach (var item in items)
            {
                if (item.Id == id) return item;
                var inner = deep && item.Children != null ? Find(item.Children, id, true) : null;
                if (inner != null) return inner;
            }
            return null;
        }
    }
}
