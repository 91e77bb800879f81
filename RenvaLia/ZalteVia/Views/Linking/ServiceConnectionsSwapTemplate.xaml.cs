/*
 * Window that loads its XAML layout, takes its title from a UI string resource, and binds to the
 * given VmServiceConnectionsSwapTemplate as its data context.
 */
using System.Windows;

using ObroTia.Alias;
using ZalteVia.ViewModels.Linking;

namespace ZalteVia.Views.Linking
{
    /// <summary>
    /// Interaction logic for ServiceConnectionsSwapTemplate.xaml
    /// </summary>
    public partial class ServiceConnectionsSwapTemplate : Window
    {
        public ServiceConnectionsSwapTemplate(VmServiceConnectionsSwapTemplate model)
        {
            InitializeComponent();
            this.Title = UIStringsAlias.ServiceConnectionsSwapTemplateTitle;
            this.DataContext = model;
        }
    }
}
