/*
 * Connects a grid of service connections to the drawing, where each row carries a service pipe id
 * and a main pipe id. The menu handlers collect the chosen pipe id from every selected row and
 * either zoom to it or hand the whole set to GenACADFunctions.SelectEntities. Each handler moves
 * focus to the AutoCAD main window before acting on the drawing and returns focus to this control
 * afterwards.
 */
#region
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using PipeNetworkTools.UI.ViewModels;
using Window = Autodesk.AutoCAD.Windows.Window;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using DataGrid = System.Windows.Controls.DataGrid;
using MenuItem = System.Windows.Controls.MenuItem;
using UserControl = System.Windows.Controls.UserControl;
#endregion

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcPaletteServiceConnectionManager.xaml
    /// </summary>
    public partial class UcPaletteServiceConnectionManager : UserControl
    {
        /// <summary>
        /// Matches a single digit with an optional decimal point and one more digit, so "7" and
        /// "2.5" match while "12" or "2.55" do not.
        /// </summary>
        private static readonly Regex _regex = new Regex(@"^[0-9](\.[0-9])?$");
        public UcPaletteServiceConnectionManager()
        {
            InitializeComponent();
        }

        public UcPaletteServiceConnectionManager(VmPaletteServiceConnectionManager vm)
        {
            InitializeComponent();
            DataContext = vm;

        }
        private static bool IsNumberOnly(string text)
        {
            return _regex.IsMatch(text);
        }
        private void PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }
        private void TextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = (string)e.DataObject.GetData(typeof(string));
                IsNumberOnly(text);
            }
        }
        private void ZoomToService(object sender, RoutedEventArgs e)
        {
            // Focus goes to the AutoCAD main window before the zoom and back to this control at
            // the end, so keyboard input returns to the grid afterwards.
            Window win = Window.FromHandle(Application.MainWindow.Handle);
            win.Focus();
            var listOfSelections = SettingsDataGrid.SelectedItems;
            foreach (var item in listOfSelections)
            {
                GenACADFunctions.ZoomToEntityById(((VmServiceConnection)item).ServicePipeId);
            }
            Focus();
        }

        private void ZoomToMain(object sender, RoutedEventArgs e)
        {
            Window win = Window.FromHandle(Application.MainWindow.Handle);
            win.Focus();
            var listOfSelections = SettingsDataGrid.SelectedItems;
            foreach (var item in listOfSelections)
            {
                // Same steps as ZoomToService, but each row's MainPipeId is used instead of its
                // ServicePipeId.
                GenACADFunctions.ZoomToEntityById(((VmServiceConnection)item).MainPipeId);
            }
            Focus();
        }

        private void SelectService(object sender, RoutedEventArgs e)
        {
            // Ids are gathered first so that SelectEntities receives all selected service pipes in
            // a single call, in the grid's selection order.
            var pipes = new ObjectId[SettingsDataGrid.SelectedItems.Count];
            for (int i = 0; i < SettingsDataGrid.SelectedItems.Count; i++)
            {
                VmServiceConnection vmSeviceConnectionLine = (VmServiceConnection)SettingsDataGrid.SelectedItems[i];
                pipes[i] = vmSeviceConnectionLine.ServicePipeId;
            }
            Window win = Window.FromHandle(Application.MainWindow.Handle);
            win.Focus();

            GenACADFunctions.SelectEntities(pipes);
            this.Focus();
        }

        private void SelectMain(object sender, RoutedEventArgs e)
        {
            var pipes = new ObjectId[SettingsDataGrid.SelectedItems.Count];
            for (int i = 0; i < SettingsDataGrid.SelectedItems.Count; i++)
            {
                VmServiceConnection vmSeviceConnectionLine = (VmServiceConnection)SettingsDataGrid.SelectedItems[i];
                // Reads MainPipeId, so the main pipes of the selected rows are selected instead of
                // their service pipes.
                pipes[i] = vmSeviceConnectionLine.MainPipeId;
            }
            Window win = Window.FromHandle(Application.MainWindow.Handle);
            win.Focus();
            GenACADFunctions.SelectEntities(pipes);
            this.Focus();
        }
    }
}
