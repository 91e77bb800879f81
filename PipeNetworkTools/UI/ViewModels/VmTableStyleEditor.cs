/*
 * Backs the crossing table style editor dialog around one ITableStyle, which the constructor takes
 * or creates. Sorting lives in one signed column number on the style, and SortByColumn, SortOrder
 * and SortOrderIndex each rewrite that number while _sortOrder and _previousSortColumn keep the
 * parts that a zero or a sign would lose. The column commands take the UcTableStyleEditor control
 * as their parameter and update both the Columns list and the grid. Select then rebuilds the
 * style's columns from that list. The parameterless constructor leaves _tableStyle null, so every
 * setter here needs the style constructor first.
 */
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using System;
using System.Linq;
using System.Windows;

using RaldaTia.Localization;
using RaldaTia.Modules;
using System.Windows.Input;
using LorroRen.Interfaces.Labels;
using System.Collections.Generic;
using LorroRen.Interfaces.Styles;
using BelteRix;
using PipeNetworkTools.UI.Views;
using System.Windows.Controls;

namespace PipeNetworkTools.UI.ViewModels
{
    /// <summary>
    /// Edits one crossing table style: scalar properties write straight into _tableStyle, while
    /// columns are edited as copies and written back only on Select.
    /// </summary>
    public class VmTableStyleEditor : VmPNPTContainerBase
    {
        /// <summary>
        /// Target of every scalar edit; the setters dereference it without a null check, while the
        /// getters fall back to empty or false values.
        /// </summary>
        public ITableStyle _tableStyle;
        /// <summary>
        /// A plain List raises no change events of its own, so the column commands raise "Columns"
        /// themselves after each change.
        /// </summary>
        public List<VmTableStyleColumn> Columns { get; } = new List<VmTableStyleColumn>();
        /// <summary>
        /// Set only by Cancel; Select leaves it false and sets DialogResult instead.
        /// </summary>
        public bool IsCancelled { get; set; }
        /// <summary>
        /// Built by the style constructor over the same Properties and Expressions lists that the
        /// style holds.
        /// </summary>
        public VmLabelTextEditor vmLabelTextEditor { get; set; }

