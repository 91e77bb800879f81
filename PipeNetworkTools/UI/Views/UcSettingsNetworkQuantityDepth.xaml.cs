/*
 * Code-behind for a settings user control; its constructor only loads the XAML-defined controls
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcSettingsNetworkQuantityDepth.xaml
    /// </summary>
    public partial class UcSettingsNetworkQuantityDepth : UserControl
    {
        public UcSettingsNetworkQuantityDepth()
        {
            InitializeComponent();
        }
    }
}
