/*
 * Edits a label's text by inserting property codes into it and by adjusting the chosen property's
 * modifiers. It holds a list of properties and an optional list of expressions; the Properties
 * list joins the names from both. Selecting a name resolves it to a property, converting an
 * expression with AsProperty when needed. Modifiers is rebuilt from the selected property on each
 * read, so selection changes raise a change for it to refresh bindings. InsertProperty edits
 * LabelText around the cursor and selection that the view reports through
 * CursorLocationInPreviewBox and SelectedText. UpdateModifiers selects a property from one of its
 * codes and lets that property read its values from the code.
 */
using PipeNetworkTools.Graphics;
using PipeNetworkTools.UI.Views;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using RaldaTia.Modules;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using LorroRen.Interfaces.Labels;

namespace PipeNetworkTools.UI.ViewModels
{


    public class VmLabelTextEditor : VmPNPTContainerBase
    {
        /// <summary>
        /// Replaced by the constructor's list, so with that constructor the list must be non-null;
        /// the parameterless constructor leaves it empty.
        /// </summary>
        private IList<IProperty> _properties = new List<IProperty>();
        /// <summary>
        /// Stays empty unless the constructor is given a non-null list.
        /// </summary>
        private IList<IExpression> _expressions = new List<IExpression>();
        private string _labelText = "";
        private string _selectedText = "";
        private IProperty _selectedProperty;
        /// <summary>
        /// Index in LabelText where InsertProperty writes; when there is a selection it is expected
        /// to be the start of SelectedText.
        /// </summary>
        private int _cursorLocationInPreviewBox;
        private ObservableCollection<VmModifierValue> _modifiers = new ObservableCollection<VmModifierValue>();
        private ICommand _insertProperty;



        public string SelectedText
        {
            get
            {
                return _selectedText;
            }
            set
            {
                if (_selectedText != value)
                {
                    _selectedText = value;
                    OnPropertyChanged("SelectedText");
                }
            }
        }
        public int CursorLocationInPreviewBox
        {
            get
            {
                return _cursorLocationInPreviewBox;
            }
            set
            {
                if (_cursorLocationInPreviewBox != value)
                {
                    _cursorLocationInPreviewBox = value;
                    OnPropertyChanged("CursorLocationInPreviewBox");
                }
            }
        }
        public string LabelText
        {
            get
            {
                return _labelText;
            }
            set
            {
                if (_labelText != value)
                {
                    _labelText = value;
                    OnPropertyChanged("LabelText");
                }
            }
        }
        /// <summary>
        /// Built anew on each read. Expression names come first, then property names not already
        /// listed: expressions [A, B] and properties [B, C] give [A, B, C].
        /// </summary>
        public List<string> Properties
        {
            get
            {
                List<string> list = new List<string>();
                
                foreach (var item in _expressions)
                {
                    list.Add(item.Name);
                }
                foreach (var item in _properties)
                {
                    if (!list.Contains(item.Name)) { list.Add(item.Name); }
                }
                return list;
            }
        }
        public IProperty SelectedProperty
        {
            get
            {
                return _selectedProperty;
            }
        }

        public string SelectedPropertyName
        {
            get
            {
                // With nothing selected, the first property's name is shown, though
                // _selectedProperty stays null.
                if (_selectedProperty != null) { return _selectedProperty.Name; }
                else if (_properties.Count > 0) { return _properties[0].Name; }
                else return "";

            }
            set
            {
                if (_selectedProperty == null || _selectedProperty.Name != value)
                {
                    // Properties are searched before expressions, so a property wins over an
                    // expression of the same name. A name found in neither list leaves the
                    // selection unchanged, yet both change notices are still raised.
                    if (_properties.Any(x => x.Name == value))
                    {
                        _selectedProperty = _properties.FirstOrDefault(x => x.Name == value);
                    }
                    else if (_expressions.Any(x => x.Name == value))
                    {
                        _selectedProperty = _expressions.FirstOrDefault(x => x.Name == value).AsProperty();
                    }
                    OnPropertyChanged("SelectedPropertyName");
                    TriggerChanged("Modifiers");
                }
            }
        }

        public ObservableCollection<VmModifierValue> Modifiers
        {

            get
            {
                // A fresh collection is built on every read, and each entry points at the property
                // selected at that moment, so value edits write into that property's Modifiers.
                // Passing the field by ref does not tie an entry to later selections, because the
                // constructor stores the reference it holds at that time.
                ObservableCollection<VmModifierValue> modifiers = new ObservableCollection<VmModifierValue>();
                if (_selectedProperty != null && _selectedProperty.Modifiers != null)
                {
                    foreach (var i in _selectedProperty.Modifiers)
                    {
                        modifiers.Add(new VmModifierValue(i, ref _selectedProperty));
                    }

                }
                return modifiers;

            }

            set
            {
                if (_modifiers != value)
                {
                    _modifiers = value;

                    OnPropertyChanged("Modifiers");
                }
            }
        }

