/*
 * Limits the view's text boxes to numbers. Typed input is kept only if the text it would produce
 * parses as a decimal, while a paste must be digits with an optional fractional part.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Autodesk.Civil.DatabaseServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace PipeNetworkTools.UI.Views
{
	/// <summary>
	/// Interaction logic for ucSelectPartsAlongAlignments.xaml
	/// </summary>
	public partial class UcSelectPartsAlongAlignments : UserControl
    {
		public UcSelectPartsAlongAlignments()
		{
			InitializeComponent();


		}

        // Regular expression validation to only numbers and decimal point in text box
        private static readonly Regex _regex = new Regex("^[0-9]+(\\.[0-9]+)?$");
        

        /// <summary>
        /// Accepts "12" and "12.5" but rejects ".5", "12." and "-3".
        /// </summary>
        private static bool IsNumberOnly(string text)
        {
            return _regex.IsMatch(text);
        }

        private bool IsDecimalFormat(string input)
        {
            return decimal.TryParse(input, out _);
        }

        private void PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var text = sender as TextBox;
            // The typed text is inserted at the caret without removing any selection. In a culture
            // using "." as decimal point, typing "." after "12" gives "12.", which parses, so the
            // point is allowed, while "12a" is blocked.
            var potentialResult = text.Text.Insert(text.SelectionStart, e.Text);
            e.Handled = !IsDecimalFormat(potentialResult);
        }

        private void TextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string text = (string)e.DataObject.GetData(typeof(string));
                if (!IsNumberOnly(text)) e.CancelCommand();
            }
            else e.CancelCommand();
        }
    }
}
