/*
 * Shows the about dialog bound to the given view model; a clicked hyperlink opens its address
 * through the shell and the navigation is marked handled.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using MELMEVEX_AppCoreResources.Core;

namespace MELMEVEX_AppCoreResources.UI
{
    public partial class Dlg_About : Window
    {
        public Dlg_About(VmAbout viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void Link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }
    }
}
