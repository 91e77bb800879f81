using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;
using MELMEVEX_AppCoreResources.Core;

namespace MELMEVEX_AppCoreResources.UI
{
    /// <summary>
    /// A support palette tab: opens its web link in the browser.
    /// </summary>
    public partial class UcPaletteSupport : UserControl
    {
        public UcPaletteSupport(VmPaletteSupport viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private void Link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(Utility.AddLanguageArgument(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
