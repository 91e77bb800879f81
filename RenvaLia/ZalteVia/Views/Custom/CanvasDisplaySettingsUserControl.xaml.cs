/*
 * Code-behind that only loads the control's layout from its XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace ZalteVia.Views.Custom
{
    /// <summary>
    /// Interaction logic for CanvasDisplaySettingsUserControl.xaml
    /// </summary>
    public partial class CanvasDisplaySettingsUserControl : UserControl
    {
        public CanvasDisplaySettingsUserControl()
        {
            InitializeComponent();
        }
    }
}
