/*
 * Code-behind for a WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcCreateProfileSettings.xaml
    /// </summary>
    public partial class UcCreateProfileSettings : UserControl
    {
        public UcCreateProfileSettings()
        {
            InitializeComponent();
        }
    }
}
