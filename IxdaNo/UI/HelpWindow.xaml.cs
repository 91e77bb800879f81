/*
 * Shows a help window bound to the NetworkData passed in. Its hyperlinks open through the shell
 * with a language argument added. If opening a link fails, an error box titled with the software's
 * long title names that link.
 */
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace IxdaNo.UI
{
    /// <summary>
    /// Interaction logic for HelpWindow.xaml
    /// </summary>
    public partial class HelpWindow : Window
    {
        /// <summary>
        /// Create an instance of HelpWindow
        /// </summary>
        /// <param name="vm">Binding object of parent</param>
        public HelpWindow(object vm)
        {
            InitializeComponent();
            // The cast requires a NetworkData; any other type throws InvalidCastException.
            DataContext = (NetworkData)vm;
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(Utility.AddLanguageArgument(e.Uri.AbsoluteUri));
            }
            catch
            {
                // Any exception from starting the link is caught here and reported instead of
                // propagating.
                MelmevexMessageBox.Show(((NetworkData)DataContext).SoftwareDefintion.LongTitle, Translation.Error_OpeningLink, e.Uri.AbsoluteUri, MelmevexMessageBox.MelmevexMessageBoxImages.Error);
            }
        }
    }
}
