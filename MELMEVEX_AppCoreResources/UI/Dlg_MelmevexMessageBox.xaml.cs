/*
 * Builds a message box at run time: one button per requested result, each recording its result and
 * closing the dialog.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MELMEVEX_AppCoreResources.Localization;
using static MELMEVEX_AppCoreResources.Core.MelmevexMessageBox;

namespace MELMEVEX_AppCoreResources.UI
{
    /// <summary>
    /// A message box with one button per given result; closing it without a button gives the cancel result.
    /// </summary>
    public partial class Dlg_MelmevexMessageBox : Window
    {
        public Dlg_MelmevexMessageBox(MelmevexMessageBoxImages image, string title, string message, string content,
            IEnumerable<MelmevexMessageBoxResults> buttons, MelmevexMessageBoxResults defaultResult, MelmevexMessageBoxResults cancelResult)
        {
            InitializeComponent();
            Title = title;
            MessageText.Text = message;
            ContentText.Text = content;
            // Starting with the cancel result makes closing the window without a button report
            // cancel.
            Result = cancelResult;
            foreach (MelmevexMessageBoxResults result in buttons)
            {
                // OK is shown with the localized label, No as the literal text, and any other
                // result as its enum name.
                string caption = result == MelmevexMessageBoxResults.OK ? Translation.Label_Ok : result == MelmevexMessageBoxResults.No ? "No" : result.ToString();
                // IsDefault lets Enter press this button and IsCancel lets Esc press it.
                var button = new Button { Content = caption, MinWidth = 80, Margin = new Thickness(4, 0, 0, 0), IsDefault = result == defaultResult, IsCancel = result == cancelResult };
                // Each button keeps its own loop result; setting DialogResult closes the window
                // when it is shown as a dialog.
                button.Click += (sender, e) => { Result = result; DialogResult = true; };
                ButtonPanel.Children.Add(button);
            }
        }

        public MelmevexMessageBoxResults Result { get; private set; }
    }
}
