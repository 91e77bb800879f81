/*
 * Code-behind for a WPF user control that only loads its XAML through InitializeComponent; its
 * layout and bindings are defined in the XAML.
 */
using PipeNetworkStructureReport.StructureReport.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PipeNetworkStructureReport.StructureReport.UI.Views
{
    /// <summary>
    /// Interaction logic for PolylinesUserControl.xaml
    /// </summary>
    public partial class PolylinesUserControl : UserControl
    {
        public PolylinesUserControl()
        {
            InitializeComponent();
        }
    }
}