        /// <summary>
        /// Starts at -1 for no row; the change notice fires only when the value differs.
        /// </summary>
        public int SelectedRow
        {
            get { return _selectedRow; }
            set
            {
                if (_selectedRow != value)
                {
                    _selectedRow = value;
                    OnPropertyChanged("SelectedRow");
                }
            }
        }
        /// <summary>
        /// Starts at -1 and is set back to -1 after a removal, so Remove and Automatic do nothing
        /// until a column is picked again.
        /// </summary>
        public int SelectedColumn
        {
            get { return _selectedColumn; }
            set
            {
                if (_selectedColumn != value)
                {
                    _selectedColumn = value;
                    OnPropertyChanged("SelectedColumn");
                }
            }
        }
        public string Name
        {
            // Without a style, each text getter here returns an empty string instead of null.
            get { if(_tableStyle !=null) { return _tableStyle.Name; } return ""; }
            set
            {
                if (_tableStyle.Name != value)
                {
                    _tableStyle.Name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        public string Description 
        { 
            get { if(_tableStyle != null) {return _tableStyle.Description; } return ""; }
            set
            {
                if (_tableStyle.Description != value)
                {
                    _tableStyle.Description = value;
                    OnPropertyChanged("Description");
                }
            }
        }
        public string SelectedTableStyleValue
        {
            get { if (_tableStyle != null) { return _tableStyle.AcadTableStyleName; } return ""; }
            set
            {
                if (_tableStyle.AcadTableStyleName!= value)
                {
                    _tableStyle.AcadTableStyleName = value;
                    OnPropertyChanged("SelectedTableStyleValue");
                }
            }
        }
        public string SelectedTableLayerValue
        {
            get { if (_tableStyle != null) { return _tableStyle.AcadTableLayerName; } return ""; }
            set
            {
                if (_tableStyle.AcadTableLayerName != value)
                {
                    _tableStyle.AcadTableLayerName = value;
                    OnPropertyChanged("SelectedTableLayerValue");
                }
            }
        }
        /// <summary>
        /// A new list is built on each read; SortOrder compares against these same ListStrings
        /// values, so the combo items must come from here.
        /// </summary>
        public List<string> SortValues
        {
            get
            {
                return new List<string>()
                {
                    ListStrings.SortOrderAscending,
                    ListStrings.SortOrderDescending, 
                }; 
            }
        }
        public bool SortByColumn
        {
            // Column number 0 means no sorting; its sign gives the order, for example -2 sorts
            // column 2 descending.
            get { return _tableStyle != null && _tableStyle.SortDataByColumnNumber != 0; }
            set
            {
                if (!value)
                {
                    // The last column number is kept so that turning sorting back on restores it;
                    // the first enable falls back to column 1.
                    _previousSortColumn = _tableStyle.SortDataByColumnNumber;
                    _tableStyle.SortDataByColumnNumber = 0;
                }
                else
                {
                    _tableStyle.SortDataByColumnNumber = _previousSortColumn;
                }
                OnPropertyChanged("SortByColumn");
                // The sort number changes here, so the index and order bindings are refreshed as
                // well; _sortOrder itself is left as it was.
                OnPropertyChanged("SortOrderIndex");
                OnPropertyChanged("SortOrder");
            }
        }
        /// <summary>
        /// The default is ascending; the style constructor resets it from the sign of the stored
        /// column number.
        /// </summary>
        private string _sortOrder = ListStrings.SortOrderAscending;
        public string SortOrder
        {
            get { return _sortOrder; }
            set
            {
                if (value != _sortOrder)
                {
                    _sortOrder = value;
                    // A stored 0 stays 0 under either sign, so choosing an order while sorting is
                    // off leaves sorting off.
                    if (_sortOrder == ListStrings.SortOrderDescending)
                    {
                        // Only the sign changes, so column 3 becomes -3 for descending and 3 for
                        // ascending.
                        _tableStyle.SortDataByColumnNumber = -Math.Abs(_tableStyle.SortDataByColumnNumber);
                    }
                    else
                    {
                        _tableStyle.SortDataByColumnNumber = Math.Abs(_tableStyle.SortDataByColumnNumber);
                    }
                    OnPropertyChanged("SortOrder");
                }
            }
        }
        public int SortOrderIndex
        {
            // The index is the absolute column number; without a style it reads as column 1.
            get { if (_tableStyle != null) { return Math.Abs(_tableStyle.SortDataByColumnNumber); } return 1; }
            set
            {
                // The check compares the signed stored value with the unsigned index, so it can
                // rewrite the same column with its sign set again.
                if (_tableStyle.SortDataByColumnNumber != value)
                {
                    // The sign comes from the current order, for example index 4 under descending
                    // stores -4.
                    if (_sortOrder == ListStrings.SortOrderDescending)
                    {
                        _tableStyle.SortDataByColumnNumber = -Math.Abs(value);
                    }
                    else
                    {
                        _tableStyle.SortDataByColumnNumber = Math.Abs(value);
                    }
                    OnPropertyChanged("SortOrderIndex");
                }
            }
        }
        public bool WrapText
        {
            get { return _tableStyle != null && _tableStyle.WrapTextInColumns; }
            set
            {
                if (_tableStyle.WrapTextInColumns != value)
                {
                    _tableStyle.WrapTextInColumns = value;
                    OnPropertyChanged("WrapText");
                }
            }
        }
        public string HeaderText 
        { 
            get { if(_tableStyle != null) { return _tableStyle.TableHeader; } return ""; }
            set
            {
                if (_tableStyle.TableHeader != value)
                {
                    _tableStyle.TableHeader = value;
                    OnPropertyChanged("HeaderText");
                }
            }
        }
        public IList<IProperty> Properties
        {
            // Both list properties hand out the style's own lists, so edits through them change
            // the style directly, and they throw when no style is set.
            get { return _tableStyle.Properties; }
        }
        public IList<IExpression> Expressions
        {
            get { return _tableStyle.Expressions; }
        }
        private int _selectedRow = -1;
        private int _selectedColumn = -1;
        /// <summary>
        /// Holds the signed number from the last disable, for example -2, so that re-enabling
        /// restores column 2 descending and not just column 2.
        /// </summary>
        private int _previousSortColumn = 1;
        public VmTableStyleEditor()
        {
            SetDefaults();
        }
        public VmTableStyleEditor(ITableStyle style, IList<IExpression> expressions = null)
        {
            // Runs before the style is assigned; SetDefaults touches only window and button state,
            // never _tableStyle.
            SetDefaults();
            // A null style becomes a new TableStyle, so the properties below always have a target
            // after this constructor.
            _tableStyle = style;
            if (_tableStyle == null)
            {
                _tableStyle = new TableStyle();
            }
            // Example: a stored -2 starts the dialog in descending order, while 0 or 3 start it in
            // ascending order.
            _sortOrder = _tableStyle.SortDataByColumnNumber < 0 ? ListStrings.SortOrderDescending : ListStrings.SortOrderAscending;
            // Passed-in expressions replace the style's own; null keeps the existing ones.
            _tableStyle.Expressions = expressions ?? _tableStyle.Expressions;
            // Gets the same expression list that was just stored on the style, so both edit one
            // list.
            vmLabelTextEditor = new VmLabelTextEditor(_tableStyle.Properties, expressions ?? _tableStyle.Expressions);
            Columns.Clear();
            // One column view model is built per style column, in the style's list order.
            foreach(ITableStyleColumn column in _tableStyle.Columns)
            {
                Columns.Add(new VmTableStyleColumn(column));
            }

        }

        public void SetDefaults()
        {
            // Fixes the buttons to Apply and Cancel with Next and Previous hidden, and sizes the
            // window at 600 by 400, which is also its minimum size.
            ButtonApplyText = Translation.Label_Apply;
            ButtonCancelText = Translation.Label_Cancel;
            HelpVisibility = false;
            ButtonApplyIsEnabled = true;
            ButtonCancelIsEnabled = true;
            ButtonNextIsEnabled = false;
            ButtonPreviousIsEnabled = false;
            HideButtonPrevious = true;
            HideButtonNext = true;
            WindowHeight = 400;
            WindowWidth = 600;
            WindowMinWidth = 600;
            WindowMinHeight = 400;
            WindowTitle = Globals.AppData.AppName + " | " + UIStrings.WindowTitleCrossingTableStyleEditor;
            CommandName = UIStrings.WindowTitleCrossingTableStyleEditor;
            WindowIconPath = Graphics.Ui.AppLogo;
            CommandIconPath = Graphics.Icons.Style_TableEdit;
            IsSecondaryDlg = true;
        }

        public void UpdateDataTable(DataGrid dataGrid)
        {

        }
        private void UpdateTableStyle()
        {
            // Columns are rebuilt from the view models, so column edits only reach the style when
            // Select runs this.
            _tableStyle.Columns.Clear();
            // Each new column is built in list order from the view model's order, width, text,
            // header and invalid text; any other column data is not carried over.
            foreach (VmTableStyleColumn column in Columns)
            {
                ITableStyleColumn textColumn = new TableStyleColumn(column.ColumnOrder, column.ColumnWidth, column.ColumnText, column.HeaderText, column.InvalidText);
                _tableStyle.Columns.Add(textColumn);
            }
        }

        private ICommand _cancel;
        public ICommand CommandCancel
        {
            get
            {
                return _cancel ?? (_cancel = new RelayCommand(x =>
                {
                    // The command parameter must be the dialog Window; a null parameter does
                    // nothing.
                    if (x != null)
                    {
                        // Cancel closes without calling UpdateTableStyle, so column edits are
                        // dropped, but scalar edits already sit in _tableStyle.
                        this.IsCancelled = true;
                        Window window = (Window)x;
                        window.Close();
                    }
                }));
            }
        }

        private ICommand _select;
        public ICommand CommandSelect
        {
            get
            {
                return _select ?? (_select = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        UpdateTableStyle();

                        Window window = (Window)x;
                        // Setting DialogResult to true tells the caller that the style was
                        // accepted, after the columns have been written back.
                        window.DialogResult = true;
                        window.Close();
                    }
                }));
            }
        }


