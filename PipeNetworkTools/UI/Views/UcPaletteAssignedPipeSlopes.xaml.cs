/*
 * Code-behind for a palette grid of pipe slope rows (VmPalettePipeSlopes) bound to a
 * VmPaletteAssignedPipeSlopes; it mirrors the grid's selection into the active drawing by
 * highlighting, zooming to or selecting the pipe whose PipeId each row holds.
 */
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using PipeNetworkTools.UI.ViewModels;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PipeNetworkTools.UI.Views
{
   public partial class UcPaletteAssignedPipeSlopes : UserControl
   {
      #region Constructors
      /// <summary>
      /// Leaves DataContext unset, so bindings stay empty until one is assigned; the other
      /// constructor supplies the view model.
      /// </summary>
      public UcPaletteAssignedPipeSlopes()
      {
         InitializeComponent();
      }

      public UcPaletteAssignedPipeSlopes(VmPaletteAssignedPipeSlopes vm)
      {
         InitializeComponent();
         DataContext = vm;
      }
      #endregion

      #region Event Handlers

      /// <summary>
      /// Reads only e.AddedCells, so the highlight reflects the cells added by this change; a row
      /// selected across several columns contributes its PipeId once per added cell.
      /// </summary>
      private void PipeSlopeData_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
      {
         ObjectIdCollection ids = new ObjectIdCollection();

         foreach (DataGridCellInfo item in e.AddedCells)
         {
            var pipe = item.Item as VmPalettePipeSlopes;
            ids.Add(pipe.PipeId);
         }

         // Palette events run outside any command, so the document is locked before the
         // transaction touches entity highlighting.
         using (DocumentLock activeDocument = Application.DocumentManager.MdiActiveDocument.LockDocument())
         {
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
               // Clearing first drops highlights left from earlier selections before the new set
               // is highlighted, all within one transaction that is then committed.
               PipeNetworkTools.UI.GenACADFunctions.UnhighlightAllEntities(tr);
               PipeNetworkTools.UI.GenACADFunctions.HighlightSelectedEntities(tr, ids);
               tr.Commit();
            }
         }

      }

      /// <summary>
      /// Zooms to each selected row's pipe in selection order, one call per row.
      /// </summary>
      private void ZoomToPipeClick(object sender, RoutedEventArgs e)
      {
         foreach (var item in PipeSlopeData.SelectedItems)
         {
            PipeNetworkTools.UI.GenACADFunctions.ZoomToEntityById(((VmPalettePipeSlopes)item).PipeId);
         }
      }

      private void SelectPipeClick(object sender, RoutedEventArgs e)
      {
         // The array is sized to the selection so each row fills its own slot; SetImpliedSelection
         // then makes these pipes the editor's pick-first selection.
         ObjectId[] oids = new ObjectId[PipeSlopeData.SelectedItems.Count];
         for (int i = 0; i < PipeSlopeData.SelectedItems.Count; i++)
         {
            VmPalettePipeSlopes selectedItem = (VmPalettePipeSlopes)PipeSlopeData.SelectedItems[i];

            oids[i] = selectedItem.PipeId;
         }

         Application.DocumentManager.MdiActiveDocument.Editor.SetImpliedSelection(oids);
      }

      #endregion
   }
}
