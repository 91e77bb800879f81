namespace ZalteVia.Views {
	/// <summary>
	/// Interaction logic for PipeUserControl.xaml.
	/// </summary>
	public partial class PipeUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="PipeUserControl"/> class.
        /// </summary>
        public PipeUserControl() {
			// This loads the XAML content of the pipe panel.
			this.InitializeComponent();
		}
	}
}
