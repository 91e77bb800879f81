namespace ZalteVia.Views {
	/// <summary>
	/// Interaction logic for StructureUserControl.xaml.
	/// </summary>
	public partial class StructureUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="StructureUserControl"/> class.
        /// </summary>
        public StructureUserControl() {
			// This loads the XAML content of the structure panel.
			this.InitializeComponent();
		}
	}
}
