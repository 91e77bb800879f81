/*
 * Drives a pipe-run grid whose rows expand into nested child grids, and keeps their slope and
 * elevation columns and the AutoCAD highlight in step with the view model and the user's
 * selection. The slope and elevation radio buttons write VmPipeRuns.SlopeMode.
 * UpdateTableColumnSettings and UpdateChildTableColumnSettings then reapply headers and read-only
 * flags to the outer grid and to every realized child grid. A selection change in either grid
 * locks the active document, clears all highlights and highlights the ObjectIds of the selected
 * collapsed runs. The childHighlight field passes state from the child-grid handler to the next
 * outer-grid selection change, so that change does not redo the highlight.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using PipeNetworkTools.UI.ViewModels;
using Autodesk.AutoCAD.EditorInput;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using MELMEVEX_AppCoreResources.Core;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcPipeRuns.xaml
    /// </summary>
    public partial class UcPipeRuns : UserControl
    {
        public UcPipeRuns()
        {
            InitializeComponent();
            // OnLoad casts DataContext to VmPipeRuns and reads SlopeMode without a null check, so
            // a VmPipeRuns must be the DataContext before Loaded fires.
            Loaded += OnLoad;
        }
        #region Private Methods
        /// <summary>
        /// Copies header texts from the view model onto the outer grid's Apply Slope, Low Elevation
        /// and High Elevation columns and sets which of Apply Slope and High Elevation can be
        /// edited. It does nothing when there is no view model, no grid or no columns yet. Low
        /// Elevation's read-only state is never touched here.
        /// </summary>
        private void UpdateTableColumnSettings(VmPipeRuns vm)
        {
            if (vm == null)
                return;

            if (DgPipeRuns == null)
                return;

            if (DgPipeRuns.Columns.Count == 0)
                return;

            // Apply Slope and High Elevation always get opposite flags. When SlopeMode is true or
            // null, readonly is false, so Apply Slope can be edited and High Elevation is
            // read-only. When SlopeMode is false, Apply Slope is read-only and High Elevation can
            // be edited.
            var isColumnReadonly = GetColumnReadOnlyMode(vm.SlopeMode);
            var isColumnEditmode = !isColumnReadonly;

            // --- Apply Slope header / readonly -------------------------------------------
            if (DgPipeRuns.FindName("DgPipeRunApplySlope") is DataGridTemplateColumn applySlopeCol)
            {
                applySlopeCol.Header = vm.SetSlopeHeaderText;
                applySlopeCol.IsReadOnly = isColumnReadonly;
            }

            // --- Low Elevation header -------------------------------------------------------
            if (DgPipeRuns.FindName("DgPipeRunLowElevation") is DataGridTemplateColumn lowElevCol)
                lowElevCol.Header = vm.SetLowElevationHeaderText;

            // --- High Elevation header / readonly --------------------------------------------
            if (DgPipeRuns.FindName("DgPipeRunHighElevation") is DataGridTemplateColumn highElevCol)
            {
                highElevCol.Header = vm.SetHighElevationHeaderText;
                highElevCol.IsReadOnly = isColumnEditmode;
            }
        }

        /// <summary>
        /// Applies the same headers and read-only rules as UpdateTableColumnSettings to the
        /// DgChildPipeRuns grid inside each row's details, using the Dgc-prefixed column names. It
        /// is called on selection changes, on row expansion and on mode changes, so child grids
        /// that appear later also get the current settings.
        /// </summary>
        private void UpdateChildTableColumnSettings(VmPipeRuns vm)
        {
            if (vm == null)
                return;

            if (DgPipeRuns == null)
                return;

            if (DgPipeRuns.Columns.Count == 0)
                return;

            var isColumnReadonly = GetColumnReadOnlyMode(vm.SlopeMode);
            var isColumnEditmode = !isColumnReadonly;

            for (int i = 0; i < DgPipeRuns.Items.Count; i++)
            {
                // Only rows that are already realized are visited, so the visible position is
                // kept.
                var row = (DataGridRow)DgPipeRuns.ItemContainerGenerator.ContainerFromIndex(i);

                if (row == null)
                    continue;

                // GetVisualChild returns the first DataGridDetailsPresenter found depth-first in
                // the row's visual tree. A row without one is skipped.
                var detailsPresenter = GetVisualChild<DataGridDetailsPresenter>(row);

                if (detailsPresenter == null)
                    continue;

                DataTemplate contentTemplate;

                // Any exception while reading the template or finding the child grid skips only
                // this row, so one row that is not ready does not stop the others from being
                // updated.
                try
                {
                    contentTemplate = detailsPresenter.ContentTemplate;
                    if (contentTemplate == null)
                        continue;

                    // Passing the presenter as templated parent finds the DgChildPipeRuns instance
                    // built for this row's details.
                    var dgChildPipeRuns = (DataGrid)contentTemplate.FindName("DgChildPipeRuns", detailsPresenter);

                    if (dgChildPipeRuns == null)
                        continue;

                    // --- Apply Slope header / readonly -------------------------------------------
                    if (dgChildPipeRuns.FindName("DgcPipeRunApplySlope") is DataGridTemplateColumn applySlopeCol)
                    {
                        applySlopeCol.Header = vm.SetSlopeHeaderText;
                        applySlopeCol.IsReadOnly = isColumnReadonly;
                    }

                    // --- Low Elevation header -------------------------------------------------------
                    if (dgChildPipeRuns.FindName("DgcPipeRunLowElevation") is DataGridTemplateColumn lowElevCol)
                        lowElevCol.Header = vm.SetLowElevationHeaderText;

                    // --- High Elevation header / readonly --------------------------------------------
                    if (dgChildPipeRuns.FindName("DgcPipeRunHighElevation") is DataGridTemplateColumn highElevCol)
                    {
                        highElevCol.Header = vm.SetHighElevationHeaderText;
                        highElevCol.IsReadOnly = isColumnEditmode;
                    }
                }
                catch (Exception)
                {
                    continue; // Skip if we can't access the template or its child grid
                }
            }
        }

        /// <summary>
        /// Maps the three-state SlopeMode to a read-only flag. Only false gives true; true and null
        /// both give false, so an unset mode behaves like slope mode.
        /// </summary>
        private bool GetColumnReadOnlyMode(bool? slopeMode)
        {
            var result = false;

            if (slopeMode != null)
                if (slopeMode == false)
                    result = true;


            return result;
        }

        /// <summary>
        /// Returns the row container for index. If virtualization has not created the row yet, it
        /// forces a layout pass, scrolls the item into view and tries again. The result can still
        /// be null, and index must lie within Items because Items[index] is read on the retry.
        /// </summary>
        public DataGridRow GetRow(int index, DataGrid dataGrid)
        {
            // Row Maybe Null beacuase of virtualization
            var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);

            if (row == null)
            {
                // May be virtualized, bring into view and try again.
                dataGrid.UpdateLayout();
                dataGrid.ScrollIntoView(dataGrid.Items[index]);
                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            }

            return row;
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Refreshes the child-grid column settings. Unless the previous selection change came from
        /// a child grid, it then rebuilds the AutoCAD highlight from the outer grid's selection.
        /// The flag is always cleared at the end, so only one outer change is skipped per child
        /// change.
        /// </summary>
        private void DgPipeRuns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vm = (VmPipeRuns)DataContext;

            UpdateChildTableColumnSettings(vm);

            if (childHighlight == false)
            {
                // The drawing is changed from a UI event rather than from a command, so the active
                // document is locked around the unhighlight and highlight calls and released when
                // the using block ends.
                using (var docLock = Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    var dg = (DataGrid)sender;

                    // Unhighlight All Selected Entities
                    GenACADFunctions.UnhighlightAllEntities();

                    var objectIdCollection = new ObjectIdCollection();

                    // When nothing is selected the highlights are only cleared, so deselecting
                    // every row leaves the drawing unhighlighted.
                    if (DgPipeRuns.SelectedItems.Count > 0)
                    {
                        foreach (PipeRunDisplay pipeRunDisplay in DgPipeRuns.SelectedItems)
                        {
                            // Expanded runs contribute no ObjectIds. For example, selecting one
                            // collapsed run with three ObjectIds and one expanded run highlights
                            // just those three.
                            if (pipeRunDisplay.IsExpanded == false)
                            {
                                for (int i = 0; i < pipeRunDisplay.ObjectIdCollection.Count; i++)
                                {
                                    var objId = pipeRunDisplay.ObjectIdCollection[i];
                                    objectIdCollection.Add(objId);
                                }
                            }
                        }

                        // Highlight all selected entities
                        GenACADFunctions.HighlightSelectedEntities(objectIdCollection);
                    }

                }
            }

            childHighlight = false;
        }

        /// <summary>
        /// Rebuilds the highlight from the selections of all realized child grids together and
        /// ignores the outer grid's selection. It then sets childHighlight, so the next outer-grid
        /// selection change leaves this highlight in place.
        /// </summary>
        private void DgChildPipeRuns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            using (var docLock = Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                var dg = (DataGrid)sender;

                // Unhighlight All Selected Entities
                GenACADFunctions.UnhighlightAllEntities();

                var objectIdCollection = new ObjectIdCollection();

                // Walks every realized top-level row; virtualized rows have no child grid and are
                // skipped.
                for (int i = 0; i < DgPipeRuns.Items.Count; i++)
                {
                    var row = (DataGridRow)DgPipeRuns.ItemContainerGenerator.ContainerFromIndex(i);

                    if (row == null)
                        continue;

                    var detailsPresenter = GetVisualChild<DataGridDetailsPresenter>(row);

                    if (detailsPresenter == null)
                        continue;

                    DataTemplate contentTemplate;

                    try
                    {
                        contentTemplate = detailsPresenter.ContentTemplate;
                        if (contentTemplate == null)
                            continue;

                        var dgChildPipeRuns = (DataGrid)contentTemplate.FindName("DgChildPipeRuns", detailsPresenter);

                        if (dgChildPipeRuns == null)
                            continue;

                        // objectIdCollection keeps growing across rows, so each highlight call
                        // covers every child selection found so far, and the last call covers all
                        // of them.
                        if (dgChildPipeRuns.SelectedItems.Count > 0)
                        {
                            foreach (PipeRunDisplay pipeRunDisplay in dgChildPipeRuns.SelectedItems)
                            {
                                if (pipeRunDisplay.IsExpanded == false)
                                {
                                    for (int j = 0; j < pipeRunDisplay.ObjectIdCollection.Count; j++)
                                    {
                                        var objId = pipeRunDisplay.ObjectIdCollection[j];
                                        objectIdCollection.Add(objId);
                                    }
                                }
                            }

                            // Highlight all selected entities
                            GenACADFunctions.HighlightSelectedEntities(objectIdCollection);
                        }
                    }
                    catch (Exception)
                    {
                        continue; // Skip if we can't access the template or its child grid
                    }
                }
            }

            childHighlight = true;
        }

        /// <summary>
        /// When a row is expanded, brings the child grids' headers and read-only flags in line with
        /// the current mode.
        /// </summary>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            var vm = (VmPipeRuns)DataContext;

            UpdateChildTableColumnSettings(vm);
        }

        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// A nested grid would otherwise consume the wheel event, so scrolling over a child grid
        /// would not move the outer list.
        /// </summary>
        private void DataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Find the parent DataGrid 
            var dataGrid = sender as DataGrid;

            if (dataGrid == null)
                return;

            // redirect the scroll event to parent DataGrid
            UiUtility.PassScrollingEventToParent(dataGrid, MouseWheelEvent, e);
        }

        /// <summary>
        /// The view model is updated first because both column updates read SlopeMode and the
        /// header texts from it.
        /// </summary>
        private void RbSlopeMode_Click(object sender, RoutedEventArgs e)
        {
            var vm = (VmPipeRuns)DataContext;

            vm.SlopeMode = RbSlopeMode.IsChecked;

            UpdateTableColumnSettings(vm);

            UpdateChildTableColumnSettings(vm);

        }

        private void RbElevMode_Click(object sender, RoutedEventArgs e)
        {
            var vm = (VmPipeRuns)DataContext;

            // Negating the nullable IsChecked keeps null as null, and GetColumnReadOnlyMode treats
            // a null SlopeMode like slope mode.
            vm.SlopeMode = !RbElevMode.IsChecked;

            UpdateTableColumnSettings(vm);

            UpdateChildTableColumnSettings(vm);
        }

        /// <summary>
        /// If DataContext is still null at this point, UpdateTableColumnSettings returns early, and
        /// the headers are refreshed again in OnLoad.
        /// </summary>
        private void OnInitialized(object sender, EventArgs e)
        {
            var vm = (VmPipeRuns)DataContext;

            // Refresh Column Headers
            UpdateTableColumnSettings(vm);
        }

        private void OnLoad(object sender, EventArgs e)
        {
            var vm = (VmPipeRuns)DataContext;

            // A null SlopeMode gives both radio buttons a null IsChecked, because negating null
            // gives null.
            RbSlopeMode.IsChecked = vm.SlopeMode;

            RbElevMode.IsChecked = !vm.SlopeMode;

            // Refresh Column Headers
            UpdateTableColumnSettings(vm);

        }


        /// <summary>
        /// Marks the press handled only when the element under the mouse is a direct visual child
        /// of a DataGridRow, that is, the row's template root. Presses deeper inside cells pass
        /// through as usual.
        /// </summary>
        private void DataGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Get the DependencyObject of the control that was pressed 
            var dependencyObject = (DependencyObject)e.OriginalSource;

            // Get the parent of DependencyObject 
            var parentControl = VisualTreeHelper.GetParent(dependencyObject);

            // check whether the parent is a DataGridRow
            if (parentControl is DataGridRow)
            {
                // Assign true to the Handled 
                e.Handled = true;
            }
        }



        /// <summary>
        /// Selects all existing text when the box gains focus, unless some text is already
        /// selected.
        /// </summary>
        private void TextBox_GotKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            var textbox = (TextBox)sender;

            if (textbox.SelectionLength == 0)
            {
                textbox.SelectAll();
            }

        }

        /// <summary>
        /// Runs once after focus was lost. When the next mouse capture ends with no selection, such
        /// as after a click that placed the caret, all text is selected again and the handler
        /// unsubscribes itself.
        /// </summary>
        private void TextBox_LostMouseCapture(object sender, MouseEventArgs e)
        {
            var textbox = (TextBox)sender;

            if (textbox.SelectionLength == 0)
            {
                textbox.SelectAll();
            }

            textbox.LostMouseCapture -= TextBox_LostMouseCapture;
        }

        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var textbox = (TextBox)sender;

            // Arms TextBox_LostMouseCapture for the next capture release; that handler removes
            // itself after one run.
            textbox.LostMouseCapture += TextBox_LostMouseCapture;

        }

        /// <summary>
        /// Walks up the visual tree starting from child's parent and returns the nearest ancestor
        /// of type T, or null at the root. child itself is never returned.
        /// </summary>
        public T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            // Get parent item.
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            // We've reached the end of the tree.
            if (parentObject == null) return null;

            if (parentObject is T parent) return parent;

            // Recursively Look up the tree.
            return FindVisualParent<T>(parentObject);
        }

        /// <summary>
        /// Lazily yields every descendant of type T in depth-first pre-order, including matches
        /// nested inside other matches. A null root yields nothing.
        /// </summary>
        public IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (var childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search that checks each child and then its whole subtree before the next
        /// sibling, returning the first descendant of type T. Returns null when there is none.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default;

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                var v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }
        #endregion

        /// <summary>
        /// Set by DgChildPipeRuns_SelectionChanged, and read then cleared by
        /// DgPipeRuns_SelectionChanged.
        /// </summary>
        bool childHighlight;
    }
}
