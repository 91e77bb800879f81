/*
 * Restricts the view's text boxes to whole digits. Each typed chunk and each pasted string must be
 * one or more characters from 0 to 9, and pastes without string data are cancelled.
 */
using PipeNetworkTools.UI.ViewModels;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace PipeNetworkTools.UI.Views
{
	/// <summary>
	/// Interaction logic for ucRenameParts.xaml
	/// </summary>
	public partial class UcRenameParts : UserControl
	{
        public UcRenameParts()
		{
			InitializeComponent();

		}

		// Regular expression validation to only numbers in text box
		private static readonly Regex _regex = new Regex("^[0-9]+$"); // 0-9 only

        private static bool IsNumberOnly(string text)
        {
            return _regex.IsMatch(text);
        }
        /// <summary>
        /// Only the newly typed text is checked, not the resulting box content; marking the event
        /// handled drops that text.
        /// </summary>
        private void PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsNumberOnly(e.Text);
        }

        private void TextBoxPasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!IsNumberOnly(text)) e.CancelCommand();
            }
            else e.CancelCommand();
        }
    }
}
