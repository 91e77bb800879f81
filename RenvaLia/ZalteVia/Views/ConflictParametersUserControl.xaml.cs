namespace ZalteVia.Views {
	/// <summary>
	/// Interaction logic for ConflictParametersUserControl.xaml.
	/// </summary>
	public partial class ConflictParametersUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConflictParametersUserControl"/> class.
        /// </summary>
        public ConflictParametersUserControl() {
			// This loads the XAML-defined content of the conflict parameters panel.
			this.InitializeComponent();
		}
	}
}
