/*
 * Window bound to the given structure report view model through DataContext. The OK button sets
 * DialogResult to true, so a caller using ShowDialog gets true back.
 */
using PipeNetworkStructureReport.StructureReport.UI.ViewModels;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace PipeNetworkStructureReport.StructureReport.UI.Views
{
    public partial class StructureReportWindow : Window
    {
        public StructureReportWindow(VmStructureReport model)
        {
            InitializeComponent();
            DataContext = model;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void StackPanel_Scroll(object sender, ScrollEventArgs e)
        {

        }
    }
}
