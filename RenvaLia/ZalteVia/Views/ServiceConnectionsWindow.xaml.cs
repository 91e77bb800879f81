namespace ZalteVia.Views {
    using theme;
    using ViewModels;
    using RCR = ObroTia.Alias.UIStringsAlias;

    /// <summary>
    /// Interaction logic for ServiceConnectionsWindow.xaml.
    /// </summary>
    public partial class ServiceConnectionsWindow {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceConnectionsWindow"/> class.
        /// </summary>
        /// <param name="model">View model.</param>
        public ServiceConnectionsWindow(VmServiceConnections model) {
            this.InitializeComponent();
            this.Title = RCR.ServiceConnectionsWindowTitle;
            this.DataContext = model;
            // The view model keeps a reference back to this window so that it can act on the
            // window itself.
            model.Window = this;
        
        }

        private void Window_Closed(object sender, System.EventArgs e) {
            // Closing the window clears every CachingContentControl cache; after that, the service
            // is asked to clean up only if the DataContext is still a VmServiceConnections.
            CachingContentControl.ClearAllCaches();
            if (this.DataContext is VmServiceConnections vmServiceConnections) {
                vmServiceConnections.ServiceConnService.AppClearCacheWindow(this);
            }
        }
    }
}
