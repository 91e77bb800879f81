namespace ZalteVia.Views {
	/// <summary>
	/// Interaction logic for TemplateTypeSelectUserControl.xaml.
	/// </summary>
	public partial class TemplateTypeSelectUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateTypeSelectUserControl"/> class.
        /// </summary>
        public TemplateTypeSelectUserControl() {
			// This loads the XAML content of the type selection template panel.
			this.InitializeComponent();
		}
	}
}
