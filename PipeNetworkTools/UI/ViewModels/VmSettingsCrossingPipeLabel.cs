/*
 * Lets the user edit the settings for pipe-crossing labels and manage the crossing label styles
 * and expressions those labels use. Each constructor copies the shared style collection and the
 * application's expressions into private lists and reads the four role style names (plan, profile,
 * conflict, proximity) from a SettingsCrossingPipeLabel held in the base class's Settings. Most
 * option properties read and write that settings object directly. The commands change only the
 * private lists, opening AutoCAD-parented modal editors for most of them, and then raise change
 * notifications so bound lists refresh. SaveStyleData must run to push the lists back into the
 * shared collections and copy the role names and dimension options into the settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using FlexLicense;
using PipeNetworkTools.UI.Views;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using CysaVia;
using RaldaTia.Localization;
using RaldaTia.Modules;
using Settings;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Styles;
using BelteRix;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Text.RegularExpressions;
using System.Windows.Input;
using LorroRen.Interfaces.Labels;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmSettingsCrossingPipeLabel : VmPNPTContainerBase
    {
        #region Private fields

        /// <summary>
        /// Local working copy of the crossing label styles. Commands add, rename and remove entries
        /// here, and the shared collection only changes when SaveStyleData runs.
        /// </summary>
        private List<ICrossingLabelStyle> _crossingLabelStyles = new List<ICrossingLabelStyle>();
        /// <summary>
        /// Local working copy of the label expressions. AddExpression and CopyExpression add to it,
        /// RemoveExpression takes from it, and SaveStyleData writes it back to the drawing by ID.
        /// </summary>
        private ObservableCollection<IExpression> _crossingLabelExpressions = new ObservableCollection<IExpression>();
        /// <summary>
        /// Name of the style highlighted in the list box. This is separate from the four role
        /// selections below and drives which buttons are enabled.
        /// </summary>
        private string _currentSelectedLabelStyleInListBox;
        /// <summary>
        /// Name of the expression highlighted in the expression list box.
        /// </summary>
        private string _currentSelectedExpressionInListBox;

        /// <summary>
        /// Style names for the four label roles, matched by ICrossingLabelStyle.Name. Their setters
        /// ignore null or empty values, so a selection can't be blanked from the UI.
        /// </summary>
        private string _selectedPlanStyle;
        private string _selectedProfileStyle;
        private string _selectedProximityStyle;
        private string _selectedConflictStyle;
        /// <summary>
        /// The three profile-dimension options live only here while editing. They are copied into
        /// the settings only by SaveStyleData.
        /// </summary>
        private string _separationDimStyleName;
        private bool _separationDim;
        private bool _adjustSeparationDim;

        private ICommand _addStyle;
        private ICommand _editStyle;
        private ICommand _removeStyle;
        private ICommand _copyStyle;
        private ICommand _addExpression;
        private ICommand _editExpression;
        private ICommand _removeExpression;
        private ICommand _copyExpression;

        #endregion

        #region Properties

        /// <summary>
        /// Reads true when Settings is not a SettingsCrossingPipeLabel. Reads false when
        /// AddUncountedCrossings has no value.
        /// </summary>
        public bool AddLabelToUncounted
        {
            get
            {
                if (Settings is SettingsCrossingPipeLabel settings) return settings.AddUncountedCrossings.GetValueOrDefault(false);
                return true;
            }
            set
            {
                (Settings as SettingsCrossingPipeLabel).AddUncountedCrossings = value;
                OnPropertyChanged(nameof(AddLabelToUncounted));
            }
        }

        /// <summary>
        /// When there is no crossing-label settings object, this falls back to the number of
        /// crossing labels found through AppData. For example, five labels give 5, and none gives
        /// 0.
        /// </summary>
        public int StartingNumber
        {
            get
            {
                if (Settings is SettingsCrossingPipeLabel settings) return settings.NextLabelNumber;
                else if (PipeCrossingLabels.GetAllCrossingLabels(AppData, true).Count > 0) return PipeCrossingLabels.GetAllCrossingLabels(AppData, true).Count;
                return 0;
            }
            // Notifies only on a real change. The cast assumes Settings is a
            // SettingsCrossingPipeLabel.
            set
            {
                var settings = (Settings as SettingsCrossingPipeLabel);
                if (settings.NextLabelNumber != value)
                {
                    settings.NextLabelNumber = value;
                    OnPropertyChanged(nameof(StartingNumber));
                }
            }
        }

        /// <summary>
        /// Same fallback as StartingNumber, but for the next number used when renumbering.
        /// </summary>
        public int StartingRenumber
        {
            get
            {
                if (Settings is SettingsCrossingPipeLabel settings) return settings.NextRenumberLabelNumber;
                else if (PipeCrossingLabels.GetAllCrossingLabels(AppData, true).Count > 0) return PipeCrossingLabels.GetAllCrossingLabels(AppData, true).Count;
                return 0;
            }
            set
            {
                var settings = (Settings as SettingsCrossingPipeLabel);
                if (settings.NextRenumberLabelNumber != value)
                {
                    settings.NextRenumberLabelNumber = value;
                    OnPropertyChanged(nameof(StartingRenumber));
                }
            }
        }

        public bool AttemptConvertToStyle
        {
            // Defaults to true when no crossing-label settings object is present.
            get => (Settings as SettingsCrossingPipeLabel)?.AttemptConvertToStyle ?? true;
            set
            {
                var settings = (Settings as SettingsCrossingPipeLabel);
                if (settings.AttemptConvertToStyle != value)
                {
                    settings.AttemptConvertToStyle = value;
                    OnPropertyChanged(nameof(AddLabelToUncounted));
                }
            }
        }

        public bool PerformConflictCheck
        {
            // Defaults to false without a settings object. The setter casts without a null check.
            get => (Settings as SettingsCrossingPipeLabel)?.ConflictCheck ?? false;
            set
            {
                (Settings as SettingsCrossingPipeLabel).ConflictCheck = value;
                OnPropertyChanged(nameof(PerformConflictCheck));
            }
        }

        public bool ChangeConflictStyle
        {
            get => (Settings as SettingsCrossingPipeLabel)?.ConflictChangeStyle ?? false;
            // Unlike the setters above, this one does nothing without a settings object, not even
            // notifying.
            set
            {
                var settings = (Settings as SettingsCrossingPipeLabel);
                if (settings != null)
                {
                    settings.ConflictChangeStyle = value;
                    OnPropertyChanged(nameof(ChangeConflictStyle));
                }
            }
        }

        public string SelectedConflictStyle
        {
            get => _selectedConflictStyle;
            // Only the field changes here. The conflict style reaches the settings in
            // SaveStyleData, while the proximity, plan and profile setters also write through at
            // once.
            set
            {
                if (!string.IsNullOrEmpty(value) && _selectedConflictStyle != value)
                {
                    _selectedConflictStyle = value;
                    OnPropertyChanged(nameof(SelectedConflictStyle));
                }
            }
        }

        public double ProximityCheckDistance
        {
            // Defaults to 0.0 without a settings object.
            get => (Settings as SettingsCrossingPipeLabel)?.ProximityCheckDistance ?? 0.0;
            set
            {
                var settings = (Settings as SettingsCrossingPipeLabel);
                if (settings != null)
                {
                    settings.ProximityCheckDistance = value;
                    OnPropertyChanged(nameof(ProximityCheckDistance));
                }
            }
        }

        public bool ProximityCheck
        {
            get => (Settings as SettingsCrossingPipeLabel)?.ProximityCheck ?? false;
            set
            {
                var settings = (Settings as SettingsCrossingPipeLabel);
                if (settings != null)
                {
                    settings.ProximityCheck = value;
                    OnPropertyChanged(nameof(ProximityCheck));
                }
            }
        }

        public bool ChangeProximityStyle
        {
            get => (Settings as SettingsCrossingPipeLabel)?.ProximityChangeStyle ?? false;
            set
            {
                var settings = (Settings as SettingsCrossingPipeLabel);
                if (settings != null)
                {
                    settings.ProximityChangeStyle = value;
                    OnPropertyChanged(nameof(ChangeProximityStyle));
                }
            }
        }

        public string SelectedProximityStyle
        {
            get => _selectedProximityStyle;
            set
            {
                if (!string.IsNullOrEmpty(value) && _selectedProximityStyle != value)
                {
                    _selectedProximityStyle = value;
                    (Settings as SettingsCrossingPipeLabel).ProximityStyleName = value;
                    OnPropertyChanged(nameof(SelectedProximityStyle));
                }
            }
        }

        public double EndPointTolerance
        {
            // Defaults to 0.05 without a settings object. The setter notifies even when there is
            // nothing to store the value in.
            get => (Settings as SettingsCrossingPipeLabel)?.EndPointTolerance ?? 0.05;
            set
            {
                var settings = (Settings as SettingsCrossingPipeLabel);
                if (settings != null)
                {
                    settings.EndPointTolerance = value;
                }
                OnPropertyChanged(nameof(EndPointTolerance));
            }
        }

        public string SelectedStyleInListBox
        {
            get => _currentSelectedLabelStyleInListBox;
            // A change of highlight re-evaluates the edit and remove button states, which both
            // depend on this name.
            set
            {
                if (_currentSelectedLabelStyleInListBox != value)
                {
                    _currentSelectedLabelStyleInListBox = value;
                    OnPropertyChanged(nameof(SelectedStyleInListBox));
                    TriggerChanged(nameof(EnableEditStyleButton));
                    TriggerChanged(nameof(EnableRemoveButton));
                }
            }
        }

        public string SelectedExpressionInListBox
        {
            get => _currentSelectedExpressionInListBox;
            // A change of highlight re-evaluates the edit and remove expression button states.
            set
            {
                if (_currentSelectedExpressionInListBox != value)
                {
                    _currentSelectedExpressionInListBox = value;
                    OnPropertyChanged(nameof(SelectedExpressionInListBox));
                    TriggerChanged(nameof(EnableEditExpressionButton));
                    TriggerChanged(nameof(EnableRemoveExpressionButton));
                }
            }
        }

        public string SelectedPlanStyle
        {
            get => _selectedPlanStyle;
            // Writes through to LabelStyleName immediately, as well as again in SaveStyleData.
            set
            {
                if (!string.IsNullOrEmpty(value) && _selectedPlanStyle != value)
                {
                    _selectedPlanStyle = value;
                    (Settings as SettingsCrossingPipeLabel).LabelStyleName = value;
                    OnPropertyChanged(nameof(SelectedPlanStyle));
                }
            }
        }

        public string SelectedProfileStyle
        {
            get => _selectedProfileStyle;
            // Writes through to LabelProfileStyleName immediately.
            set
            {
                if (!string.IsNullOrEmpty(value) && _selectedProfileStyle != value)
                {
                    _selectedProfileStyle = value;
                    (Settings as SettingsCrossingPipeLabel).LabelProfileStyleName = value;
                    OnPropertyChanged(nameof(SelectedProfileStyle));
                }
            }
        }

        public bool DimensionProfileSeparation
        {
            get => _separationDim;
            // Local only. It becomes AddDimInProfile in SaveStyleData.
            set
            {
                if (_separationDim != value)
                {
                    _separationDim = value;
                    OnPropertyChanged(nameof(DimensionProfileSeparation));
                }
            }
        }

        public bool AdjustDimensionProfileSeparation
        {
            get => _adjustSeparationDim;
            // Notifies on every set, even when the value is the same. It becomes
            // AdjustDimForVertScale on save.
            set
            {
                _adjustSeparationDim = value;
                OnPropertyChanged(nameof(AdjustDimensionProfileSeparation));
            }
        }

        public string DimensionProfileSeparationStyle
        {
            get => _separationDimStyleName;
            // Local only. It becomes ProfileDimStyle on save.
            set
            {
                if (_separationDimStyleName != value)
                {
                    _separationDimStyleName = value;
                    OnPropertyChanged(nameof(DimensionProfileSeparationStyle));
                }
            }
        }

        #endregion

        #region Getter only properties

        /// <summary>
        /// Editing needs only a non-empty highlighted name. The name is not checked against the
        /// list.
        /// </summary>
        public bool EnableEditStyleButton => !string.IsNullOrEmpty(SelectedStyleInListBox);
        public bool EnableEditExpressionButton => !string.IsNullOrEmpty(SelectedExpressionInListBox);
        public bool EnableRemoveButton
        {
            // A style that is in use for any of the four roles can't be removed. For example, with
            // plan style "A", highlighting "A" gives false. The single & evaluates both sides, so
            // CrossingLabelStyles is rebuilt on every read.
            get
            {
                bool result = CrossingLabelStyles.Count > 0 & !string.IsNullOrEmpty(SelectedStyleInListBox);
                if (result)
                {
                    result = !(SelectedStyleInListBox == SelectedPlanStyle || SelectedStyleInListBox == SelectedProfileStyle || SelectedStyleInListBox == SelectedConflictStyle || SelectedStyleInListBox == SelectedProximityStyle);
                }
                return result;
            }
        }
        public bool EnableRemoveExpressionButton
        {
            // An expression is blocked from removal when any style's LabelContent contains "<["
            // followed by its name. This is a prefix test, so highlighting "Dia" is also blocked
            // by a style that references "<[Diameter".
            get
            {
                bool result = CrossingLabelExpressions.Count > 0 & !string.IsNullOrEmpty(SelectedExpressionInListBox);
                if (result)
                {
                    result = !_crossingLabelStyles.Any(x => x.LabelContent.Contains("<[" + _currentSelectedExpressionInListBox));
                }
                return result;
            }
        }
        public ObservableCollection<ListItem> CrossingLabelStyles
        {
            // Builds a new collection of ListItem names on each read, in list order. Changes to
            // the returned collection don't affect the styles, so commands raise a change
            // notification for this property to refresh the view.
            get
            {
                var collection = new ObservableCollection<ListItem>();
                if (_crossingLabelStyles == null)
                {
                    _crossingLabelStyles = new List<ICrossingLabelStyle>();
                    foreach (ICrossingLabelStyle style in StylesCollections.CrossingLabelStylesCollection)
                    {
                        _crossingLabelStyles.Add(style);
                    }
                }
                foreach (ICrossingLabelStyle style in _crossingLabelStyles)
                {
                    collection.Add(new ListItem(style.Name));
                }
                return collection;
            }
        }

        /// <summary>
        /// Like CrossingLabelStyles, this returns a fresh name list on each read. If the backing
        /// list is null, it reloads from the application first.
        /// </summary>
        public ObservableCollection<ListItem> CrossingLabelExpressions
        {
            get
            {
                var collection = new ObservableCollection<ListItem>();
                if (_crossingLabelExpressions == null)
                {
                    _crossingLabelExpressions = new ObservableCollection<IExpression>();
                    // Expressions are loaded under the key "Melmevex_PipeCrossingLabelExpressions",
                    // while the editors below are opened with "Melmevex_PipeCrossingLabelStyles".
                    foreach (IExpression expression in Globals.Application.GetExpressionsForLabel("Melmevex_PipeCrossingLabelExpressions"))
                    {
                        _crossingLabelExpressions.Add(expression);
                    }
                }
                foreach (IExpression expression in _crossingLabelExpressions)
                {
                    collection.Add(new ListItem(expression.Name));
                }
                return collection;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Fills the lists before loading settings, so LoadSettingsData can fall back to the first
        /// style name. Settings come from the application's SettingsCollection, looked up by type.
        /// </summary>
        public VmSettingsCrossingPipeLabel()
        {
            foreach (ICrossingLabelStyle style in StylesCollections.CrossingLabelStylesCollection)
            {
                _crossingLabelStyles.Add(style);
            }
            foreach (IExpression expression in Globals.Application.GetExpressionsForLabel("Melmevex_PipeCrossingLabelExpressions"))
            {
                _crossingLabelExpressions.Add(expression);
            }
            var settings = Globals.Application.GetSettings(false, "") as SettingsCollection;
            Settings = (settings).GetSettingsByType(typeof(SettingsCrossingPipeLabel));
            LoadSettingsData();
        }

        /// <summary>
        /// Takes the settings and app data from the caller. Because LoadSettingsData runs before
        /// the lists are filled, its first-style fallbacks see an empty list and leave empty role
        /// names as they are.
        /// </summary>
        public VmSettingsCrossingPipeLabel(SettingsCrossingPipeLabel settings, FlexAppData appData)
        {
            AppData = appData;
            Settings = settings;
            LoadSettingsData();
            foreach (ICrossingLabelStyle style in StylesCollections.CrossingLabelStylesCollection)
            {
                _crossingLabelStyles.Add(style);
            }
            foreach (IExpression expression in Globals.Application.GetExpressionsForLabel("Melmevex_PipeCrossingLabelExpressions"))
            {
                _crossingLabelExpressions.Add(expression);
            }
        }

        #endregion

        #region Implemented functions

        /// <summary>
        /// Replaces the shared style collection with the local list, skipping entries already
        /// added. Expressions are upserted into the drawing by ID: existing IDs are updated and new
        /// ones are added. Finally the role names and dimension options are copied into the
        /// settings, provided it is a SettingsCrossingPipeLabel.
        /// </summary>
        public override void SaveStyleData()
        {
            StylesCollections.CrossingLabelStylesCollection.Clear();
            foreach (CrossingLabelStyle style in _crossingLabelStyles)
            {
                if (!StylesCollections.CrossingLabelStylesCollection.Contains(style))
                {
                    StylesCollections.CrossingLabelStylesCollection.Add(style);
                }
            }
            foreach (IExpression expression in _crossingLabelExpressions)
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
            var settings = (Settings as SettingsCrossingPipeLabel);
            if (settings != null)
            {
                settings.LabelStyleName = _selectedPlanStyle;
                settings.LabelProfileStyleName = _selectedProfileStyle;
                settings.ProfileDimStyle = _separationDimStyleName;
                settings.AdjustDimForVertScale = _adjustSeparationDim;
                settings.AddDimInProfile = _separationDim;
                settings.ConflictStyleName = _selectedConflictStyle;
                settings.ProximityStyleName = _selectedProximityStyle;
            }
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Does nothing unless the settings carry a non-empty LabelStyleName. In that case all four
        /// role fields and the dimension fields keep their prior values, which are null and false
        /// on a new instance.
        /// </summary>
        private void LoadSettingsData()
        {
            if (Settings is SettingsCrossingPipeLabel settings && !string.IsNullOrEmpty(settings.LabelStyleName))
            {
                _selectedPlanStyle = settings.LabelStyleName;
                if (string.IsNullOrEmpty(_selectedPlanStyle) && CrossingLabelStyles.Count > 0) _selectedPlanStyle = CrossingLabelStyles[0].Text;

                // Profile, conflict and proximity roles with no stored name fall back to the first
                // style in the list, if there is one.
                _selectedProfileStyle = settings.LabelProfileStyleName;
                if (string.IsNullOrEmpty(_selectedProfileStyle) && CrossingLabelStyles.Count > 0)
                {
                    _selectedProfileStyle = CrossingLabelStyles[0].Text;
                }
                _selectedConflictStyle = settings.ConflictStyleName;
                if (string.IsNullOrEmpty(_selectedConflictStyle) && CrossingLabelStyles.Count > 0)
                {
                    _selectedConflictStyle = CrossingLabelStyles[0].Text;
                }
                _selectedProximityStyle = settings.ProximityStyleName;
                if (string.IsNullOrEmpty(_selectedProximityStyle) && CrossingLabelStyles.Count > 0)
                {
                    _selectedProximityStyle = CrossingLabelStyles[0].Text;
                }

                // The dimension options are loaded without fallbacks.
                _separationDimStyleName = settings.ProfileDimStyle;
                _adjustSeparationDim = settings.AdjustDimForVertScale;
                _separationDim = settings.AddDimInProfile;
            }
        }

        #endregion

        #region Commands

        #region Add Style

        /// <summary>
        /// The command parameter is the owning Window. Its handle becomes the parent of the AutoCAD
        /// modal dialog, and a null parameter does nothing. The new style is kept only when the
        /// dialog returns true and the editor was not cancelled.
        /// </summary>
        public ICommand AddStyle =>
            _addStyle ?? (_addStyle = new RelayCommand(
                x =>
                {
                    if (x != null)
                    {
                        var window = (Window)x;
                        ICrossingLabelStyle newStyle = new CrossingLabelStyle();
                        var viewModel = new VmLabelStyleEditor(newStyle, _crossingLabelExpressions);
                        viewModel.IsSecondaryDlg = true;
                        var dlg = new Dlg_Container(new UcLabelStyleEditor() { DataContext = viewModel });
                        if (Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(new WindowInteropHelper(window).Handle, dlg, true) == true && !viewModel.IsCancelled)
                        {
                            // Saves the role names, then nulls the fields. The setters skip values
                            // equal to the current field, so nulling makes each restore below
                            // raise PropertyChanged after the list is rebuilt. A saved null or
                            // empty name is ignored by its setter, so that role stays null.
                            string[] restoreStyles = { SelectedPlanStyle, SelectedProfileStyle, SelectedConflictStyle, SelectedProximityStyle };

                            _selectedPlanStyle = null;
                            _selectedProfileStyle = null;
                            _selectedConflictStyle = null;
                            _selectedProximityStyle = null;

                            // Copies the list out and back in. Content and order are unchanged.
                            List<ICrossingLabelStyle> tmpListForSort = new List<ICrossingLabelStyle>();
                            foreach (ICrossingLabelStyle s in _crossingLabelStyles)
                            {
                                tmpListForSort.Add(s);
                            }
                            _crossingLabelStyles.Clear();
                            foreach (ICrossingLabelStyle s in tmpListForSort)
                            {
                                _crossingLabelStyles.Add(s);
                            }

                            // The editor's LabelStyle is appended as the new entry, at the end of
                            // the list.
                            newStyle = viewModel.LabelStyle as ICrossingLabelStyle;
                            _crossingLabelStyles.Add(newStyle);
                            TriggerChanged(nameof(CrossingLabelStyles));
                            SelectedPlanStyle = restoreStyles[0];
                            SelectedProfileStyle = restoreStyles[1];
                            SelectedConflictStyle = restoreStyles[2];
                            SelectedProximityStyle = restoreStyles[3];
                            TriggerChanged(nameof(EnableRemoveButton));
                        }
                    }
                }));

        #endregion // Add Style

        #region Edit Style

        /// <summary>
        /// Opens the editor on the first style whose name matches the highlight. The editor works
        /// on that object itself, so accepted changes are already in the list when the dialog
        /// closes.
        /// </summary>
        public ICommand EditStyle =>
            _editStyle ?? (_editStyle = new RelayCommand(
                x =>
                {
                    if (x != null)
                    {
                        var window = (Window)x;
                        var viewModel = new VmLabelStyleEditor(_crossingLabelStyles.FirstOrDefault(y => y.Name == SelectedStyleInListBox), _crossingLabelExpressions);
                        viewModel.IsSecondaryDlg = true;
                        var view = new UcLabelStyleEditor();
                        view.DataContext = viewModel;
                        // The name is captured before the dialog opens so that a rename can be
                        // detected afterwards.
                        string styleName = viewModel.LabelStyle.Name;
                        var dlg = new Dlg_Container(view);
                        if (Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(new WindowInteropHelper(window).Handle, dlg, true) == true && !viewModel.IsCancelled)
                        {
                            // Saves and nulls the role names so that the restore below
                            // re-notifies, as in AddStyle.
                            string[] restoreStyles = { SelectedPlanStyle, SelectedProfileStyle, SelectedConflictStyle, SelectedProximityStyle };

                            _selectedPlanStyle = null;
                            _selectedProfileStyle = null;
                            _selectedConflictStyle = null;
                            _selectedProximityStyle = null;

                            List<ICrossingLabelStyle> tmpListForSort = new List<ICrossingLabelStyle>();
                            foreach (ICrossingLabelStyle s in _crossingLabelStyles)
                            {
                                tmpListForSort.Add(s);
                            }
                            _crossingLabelStyles.Clear();
                            foreach (ICrossingLabelStyle s in tmpListForSort)
                            {
                                _crossingLabelStyles.Add(s);
                            }
                            TriggerChanged(nameof(CrossingLabelStyles));

                            // Roles that pointed at the old name follow a rename. For example, if
                            // "Std" is renamed "Standard" and the plan role was "Std", it is
                            // restored as "Standard".
                            if (styleName != viewModel.LabelStyle.Name)
                            {
                                if (restoreStyles[0] == styleName) restoreStyles[0] = viewModel.LabelStyle.Name;
                                if (restoreStyles[1] == styleName) restoreStyles[1] = viewModel.LabelStyle.Name;
                                if (restoreStyles[2] == styleName) restoreStyles[2] = viewModel.LabelStyle.Name;
                                if (restoreStyles[3] == styleName) restoreStyles[3] = viewModel.LabelStyle.Name;
                            }
                            OnPropertyChanged(nameof(CrossingLabelStyles));
                            SelectedPlanStyle = restoreStyles[0];
                            SelectedProfileStyle = restoreStyles[1];
                            SelectedConflictStyle = restoreStyles[2];
                            SelectedProximityStyle = restoreStyles[3];
                        }
                    }
                }));

        #endregion // Edit Style

        #region Remove Style

        /// <summary>
        /// Asks for confirmation before deleting. Only a Yes answer changes anything.
        /// </summary>
        public ICommand RemoveStyle =>
            _removeStyle ?? (_removeStyle = new RelayCommand(
                x =>
                {
                    if (x != null)
                    {
                        var window = (Window)x;
                        if (UiUtility.ShowMessageBoxQuestion(UIStrings.WindowTitleDeleteStyle, string.Format(UIStrings.MessageBoxPromptDeleteStyle, SelectedStyleInListBox), "", window) == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                        {
                            // Saves and nulls the role names as in AddStyle. The remove button is
                            // disabled for styles in a role, so the saved names normally survive
                            // the removal.
                            string[] restoreStyles = { SelectedPlanStyle, SelectedProfileStyle, SelectedConflictStyle, SelectedProximityStyle };

                            _selectedPlanStyle = null;
                            _selectedProfileStyle = null;
                            _selectedConflictStyle = null;
                            _selectedProximityStyle = null;

                            // Keeps every style whose name differs from the highlight, so all
                            // entries sharing that name are dropped.
                            List<ICrossingLabelStyle> tmpListForSort = new List<ICrossingLabelStyle>();
                            foreach (ICrossingLabelStyle s in _crossingLabelStyles)
                            {
                                if (s.Name != SelectedStyleInListBox) tmpListForSort.Add(s);
                            }
                            _crossingLabelStyles.Clear();
                            foreach (ICrossingLabelStyle s in tmpListForSort)
                            {
                                _crossingLabelStyles.Add(s);
                            }
                            TriggerChanged(nameof(CrossingLabelStyles));

                            // Clears the highlight, which also refreshes the edit and remove
                            // button states.
                            SelectedStyleInListBox = "";
                            SelectedPlanStyle = restoreStyles[0];
                            SelectedProfileStyle = restoreStyles[1];
                            SelectedConflictStyle = restoreStyles[2];
                            SelectedProximityStyle = restoreStyles[3];
                            TriggerChanged(nameof(EnableRemoveButton));
                        }
                    }
                }));

        #endregion // Remove Style

        #region Copy Style

        /// <summary>
        /// Duplicates the highlighted style without a dialog, gives the copy a unique name, appends
        /// it and highlights it.
        /// </summary>
        public ICommand CopyStyle =>
            _copyStyle ?? (_copyStyle = new RelayCommand(
                x =>
                {
                    if (x != null)
                    {
                        ICrossingLabelStyle style = _crossingLabelStyles.First(y => y.Name == SelectedStyleInListBox).Clone() as ICrossingLabelStyle;
                        // Looks for a free " - Copy (n)" suffix. It restarts the scan with a
                        // higher n whenever an existing name contains the candidate. For example,
                        // with "Pipe" and "Pipe - Copy (1)" present, copying "Pipe" yields "Pipe -
                        // Copy (2)". The regex class matches a single digit or '*', so only
                        // one-character numbers are recognized as an existing suffix.
                        int number = 1;
                        string styleName = style.Name;
                        for (int i = 0; i < _crossingLabelStyles.Count; i++)
                        {
                            Regex regEx = new Regex(@" - Copy \([0-9*]\)$");
                            // A name without the suffix gets one appended. A name that has it gets
                            // the number replaced, so copying "Pipe - Copy (1)" renumbers to "Pipe
                            // - Copy (2)" rather than nesting suffixes.
                            if (!regEx.Match(styleName).Success)
                            {
                                styleName = style.Name + " - Copy (" + number + ")";
                            }
                            else
                            {
                                styleName = regEx.Replace(styleName, " - Copy (" + number + ")");
                            }
                            if (_crossingLabelStyles[i].Name.Contains(styleName))
                            {
                                number++;
                                i = 0;
                            }
                        }
                        style.Name = styleName;

                        // Saves, nulls and later restores the role names so they re-notify after
                        // the list changes, as in the other style commands.
                        string[] restoreStyles = { SelectedPlanStyle, SelectedProfileStyle, SelectedConflictStyle, SelectedProximityStyle };

                        _selectedPlanStyle = null;
                        _selectedProfileStyle = null;
                        _selectedConflictStyle = null;
                        _selectedProximityStyle = null;

                        List<ICrossingLabelStyle> tmpListForSort = new List<ICrossingLabelStyle>();
                        foreach (ICrossingLabelStyle s in _crossingLabelStyles)
                        {
                            tmpListForSort.Add(s);
                        }
                        _crossingLabelStyles.Clear();
                        foreach (ICrossingLabelStyle s in tmpListForSort)
                        {
                            _crossingLabelStyles.Add(s);
                        }
                        _crossingLabelStyles.Add(style);
                        TriggerChanged(nameof(CrossingLabelStyles));
                        SelectedStyleInListBox = style.Name;
                        SelectedPlanStyle = restoreStyles[0];
                        SelectedProfileStyle = restoreStyles[1];
                        SelectedConflictStyle = restoreStyles[2];
                        SelectedProximityStyle = restoreStyles[3];
                        TriggerChanged(nameof(EnableRemoveButton));
                    }
                }));

        #endregion // Copy Style

        #region Add Expression

        /// <summary>
        /// Creates a blank expression through the drawing's expression collection and opens it in a
        /// modal editor. It is added to the local list only if the dialog is accepted and the
        /// expression ends up with a name.
        /// </summary>
        public ICommand AddExpression =>
            _addExpression ?? (_addExpression = new RelayCommand(
                x =>
                {
                    if (x != null)
                    {
                        var window = (Window)x;
                        IExpression newExpression = Globals.Drawing.ExpressionsCollection.NewCollectible("") as IExpression;
                        var viewModel = new VmExpressionEditor(newExpression, "Melmevex_PipeCrossingLabelStyles");
                        viewModel.IsSecondaryDlg = true;
                        var dlg = new Dlg_Container(new UcExpressionEditor(viewModel), viewModel);
                        if (Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(new WindowInteropHelper(window).Handle, dlg, true) == true && !viewModel.IsCancelled)
                        {
                            if (!string.IsNullOrEmpty(newExpression.Name))
                            {
                                // It joins the local list only. SaveStyleData later adds or
                                // updates it in the drawing by ID.
                                _crossingLabelExpressions.Add(newExpression);
                                TriggerChanged(nameof(CrossingLabelExpressions));
                                TriggerChanged(nameof(EnableRemoveExpressionButton));
                            }
                        }
                    }
                }));

        #endregion Add Expression

        #region Edit Expression

        public ICommand EditExpression =>
            _editExpression ?? (_editExpression = new RelayCommand(
                x =>
                {
                    if (x != null)
                    {
                        var window = (Window)x;
                        IExpression expression = _crossingLabelExpressions.Select(e => e.Name == _currentSelectedExpressionInListBox) as IExpression;
                        // The loop below takes the first expression whose name equals the
                        // highlighted name. If none matches, the editor receives null.
                        if (expression == null)
                        {
                            foreach (IExpression e in _crossingLabelExpressions)
                            {
                                if (e.Name == _currentSelectedExpressionInListBox)
                                {
                                    expression = e;
                                    break;
                                }
                            }
                        }
                        var viewModel = new VmExpressionEditor(expression, "Melmevex_PipeCrossingLabelStyles");
                        viewModel.IsSecondaryDlg = true;
                        var dlg = new Dlg_Container(new UcExpressionEditor(viewModel), viewModel);
                        // The editor changes the expression object in place, so an accepted dialog
                        // only needs the name list refreshed.
                        if (Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(new WindowInteropHelper(window).Handle, dlg, true) == true && !viewModel.IsCancelled)
                        {
                            TriggerChanged(nameof(CrossingLabelExpressions));
                        }
                    }
                }));

        #endregion Edit Expression

        #region Remove Expression

        /// <summary>
        /// After confirmation, removes the first expression with the highlighted name from the
        /// local list. The drawing's collection is not touched here.
        /// </summary>
        public ICommand RemoveExpression =>
            _removeExpression ?? (_removeExpression = new RelayCommand(
                x =>
                {
                    if (x != null)
                    {
                        var window = (Window)x;
                        if (UiUtility.ShowMessageBoxQuestion(UIStrings.WindowTitleDeleteStyle, string.Format(UIStrings.MessageBoxPromptDeleteExpression	, SelectedExpressionInListBox), "", window) == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                        {
                            _crossingLabelExpressions.Remove(_crossingLabelExpressions.First(y => y.Name == SelectedExpressionInListBox));
                            TriggerChanged(nameof(CrossingLabelExpressions));
                            TriggerChanged(nameof(EnableRemoveExpressionButton));
                        }
                    }
                }));

        #endregion // Remove Expression

        #region Copy Expression

        /// <summary>
        /// Clones the highlighted expression and names the clone with the same " - Copy (n)" scheme
        /// as CopyStyle. Unlike CopyStyle, the clone is opened in the editor first, and it is added
        /// and highlighted only when the dialog is accepted and the name is non-empty.
        /// </summary>
        public ICommand CopyExpression =>
            _copyExpression ?? (_copyExpression = new RelayCommand(
                x =>
                {
                    if (x != null)
                    {
                        var window = (Window)x;
                        IExpression expression = (_crossingLabelExpressions.First(y => y.Name == SelectedExpressionInListBox)).Clone() as IExpression;
                        int number = 1;
                        string expressionName = expression.Name;
                        // Same suffix search as CopyStyle. For example, with "Len" and "Len - Copy
                        // (1)" present, the clone becomes "Len - Copy (2)".
                        for (int i = 0; i < _crossingLabelExpressions.Count; i++)
                        {
                            Regex regEx = new Regex(@" - Copy \([0-9*]\)$");
                            if (!regEx.Match(expressionName).Success)
                            {
                                expressionName = expression.Name + " - Copy (" + number + ")";
                            }
                            else
                            {
                                expressionName = regEx.Replace(expressionName, " - Copy (" + number + ")");
                            }
                            if (_crossingLabelExpressions[i].Name.Contains(expressionName))
                            {
                                number++;
                                i = 0;
                            }
                        }
                        expression.Name = expressionName;
                        // The editor is built with the label key first, and the clone is assigned
                        // to it afterwards.
                        var viewModel = new VmExpressionEditor("Melmevex_PipeCrossingLabelStyles");
                        viewModel.Expression = expression;
                        viewModel.IsSecondaryDlg = true;
                        var dlg = new Dlg_Container(new UcExpressionEditor(viewModel), viewModel);
                        if (Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(new WindowInteropHelper(window).Handle, dlg, true) == true && !viewModel.IsCancelled)
                        {
                            if (!string.IsNullOrEmpty(expression.Name))
                            {
                                _crossingLabelExpressions.Add(expression);
                                TriggerChanged(nameof(CrossingLabelExpressions));
                                TriggerChanged(nameof(EnableRemoveExpressionButton));
                                SelectedExpressionInListBox = expression.Name;
                            }
                        }
                    }
                }));

        #endregion Copy Expression

        #endregion Commands
    }
}
