/*
 * Handles a click in the label preview text box. It finds the bracketed modifier around the caret,
 * one that opens with '<' then '[' and closes with ']' then '>'. It selects that modifier and
 * passes its text to the VmLabelTextEditor in DataContext.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using MELMEVEX_AppCoreResources.Core;
using PipeNetworkTools.UI.ViewModels;
using FenviLia;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcLabelTextEditor.xaml
    /// </summary>
    public partial class UcLabelTextEditor : UserControl
    {
        public UcLabelTextEditor()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The selection is cleared first, so a click outside any modifier leaves SelectedText
        /// empty.
        /// </summary>
        private void PreviewBox_LeftClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                TextBox previewBox = sender as TextBox;
                VmLabelTextEditor vm = this.DataContext as VmLabelTextEditor;

                vm.SelectedText = "";
                vm.CursorLocationInPreviewBox = previewBox.CaretIndex;
                // A caret at index 2 or less leaves no room before it for a '<' and '[' pair, so
                // the search is skipped.
                if (vm.CursorLocationInPreviewBox > 2)
                {
                    char[] preArray = previewBox.Text.Substring(0, vm.CursorLocationInPreviewBox).ToCharArray();

                    bool bracketEncountered = false;
                    bool modifierFound = false;
                    int startLocationOfModifier = -1;
                    bool rightBracketFound = false;
                    // The scan runs backward from the character just before the caret. For
                    // "<[Name]>" with the caret at 3, it sees 'N', then '[', then '<', and sets
                    // the start to 0. A '>' seen first means the caret sits after a closed
                    // modifier.
                    for (int i = preArray.Length - 1; i >= 0; i--)
                    {
                        if (preArray[i] == '>') rightBracketFound = true;
                        if (preArray[i] == ']' && rightBracketFound) break;
                        if (preArray[i] == '[') bracketEncountered = true;
                        if (preArray[i] == '<' && bracketEncountered)
                        {
                            modifierFound = true;
                            startLocationOfModifier = i;
                            break;
                        }
                    }

                    // Any '>' between the opening '<' and the caret rules out a match, even when
                    // no ']' came before it.
                    if (!rightBracketFound && modifierFound)
                    {
                        //now find the ending
                        char[] postArray = previewBox.Text.Substring(vm.CursorLocationInPreviewBox).ToCharArray();
                        bool closingBracketFound = false;
                        int locationOfEndingBrakcet = -1;
                        for (int i = 0; i < postArray.Length; i++)
                        {
                            if (postArray[i] == ']') closingBracketFound = true;
                            if (postArray[i] == '>' && closingBracketFound)
                            {
                                // The end is the caret plus the offset of the first '>' after a
                                // ']', plus CoreConstants.ONE. In the example, the forward text is
                                // "ame]>", '>' sits at offset 4, and the end is 3 + 4 +
                                // CoreConstants.ONE.
                                locationOfEndingBrakcet = vm.CursorLocationInPreviewBox + i + CoreConstants.ONE;
                                break;
                            }
                        }
                        // If no ']' followed by '>' comes after the caret, the end stays -1.
                        // Select then gets a negative length and throws, and the catch below
                        // handles it.
                        previewBox.Select(startLocationOfModifier, locationOfEndingBrakcet - startLocationOfModifier);
                        vm.SelectedText = previewBox.SelectedText;
                        vm.UpdateModifiers(previewBox.SelectedText);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a DataContext that is not a VmLabelTextEditor, is
                // written to the console and swallowed. Any values set before the failure stay in
                // place.
                Console.WriteLine(ex);
            }
        }
    }
}
