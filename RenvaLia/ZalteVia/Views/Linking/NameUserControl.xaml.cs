namespace ZalteVia.Views.Linking {
    /// <summary>
    /// Interaction logic for NameUserControl.xaml.
    /// </summary>
    public partial class NameUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="NameUserControl"/> class.
        /// </summary>
        public NameUserControl() {
            // This loads the XAML content of the linking name panel.
            this.InitializeComponent();
        }
    }
}
