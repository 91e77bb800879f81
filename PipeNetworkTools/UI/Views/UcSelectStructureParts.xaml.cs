/*
 * Code-behind for a WPF tree of part families and their part sizes. It pushes the tree's selection
 * into a dynamically typed view model, and on load it re-selects a part size the view model
 * already holds. The two buttons expand or collapse only the top-level family nodes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PipeNetworkTools.UI.ViewModels;

namespace PipeNetworkTools.UI.Views
{
    public partial class UcSelectStructureParts
    {
        public UcSelectStructureParts()
        {
            InitializeComponent();
        }

        #region Tree event(s)

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Because the view model is dynamic, its members are resolved at runtime, so a
            // DataContext without SelectedPartSize fails only when this runs.
            dynamic vm = DataContext;

            // This is an exact type match, so only a part size node sets the selection; picking a
            // family node or clearing the selection sets it to null.
            if (e.NewValue?.GetType() == typeof(VmPartsListPartSize))
                // ReSharper disable once SuspiciousTypeConversion.Global
                vm.SelectedPartSize = e.NewValue as VmPartsListPartSize;
            else
                vm.SelectedPartSize = null;
        }

        public void SelectAndExpandPartSizeName()
        {
            dynamic vm = DataContext;
            if (vm.SelectedPartSize != null)
                foreach (VmPartsListPartFamily partFamily in StructurePartList.Items)
                    if (! (partFamily is null))
                    {
                        var item = StructurePartList.ItemContainerGenerator.ContainerFromItem(partFamily) as TreeViewItem;

                        // Sizes are matched by PartSizeId, not by reference, so an equal size
                        // object from a rebuilt list still matches.
                        foreach (VmPartsListPartSize partSize in item.Items)
                            if (!(partSize is null))
                            {
                                if (partSize.PartSizeId == vm.SelectedPartSize.PartSizeId)
                                {
                                    // The family container is expanded directly, while the size
                                    // node is expanded and selected through its view model
                                    // properties; the search stops at the first match.
                                    item.IsExpanded = true;

                                    partSize.IsExpanded = true;
                                    partSize.IsSelected = true;

                                    return;
                                }
                                
                            }
                    }
        }

        #endregion

        #region Button event(s)

        private void CollapseTree_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in StructurePartList.Items)
            {
                var treeViewItem = StructurePartList.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

                // Only top-level family containers change; nested size nodes keep their own
                // expanded state.
                treeViewItem!.IsExpanded = false;
            }
        }

        private void ExpandTree_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in StructurePartList.Items)
            {
                var treeViewItem = StructurePartList.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

                treeViewItem!.IsExpanded = true;
            }
        }

        #endregion

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            dynamic vm = DataContext;

            if (vm.SelectedPartSize != null)
                SelectAndExpandPartSizeName();
        }

        private void RuleSetCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
