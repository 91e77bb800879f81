/*
 * Code-behind for a palette whose SettingsDataGrid rows are VmServiceConnection items, each
 * linking a service pipe to a main pipe. The zoom and select handlers gather the ServicePipeId or
 * MainPipeId from every selected row and pass it to the drawing helpers. Before acting, each
 * handler moves focus to the AutoCAD main window, and afterwards it gives focus back to the
 * palette. A digit pattern and a paste handler check pasted text.
 */
using System.ComponentModel;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using PipeNetworkTools.UI.ViewModels;
using System.Windows.Controls;
using Autodesk.AutoCAD.Windows;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Window = Autodesk.AutoCAD.Windows.Window;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for ucPaletteServiceConnectionManager.xaml
    /// </summary>
    public partial class UcPaletteServiceConnectionManager
    {

        /// <summary>
        /// Matches one digit optionally followed by a dot and one more digit, so "5" and "2.5"
        /// match but "12", "2.55" and ".5" do not.
        /// </summary>
        private static Regex _regex = new Regex("^[0-9](\\.[0-9])?$");
        public UcPaletteServiceConnectionManager()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The supplied view model becomes the DataContext that the grid binds to.
        /// </summary>
        public UcPaletteServiceConnectionManager(VmPaletteServiceConnectionManager vm)
        {
            InitializeComponent();

            /*Set the Data Content of UC to the View Model */
            DataContext = vm;
                        
        }

        private static bool IsNumberOnly(string text)
        {
            return _regex.IsMatch(text);
        }

        private void PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// Only clipboard data that can be read as a string is tested against the pattern.
        /// </summary>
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
            // The main window takes focus first so the zoom acts on the drawing view rather than
            // the palette.
            Window.FromHandle(Application.MainWindow.Handle).Focus();

            foreach (var item in SettingsDataGrid.SelectedItems)
            {
                var vmServes = (VmServiceConnection)item;

                GenACADFunctions.ZoomToEntityById(vmServes.ServicePipeId);
            }

            Focus(); //set palletes focus back to pallete
        }

        private void ZoomToMain(object sender, RoutedEventArgs e)
        {
            // Same flow as ZoomToService, but it zooms to the main pipe of each selected
            // connection.
            Window.FromHandle(Application.MainWindow.Handle).Focus();

            foreach (var item in SettingsDataGrid.SelectedItems)
            {
                var vmServes = (VmServiceConnection)item;

                GenACADFunctions.ZoomToEntityById(vmServes.MainPipeId);
            }

            Focus();
        }


        private void SelectService(object sender, RoutedEventArgs e)
        {
            // One slot per selected row, filled in grid selection order with that row's service
            // pipe id.
            var ids = new ObjectId[SettingsDataGrid.SelectedItems.Count];

            for (var i = 0; i < SettingsDataGrid.SelectedItems.Count; i++)
            {
                var item = (VmServiceConnection)SettingsDataGrid.SelectedItems[i];
                ids[i] = item.ServicePipeId;
            }

            // Focus moves to the drawing window only after the ids are gathered, and the palette
            // takes it back once the selection is made.
            Window.FromHandle(Application.MainWindow.Handle).Focus();
            GenACADFunctions.SelectEntities(ids);
            Focus();
        }

        private void SelectMain(object sender, RoutedEventArgs e)
        {
            // Mirrors SelectService but collects each row's main pipe id instead.
            var ids = new ObjectId[SettingsDataGrid.SelectedItems.Count];

            for (var i = 0; i < SettingsDataGrid.SelectedItems.Count; i++)
            {
                var item = (VmServiceConnection)SettingsDataGrid.SelectedItems[i];
                ids[i] = item.MainPipeId;
            }

            Window.FromHandle(Application.MainWindow.Handle).Focus();
            GenACADFunctions.SelectEntities(ids);
            Focus();
        }
    }
}
