/*
 * Ties a grid of pipe rows to the active drawing: changing the cell selection highlights the
 * matching pipes, and the menu handlers zoom to or select the pipes of the selected rows. Every
 * row item is read as VmPalettePipeSlopes and only its PipeId is used, so the grid must hold items
 * of that type.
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
    /// Interaction logic for UcPaletteAssignedPipeSlopes.xaml
    /// </summary>
    public partial class UcPaletteAssignedPipeSlopes : UserControl
    {
        public UcPaletteAssignedPipeSlopes()
        {
            InitializeComponent();
        }

        public UcPaletteAssignedPipeSlopes(VmPaletteAssignedPipeSlopes vm)
        {
            InitializeComponent();
            DataContext = vm;

        }

        /// <summary>
        /// Only the cells added by this change are read, so a change that only removes cells gives
        /// an empty id set and leaves no pipe highlighted.
        /// </summary>
        private void PipeSlopeData_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var deletedCells = e.AddedCells;

            var pipeIds = new ObjectIdCollection();
            // Each added cell contributes its row's id, so selecting three cells of one row adds
            // that PipeId three times.
            foreach (var cellInfo in deletedCells)
            {
                var vmCurrentSkip = cellInfo.Item as VmPalettePipeSlopes;
                pipeIds.Add(vmCurrentSkip.PipeId);
            }
            var doc = Application.DocumentManager.MdiActiveDocument;

            // The document is locked before the transaction because this runs from a UI event
            // rather than from a command; both highlight calls share one transaction, which is
            // committed once.
            using (doc.LockDocument())
            using (var tr = doc.TransactionManager.StartTransaction())
            {
                GenACADFunctions.UnhighlightAllEntities(tr);
                GenACADFunctions.HighlightSelectedEntities(tr, pipeIds);
                tr.Commit();
            }
        }

        private void ZoomToPipeClick(object sender, RoutedEventArgs e)
        {
            var listOfSelections = PipeSlopeData.SelectedItems;
            foreach (var item in listOfSelections)
            {
                GenACADFunctions.ZoomToEntityById(((VmPalettePipeSlopes)item).PipeId);
            }
        }

        private void SelectPipeClick(object sender, RoutedEventArgs e)
        {
            var pipes = new ObjectId[PipeSlopeData.SelectedItems.Count];
            for (int i = 0; i < PipeSlopeData.SelectedItems.Count; i++)
            {
                VmPalettePipeSlopes vmPalettePipeSlopes = (VmPalettePipeSlopes)PipeSlopeData.SelectedItems[i];
                pipes[i] = vmPalettePipeSlopes.PipeId;
            }

            var doc = Application.DocumentManager.MdiActiveDocument;
            doc.Editor.SetImpliedSelection(pipes);
        }
    }
}
