namespace ZalteVia.Views {
    /// <summary>
    /// Interaction logic for EnumListItemUserControl.xaml
    /// </summary>
    public partial class EnumListItemUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumListItemUserControl"/> class.
        /// </summary>
        public EnumListItemUserControl() {
            // This loads the XAML content of one enum list item.
            this.InitializeComponent();
        }
    }
}
