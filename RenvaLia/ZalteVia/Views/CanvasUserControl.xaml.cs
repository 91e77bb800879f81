namespace ZalteVia.Views {
	/// <summary>
	/// Interaction logic for CanvasUserControl.xaml.
	/// </summary>
	public partial class CanvasUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="CanvasUserControl"/> class.
        /// </summary>
        public CanvasUserControl() {
			// This loads the XAML-defined content of the preview canvas.
			this.InitializeComponent();
		}
	}
}
