/*
 * Backs the settings page for pipe-crossing tables. It edits the settings object's heading, active
 * table style and non-crossing-label flag, and keeps local working lists of crossing table styles
 * and crossing label expressions. The lists are loaded from the global style collection and the
 * application's expression list at construction. The add, edit, copy and remove commands change
 * only these local lists, and SaveStyleData writes them back to the style collection and the
 * drawing's expression collection. The UI binds to ListItem snapshots rebuilt from the local lists
 * whenever TriggerChanged names them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

using RaldaTia.Localization;
using RaldaTia.Modules;

using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;

using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Styles;
using LorroRen.Interfaces.Labels;

using BelteRix;
using CysaVia;

using PipeNetworkTools.UI.Views;


namespace PipeNetworkTools.UI.ViewModels
{
    
    /// <summary>
    /// A viewmodel for the CrossingTable settings
    /// </summary>
    public class VmSettingsCrossingPipeTable : VmPNPTContainerBase
    {
        #region -  P R I V A T E   F I E L D S  -

        /// <summary>
        /// Names currently highlighted in the two list boxes. They drive the button-enable
        /// properties and tell the commands which style or expression to act on.
        /// </summary>
        string _currentSelectedTableStyleInListBox;
        string _currentSelectedExpressionInListBox;

        /// <summary>
        /// Each command is created on the first get of its property and cached here, so every later
        /// binding receives the same RelayCommand instance.
        /// </summary>
        ICommand _addStyle;
        ICommand _editStyle;
        ICommand _removeStyle;
        ICommand _copyStyle;
        ICommand _addExpression;
        ICommand _editExpression;
        ICommand _removeExpression;
        ICommand _copyExpression;

        /// <summary>
        /// Working copy of the crossing table styles. Edits collect here and reach
        /// StylesCollections only when SaveStyleData runs.
        /// </summary>
        ObservableCollection<ITableStyle> _crossingTableStyles = new ObservableCollection<ITableStyle>();
        /// <summary>
        /// Working copy of the crossing label expressions. It is also handed to the table style
        /// editor so that columns can reference these expressions.
        /// </summary>
        ObservableCollection<IExpression> _crossingLabelExpressions = new ObservableCollection<IExpression>();
        string _selectedTableStyle = "Standard";

        #endregion

        /// <summary>
        /// The table heading for the CrossingTable
        /// </summary>
        public string TableHeading
        {
            // When Settings is not a SettingsCrossingPipeTable, or is null, the getter yields an
            // empty heading; the setter casts directly and so requires the right settings type.
            get => (Settings as Settings.SettingsCrossingPipeTable)?.TableHeading ?? "";
            set
            {
                ((Settings.SettingsCrossingPipeTable)Settings).TableHeading = value;
                OnPropertyChanged(nameof(TableHeading));
            }
        }

        /// <summary>
        /// The selected Tablestyle string value
        /// </summary>
        public string SelectedTableStyleValue
        {
            // Reads the same SelectedTableStyleName as SelectedTableStyle and falls back to
            // "Standard" when there is no crossing settings object or the name is null.
            get => (Settings as Settings.SettingsCrossingPipeTable)?.SelectedTableStyleName ?? "Standard";
            set
            {
                // The direct cast requires Settings to be a SettingsCrossingPipeTable. The name is
                // stored both as the selected name and as TableStyle so that the two stay equal.
                var sett = ((Settings.SettingsCrossingPipeTable)Settings);
                sett.SelectedTableStyleName = value;
                sett.TableStyle = value;
                OnPropertyChanged(nameof(SelectedTableStyleValue));
            }
        }

        /// <summary>
        /// Indicates whether labels for non-crossing pipes should be shown in the table
        /// </summary>
        public bool ShowNonCrossingLabels
        {
            // Defaults to false when no crossing settings object is attached.
            get => (Settings as Settings.SettingsCrossingPipeTable)?.ShowNonCrossingLabelsInTable ?? false;
            set
            {
                ((Settings.SettingsCrossingPipeTable)Settings).ShowNonCrossingLabelsInTable = value;
                OnPropertyChanged(nameof(ShowNonCrossingLabels));
            }
        }

        /// <summary>
        /// Indicates whether to convert Tablestyles from old to new format
        /// </summary>
        public bool ConvertTableStyles { get; set; }

        /// <summary>
        /// The selected Style string value of the tablestyle listbox
        /// </summary>
        public string SelectedStyleInListBox
        {
            get => _currentSelectedTableStyleInListBox;
            set
            {
                // Returning early on an unchanged value avoids raising change notifications for
                // the selection and both button states when nothing changed.
                if (_currentSelectedTableStyleInListBox == value) return;
                _currentSelectedTableStyleInListBox = value;
                OnPropertyChanged(nameof(SelectedStyleInListBox));
                // The Edit and Remove buttons depend on whether a style is highlighted, so their
                // bindings are refreshed with every selection change.
                TriggerChanged(nameof(EnableEditStyleButton));
                TriggerChanged(nameof(EnableRemoveButton));
            }
        }

        /// <summary>
        /// The selected Expression string value of the Expression ListBox
        /// </summary>
        public string SelectedExpressionInListBox
        {
            get => _currentSelectedExpressionInListBox;
            set
            {
                // Same pattern as the style selection: notify only on a real change, then refresh
                // both expression button states.
                if (_currentSelectedExpressionInListBox == value) return;
                _currentSelectedExpressionInListBox = value;
                OnPropertyChanged(nameof(SelectedExpressionInListBox));
                TriggerChanged(nameof(EnableEditExpressionButton));
                TriggerChanged(nameof(EnableRemoveExpressionButton));
            }
        }

        /// <summary>
        /// Active table style used by the commands. Unlike SelectedTableStyleValue, the setter
        /// tolerates a missing or wrongly typed Settings and then only raises the notification.
        /// </summary>
        public string SelectedTableStyle
        {
            get => (Settings as Settings.SettingsCrossingPipeTable)?.SelectedTableStyleName ?? "Standard";
            set
            {
                var sett = Settings as Settings.SettingsCrossingPipeTable;
                if (sett != null)
                {
                    sett.SelectedTableStyleName = value;
                    sett.TableStyle = value;
                }
                OnPropertyChanged(nameof(SelectedTableStyle));
            }
        }

        /// <summary>
        /// Edit is possible whenever any name is highlighted in the list box; null and empty both
        /// count as nothing selected.
        /// </summary>
        public bool EnableEditStyleButton => string.IsNullOrEmpty(SelectedStyleInListBox) == false;
        public bool EnableEditExpressionButton => string.IsNullOrEmpty(SelectedExpressionInListBox) == false;
        /// <summary>
        /// Needs at least two styles, so the last remaining style can never be removed. Each read
        /// of CrossingTableStyles builds a fresh snapshot just to take its Count.
        /// </summary>
        public bool EnableRemoveButton => CrossingTableStyles.Count > 1 && string.IsNullOrEmpty(SelectedStyleInListBox) == false;
        /// <summary>
        /// An expression may be removed only while no column text of any working table style
        /// contains "&lt;[" followed by its name. For example, with "Depth" selected, a column text
        /// "&lt;[Depth]&gt;" keeps the button disabled.
        /// </summary>
        public bool EnableRemoveExpressionButton => CrossingLabelExpressions.Count > 0 && string.IsNullOrEmpty(SelectedExpressionInListBox) == false
                                                                                       && !_crossingTableStyles.Any(x => x.Columns.Any(y => y.ColumnText.Contains("<[" + _currentSelectedExpressionInListBox)));

        /// <summary>
        /// The MainView ListBox's observable collection of Crossing tablestyles for the UI
        /// </summary>
        public ObservableCollection<ListItem> CrossingTableStyles
        {
            // Each get returns a new collection of ListItems carrying only the style names. The UI
            // therefore picks up changes only when TriggerChanged(nameof(CrossingTableStyles))
            // makes it read the property again.
            get
            {
                var items = new ObservableCollection<ListItem>();
                // If the backing list is null, it is rebuilt from the global crossing table style
                // collection before the snapshot is taken.
                if (_crossingTableStyles == null)
                {
                    _crossingTableStyles = new ObservableCollection<ITableStyle>();
                    foreach (ICollectible collectible in StylesCollections.CrossingTableStylesCollection)
                    {
                        var tableStyle = (ITableStyle)collectible;
                        _crossingTableStyles.Add(tableStyle);
                    }
                }
                // The snapshot keeps the order of the working list, so newly added or copied
                // styles appear last.
                foreach (var item in _crossingTableStyles)
                {
                    items.Add(new ListItem(item.Name, "", ""));
                }
                return items;
            }
        }

        /// <summary>
        /// The MainView ListBox's observable collection of Crossing table expressions for the UI
        /// </summary>
        public ObservableCollection<ListItem> CrossingLabelExpressions
        {
            get
            {
                // Built the same way as CrossingTableStyles: one name-only ListItem per working
                // expression, rebuilt from the application's crossing label expressions if the
                // list is null.
                var items = new ObservableCollection<ListItem>();
                if (_crossingLabelExpressions == null)
                {
                    _crossingLabelExpressions = new ObservableCollection<IExpression>();
                    foreach (var expression in Globals.Application.GetExpressionsForLabel("Melmevex_PipeCrossingLabelExpressions"))
                    {
                        _crossingLabelExpressions.Add(expression);
                    }
                }
                foreach (var item in _crossingLabelExpressions)
                {
                    items.Add(new ListItem(item.Name, "", ""));
                }
                return items;
            }
        }
        
        /// <summary>
        /// Parameterless construction leaves Settings unset, so the settings-backed properties
        /// return their defaults until Settings is assigned.
        /// </summary>
        public VmSettingsCrossingPipeTable()
        {
            // Every entry of the global collection is cast to ITableStyle, so an entry of any
            // other type throws here.
            foreach (ICollectible collectible in StylesCollections.CrossingTableStylesCollection)
            {
                var tableStyle = (ITableStyle)collectible;
                _crossingTableStyles.Add(tableStyle);
            }
            // Loads the expressions the application holds under the crossing label expression key
            // into the working list.
            foreach (var expression in Globals.Application.GetExpressionsForLabel("Melmevex_PipeCrossingLabelExpressions"))
            {
                _crossingLabelExpressions.Add(expression);
            }

            // With at least one style loaded, the first style's name is recorded in the field.
            if (_crossingTableStyles.Count > 0)
            {
                _selectedTableStyle = _crossingTableStyles[0].Name;
            }
        }

        /// <summary>
        /// Takes the settings object to edit and fills both working lists the same way as the
        /// parameterless constructor.
        /// </summary>
        public VmSettingsCrossingPipeTable(Settings.SettingsCrossingPipeTable settings)
        {
            // Settings is assigned first so that the settings-backed properties already read from
            // this object.
            Settings = settings;

            if (settings != null && string.IsNullOrEmpty(settings.SelectedTableStyleName) == false)
            {
                _selectedTableStyle = settings.SelectedTableStyleName;
            }

            // The loading order is styles first, then expressions; the two lists are independent.
            foreach (ICollectible collectible in StylesCollections.CrossingTableStylesCollection)
            {
                var tableStyle = (ITableStyle)collectible;
                _crossingTableStyles.Add(tableStyle);
            }
            foreach (var expression in Globals.Application.GetExpressionsForLabel("Melmevex_PipeCrossingLabelExpressions"))
            {
                _crossingLabelExpressions.Add(expression);
            }

        }

        /// <summary>
        /// Commits the working lists. The global style collection is emptied and refilled in the
        /// working list's order, and its Contains check keeps a style out if it is already present.
        /// Expressions whose ID already exists in the drawing's collection are updated in place,
        /// and all others are added.
        /// </summary>
        public override void SaveStyleData()
        {
            StylesCollections.CrossingTableStylesCollection.Clear();
            // The foreach casts each element to the concrete TableStyle, so a working entry of
            // another ITableStyle type would throw InvalidCastException.
            foreach (TableStyle tableStyle in _crossingTableStyles)
            {
                if (!StylesCollections.CrossingTableStylesCollection.Contains(tableStyle))
                {
                    StylesCollections.CrossingTableStylesCollection.Add(tableStyle);
                }
            }

            // This loop only updates or adds. An expression removed from the working list is not
            // touched in the drawing's collection by this method.
            foreach (var expression in _crossingLabelExpressions)
            {
                if (Globals.Drawing.ExpressionsCollection.Contains(expression.ID))
                {
                    Globals.Drawing.ExpressionsCollection.Update(expression);
                }
                else
                {
                    Globals.Drawing.ExpressionsCollection.Add(expression);
                }
            }
        }



        #region -   C O M M A N D   P R O P E R T I E S   -
        public ICommand AddStyle
        {
            get
            {
                // The command parameter must be the owner Window. It parents the modal editor
                // through its native handle; a null parameter makes the command do nothing.
                return _addStyle ?? (_addStyle = new RelayCommand(
                           x =>
                           {
                               if (x == null) return;
                               Window ownerWindow = (Window)x;
                               ITableStyle tableStyle = new TableStyle();
                               // A fresh TableStyle is opened in the editor together with the
                               // working expressions, so new columns can reference expressions
                               // added but not yet saved.
                               var viewModel = new VmTableStyleEditor(tableStyle, _crossingLabelExpressions);
                               viewModel.IsSecondaryDlg = true;
                               var dlg = new Dlg_Container(new UcTableStyleEditor(viewModel));
                               // The style is accepted only when the dialog returns true and the
                               // editor was not cancelled; otherwise nothing in the working list
                               // changes.
                               if (Application.ShowModalWindow(new System.Windows.Interop.WindowInteropHelper(ownerWindow).Handle, dlg, true) == true && !viewModel.IsCancelled)
                               {
                                   // The active style name is captured here and written back
                                   // through SelectedTableStyle after the list refresh, so adding
                                   // a style does not change which style the settings use.
                                   string selectedStyle = SelectedTableStyle;
                                   _selectedTableStyle = null;

                                   // Copying to a temporary list, clearing and re-adding the same
                                   // items in the same order keeps the contents unchanged.
                                   // Observers of the ObservableCollection receive a reset
                                   // followed by one add per item.
                                   var temporaryList = new List<ITableStyle>();
                                   foreach (var item in _crossingTableStyles)
                                   {
                                       temporaryList.Add(item);
                                   }
                                   _crossingTableStyles.Clear();
                                   foreach (var item in temporaryList)
                                   {
                                       _crossingTableStyles.Add(item);
                                   }

                                   // The editor's own style instance is taken as the result, which
                                   // is the object that gets appended to the working list.
                                   tableStyle = viewModel._tableStyle;
                                   _crossingTableStyles.Add(tableStyle);
                                   TriggerChanged(nameof(CrossingTableStyles));
                                   SelectedStyleInListBox = tableStyle.Name;
                                   // The new style is highlighted in the list box, while the
                                   // previously active style name is restored as the settings
                                   // selection.
                                   SelectedTableStyle = selectedStyle;
                                   TriggerChanged(nameof(EnableRemoveButton));
                               }
                           }));
            }
        }
        public ICommand EditStyle
        {
            get
            {
                // Shares the add flow, but opens the highlighted style instead of a new one, and
                // on success appends nothing to the list.
                return _editStyle ?? (_editStyle = new RelayCommand(
                           x =>
                           {
                               if (x == null) return;
                               Window ownerWindow = (Window)x;

                               // FirstOrDefault yields null when no style has the highlighted
                               // name. The Edit button is enabled only while some name is
                               // highlighted.
                               var tableStyle = _crossingTableStyles.FirstOrDefault(y => y.Name == SelectedStyleInListBox);
                               var viewModel = new VmTableStyleEditor(tableStyle, _crossingLabelExpressions);
                               viewModel.IsSecondaryDlg = true;
                               var dlg = new Dlg_Container(new UcTableStyleEditor(viewModel));
                               if (Application.ShowModalWindow(new System.Windows.Interop.WindowInteropHelper(ownerWindow).Handle, dlg, true) == true && !viewModel.IsCancelled)
                               {
                                   string selectedStyle = SelectedTableStyle;
                                   _selectedTableStyle = null;

                                   var temporaryList = new List<ITableStyle>();
                                   foreach (var item in _crossingTableStyles)
                                   {
                                       temporaryList.Add(item);
                                   }
                                   _crossingTableStyles.Clear();
                                   foreach (var item in temporaryList)
                                   {
                                       _crossingTableStyles.Add(item);
                                   }

                                   tableStyle = viewModel._tableStyle;
                                   // The ListItem snapshot is rebuilt so that a name changed in
                                   // the editor shows up in the list box.
                                   TriggerChanged(nameof(CrossingTableStyles));
                                   SelectedStyleInListBox = tableStyle.Name;
                                   // The style is reselected by the name it has after editing, and
                                   // the active settings style is put back to the value captured
                                   // before the dialog.
                                   SelectedTableStyle = selectedStyle;
                               }
                           }));
            }
        }
        public ICommand RemoveStyle
        {
            get
            {
                return _removeStyle ?? (_removeStyle = new RelayCommand(
                           x =>
                           {
                               if (x == null) return;
                               Window ownerWindow = (Window)x;

                               // Nothing is removed unless the user answers Yes to the
                               // confirmation, which names the highlighted style.
                               if (UiUtility.ShowMessageBoxQuestion(UIStrings.WindowTitleDeleteStyle, string.Format(UIStrings.MessageBoxPromptDeleteStyle, SelectedStyleInListBox), "", ownerWindow) == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                               {
                                   string selectedStyle = SelectedTableStyle;
                                   _selectedTableStyle = null;

                                   var temporaryList = new List<ITableStyle>();
                                   foreach (var item in _crossingTableStyles)
                                   {
                                       // Every style whose name equals the highlighted name is
                                       // dropped, so duplicate names are all removed together.
                                       if (item.Name != SelectedStyleInListBox)
                                       {
                                           temporaryList.Add(item);
                                       }
                                   }
                                   _crossingTableStyles.Clear();
                                   foreach (var item in temporaryList)
                                   {
                                       _crossingTableStyles.Add(item);
                                   }

                                   TriggerChanged(nameof(CrossingTableStyles));
                                   // If the removed style was the active one, the first remaining
                                   // style becomes active. For example, removing active "B" from
                                   // [A, B, C] leaves [A, C] with "A" active; removing "C" instead
                                   // keeps "B" active.
                                   if (_crossingTableStyles.Count > 0 && _crossingTableStyles.All(y => y.Name != selectedStyle))
                                   {
                                       selectedStyle = _crossingTableStyles[0].Name;
                                   }
                                   SelectedTableStyle = selectedStyle;
                                   TriggerChanged(nameof(EnableRemoveButton));
                               }
                           }));
            }
        }
        public ICommand CopyStyle
        {
            get
            {
                return _copyStyle ?? (_copyStyle = new RelayCommand(
                           x =>
                           {
                               if (x == null) return;
                               // First throws if no style has the highlighted name. The copy is a
                               // clone, so editing it later does not change the source style.
                               ITableStyle tableStyle = _crossingTableStyles.First(y => y.Name == SelectedStyleInListBox).Clone() as ITableStyle;

                               // Finds the lowest copy number whose name is not contained in any
                               // existing style name. Trace for source "Pipes" with existing
                               // [Pipes, Pipes - Copy (1)]: i=0 builds "Pipes - Copy (1)" and
                               // finds no hit in "Pipes"; i=1 finds it, so the count becomes 2 and
                               // the scan restarts; the rebuilt "Pipes - Copy (2)" matches
                               // nothing, giving that name.
                               int newCopyCount = 1;
                               var testName = tableStyle.Name;
                               // Setting i to -1 below makes the loop run again from index 0 with
                               // the next count, so every candidate is checked against all names.
                               for (int i = 0; i < _crossingTableStyles.Count; i++)
                               {
                                   System.Text.RegularExpressions.Regex regEx = new System.Text.RegularExpressions.Regex(" - Copy \\([0-9*]\\)$");
                                   if (!regEx.Match(testName).Success)
                                   {
                                       testName = tableStyle.Name + " - Copy (" + newCopyCount.ToString() + ")";
                                   }
                                   else
                                   {
                                       testName = regEx.Replace(testName, " - Copy (" + newCopyCount.ToString() + ")");
                                   }
                                   // The check uses Contains rather than equality, so a candidate
                                   // also counts as taken when it is only part of a longer
                                   // existing name.
                                   if (_crossingTableStyles[i].Name.Contains(testName))
                                   {
                                       newCopyCount++;
                                       i = -1;
                                   }
                               }

                               // Unlike AddStyle, the copy is added directly, without opening the
                               // editor.
                               tableStyle.Name = testName;
                               // As in the other style commands, the active style name is captured
                               // here and restored after the working list is refreshed.
                               var selectedStyle = SelectedTableStyle;
                               _selectedTableStyle = null;

                               var temporaryList = new List<ITableStyle>();
                               foreach (var item in _crossingTableStyles)
                               {
                                   temporaryList.Add(item);
                               }
                               _crossingTableStyles.Clear();
                               foreach (var item in temporaryList)
                               {
                                   _crossingTableStyles.Add(item);
                               }

                               _crossingTableStyles.Add(tableStyle);
                               TriggerChanged(nameof(CrossingTableStyles));
                               SelectedStyleInListBox = tableStyle.Name;
                               SelectedTableStyle = selectedStyle;
                               TriggerChanged(nameof(EnableRemoveButton));
                           }));
            }
        }

        public ICommand AddExpression
        {
            get
            {
                return _addExpression ?? (_addExpression = new RelayCommand(
                           x =>
                           {
                               if (x == null) return;
                               Window ownerWindow = (Window)x;
                               // The new expression comes from the drawing's collection factory,
                               // but it is kept only in the working list until SaveStyleData adds
                               // it.
                               IExpression expression = Globals.Drawing.ExpressionsCollection.NewCollectible("") as IExpression;
                               var viewModel = new VmExpressionEditor(expression, "Melmevex_PipeCrossingLabelStyles");
                               viewModel.IsSecondaryDlg = true;
                               var dlg = new Dlg_Container(new UcExpressionEditor(viewModel), viewModel);
                               // Besides confirming the dialog, the expression must have a
                               // non-empty name; an unnamed expression is discarded.
                               if (Application.ShowModalWindow(new System.Windows.Interop.WindowInteropHelper(ownerWindow).Handle, dlg, true) == true && !viewModel.IsCancelled
                                                                                                                                                      && string.IsNullOrEmpty(expression.Name) == false)
                               {
                                   // The Remove button state is refreshed because it depends on
                                   // the expression count.
                                   _crossingLabelExpressions.Add(expression);
                                   TriggerChanged(nameof(CrossingLabelExpressions));
                                   TriggerChanged(nameof(EnableRemoveExpressionButton));
                               }
                           }));
            }
        }
        public ICommand EditExpression
        {
            get
            {
                return _editExpression ?? (_editExpression = new RelayCommand(
                           x =>
                           {
                               if (x == null) return;
                               Window ownerWindow = (Window)x;

                               var expression = _crossingLabelExpressions.Select(e => e.Name == _currentSelectedExpressionInListBox) as IExpression;
                               if (expression == null)
                               {
                                   foreach (var item in _crossingLabelExpressions)
                                   {
                                       if (item.Name == _currentSelectedExpressionInListBox)
                                       {
                                           expression = item;
                                           break;
                                       }
                                   }
                               }
                               var viewModel = new VmExpressionEditor(expression, "Melmevex_PipeCrossingLabelStyles");
                               viewModel.IsSecondaryDlg = true;
                               var dlg = new Dlg_Container(new UcExpressionEditor(viewModel), viewModel);
                               // After a confirmed edit, only the ListItem snapshot is rebuilt so
                               // that a changed name shows in the list box.
                               if (Application.ShowModalWindow(new System.Windows.Interop.WindowInteropHelper(ownerWindow).Handle, dlg, true) == true && !viewModel.IsCancelled)
                               {
                                   TriggerChanged(nameof(CrossingLabelExpressions));
                               }
                           }));
            }
        }
        public ICommand RemoveExpression
        {
            get
            {
                return _removeExpression ?? (_removeExpression = new RelayCommand(
                           x =>
                           {
                               if (x == null) return;
                               Window ownerWindow = (Window)x;

                               if (UiUtility.ShowMessageBoxQuestion(UIStrings.WindowTitleDeleteStyle, string.Format(UIStrings.MessageBoxPromptDeleteExpression, SelectedExpressionInListBox), "", ownerWindow) == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                               {
                                   // First throws if no expression carries the highlighted name;
                                   // when several share it, only the first match is removed. The
                                   // removal affects only the working list.
                                   _crossingLabelExpressions.Remove(_crossingLabelExpressions.First(y => y.Name == SelectedExpressionInListBox));

                                   TriggerChanged(nameof(CrossingLabelExpressions));
                                   TriggerChanged(nameof(EnableRemoveExpressionButton));
                               }
                           }));
            }
        }
        public ICommand CopyExpression
        {
            get
            {
                return _copyExpression ?? (_copyExpression = new RelayCommand(
                           x =>
                           {
                               if (x == null) return;
                               Window ownerWindow = (Window)x;
                               // The clone receives the copy-name search below. Its result, for
                               // example "Depth - Copy (1)", is the first name not contained in
                               // any existing expression name, found the same way as in CopyStyle.
                               IExpression expression = _crossingLabelExpressions.First(y => y.Name == SelectedExpressionInListBox).Clone() as IExpression;

                               int newCopyCount = 1;
                               var testName = expression.Name;
                               // Restarting at index 0 after each hit guarantees that the final
                               // candidate was checked against every expression name.
                               for (int i = 0; i < _crossingLabelExpressions.Count; i++)
                               {
                                   System.Text.RegularExpressions.Regex regEx = new System.Text.RegularExpressions.Regex(" - Copy \\([0-9*]\\)$");
                                   if (!regEx.Match(testName).Success)
                                   {
                                       testName = expression.Name + " - Copy (" + newCopyCount.ToString() + ")";
                                   }
                                   else
                                   {
                                       testName = regEx.Replace(testName, " - Copy (" + newCopyCount.ToString() + ")");
                                   }
                                   if (_crossingLabelExpressions[i].Name.Contains(testName))
                                   {
                                       newCopyCount++;
                                       i = -1;
                                   }
                               }

                               expression.Name = testName;
                               // The renamed clone is opened in the editor, so the user can change
                               // it before it is kept.
                               var viewModel = new VmExpressionEditor("Melmevex_PipeCrossingLabelStyles");
                               viewModel.Expression = expression;
                               viewModel.IsSecondaryDlg = true;
                               var dlg = new Dlg_Container(new UcExpressionEditor(viewModel), viewModel);
                               // The copy is added only when the dialog is confirmed, not
                               // cancelled, and the name is still non-empty; otherwise the clone
                               // is dropped.
                               if (Application.ShowModalWindow(new System.Windows.Interop.WindowInteropHelper(ownerWindow).Handle, dlg, true) == true && !viewModel.IsCancelled
                                                                                                                                                      && string.IsNullOrEmpty(expression.Name) == false)
                               {
                                   _crossingLabelExpressions.Add(expression);
                                   TriggerChanged(nameof(CrossingLabelExpressions));
                                   TriggerChanged(nameof(EnableRemoveExpressionButton));
                                   // The new copy is highlighted, which also refreshes the edit
                                   // and remove button states through the property setter.
                                   SelectedExpressionInListBox = expression.Name;
                               }
                           }));
            }
        }
        #endregion
    }
}
