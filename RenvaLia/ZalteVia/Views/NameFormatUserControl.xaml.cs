/*
 * Filters what can be entered in this control's text boxes, so that typed or pasted text must pass
 * IsNumberOnly.
 */
namespace ZalteVia.Views {
    using SCSettings.Extensions;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for NameFormatUserControl.xaml
    /// </summary>
    public partial class NameFormatUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="NameFormatUserControl"/> class.
        /// </summary>
        public NameFormatUserControl() {
            InitializeComponent();
        }
        private void PreviewTextInput(object sender, TextCompositionEventArgs e) {
            // Setting Handled to true stops the typed characters from being inserted.
            e.Handled = !e.Text.IsNumberOnly();
        }

        private void TextBoxPasting(object sender, DataObjectPastingEventArgs e) {
            // A paste that carries no string data is cancelled, as is a string that fails the
            // check; returning without cancelling lets the paste go ahead.
            if (e.DataObject.GetDataPresent(typeof(string))) {
                if (((string)e.DataObject.GetData(typeof(string))).IsNumberOnly()) return;
                else e.CancelCommand();
            } else e.CancelCommand();
        }
    }
}
