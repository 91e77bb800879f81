/*
 * A dialog window bound to a VmDistance. OK closes it with DialogResult true, and Cancel closes it
 * without setting a result.
 */
using PipeNetworkStructureReport.Utilities.UI.ViewModels;
using System.Windows;

namespace PipeNetworkStructureReport.Utilities.UI.Views
{
    public partial class DistanceWindow : Window
    {
        public DistanceWindow(VmDistance model)
        {
            InitializeComponent();
            DataContext = model;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // When the window closes without DialogResult being set, ShowDialog returns false.
            Close();
        }
    }
}
