/*
 * Code-behind that only loads this user control's layout from its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ZalteVia.Views.Linking
{
    /// <summary>
    /// Interaction logic for ServiceConnectionsLinksUserControl.xaml
    /// </summary>
    public partial class ServiceConnectionsLinksUserControl : UserControl
    {
        public ServiceConnectionsLinksUserControl()
        {
            InitializeComponent();
        }
    }
}
