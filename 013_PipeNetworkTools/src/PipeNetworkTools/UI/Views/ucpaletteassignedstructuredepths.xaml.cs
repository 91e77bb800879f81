/*
 * Links a grid of structure rows to the active drawing: a cell selection change highlights the
 * matching structures, and menu handlers zoom to or select the structures of the selected rows.
 * Every row item is read as VmPaletteStructureSkips and only its PipeStructureId is used.
 */
#region
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using PipeNetworkTools.UI.ViewModels;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using DataGrid = System.Windows.Controls.DataGrid;
using MenuItem = System.Windows.Controls.MenuItem;
using UserControl = System.Windows.Controls.UserControl;
#endregion

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcPaletteAssignedStructureDepths.xaml
    /// </summary>
    public partial class UcPaletteAssignedStructureDepths : UserControl
    {
        public UcPaletteAssignedStructureDepths()
        {
            InitializeComponent();
        }

        public UcPaletteAssignedStructureDepths(VmPaletteAssignedStructureDepths vm)
        {
            InitializeComponent();
            DataContext = vm;

        }

        /// <summary>
        /// Existing highlights are cleared before the new ones are drawn, so only structures in the
        /// cells just added stay highlighted; removing cells without adding any leaves nothing
        /// highlighted.
        /// </summary>
        private void StructureData_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var deletedCells = e.AddedCells;

            var pipeStructureIds = new ObjectIdCollection();
            foreach (var cellInfo in deletedCells)
            {
                var vmCurrentSkip = cellInfo.Item as VmPaletteStructureSkips;
                pipeStructureIds.Add(vmCurrentSkip.PipeStructureId);
            }
            var doc = Application.DocumentManager.MdiActiveDocument;

            using (doc.LockDocument())
            using (var tr = doc.TransactionManager.StartTransaction())
            {
                GenACADFunctions.UnhighlightAllEntities(tr);
                GenACADFunctions.HighlightSelectedEntities(tr, pipeStructureIds);
                tr.Commit();
            }
        }

        /// <summary>
        /// Zooms to each selected structure in turn, in the grid's selection order.
        /// </summary>
        private void ZoomToStructureClick(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < StructureData.SelectedItems.Count; i++)
            {
                VmPaletteStructureSkips vmStruct = (VmPaletteStructureSkips)StructureData.SelectedItems[i];
                GenACADFunctions.ZoomToEntityById(vmStruct.PipeStructureId);
            }
        }

        private void SelectStructureClick(object sender, RoutedEventArgs e)
        {
            // The array is sized to the selection count so each index maps one row to one id; with
            // no rows selected, an empty array is passed to SetImpliedSelection.
            var structures = new ObjectId[StructureData.SelectedItems.Count];
            for (int i = 0; i < StructureData.SelectedItems.Count; i++)
            {
                VmPaletteStructureSkips vmPaletteStructureSkips = (VmPaletteStructureSkips)StructureData.SelectedItems[i];
                structures[i] = vmPaletteStructureSkips.PipeStructureId;
            }

            var doc = Application.DocumentManager.MdiActiveDocument;
            // SetImpliedSelection makes these ids the editor's pickfirst selection, which a later
            // command can act on.
            doc.Editor.SetImpliedSelection(structures);
        }
    }
}
