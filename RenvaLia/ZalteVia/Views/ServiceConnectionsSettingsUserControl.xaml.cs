namespace ZalteVia.Views {
    using System.Windows.Controls;
    using ViewModels.Settings;

    /// <summary>
    /// Interaction logic for ServiceConnectionsSettingsUserControl.xaml.
    /// </summary>
    public partial class ServiceConnectionsSettingsUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceConnectionsSettingsUserControl"/> class.
        /// </summary>
        /// <param name="model">View model.</param>
        public ServiceConnectionsSettingsUserControl(VmServiceConnectionsSettings model) {
            // The model passed in becomes the DataContext directly, with no check for null.
            this.InitializeComponent();
            this.DataContext = model;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceConnectionsSettingsUserControl"/> class.
        /// </summary>
        public ServiceConnectionsSettingsUserControl() {
            // The parameterless constructor leaves DataContext to be inherited or set from XAML.
            this.InitializeComponent();
        }
    }
}
