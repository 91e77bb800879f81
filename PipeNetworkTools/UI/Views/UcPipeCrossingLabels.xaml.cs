/*
 * Handles the grid of pipe crossings and crossing labels in an AutoCAD palette. Each context-menu
 * handler reads the DataGrid the menu was opened on and turns every selected row's numeric ID into
 * a hexadecimal handle string. It resolves that string to an ObjectId through GenACADFunctions,
 * then zooms to or selects the entity. Every drawing action runs under a document lock. Focus
 * moves to the AutoCAD main window before the action and returns to the control afterward.
 * Selection changes re-highlight the chosen labels, and the context menu is blocked when any
 * selected label is read-only.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using MELMEVEX_AppCoreResources.Core;
using PipeNetworkTools.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Window = Autodesk.AutoCAD.Windows.Window;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcPipeCrossingLabels.xaml
    /// </summary>
    public partial class UcPipeCrossingLabels
    {
        public UcPipeCrossingLabels()
        {
            this.InitializeComponent();
        }

        public UcPipeCrossingLabels(VmPipeCrossings vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }

        /// <summary>
        /// The grid comes from the menu item's ContextMenu PlacementTarget, so this works only when
        /// the menu is attached to a DataGrid. Each selected row is cast to VmPipeCrossingLabel,
        /// and the handler zooms to each one in turn.
        /// </summary>
        private void ZoomToCrossingLabel(object sender, RoutedEventArgs e)
        {
            // The lock is held for the whole handler because AutoCAD requires one when a modeless
            // window works on the drawing. Disposing it at the end of the using block releases it.
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                DataGrid dg = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as DataGrid;
                // The AutoCAD main window gets focus before the zoom calls, and focus comes back
                // to this control afterward.
                Window win = Window.FromHandle(Application.MainWindow.Handle);
                win.Focus();
                foreach (VmPipeCrossingLabel vm in dg.SelectedItems)
                {
                    // "X" writes the ID as uppercase hexadecimal, which is the form AutoCAD handle
                    // strings take. For example, 419 becomes "1A3".
                    GenACADFunctions.ZoomToEntityById(GenACADFunctions.GetObjectIdFromHandle(vm.ID.ToString("X")));
                }
                this.Focus();
            }
        }
        
        private void SelectCrossingLabel(object sender, RoutedEventArgs e)
        {
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                DataGrid dg = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as DataGrid;
                // The array is sized to the selection before the count check. Slot i is filled
                // from SelectedItems[i], so the order of the IDs follows the order of the grid
                // selection.
                ObjectId[] ids = new ObjectId[dg.SelectedItems.Count];
                if (dg.SelectedItems.Count > 0)
                {
                    for (int i = 0; i < dg.SelectedItems.Count; i++)
                    {
                        VmPipeCrossingLabel vmpcl = (VmPipeCrossingLabel) dg.SelectedItems[i];
                        ids[i] = GenACADFunctions.GetObjectIdFromHandle(vmpcl.ID.ToString("X"));
                    }

                    Window win = Window.FromHandle(Application.MainWindow.Handle);
                    win.Focus();
                    // All the IDs go to SelectEntities in one call, so the whole set is selected
                    // together.
                    GenACADFunctions.SelectEntities(ids);
                    this.Focus();
                }
            }
        }
        /// <summary>
        /// Rows may be VmPipeCrossingLabel or VmPipeCrossing. The exact runtime type decides which
        /// LowerPipeId is read, and all the pipes are then selected at once.
        /// </summary>
        private void SelectLowerPipe(object sender, RoutedEventArgs e)
        {
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                DataGrid dg = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as DataGrid;
                ObjectId[] ids = new ObjectId[dg.SelectedItems.Count];
                if (dg.SelectedItems.Count > 0)
                {
                    for (int i = 0; i < dg.SelectedItems.Count; i++)
                    {
                        if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossingLabel))
                        {
                            VmPipeCrossingLabel vmpcl = dg.SelectedItems[i] as VmPipeCrossingLabel;
                            ids[i] = GenACADFunctions.GetObjectIdFromHandle(vmpcl.LowerPipeId.ToString("X"));
                        }

                        else if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossing))
                        {
                            VmPipeCrossing vmpc = dg.SelectedItems[i] as VmPipeCrossing;
                            ids[i] = GenACADFunctions.GetObjectIdFromHandle(vmpc.LowerPipeId.ToString("X"));
                        }
                    }

                    Window win = Window.FromHandle(Application.MainWindow.Handle);
                    win.Focus();
                    GenACADFunctions.SelectEntities(ids);
                    this.Focus();
                }
            }
        }
        /// <summary>
        /// This mirrors SelectLowerPipe, but it reads HigherPipeId from either row type.
        /// </summary>
        private void SelectHigherPipe(object sender, RoutedEventArgs e)
        {
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                DataGrid dg = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as DataGrid;
                ObjectId[] ids = new ObjectId[dg.SelectedItems.Count];
                if (dg.SelectedItems.Count > 0)
                {
                    for (int i = 0; i < dg.SelectedItems.Count; i++)
                    {
                        if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossingLabel))
                        {
                            VmPipeCrossingLabel vmpcl = dg.SelectedItems[i] as VmPipeCrossingLabel;
                            ids[i] = GenACADFunctions.GetObjectIdFromHandle(vmpcl.HigherPipeId.ToString("X"));
                        }

                        else if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossing))
                        {
                            VmPipeCrossing vmpc = dg.SelectedItems[i] as VmPipeCrossing;
                            ids[i] = GenACADFunctions.GetObjectIdFromHandle(vmpc.HigherPipeId.ToString("X"));
                        }
                    }

                    Window win = Window.FromHandle(Application.MainWindow.Handle);
                    win.Focus();
                    GenACADFunctions.SelectEntities(ids);
                    this.Focus();
                }
            }
        }

        /// <summary>
        /// Zooms to each selected row's higher pipe in turn. The row type is checked exactly, as in
        /// the select handlers.
        /// </summary>
        private void ZoomToHigherPipe(object sender, RoutedEventArgs e)
        {
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                DataGrid dg = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as DataGrid;
                Window win = Window.FromHandle(Application.MainWindow.Handle);
                win.Focus();
                for (int i = 0; i < dg.SelectedItems.Count; i++)
                {
                    if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossingLabel))
                    {
                        GenACADFunctions.ZoomToEntityById(GenACADFunctions.GetObjectIdFromHandle(
                            (dg.SelectedItems[i] as VmPipeCrossingLabel).HigherPipeId.ToString("X")));
                    }

                    else if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossing))
                    {
                        GenACADFunctions.ZoomToEntityById(GenACADFunctions.GetObjectIdFromHandle(
                            (dg.SelectedItems[i] as VmPipeCrossing).HigherPipeId.ToString("X")));
                    }
                }
                this.Focus();
            }
        }

        /// <summary>
        /// This mirrors ZoomToHigherPipe, but it uses LowerPipeId.
        /// </summary>
        private void ZoomToLowerPipe(object sender, RoutedEventArgs e)
        {
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                DataGrid dg = ((sender as MenuItem).Parent as ContextMenu).PlacementTarget as DataGrid;
                Window win = Window.FromHandle(Application.MainWindow.Handle);
                win.Focus();
                for (int i = 0; i < dg.SelectedItems.Count; i++)
                {
                    if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossingLabel))
                    {
                        GenACADFunctions.ZoomToEntityById(GenACADFunctions.GetObjectIdFromHandle(
                            (dg.SelectedItems[i] as VmPipeCrossingLabel).LowerPipeId.ToString("X")));
                    }

                    else if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossing))
                    {
                        GenACADFunctions.ZoomToEntityById(GenACADFunctions.GetObjectIdFromHandle(
                            (dg.SelectedItems[i] as VmPipeCrossing).LowerPipeId.ToString("X")));
                    }
                }
                this.Focus();
            }
        }

        /// <summary>
        /// Removes all highlights first, so only the current selection stays highlighted. An empty
        /// selection leaves nothing highlighted. Every selected row is cast to VmPipeCrossingLabel.
        /// </summary>
        private void CrossingListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                DataGrid dg = (DataGrid)sender;
                GenACADFunctions.UnhighlightAllEntities();
                ObjectIdCollection ids = new ObjectIdCollection();
                if (dg.SelectedItems.Count > 0)
                {
                    foreach (VmPipeCrossingLabel vm in dg.SelectedItems)
                    {
                        // This converts with the "X" format, like the zoom and
                        // select handlers.
                        ids.Add(GenACADFunctions.GetObjectIdFromHandle(vm.ID.ToString("X")));    
                    }
                    // The whole collection is highlighted in a single call after all the handles
                    // are resolved.
                    GenACADFunctions.HighlightSelectedEntities(ids);
                }
            }
        }

        /// <summary>
        /// Works the same way as CrossingListSelectionChanged for the labels grid: it clears all
        /// highlights, then highlights the label of every selected row.
        /// </summary>
        private void CrossingLabelsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                DataGrid dg = (DataGrid)sender;
                GenACADFunctions.UnhighlightAllEntities();
                ObjectIdCollection ids = new ObjectIdCollection();
                if (dg.SelectedItems.Count > 0)
                {
                    foreach (VmPipeCrossingLabel vm in dg.SelectedItems)
                    {
                        ids.Add(GenACADFunctions.GetObjectIdFromHandle(vm.ID.ToString("X")));
                    }
                    GenACADFunctions.HighlightSelectedEntities(ids);
                }
            }
        }

        /// <summary>
        /// Hands the wheel event to UiUtility together with the MouseWheelEvent routed event. A
        /// sender that is not a DataGrid is ignored.
        /// </summary>
        private void PassScrollingEventToParent(object sender, MouseWheelEventArgs e)
        {
            var grid = sender as DataGrid;
            if (grid == null) { return; }
            UiUtility.PassScrollingEventToParent(grid, MouseWheelEvent, e);
        }

        /// <summary>
        /// Marking the ContextMenuOpening event handled stops WPF from showing the menu. One
        /// read-only selected label is enough to block it for the whole selection. Every selected
        /// item is cast to VmPipeCrossingLabel.
        /// </summary>
        private void HandlerForCMO(object sender, ContextMenuEventArgs e)
        {
            // The size of the data being evaluated is so low that it shouldn't impact performance.
            // This loops through entire data set, so a return exits the entire method once it's found.

            DataGrid datagrid = e.Source as DataGrid;
         
            if (datagrid.SelectedItems.Count > 0)
            {
                for (int i = 0; i < datagrid.SelectedItems.Count; i++)
                {
                    VmPipeCrossingLabel listitem = (VmPipeCrossingLabel)datagrid.SelectedItems[i];
                    if (listitem.IsReadOnly)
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

        private void HandleDataContextChanged(
            System.Object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            
        }
    }
}
