/*
 * Code-behind for the crossing palette, whose data grids show crossing labels
 * (VmPipeCrossingLabel) and pipe crossings (VmPipeCrossing) from a VmPalettePipeCrossings. Context
 * menu handlers find their grid through the menu's PlacementTarget and turn each selected row's
 * numeric handle into an ObjectId via a hexadecimal string. They then zoom to or select the label
 * or one of the two crossing pipes, moving focus to the AutoCAD window for the call and back to
 * the palette afterwards. Selection and focus changes re-highlight the selected rows in the
 * drawing, and every handler that touches the drawing locks the active document first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PipeNetworkToolsCore.Classes;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using PipeNetworkTools.UI.ViewModels;
using MELMEVEX_AppCoreResources.UI;
using MELMEVEX_AppCoreResources.Core;
using PipeNetworkTools.Objects;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PipeNetworkTools.UI.Views
{
   public partial class UcPaletteCrossingLabels : UserControl
   {
      #region Constructors
      /// <summary>
      /// Parameterless for XAML use; DataContext stays unset until assigned.
      /// </summary>
      public UcPaletteCrossingLabels()
      {
         InitializeComponent();
      }

      internal UcPaletteCrossingLabels(VmPalettePipeCrossings vm)
      {
         InitializeComponent();
         // The view model becomes the DataContext that the grids inherit.
         DataContext = vm;
      }
      #endregion

      #region EventHandlers

      private void ZoomToCrossingLabel(object sender, RoutedEventArgs e)
      {
         using (DocumentLock activeDocument = Application.DocumentManager.MdiActiveDocument.LockDocument())
         {
            // Requires the clicked MenuItem to sit directly in a ContextMenu whose PlacementTarget
            // is a DataGrid; each context menu handler below repeats this lookup.
            DataGrid source = (((sender as MenuItem).Parent as ContextMenu).PlacementTarget as DataGrid);

            // The AutoCAD main window takes focus for the zoom; this.Focus at the end hands focus
            // back to the palette.
            Autodesk.AutoCAD.Windows.Window.FromHandle(Application.MainWindow.Handle).Focus();

            foreach (var item in source.SelectedItems)
            {
               // ID is formatted as uppercase hex for the handle lookup, e.g. 673 becomes "2A1".
               PipeNetworkTools.UI.GenACADFunctions.ZoomToEntityById(PipeNetworkTools.UI.GenACADFunctions.GetObjectIdFromHandle(((VmPipeCrossingLabel)item).ID.ToString("X")));
            }

            this.Focus();
         }
      }

      private void SelectCrossingLabel(object sender, RoutedEventArgs e)
      {
         using (DocumentLock activeDocument = Application.DocumentManager.MdiActiveDocument.LockDocument())
         {
            DataGrid source = (((sender as MenuItem).Parent as ContextMenu).PlacementTarget as DataGrid);
            ObjectId[] ids = new ObjectId[source.SelectedItems.Count];

            // With nothing selected the method does nothing; otherwise each row's label handle
            // fills the matching slot of ids before all are selected in one call.
            if (source.SelectedItems.Count > 0)
            {
               for (int i = 0; i < source.SelectedItems.Count; i++)
               {
                  VmPipeCrossingLabel item = (VmPipeCrossingLabel)source.SelectedItems[i];
                  ids[i] = PipeNetworkTools.UI.GenACADFunctions.GetObjectIdFromHandle(item.ID.ToString("X"));
               }

               Autodesk.AutoCAD.Windows.Window.FromHandle(Application.MainWindow.Handle).Focus();

               PipeNetworkTools.UI.GenACADFunctions.SelectEntities(ids);
               this.Focus();
            }
         }
      }

      private void SelectLowerPipe(object sender, RoutedEventArgs e)
      {
         using (DocumentLock activeDocument = Application.DocumentManager.MdiActiveDocument.LockDocument())
         {
            DataGrid source = (((sender as MenuItem).Parent as ContextMenu).PlacementTarget as DataGrid);
            ObjectId[] ids = new ObjectId[source.SelectedItems.Count];

            if (source.SelectedItems.Count > 0)
            {
               for (int i = 0; i < source.SelectedItems.Count; i++)
               {
                  // Rows are matched by exact type so the handler serves both grids; a row of any
                  // other type leaves its slot as the default ObjectId, which still goes to
                  // SelectEntities.
                  if (source.SelectedItems[i].GetType() == typeof(VmPipeCrossingLabel))
                  {
                     VmPipeCrossingLabel item = source.SelectedItems[i] as VmPipeCrossingLabel;
                     ids[i] = PipeNetworkTools.UI.GenACADFunctions.GetObjectIdFromHandle(item.LowerPipeId.ToString("X"));
                  }
                  else if (source.SelectedItems[i].GetType() == typeof(VmPipeCrossing))
                  {
                     VmPipeCrossing item = source.SelectedItems[i] as VmPipeCrossing;
                     ids[i] = PipeNetworkTools.UI.GenACADFunctions.GetObjectIdFromHandle(item.LowerPipeId.ToString("X"));
                  }

               }

               Autodesk.AutoCAD.Windows.Window.FromHandle(Application.MainWindow.Handle).Focus();
               PipeNetworkTools.UI.GenACADFunctions.SelectEntities(ids);
               this.Focus();
            }
         }
      }

      /// <summary>
      /// Same steps as SelectLowerPipe, reading HigherPipeId instead.
      /// </summary>
      private void SelectHigherPipe(object sender, RoutedEventArgs e)
      {
         using (DocumentLock activeDocument = Application.DocumentManager.MdiActiveDocument.LockDocument())
         {
            DataGrid source = (((sender as MenuItem).Parent as ContextMenu).PlacementTarget as DataGrid);
            ObjectId[] ids = new ObjectId[source.SelectedItems.Count];

            if (source.SelectedItems.Count > 0)
            {
               for (int i = 0; i < source.SelectedItems.Count; i++)
               {
                  if (source.SelectedItems[i].GetType() == typeof(VmPipeCrossingLabel))
                  {
                     VmPipeCrossingLabel item = source.SelectedItems[i] as VmPipeCrossingLabel;
                     ids[i] = PipeNetworkTools.UI.GenACADFunctions.GetObjectIdFromHandle(item.HigherPipeId.ToString("X"));
                  }
                  else if (source.SelectedItems[i].GetType() == typeof(VmPipeCrossing))
                  {
                     VmPipeCrossing item = source.SelectedItems[i] as VmPipeCrossing;
                     ids[i] = PipeNetworkTools.UI.GenACADFunctions.GetObjectIdFromHandle(item.HigherPipeId.ToString("X"));
                  }

               }

               Autodesk.AutoCAD.Windows.Window.FromHandle(Application.MainWindow.Handle).Focus();

               PipeNetworkTools.UI.GenACADFunctions.SelectEntities(ids);

               this.Focus();
            }
         }
      }

      private void ZoomToHigherPipe(object sender, RoutedEventArgs e)
      {
         using (DocumentLock activeDocument = Application.DocumentManager.MdiActiveDocument.LockDocument())
         {
            DataGrid source = (((sender as MenuItem).Parent as ContextMenu).PlacementTarget as DataGrid);

            Autodesk.AutoCAD.Windows.Window.FromHandle(Application.MainWindow.Handle).Focus();

            // One zoom per selected row of either matched type; rows of other types are skipped.
            for (int i = 0; i < source.SelectedItems.Count; i++)
            {
               if (source.SelectedItems[i].GetType() == typeof(VmPipeCrossingLabel))
               {
                  PipeNetworkTools.UI.GenACADFunctions.ZoomToEntityById(PipeNetworkTools.UI.GenACADFunctions.GetObjectIdFromHandle(((VmPipeCrossingLabel)source.SelectedItems[i]).HigherPipeId.ToString("X")));
               }
               else if (source.SelectedItems[i].GetType() == typeof(VmPipeCrossing))
               {
                  PipeNetworkTools.UI.GenACADFunctions.ZoomToEntityById(PipeNetworkTools.UI.GenACADFunctions.GetObjectIdFromHandle(((VmPipeCrossing)source.SelectedItems[i]).HigherPipeId.ToString("X")));
               }
            }

            this.Focus();
         }
      }

      /// <summary>
      /// Mirrors ZoomToHigherPipe, reading LowerPipeId.
      /// </summary>
      private void ZoomToLowerPipe(object sender, RoutedEventArgs e)
      {
         using (DocumentLock activeDocument = Application.DocumentManager.MdiActiveDocument.LockDocument())
         {
            DataGrid source = (((sender as MenuItem).Parent as ContextMenu).PlacementTarget as DataGrid);

            Autodesk.AutoCAD.Windows.Window.FromHandle(Application.MainWindow.Handle).Focus();

            for (int i = 0; i < source.SelectedItems.Count; i++)
            {
               if (source.SelectedItems[i].GetType() == typeof(VmPipeCrossingLabel))
               {
                  PipeNetworkTools.UI.GenACADFunctions.ZoomToEntityById(PipeNetworkTools.UI.GenACADFunctions.GetObjectIdFromHandle(((VmPipeCrossingLabel)source.SelectedItems[i]).LowerPipeId.ToString("X")));
               }
               else if (source.SelectedItems[i].GetType() == typeof(VmPipeCrossing))
               {
                  PipeNetworkTools.UI.GenACADFunctions.ZoomToEntityById(PipeNetworkTools.UI.GenACADFunctions.GetObjectIdFromHandle(((VmPipeCrossing)source.SelectedItems[i]).LowerPipeId.ToString("X")));
               }
            }

            this.Focus();
         }
      }

      /// <summary>
      /// Both grids share this path: a selection change re-highlights the selected rows of the grid
      /// that raised it.
      /// </summary>
      private void CrossingListSelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         using (DocumentLock activeDocument = Application.DocumentManager.MdiActiveDocument.LockDocument())
         {
            DataGrid source = (sender as DataGrid);
            HighlightSelectedCrossings(source);
         }
      }

      private void CrossingLabelsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         using (DocumentLock activeDocument = Application.DocumentManager.MdiActiveDocument.LockDocument())
         {
            DataGrid source = (sender as DataGrid);
            HighlightSelectedCrossings(source);
         }
      }

      #endregion

      #region Scrolling Events

      private void PassScrollingEventToParent(object sender, MouseWheelEventArgs e)
      {
         DataGrid source = sender as DataGrid;
         // Ignores senders that are not DataGrids; otherwise the grid, the MouseWheel routed event
         // and the args are handed to UiUtility.
         if (source == null) return;
         UiUtility.PassScrollingEventToParent(source, UIElement.MouseWheelEvent, e);
      }

      #endregion

      #region Methods

      /// <summary>
      /// Runs as a context menu opens: if any selected row is read-only, setting Handled stops the
      /// menu from opening, so no menu action runs on such a selection; each row is cast to
      /// VmPipeCrossingLabel.
      /// </summary>
      private void HandlerForCMO(object sender, ContextMenuEventArgs e)
      {
         DataGrid source = e.Source as DataGrid;
         if (source.SelectedItems.Count > 0)
         {
            for (int i = 0; i < source.SelectedItems.Count; i++)
            {
               if (((VmPipeCrossingLabel)source.SelectedItems[i]).IsReadOnly)
               {
                  e.Handled = true;
                  return;
               }
            }
         }
      }

      private void HandleRowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
      {
      }

      private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
      {
      }

      /// <summary>
      /// Lets code outside the control clear every highlight, using the overload that takes no
      /// transaction.
      /// </summary>
      internal void UnhighlightEntities()
      {
         using (DocumentLock activeDocument = Application.DocumentManager.MdiActiveDocument.LockDocument())
         {
            PipeNetworkTools.UI.GenACADFunctions.UnhighlightAllEntities();
         }
      }

      /// <summary>
      /// When a grid regains focus its current selection is highlighted again, since highlights may
      /// have been cleared, e.g. by UnhighlightEntities, while focus was elsewhere.
      /// </summary>
      private void Palette_GotFocus(object sender, RoutedEventArgs e)
      {
         using (DocumentLock activeDocument = Application.DocumentManager.MdiActiveDocument.LockDocument())
         {
            if (sender is DataGrid)
            {
               DataGrid dg = (DataGrid)sender;
               HighlightSelectedCrossings(dg);
            }
         }
      }

      /// <summary>
      /// Clears every highlight first, so an empty selection leaves nothing highlighted; rows are
      /// read as VmPipeCrossingLabel and their raw ID goes to AutoCAD.GetObjectId rather than the
      /// hex-string lookup the menu handlers use.
      /// </summary>
      internal void HighlightSelectedCrossings(DataGrid dg)
      {
         using (DocumentLock activeDocument = Application.DocumentManager.MdiActiveDocument.LockDocument())
         {
            PipeNetworkTools.UI.GenACADFunctions.UnhighlightAllEntities();

            ObjectIdCollection idCollection = new ObjectIdCollection();
            if (dg.SelectedItems.Count > 0)
            {
               foreach (VmPipeCrossingLabel item in dg.SelectedItems)
               {
                  idCollection.Add(AutoCAD.GetObjectId(item.ID, null));
               }
               // All collected ids are highlighted in one call after the loop.
               PipeNetworkTools.UI.GenACADFunctions.HighlightSelectedEntities(idCollection);
            }
         }
      }

      #endregion Methods
   }
}
