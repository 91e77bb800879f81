namespace ZalteVia.Views {

    /// <summary>
    /// Interaction logic for ServiceConnectionsTolerancesUserControl.xaml.
    /// </summary>
    public partial class ServiceConnectionsTolerancesUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceConnectionsTolerancesUserControl"/> class.
        /// </summary>
        public ServiceConnectionsTolerancesUserControl() {
            // This loads the XAML content of the tolerances panel.
            this.InitializeComponent();
        }
    }
}
