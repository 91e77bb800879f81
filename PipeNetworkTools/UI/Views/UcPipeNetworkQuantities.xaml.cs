/*
 * Shows pipe network quantities from a VmPipeNetworkQuantities. The view model either comes
 * through the constructor or is set on DataContext before loading. Its StartProcess runs when the
 * control loads.
 */
using MELMEVEX_AppCoreResources.Core;
using PipeNetworkTools.UI.ViewModels;
using System.Windows;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcPipeNetworkQuantities.xaml
    /// </summary>
    public partial class UcPipeNetworkQuantities
    {
        public UcPipeNetworkQuantities()
        {
            this.InitializeComponent();
        }

        public UcPipeNetworkQuantities(VmPipeNetworkQuantities vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }

        /// <summary>
        /// Opening the sender's own ContextMenu on click makes the button act as a drop-down menu.
        /// A sender that is not a FrameworkElement does nothing.
        /// </summary>
        private void InsertAsMenuItemButton_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement frameworkElement = sender as FrameworkElement;
            if (frameworkElement != null)
            {
                frameworkElement.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// DataContext must already hold a VmPipeNetworkQuantities when Loaded fires. WPF can raise
        /// Loaded again when the control re-enters the visual tree, and each time StartProcess is
        /// called again.
        /// </summary>
        private void control_Loaded(object sender, RoutedEventArgs e)
        {
            VmPipeNetworkQuantities vm = this.DataContext as VmPipeNetworkQuantities;
            vm.StartProcess();
        }
    }
}
