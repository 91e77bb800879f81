/*
 * Lets the user refresh the server picked in ServerList: the server asks the license tool again,
 * and the window's NetworkData status line then tells whether the server answered.
 */
using IxdaNo.Localization;
using System.Windows;

namespace IxdaNo.UI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: the window creates its NetworkData (see the XAML).
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void RefreshServer_Click(object sender, RoutedEventArgs e)
        {
            Server server = ServerList.SelectedItem as Server;
            if (server != null)
            {
                // Refresh waits for the license tool to exit and sets the IsUp read on the next
                // line.
                server.Refresh();
                ((NetworkData)DataContext).StatusUpdate = server.IsUp ? server.ToString() + Translation.StatusUpdateRefreshedServer : Translation.StatusUpdateRefreshFailed + server.ToString();
            }
        }
    }
}
