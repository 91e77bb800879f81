/*
 * Code-behind for a WPF user control that only loads its XAML through InitializeComponent; layout
 * and bindings live in the XAML.
 */
using PipeNetworkStructureReport.StructureReport.UI.ViewModels;
using System.Windows.Controls;

namespace PipeNetworkStructureReport.StructureReport.UI.Views
{
    /// <summary>
    /// Interaction logic for BlocksUserControl.xaml
    /// </summary>
    public partial class BlocksUserControl : UserControl
    {
        public BlocksUserControl()
        {
            InitializeComponent();
        }
    }
}
