namespace ZalteVia.Views {
	/// <summary>
	/// Interaction logic for TemplateElevationUserControl.xaml.
	/// </summary>
	public partial class TemplateElevationUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateElevationUserControl"/> class.
        /// </summary>
        public TemplateElevationUserControl() {
			// This loads the XAML content of the elevation template panel.
			this.InitializeComponent();
		}
	}
}