        private ICommand _addColumn;
        public ICommand AddColumn
        {
            get
            {
                return _addColumn ?? (_addColumn = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        // Here the parameter must be the UcTableStyleEditor control, not the
                        // window.
                        UcTableStyleEditor ucTableStyleEditor = (UcTableStyleEditor)x;
                        VmTableStyleColumn column = new VmTableStyleColumn();
                        // The new column's order follows the highest existing order; 0 for the first
                        // column.
                        column.ColumnOrder = Columns.Count == 0 ? 0 : Columns.Max(c => c.ColumnOrder) + 1;
                        // Eighteen spaces give the header a starting width in the grid.
                        column.HeaderText = new string(' ', 18);
                        column.InvalidText = "N/A";
                        // Example: with orders 0, 2 and 5 the new column gets 6, so gaps left by
                        // removals remain.
                        Columns.Add(column);

                        // The control gets the column directly as well as the list, so the grid
                        // and Columns stay in step.
                        ucTableStyleEditor.AddColumn(column);
                        OnPropertyChanged("Columns");
                    }
                }));
            }
        }
        private ICommand _removeColumn;
        public ICommand RemoveColumn
        {
            get
            {
                return _removeColumn ?? (_removeColumn = new RelayCommand(x =>
                {
                    // SelectedColumn counts from 1 in the grid, hence the minus one below; -1 or 0
                    // means nothing is selected.
                    if (x != null && SelectedColumn > 0)
                    {
                        UcTableStyleEditor ucTableStyleEditor = (UcTableStyleEditor)x;

                        // The grid is cleared and refilled from Columns so it stays in step after
                        // the removal; ColumnOrder values are not renumbered.
                        ucTableStyleEditor.RemoveColumns();

                        // Example: SelectedColumn 2 removes Columns[1], the second column.
                        Columns.RemoveAt(SelectedColumn - 1);
                        foreach (VmTableStyleColumn column in Columns)
                        {
                            ucTableStyleEditor.AddColumn(column);
                        }

                        OnPropertyChanged("Columns");
                        SelectedColumn = -1;
                    }
                }));
            }
        }

        private ICommand _setAutomatic;
        public ICommand SetAutomatic
        {
            get
            {
                return _setAutomatic ?? (_setAutomatic = new RelayCommand(x =>
                {
                    // Example: SelectedColumn 3 targets Columns[2]; nothing happens without the
                    // control parameter or a selection.
                    if (x != null && SelectedColumn > 0)
                    {
                        // A width of 0 marks the column as automatic width.
                        Columns[SelectedColumn - 1].ColumnWidth = 0;
                        TriggerChanged("Columns");
                        OnPropertyChanged("Columns");
                    }
                }));
            }
        }
    }
}
