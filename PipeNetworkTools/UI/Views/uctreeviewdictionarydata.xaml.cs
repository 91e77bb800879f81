/*
 * Code-behind for a tree of dictionary data: one constructor sets a VmDictionaryData as
 * DataContext, and the button handlers open or close nodes of DictionaryTree through their
 * generated containers.
 */
using PipeNetworkTools.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for uctreeviewdictionarydata.xaml
    /// </summary>
    public partial class UcTreeViewDictionaryData : UserControl
    {
        public UcTreeViewDictionaryData()
        {
            InitializeComponent();
        }

        public UcTreeViewDictionaryData(VmDictionaryData vm)
        {
            InitializeComponent();
            this.DataContext = vm;
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var vm = this.DataContext as ViewModels.VmDictionaryData;
        }

        private void CollapseTree_Click(object sender, RoutedEventArgs e)
        {
            // Only top-level items are touched; ContainerFromItem returns null for items without a
            // generated container, and those items are skipped.
            foreach (var item in DictionaryTree.Items)
            {
                TreeViewItem tvItem = DictionaryTree.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (tvItem != null)
                    tvItem.IsExpanded = false;
            }
        }

        private void ExpandTree_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors the collapse handler, opening each top-level node instead.
            foreach (var item in DictionaryTree.Items)
            {
                TreeViewItem tvItem = DictionaryTree.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (tvItem != null)
                    tvItem.IsExpanded = true;
            }
        }

        /// <summary>
        /// Walks depth first and sets each descendant before its parent; nested containers exist
        /// only for levels that have already been generated, so branches that were never opened are
        /// not reached.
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
        /// Same walk as ExpandAll; the flag is assigned straight to IsExpanded.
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
