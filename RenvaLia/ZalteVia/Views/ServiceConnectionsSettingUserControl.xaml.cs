namespace ZalteVia.Views {
    /// <summary>
    /// Interaction logic for ServiceConnectionsSettingUserControl.xaml
    /// </summary>
    public partial class ServiceConnectionsSettingUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceConnectionsSettingUserControl"/> class.
        /// </summary>
        public ServiceConnectionsSettingUserControl() {
            // This loads the XAML content of a single settings entry.
            InitializeComponent();
        }
   }
}