        public VmLabelTextEditor()
        {
            SetDefaults();
        }
        public VmLabelTextEditor(IList<IProperty> properties, IList<IExpression> expressions = null)
        {
            SetDefaults();
            _properties = properties;
            // Preselects the first property, matching what SelectedPropertyName shows.
            if (_properties.Count > 0) { _selectedProperty = _properties[0]; }
            if (expressions != null) { _expressions = expressions; }
            TriggerChanged("SelectedPropertyName");
        }

        public void SetDefaults()
        {
            this.ButtonApplyText = Translation.Label_Apply;
            this.ButtonCancelText = Translation.Label_Cancel;
            this.HelpVisibility = false;
            // Apply is always enabled here, unlike in the style editor, which ties it to the style
            // name.
            this.ButtonApplyIsEnabled = true;
            this.ButtonCancelIsEnabled = true;
            this.ButtonNextIsEnabled = false;
            this.ButtonPreviousIsEnabled = false;
            this.HideButtonPrevious = true;
            this.HideButtonNext = true;
            this.WindowHeight = 400;
            this.WindowWidth = 600;
            this.WindowMinWidth = 600;
            this.WindowMinHeight = 400;
            this.WindowTitle = Globals.AppData.AppName + " | " + RaldaTia.Localization.UIStrings.WindowTitleCrossingTableStyleTextEditor;
            this.CommandName = RaldaTia.Localization.UIStrings.WindowTitleCrossingTableStyleTextEditor;
            this.WindowIconPath = Ui.AppLogo;
            this.CommandIconPath = Icons.Style_TableEdit;
            this.IsSecondaryDlg = true;
        }

        public void UpdateModifiers(string propertyCode)
        {
            // Takes the text from index 2 up to the first '(' as the name, so "XYDepth(1)" gives
            // "Depth". The code must have a '(' after its first two characters.
            var propertyName = propertyCode.Substring(2, propertyCode.IndexOf('(') - 2);

            // Only _properties is searched, not the expressions, and a match is needed because
            // UpdateValues is then called on the result.
            _selectedProperty = _properties.FirstOrDefault(x => x.Name == propertyName);
            TriggerChanged("SelectedProperty");
            OnPropertyChanged("SelectedPropertyName");
            TriggerChanged("SelectedPropertyName");
            // The property parses its own values from the code; Modifiers is refreshed only after
            // that, so the new values are shown.
            _selectedProperty.UpdateValues(propertyCode);
            TriggerChanged("Modifiers");
        }

        public ICommand InsertProperty
        {
            get
            {
                return _insertProperty ?? (_insertProperty = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        // Any exception is caught and dropped. A cursor past the end of the text,
                        // for example, fails in Substring before LabelText is set, so nothing
                        // changes.
                        try
                        {
                            var i = _cursorLocationInPreviewBox;
                            var curTextBox = x as System.Windows.Controls.TextBox;
                            // Null text is set to "" directly in the field, without a change
                            // notice.
                            if (string.IsNullOrEmpty(_labelText))
                            {
                                _labelText = "";
                            }

                            // With a selection, the selected characters are replaced: "Pipe XX
                            // end" with cursor 5, selection "XX" and Code "[D]" gives "Pipe [D]
                            // end".
                            if (this.SelectedText.Length > 0)
                            {
                                string str = _labelText.Substring(0, i);
                                str += _selectedProperty.Code + _labelText.Substring(i + _selectedText.Length);
                                this.LabelText = str;

                                // Selects from the cursor for the length of the old selection, not
                                // the length of the inserted code.
                                curTextBox.Select(i, this.SelectedText.Length);
                            }
                            else
                            {
                                // Without a selection, the code is inserted at the cursor and then
                                // selected: "Pipe " with cursor 5 and Code "[D]" gives "Pipe [D]"
                                // and a selection at (5, 3).
                                string str = _labelText.Substring(0, i);
                                str += _selectedProperty.Code + _labelText.Substring(i);

                                this.LabelText = str;

                                curTextBox.Select(i, _selectedProperty.Code.Length);

                            }
                            curTextBox.Focus();

                        }
                        catch (System.Exception) { }

                    }
                    return;
                }));
            }
        }




        private ICommand _select;
        /// <summary>
        /// Apply of the dialog: the parameter is the window, closed with a true result so the
        /// caller goes on with the label text.
        /// </summary>
        public ICommand CommandSelect => _select ?? (_select = new RelayCommand(x =>
        {
            if (x != null)
            {
                ((System.Windows.Window)x).DialogResult = true;
                ((System.Windows.Window)x).Close();
            }
        }));
    }
}
