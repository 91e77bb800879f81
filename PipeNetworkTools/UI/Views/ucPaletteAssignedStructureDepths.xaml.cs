/*
 * Code-behind for a palette whose StructureData grid lists rows backed by VmPaletteStructureSkips
 * items, each carrying a PipeStructureId. Changing the grid selection clears every highlight in
 * the drawing and then highlights the structures of the newly added cells, inside a locked
 * document and a single transaction. The zoom and select click handlers read the same ids from the
 * selected rows.
 */
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using PipeNetworkTools.UI.ViewModels;
using System.Windows.Controls;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for ucPaletteAssignedStructureDepths.xaml
    /// </summary>
    public partial class UcPaletteAssignedStructureDepths
    {
        public UcPaletteAssignedStructureDepths()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model passed in becomes the DataContext, so the grid's bindings resolve against
        /// it.
        /// </summary>
        public UcPaletteAssignedStructureDepths(VmPaletteAssignedStructureDepths vm)
        {
            InitializeComponent();

            /*Set the Data Content of UC to the View Model */
            DataContext = vm;
        }

        /* Sets so if you hit multiple items control + shift will highlight the items and functionality for the buttons on the palette*/
        private void StructureData_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Only the cells added by this change are used, not the whole current selection.
            var addedCells = e.AddedCells;
            var sIds = new ObjectIdCollection();

            foreach (var item in addedCells)
            {
                var vm = item.Item as VmPaletteStructureSkips;
                sIds.Add(vm.PipeStructureId);
            }

            // The document must be locked because this runs from a palette event rather than a
            // command.
            using (var docLock = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (var t = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
                {
                    // All highlights are cleared before the new set is applied, so only the
                    // structures of the just-added cells stay highlighted after the commit.
                    GenACADFunctions.UnhighlightAllEntities(t);
                    GenACADFunctions.HighlightSelectedEntities(t, sIds);
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// Zooms to each selected row's structure in grid selection order.
        /// </summary>
        private void ZoomToStructureClick(object sender, RoutedEventArgs e)
        {
            for (var i = 0; i < StructureData.SelectedItems.Count; i++)
            {
                var item = (VmPaletteStructureSkips)StructureData.SelectedItems[i];
                GenACADFunctions.ZoomToEntityById(item.PipeStructureId);
            }

        }

        private void SelectStructureClick(object sender, RoutedEventArgs e)
        {
            // The array is sized to the selected row count and filled by index, so each id keeps
            // its row's position.
            var ids = new ObjectId[StructureData.SelectedItems.Count];

            for (var i = 0; i < StructureData.SelectedItems.Count; i++)
            {
                var item = (VmPaletteStructureSkips)StructureData.SelectedItems[i];
                ids[i] = item.PipeStructureId;
            }

            // Sets the pick-first selection, so a command started next acts on these structures.
            Application.DocumentManager.MdiActiveDocument.Editor.SetImpliedSelection(ids);
        }
    }
}
