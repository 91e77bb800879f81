namespace ZalteVia.Views {
    using theme;
    using ViewModels;
    using RCR = ObroTia.Alias.UIStringsAlias;

    /// <summary>
    /// Interaction logic for ServiceConnectionsManagerWindow.xaml.
    /// </summary>
    public partial class ServiceConnectionsManagerWindow {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceConnectionsManagerWindow"/> class.
        /// </summary>
        /// <param name="model">View model.</param>
        public ServiceConnectionsManagerWindow(VmServiceConnectionsManager model) {
            this.InitializeComponent();
            this.Title = RCR.ServiceConnectionsManagerWindowTitle;
            this.DataContext = model;
            // The view model gets a reference back to this window so that it can act on the window
            // itself, for example to close it.
            model.Window = this;
        }

        private void Window_Closed(object sender, System.EventArgs e) {
            // Closing the window clears every cache held by CachingContentControl, so the next
            // window starts with fresh content.
            CachingContentControl.ClearAllCaches();
            if (this.DataContext is VmServiceConnectionsManager vmManager) {
                // Only a VmServiceConnectionsManager data context reaches the service cleanup; any
                // other DataContext skips this step.
                vmManager.ServiceConnService.AppClearCacheWindow(this);
            }
        }
    }
}
