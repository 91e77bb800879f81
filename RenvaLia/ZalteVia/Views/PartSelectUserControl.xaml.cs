namespace ZalteVia.Views {
	/// <summary>
	/// Interaction logic for PartSelectUserControl.xaml.
	/// </summary>
	public partial class PartSelectUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="PartSelectUserControl"/> class.
        /// </summary>
        public PartSelectUserControl() {
			// This loads the XAML content of the part selection panel.
			this.InitializeComponent();
		}
	}
}
