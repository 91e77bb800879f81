/*
 * Shows the names of a VmEntitySelector and copies each selection change of the list box into the
 * view model's SelectedItems, which SelectedEntityName and SelectedEntityNames read.
 */
using System.Windows.Controls;
using MELMEVEX_AppCoreResources.Core;

namespace MELMEVEX_AppCoreResources.UI
{
    /// <summary>
    /// The list of a <see cref="VmEntitySelector"/>; keeps its SelectedItems in step with the list box.
    /// </summary>
    public partial class UC_ObjectListBox : UserControl
    {
        public UC_ObjectListBox()
        {
            InitializeComponent();
        }

        public UC_ObjectListBox(VmEntitySelector viewModel) : this()
        {
            DataContext = viewModel;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(DataContext is VmEntitySelector vm)) return;
            foreach (ListItem item in e.RemovedItems)
            {
                vm.SelectedItems.Remove(item);
            }
            // Appending keeps SelectedItems in the order of picking, so SelectedEntityName gives
            // the first name picked.
            foreach (ListItem item in e.AddedItems)
            {
                vm.SelectedItems.Add(item);
            }
        }
    }
}
