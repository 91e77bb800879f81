/*
 * Code-behind for a WPF user control that only loads its XAML through InitializeComponent; layout
 * and bindings live in the XAML.
 */
using PipeNetworkStructureReport.StructureReport.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PipeNetworkStructureReport.StructureReport.UI.Views
{
    /// <summary>
    /// Interaction logic for PipesUserControl.xaml
    /// </summary>
    public partial class PipesUserControl : UserControl
    {
        public PipesUserControl()
        {
            InitializeComponent();
        }
    }
}
