/*
 * Edits values bound to the supplied view model while filtering typed and pasted text, so that
 * only short numeric values get in.
 */
#region
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PipeNetworkTools.UI.ViewModels;
using UserControl = System.Windows.Controls.UserControl;
#endregion

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcPaletteStandardMinimumPipeSlopes.xaml
    /// </summary>
    public partial class UcPaletteStandardMinimumPipeSlopes : UserControl
    {
        private static readonly Regex _regex = new Regex(@"^[0-9](\.[0-9])?$");

        public UcPaletteStandardMinimumPipeSlopes()
        {
            InitializeComponent();
        }

        public UcPaletteStandardMinimumPipeSlopes(VmPaletteStandardMinimumPipeSlopes vm)
        {
            InitializeComponent();
            DataContext = vm;
        }
        private static bool IsNumberOnly(string text)
        {
            return _regex.IsMatch(text);
        }
        private void PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each keystroke is checked alone, and a typed "." is let through so decimal values can be typed.
            e.Handled = !IsNumberOnly(e.Text) && e.Text != ".";
        }
        /// <summary>
        /// Pasted text is checked as a whole against the pattern: a paste of "0.5" passes, while
        /// "10" or "abc" is cancelled, and data that is not text is never pasted.
        /// </summary>
        private void TextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = (string)e.DataObject.GetData(typeof(string))!;
                if (!IsNumberOnly(text)) e.CancelCommand();
            }
            else
                e.CancelCommand();
        }
    }
}
