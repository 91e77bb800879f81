namespace ZalteVia.Views {
	/// <summary>
	/// Interaction logic for TemplateSlopeUserControl.xaml.
	/// </summary>
	public partial class TemplateSlopeUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateSlopeUserControl"/> class.
        /// </summary>
        public TemplateSlopeUserControl() {
			// This loads the XAML content of the slope template panel.
			this.InitializeComponent();
		}
	}
}
