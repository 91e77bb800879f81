namespace ZalteVia.Views.RuleSets {
    /// <summary>
    /// Interaction logic for RuleSetUserControl.xaml.
    /// </summary>
    public partial class RuleSetUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleSetUserControl"/> class.
        /// </summary>
        public RuleSetUserControl() {
            // This loads the XAML content of the rule set panel.
            InitializeComponent();
        }
    }
}
