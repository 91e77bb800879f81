/*
 * Mirrors the selections of two list boxes, named "PipesList" and "StructureList", into the view
 * model's selected part-name collections. It then raises property-change notifications so that the
 * bound filtered collections and headers re-read their values. The view model is reached through a
 * dynamic DataContext, so its members are resolved only at runtime.
 */
using PipeNetworkTools.UI.ViewModels;
using MELMEVEX_AppCoreResources.Core;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ListItem = MELMEVEX_AppCoreResources.Core.ListItem;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcFilterPartSelection.xaml
    /// </summary>
    public partial class UcFilterPartSelection : UserControl
    {
        public UcFilterPartSelection()
        {
            InitializeComponent();
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Because this is dynamic, a DataContext without these members fails at runtime with a
            // binder exception rather than at compile time.
            dynamic parentVm = DataContext;
            ListBox lb = sender as ListBox;
            if (lb.Name == "PipesList")
            {
                // The collection is cleared and then rebuilt from the whole current selection, so
                // deselected items drop out instead of accumulating across events.
                parentVm.SelectedPipePartNames.Clear();
                if (lb.SelectedItems.Count > 0)
                {
                    foreach (ListItem item in lb.SelectedItems)
                    {
                        if (item != null)
                        {
                            // The Contains check keeps each item at most once, even if the
                            // selection reports it twice.
                            if (!parentVm.SelectedPipePartNames.Contains(item))
                            {
                                parentVm.SelectedPipePartNames.Add(item);
                            }
                        }
                    }
                }
                // Only properties named here are refreshed, so any new value that depends on the
                // pipe selection must be added to this list.
                parentVm.TriggerChanged("FilteredPipeCollection");
                parentVm.TriggerChanged("SelectedPipePartNames");
                parentVm.TriggerChanged("FilteredPipePartNames");
                parentVm.TriggerChanged("PipesHeader");
            }
            else if (lb.Name == "StructureList")
            {
                parentVm.SelectedStructurePartNames.Clear();
                if (lb.SelectedItems.Count > 0)
                {
                    foreach (ListItem item in lb.SelectedItems)
                    {
                        if (item != null)
                        {
                            if (!parentVm.SelectedStructurePartNames.Contains(item))
                            {
                                parentVm.SelectedStructurePartNames.Add(item);
                            }
                        }
                    }
                }
                // The structure branch raises no notification for a filtered part-names property,
                // unlike the pipe branch.
                parentVm.TriggerChanged("FilteredStructureCollection");
                parentVm.TriggerChanged("SelectedStructurePartNames");
                parentVm.TriggerChanged("StructuresHeader");
            }
        }

        private void FilterOptionsCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
