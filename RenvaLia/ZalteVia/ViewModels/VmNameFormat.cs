/*
 * Edits a naming pattern for service connections. The pattern is a format text built by inserting
 * chosen property-field tokens, plus a counter with a padding style, start and step. The insert
 * command takes the TextBox itself as its parameter and puts the selected field's second item at
 * the caret. GetPadding turns the chosen counter style into a composite format string. ToModel
 * saves format, style, start and step into a new SettingsServiceConnectionNameFormat.
 */
using PipeNetworkTools.Graphics;

using ZalteVia.ViewModels.Settings;

using MELMEVEX_AppCoreResources.Core;
using System;

using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using SCSettings;

namespace ZalteVia.ViewModels
{
    public class VmNameFormat : BaseViewModel
    {
        private Tuple<string, string> _selectedField;
        private string _format;
        private string _numberFormat;
        private int _startingNumber;
        private int _increment;

        private string _header;

        /// <summary>
        /// Set by the constructor; nothing in this class reads it.
        /// </summary>
        public VmServiceConnectionsSetting Parent { get; set; }


        public ObservableCollection<Tuple<string, string>> PropertyFields { get; set; }

        public Tuple<string, string> SelectedField
        {
            get => _selectedField;
            set => this.SetProperty(ref this._selectedField, value);
        }

        public string Format
        {
            get => _format;
            set => this.SetProperty(ref this._format, value);
        }

        /// <summary>
        /// A new collection is built on each read. Its entries must match the case labels in
        /// GetPadding character for character, trailing space included, or the choice falls to the
        /// default.
        /// </summary>
        public ObservableCollection<string> CounterList
        {
            get
            {
                var list = new ObservableCollection<string>
                {
                    "1, 2, 3... ",
                    "01, 02, 03... ",
                    "001, 002, 003... ",
                    "0001, 0002, 0003... ",
                    "00001, 00002, 00003... "
                };

                return list;
            }
        }

        public string NumberFormat
        {
            get => _numberFormat;
            set => this.SetProperty(ref this._numberFormat, value);
        }

        public int StartingNumber
        {
            get => _startingNumber;
            set => this.SetProperty(ref this._startingNumber, value);
        }

        public int Increment
        {
            get => _increment;
            set => this.SetProperty(ref this._increment, value);
        }

        public string Header
        {
            get => _header;
            set => this.SetProperty(ref _header, value);
        }

        public VmNameFormat(VmServiceConnectionsSetting parent,
                            string header, 
                            IEnumerable<Tuple<string, string>> propertyFields,
                            string format, 
                            string numberFormat, 
                            int startingNum, 
                            int increment)
            :base(Icons.Name)
        {
            this.Parent = parent;
            // Fields are written directly, so no change notifications fire during construction;
            // Increment goes through its property, but nothing has subscribed yet.
            this._header = header;

            this.PropertyFields = new ObservableCollection<Tuple<string, string>>(propertyFields);
            // The first field is preselected; with no fields, SelectedField starts as null.
            this._selectedField = PropertyFields.FirstOrDefault();

            this._format = format;
            this._numberFormat = numberFormat;
            this._startingNumber = startingNum;
            this.Increment = increment;
        }

        public ICommand CommandInsert =>
            this._commandInsert ?? new RelayCommand(x =>
            {
                this.OnCommandInsert(x);
            });

        public void OnCommandInsert(object x)
        {
            // Only a parameter whose exact type is TextBox is used; a subclass of TextBox or any
            // other value is ignored.
            if (x == null || x.GetType() != typeof(TextBox)) return;
            var editText = (TextBox)x;

            var insertText = this.SelectedField.Item2;

            // The token is inserted into the box's current text at the caret, not into Format, and
            // the result replaces Format. For example, text "SC-" with the caret at 3 and Item2
            // "[A]" gives "SC-[A]".
            this.Format = editText.Text.Insert(editText.SelectionStart, insertText);
        }

        /// <summary>
        /// "001, 002, 003... " yields "{0:000}", so string.Format with 7 gives "007"; an unset or
        /// unknown style falls back to the unpadded "{0:0}".
        /// </summary>
        public string GetPadding()
        {
            switch (this.NumberFormat)
            {
                case "1, 2, 3... ":
                    return "{0:0}";

                case "01, 02, 03... ":
                    return "{0:00}";
                
                case "001, 002, 003... ":
                    return "{0:000}";

                case "0001, 0002, 0003... ":
                    return "{0:0000}";

                case "00001, 00002, 00003... ":
                    return "{0:00000}";

                default:
                    return "{0:0}";
            }
        }

        public System.Windows.Input.ICommand _commandInsert;

        public override SettingsSCBase ToModel()
        {
            // Header, PropertyFields and SelectedField are not part of the saved model.
            return new SettingsServiceConnectionNameFormat
            {
                NameFormat = Format,
                NumberFormat = NumberFormat,
                StartingNumber = StartingNumber,
                Increment = Increment,
            };
        }
    }
}
