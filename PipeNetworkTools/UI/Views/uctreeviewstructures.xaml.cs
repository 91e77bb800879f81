/*
 * Code-behind for a structure parts tree: a VmPartsListStructures passed to the constructor
 * becomes DataContext, selection changes are pushed into its SelectedStructurePartSize, and the
 * button handlers open or close the top-level nodes of StructurePartList.
 */
using PipeNetworkTools.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcTreeViewStructures.xaml
    /// </summary>
    public partial class UcTreeViewStructures : UserControl
    {
        public UcTreeViewStructures()
        {
            InitializeComponent();
        }

        public UcTreeViewStructures(VmPartsListStructures vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        /// <summary>
        /// Only a node whose exact runtime type is VmPartsListPartSize becomes the selection; no
        /// selection, any other node, or a subclass of that type sets SelectedStructurePartSize to
        /// null. Nothing happens when DataContext is not a VmPartsListStructures.
        /// </summary>
        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var vmPartsListStructures = this.DataContext as VmPartsListStructures;

            if (vmPartsListStructures != null)
            {
                if (e.NewValue != null && e.NewValue.GetType() == typeof(VmPartsListPartSize))
                {
                    vmPartsListStructures.SelectedStructurePartSize = e.NewValue as VmPartsListPartSize;
                }
                else
                {
                    vmPartsListStructures.SelectedStructurePartSize = null;
                }
            }
        }

        private void CollapseTree_Click(object sender, RoutedEventArgs e)
        {
            // Collapses top-level nodes only; items whose containers are not generated are
            // skipped.
            foreach (var item in StructurePartList.Items)
            {
                TreeViewItem tvItem = StructurePartList.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (tvItem != null)
                    tvItem.IsExpanded = false;
            }
        }

        private void ExpandTree_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of the collapse handler, opening top-level nodes.
            foreach (var item in StructurePartList.Items)
            {
                TreeViewItem tvItem = StructurePartList.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (tvItem != null)
                    tvItem.IsExpanded = true;
            }
        }

        /// <summary>
        /// Recursive depth-first walk over generated containers that reaches each descendant before
        /// its parent; branches without generated containers are skipped.
        /// </summary>
        private void ExpandAll(ItemsControl items, bool expand)
        {
            foreach (object obj in items.Items)
            {
                ItemsControl childControl = items.ItemContainerGenerator.ContainerFromItem(obj) as ItemsControl;
                if (childControl != null)
                    ExpandAll(childControl, expand);

                TreeViewItem item = childControl as TreeViewItem;
                if (item != null)
                    item.IsExpanded = true;
            }
        }

        /// <summary>
        /// Same depth-first walk as ExpandAll, closing each generated TreeViewItem it reaches.
        /// </summary>
        private void CollapseAll(ItemsControl items, bool collapse)
        {
            foreach (object obj in items.Items)
            {
                ItemsControl childControl = items.ItemContainerGenerator.ContainerFromItem(obj) as ItemsControl;
                if (childControl != null)
                    CollapseAll(childControl, collapse);

                TreeViewItem item = childControl as TreeViewItem;
                if (item != null)
                    item.IsExpanded = false;
            }
        }
    }
}
