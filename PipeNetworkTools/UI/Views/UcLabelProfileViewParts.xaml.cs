/*
 * Only loads the control's XAML through InitializeComponent and adds no handlers, so any behavior
 * comes from the markup.
 */
using System.Windows.Controls;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcLabelProfileViewParts.xaml
    /// </summary>
    public partial class UcLabelProfileViewParts : UserControl
    {
        public UcLabelProfileViewParts()
        {
            this.InitializeComponent();
        }
    }
}
