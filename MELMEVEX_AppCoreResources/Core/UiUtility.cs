using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Autodesk.Windows;
using static MELMEVEX_AppCoreResources.Core.MelmevexMessageBox;

namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// Messages and yes/no questions go through the host's dialogs. The owner window is typed
    /// DependencyObject (WindowsBase), so the callers also run where WPF's own assemblies are missing.
    /// </summary>
    public static class UiUtility
    {
        public static MelmevexMessageBoxResults ShowMessageBoxInfo(string title, string message, string content = "", DependencyObject ownerWindow = null)
            => Show(title, message, content);

        public static MelmevexMessageBoxResults ShowMessageBoxWarning(string title, string message, string content = "", DependencyObject ownerWindow = null)
            => Show(title, message, content);

        public static MelmevexMessageBoxResults ShowMessageBoxError(string title, string message, string content = "", DependencyObject ownerWindow = null)
            => Show(title, message, content, MelmevexMessageBoxImages.Error);

        /// <summary>
        /// Yes or No; a cancelled question answers No.
        /// </summary>
        public static MelmevexMessageBoxResults ShowMessageBoxQuestion(string title, string message, string content = "", DependencyObject ownerWindow = null)
        {
            var dialog = new TaskDialog
            {
                WindowTitle = title,
                MainInstruction = message,
                ContentText = content,
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                DefaultButton = (int)TaskDialogResult.Yes
            };
            IntPtr owner = ownerWindow == null ? IntPtr.Zero : WindowHandle(ownerWindow);
            return dialog.Show(owner) == TaskDialogResult.Yes ? MelmevexMessageBoxResults.Yes : MelmevexMessageBoxResults.No;
        }

        /// <summary>
        /// The about box of the product.
        /// </summary>
        public static void ShowAbout(SoftwareDefinition software)
        {
            new UI.Dlg_About(new VmAbout(software)).ShowDialog();
        }

        /// <summary>
        /// Tells the installed and the newest known version.
        /// </summary>
        public static void ShowUpdates(SoftwareDefinition software, string message)
        {
            Show(software.LongTitle, message,
                "Installed version: " + software.CurrentVersion + "\nNewest version: " + software.Updates.NewVersion + "\n" + software.VersionHistoryLink);
        }

        /// <summary>
        /// Hands a mouse-wheel event on to the element's parent, so that the surrounding view scrolls.
        /// </summary>
        public static void PassScrollingEventToParent(UIElement sender, RoutedEvent routedEvent, MouseWheelEventArgs e)
        {
            if (e.Handled || sender == null) return;
            e.Handled = true;
            var parent = VisualTreeHelper.GetParent(sender) as UIElement;
            parent?.RaiseEvent(new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = routedEvent, Source = sender });
        }

        private static IntPtr WindowHandle(DependencyObject owner) => owner is Window window ? new WindowInteropHelper(window).Handle : IntPtr.Zero;
    }
}
