/*
 * Code-behind for a pipe parts tree: a VmPartsListPipes passed to the constructor becomes
 * DataContext, selection changes are pushed into its SelectedPipePartSize, and the button handlers
 * open or close the top-level nodes of PipePartList.
 */
using PipeNetworkTools.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcTreeViewPipes.xaml
    /// </summary>
    public partial class UcTreeViewPipes : UserControl
    {
        public UcTreeViewPipes()
        {
            InitializeComponent();
        }

        public UcTreeViewPipes(VmPartsListPipes vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        /// <summary>
        /// Only a node whose exact runtime type is VmPartsListPartSize becomes the selection; no
        /// selection, any other node, or a subclass of that type sets SelectedPipePartSize to null.
        /// Nothing happens when DataContext is not a VmPartsListPipes.
        /// </summary>
        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var vmPartsListPipes = this.DataContext as VmPartsListPipes;

            if(vmPartsListPipes != null)
            {
                if(e.NewValue != null && e.NewValue.GetType() == typeof(VmPartsListPartSize))
                {
                    vmPartsListPipes.SelectedPipePartSize = e.NewValue as VmPartsListPartSize;
                }
                else
                {
                    vmPartsListPipes.SelectedPipePartSize = null;
                }
            }
        }

        private void CollapseTree_Click(object sender, RoutedEventArgs e)
        {
            // Collapses top-level nodes only; items whose containers are not generated are
            // skipped.
            foreach (var item in PipePartList.Items)
            {
                TreeViewItem tvItem = PipePartList.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (tvItem != null)
                    tvItem.IsExpanded = false;
            }
        }

        private void ExpandTree_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of the collapse handler, opening top-level nodes.
            foreach (var item in PipePartList.Items)
            {
                TreeViewItem tvItem = PipePartList.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (tvItem != null)
                    tvItem.IsExpanded = true;
            }
        }

        /// <summary>
        /// Recursive depth-first walk over generated containers that sets children before parents;
        /// branches whose containers have not been generated are not reached.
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
                    item.IsExpanded = expand;
            }
        }

        /// <summary>
        /// Same walk as ExpandAll; the flag is written straight into IsExpanded.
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
                    item.IsExpanded = collapse;
            }
        }
    }
}
