/*
 * Code-behind that only loads this user control's layout from its XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ZalteVia.Views.Linking
{
    /// <summary>
    /// Interaction logic for ServiceConnectionsLinkingUserControl.xaml
    /// </summary>
    public partial class ServiceConnectionsLinkingUserControl : UserControl
    {
        public ServiceConnectionsLinkingUserControl()
        {
            InitializeComponent();
        }
    }
}
