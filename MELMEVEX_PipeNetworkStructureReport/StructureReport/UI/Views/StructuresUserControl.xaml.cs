/*
 * Code-behind for a WPF user control that only loads its XAML through InitializeComponent.
 */
using PipeNetworkStructureReport.StructureReport.UI.ViewModels;
using System.Windows.Controls;

namespace PipeNetworkStructureReport.StructureReport.UI.Views
{
    public partial class StructuresUserControl : UserControl
    {
        public StructuresUserControl()
        {
            InitializeComponent();
        }
    }
}
