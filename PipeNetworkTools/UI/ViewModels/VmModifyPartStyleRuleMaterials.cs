/*
 * Backs a dialog where the user picks pipe and structure styles, object rules and render
 * materials, and chooses whether to apply them from a parts list or manually. On construction
 * PopulateLists fills six ObservableCollections from the drawing and wraps each in its default
 * collection view, sorted and grouped by item text. The Apply flags read and write the settings
 * object directly, so they read false and store nothing while it is null. Each Apply setter also
 * raises notifications for the Enable properties that are derived from it. CommandSelect closes
 * the window passed to it with a true result when at least one of rules, styles or materials is to
 * be applied.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;
using FlexLicense;
using PipeNetworkTools.Graphics;
using Settings;
using MELMEVEX_AppCoreResources.Core;
using FenviLia;
using RaldaTia.Localization;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Icons = PipeNetworkTools.Graphics.Icons;

namespace PipeNetworkTools.UI.ViewModels
{
    public partial class VmModifyPartStyleRuleMaterials : VmPNPTContainerBase
    {
        /// <summary>
        /// Supplies the application name for the window title and the question box; only the
        /// settings constructor assigns it.
        /// </summary>
        private FlexAppData _appData;

        //Settings object which is passed through to command and added to
        private SettingsModifyPartStylesRulesMats _modPartSRMsettings;
        /// <summary>
        /// Read by SelectedNetworkList; in this class only the NetworkPartsListName setter assigns
        /// it.
        /// </summary>
        private string _networkPartsListName;

        /// <summary>
        /// Backing lists for the six pickers; PopulateLists replaces each one with a newly created
        /// collection.
        /// </summary>
        private ObservableCollection<ListItem> _pipeRules;
        private ObservableCollection<ListItem> _structureRules;
        private ObservableCollection<ListItem> _structMaterials;
        private ObservableCollection<ListItem> _pipeMaterials;
        private ObservableCollection<ListItem> _pipeStyles;
        private ObservableCollection<ListItem> _structureStyles;

        /// <summary>
        /// Chosen names for each picker; a null or empty value makes the matching getter fall back
        /// to the first item of its list.
        /// </summary>
        private string _selectedPipeRule;
        private string _selectedStructureRule;
        private string _selectedPipeMaterial;
        private string _selectedStructureMaterial;
        private string _selectedPipeStyle;
        private string _selectedStructureStyle;

        #region data views

        /// <summary>
        /// Default collection views over the six lists, built by the Load methods with sorting and
        /// grouping on Text.
        /// </summary>
        public ICollectionView StructureStyleView { get; set; }
        public ICollectionView StructureRulesView { get; set; }
        public ICollectionView StructureMatView { get; set; }
        public ICollectionView PipeStyleView { get; set; }
        public ICollectionView PipeRulesView { get; set; }
        public ICollectionView PipeMatView { get; set; }

        #endregion data views

        #region view model properties

        /// <summary>
        /// Assigning a settings object also runs SetValuesFromSettings before notifying, unlike the
        /// settings constructor, which stores the field directly.
        /// </summary>
        public SettingsModifyPartStylesRulesMats Settings
        {
            get => _modPartSRMsettings;
            set
            {
                _modPartSRMsettings = value;
                SetValuesFromSettings();
                OnPropertyChanged(nameof(Settings));
            }
        }

        /// <summary>
        /// Reads false whenever no settings object is attached, and the setter then still raises
        /// notifications but stores nothing. EnableRules is derived from this value, so it is
        /// notified as well.
        /// </summary>
        public bool ApplyRules
        {
            get => _modPartSRMsettings != null && _modPartSRMsettings.ApplyRule;
            set
            {
                if (_modPartSRMsettings != null)
                    _modPartSRMsettings.ApplyRule = value;

                OnPropertyChanged(nameof(ApplyRules));
                TriggerChanged("EnableRules");
            }
        }

        /// <summary>
        /// Same pattern as ApplyRules, writing ApplyStyle and re-evaluating EnableStyles.
        /// </summary>
        public bool ApplyStyles
        {
            get => _modPartSRMsettings != null && _modPartSRMsettings.ApplyStyle;
            set
            {
                if (_modPartSRMsettings != null)
                    _modPartSRMsettings.ApplyStyle = value;

                OnPropertyChanged(nameof(ApplyStyles));
                TriggerChanged("EnableStyles");
            }
        }

        /// <summary>
        /// Same pattern as ApplyRules, writing ApplyMaterial and re-evaluating EnableMaterials.
        /// </summary>
        public bool ApplyMaterials
        {
            get => _modPartSRMsettings != null && _modPartSRMsettings.ApplyMaterial;
            set
            {
                if (_modPartSRMsettings != null)
                    _modPartSRMsettings.ApplyMaterial = value;

                OnPropertyChanged(nameof(ApplyMaterials));
                TriggerChanged("EnableMaterials");
            }
        }

        /// <summary>
        /// Parts-list and manual modes are kept mutually exclusive in the settings: setting this to
        /// true writes ApplyManual false and the reverse. All three Enable flags are notified
        /// because each depends on manual mode.
        /// </summary>
        public bool ApplyFromPartsList
        {
            get => _modPartSRMsettings != null && _modPartSRMsettings.ApplyNetworkPartsList;
            set
            {
                if (_modPartSRMsettings != null)
                {
                    _modPartSRMsettings.ApplyNetworkPartsList = value;
                    _modPartSRMsettings.ApplyManual = !value;
                }

                OnPropertyChanged(nameof(ApplyFromPartsList));
                TriggerChanged("EnableRules");
                TriggerChanged("EnableStyles");
                TriggerChanged("EnableMaterials");
            }
        }

        /// <summary>
        /// Mirror of ApplyFromPartsList that writes the same two settings the other way round.
        /// </summary>
        public bool ApplyFromManual
        {
            get => _modPartSRMsettings != null && _modPartSRMsettings.ApplyManual;
            set
            {
                if (_modPartSRMsettings != null)
                {
                    _modPartSRMsettings.ApplyManual = value;
                    _modPartSRMsettings.ApplyNetworkPartsList = !value;
                }
                OnPropertyChanged(nameof(ApplyFromManual));
                TriggerChanged("EnableRules");
                TriggerChanged("EnableStyles");
                TriggerChanged("EnableMaterials");
            }
        }

        /// <summary>
        /// True only in manual mode with rules switched on; for example ApplyManual true with
        /// ApplyRule false gives false, and parts-list mode always gives false.
        /// </summary>
        public bool EnableRules
        {
            get
            {
                if (ApplyFromManual && ApplyRules)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Same rule as EnableRules, combining manual mode with ApplyStyles.
        /// </summary>
        public bool EnableStyles
        {

            get
            {
                if (ApplyFromManual && ApplyStyles)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Same rule as EnableRules, combining manual mode with ApplyMaterials.
        /// </summary>
        public bool EnableMaterials
        {
            get
            {
                if (ApplyFromManual && ApplyMaterials)
                {
                    return true;
                }
                return false;
            }
        }

        public string NetworkPartsListName
        {
            get => _networkPartsListName;
            set
            {
                _networkPartsListName = value;
                OnPropertyChanged(nameof(NetworkPartsListName));
            }
        }

        /// <summary>
        /// Composed on each read from the localized label, a space and the current parts list name;
        /// a null name leaves just the label and the space.
        /// </summary>
        public string SelectedNetworkList => UIStrings.LabelSelectedPartsList + " " + _networkPartsListName;

        #region collections

        public ObservableCollection<ListItem> PipeRules
        {
            get => _pipeRules;
            set
            {
                _pipeRules = value;
                OnPropertyChanged(nameof(PipeRules));
            }
        }

        public ObservableCollection<ListItem> StructureRules
        {
            get => _structureRules;
            set
            {
                _structureRules = value;
                OnPropertyChanged(nameof(StructureRules));
            }
        }

        public ObservableCollection<ListItem> PipeMaterials
        {
            get => _pipeMaterials;
            set
            {
                _pipeMaterials = value;
                OnPropertyChanged(nameof(PipeMaterials));
            }
        }

        public ObservableCollection<ListItem> StructureMaterials
        {
            get => _structMaterials;
            set
            {
                _structMaterials = value;
                OnPropertyChanged(nameof(StructureMaterials));
            }
        }

        public ObservableCollection<ListItem> PipeStyles
        {
            get => _pipeStyles;
            set
            {
                _pipeStyles = value;
                OnPropertyChanged(nameof(PipeStyles));
            }
        }

        public ObservableCollection<ListItem> StructureStyles
        {
            get => _structureStyles;
            set
            {
                _structureStyles = value;
                OnPropertyChanged(nameof(StructureStyles));
            }
        }

        #endregion collections

        #region selected values

        public string SelectedPipeRule
        {
            // Nested conditional: a non-empty stored value is returned as is, otherwise the first
            // item of PipeRules is used, so both null and an empty string give PipeRules[0].Text.
            // The fallback needs PipeRules to hold at least one item, or the index is out of
            // range.
            get => _selectedPipeRule != null ? _selectedPipeRule != "" ? _selectedPipeRule : PipeRules[0].Text : PipeRules[0].Text;
            set
            {
                _selectedPipeRule = value;
                OnPropertyChanged(nameof(SelectedPipeRule));
            }
        }

        public string SelectedStructureRule
        {
            // Same fallback as SelectedPipeRule, using the first structure rule when nothing has
            // been chosen.
            get => _selectedStructureRule != null ? _selectedStructureRule != "" ? _selectedStructureRule : StructureRules[0].Text : StructureRules[0].Text;
            set
            {
                _selectedStructureRule = value;
                OnPropertyChanged(nameof(SelectedStructureRule));
            }
        }

        public string SelectedPipeMaterial
        {
            // Same fallback as SelectedPipeRule, using the first pipe material.
            get => _selectedPipeMaterial != null ? _selectedPipeMaterial != "" ? _selectedPipeMaterial : PipeMaterials[0].Text : PipeMaterials[0].Text;
            set
            {
                _selectedPipeMaterial = value;
                OnPropertyChanged(nameof(SelectedPipeMaterial));
            }
        }

        public string SelectedStructureMaterial
        {
            // Same fallback as SelectedPipeRule, using the first structure material.
            get => _selectedStructureMaterial != null ? _selectedStructureMaterial != "" ? _selectedStructureMaterial : StructureMaterials[0].Text : StructureMaterials[0].Text;
            set
            {
                _selectedStructureMaterial = value;
                OnPropertyChanged(nameof(SelectedStructureMaterial));
            }
        }

        public string SelectedPipeStyle
        {
            // Same fallback as SelectedPipeRule, using the first pipe style.
            get => _selectedPipeStyle != null ? _selectedPipeStyle != "" ? _selectedPipeStyle : PipeStyles[0].Text : PipeStyles[0].Text;
            set
            {
                _selectedPipeStyle = value;
                OnPropertyChanged(nameof(SelectedPipeStyle));
            }
        }

        public string SelectedStructureStyle
        {
            // Same fallback as SelectedPipeRule, using the first structure style.
            get => _selectedStructureStyle != null ? _selectedStructureStyle != "" ? _selectedStructureStyle : StructureStyles[0].Text : StructureStyles[0].Text;
            set
            {
                _selectedStructureStyle = value;
                OnPropertyChanged(nameof(SelectedStructureStyle));
            }
        }

        #endregion selected values

        /// <summary>
        /// Command to respond to selection and feed the RelayCommand which executes the action method
        /// </summary>
        private ICommand _select;

        #endregion view model properties

        #region constructors

        /// <summary>
        /// No settings object is attached here, so both mode getters return false and the check
        /// always takes its branch. The ApplyFromPartsList setter then only raises notifications,
        /// since there is no settings object to write to.
        /// </summary>
        public VmModifyPartStyleRuleMaterials()
        {
            PopulateLists();

            if (!ApplyFromManual && !ApplyFromPartsList)
                ApplyFromPartsList = true;
        }

        public VmModifyPartStyleRuleMaterials(ref SettingsModifyPartStylesRulesMats modPSRMSettings, FlexAppData appData)
        {
            _appData = appData;
            // Stored directly rather than through Settings, so SetValuesFromSettings does not run
            // here. Later Apply setters write into this stored settings value.
            _modPartSRMsettings = modPSRMSettings;

            // The title joins the application name and the command name from the settings,
            // separated by a vertical bar.
            WindowTitle = _appData.AppName + " | " + modPSRMSettings.CommandName;
            CommandName = modPSRMSettings.CommandName;

            WindowWidth = 660;
            WindowHeight = 500;
            HelpVisibility = true;

            // Lists are filled after the settings are stored, although PopulateLists itself does
            // not read them.
            PopulateLists();

            WindowIconPath = Ui.AppLogo;
            CommandIconPath = Graphics.Commands.ModifyPartStyles;
        }
        #endregion constructors

        #region methods

        /// <summary>
        /// Each backing field is filled first and only then is its view built, because the Load
        /// methods read the collection through its public property. Fields are assigned without
        /// change notifications, which suits construction before any binding exists. Structure
        /// styles and rules are queried with PartType.EndWall, and pipe styles and rules with
        /// PartType.Pipe.
        /// </summary>
        private void PopulateLists()
        {
            #region load lists for structure styles

            _structureStyles = new ObservableCollection<ListItem>();

            System.Collections.Generic.List<string> stylesCollection = GenPipeNetworkFunctions.GetStyleNamesByPartType(PartType.EndWall);

            foreach (string sSty in stylesCollection)
                _structureStyles.Add(new ListItem(sSty, Icons.Structure_Style));

            StructureStyleView = LoadStructureStyles();

            #endregion load lists for structure styles

            #region load lists for pipe styles

            _pipeStyles = new ObservableCollection<ListItem>();

            stylesCollection = GenPipeNetworkFunctions.GetStyleNamesByPartType(PartType.Pipe);

            foreach (string pSty in stylesCollection)
                _pipeStyles.Add(new ListItem(pSty, Icons.Pipe_Style));

            PipeStyleView = LoadPipeStyles();

            #endregion load lists for pipe styles

            #region load lists for structure rules

            _structureRules = new ObservableCollection<ListItem>();

            System.Collections.Generic.List<string> rulesCollection = GenPipeNetworkFunctions.GetObjectRules(PartType.EndWall);

            foreach (string sRule in rulesCollection)
                _structureRules.Add(new ListItem(sRule, Icons.Structure_Rule));

            StructureRulesView = LoadStructureRules();

            #endregion load lists for structure rules

            #region load lists for pipe rules

            _pipeRules = new ObservableCollection<ListItem>();

            rulesCollection = GenPipeNetworkFunctions.GetObjectRules(PartType.Pipe);

            foreach (string pRule in rulesCollection)
                _pipeRules.Add(new ListItem(pRule, Icons.Pipe_Rule));

            PipeRulesView = LoadPipeRules();

            #endregion load lists for pipe rules

            #region load lists for pipe mats

            _pipeMaterials = new ObservableCollection<ListItem>();

            // Render materials are fetched separately for pipes and structures, so each list gets
            // its own ListItem objects carrying its own icon.
            StringCollection matsCollection = GenACADFunctions.GetRenderMaterials();

            foreach (string pMat in matsCollection)
                _pipeMaterials.Add(new ListItem(pMat, Icons.Pipe_Material));

            PipeMatView = LoadPipeMats();

            #endregion load lists for pipe mats

            #region load lists for structure mats

            _structMaterials = new ObservableCollection<ListItem>();

            matsCollection = GenACADFunctions.GetRenderMaterials();

            foreach (string sMat in matsCollection)
                _structMaterials.Add(new ListItem(sMat, Icons.Structure_Material));

            StructureMatView = LoadStructureMats();

            #endregion load lists for structure mats
        }

        /// <summary>
        /// GetDefaultView returns one shared view per source collection, so the descriptions are
        /// added to a fresh view only because PopulateLists passes a newly created collection each
        /// time; reusing the same collection would add a second grouping level. Grouping on the
        /// same Text property as the sort puts each distinct name in its own group.
        /// </summary>
        private ICollectionView LoadStructureStyles()
        {
            ICollectionView d = CollectionViewSource.GetDefaultView(StructureStyles);
            d.GroupDescriptions.Add(new PropertyGroupDescription("Text"));
            d.SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));
            return d;
        }

        /// <summary>
        /// Same view setup as LoadStructureStyles, over PipeStyles.
        /// </summary>
        private ICollectionView LoadPipeStyles()
        {
            ICollectionView d = CollectionViewSource.GetDefaultView(PipeStyles);
            d.GroupDescriptions.Add(new PropertyGroupDescription("Text"));
            d.SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));
            return d;
        }

        /// <summary>
        /// Same view setup as LoadStructureStyles, over StructureRules.
        /// </summary>
        private ICollectionView LoadStructureRules()
        {
            ICollectionView d = CollectionViewSource.GetDefaultView(StructureRules);
            d.GroupDescriptions.Add(new PropertyGroupDescription("Text"));
            d.SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));
            return d;
        }

        /// <summary>
        /// Same view setup as LoadStructureStyles, over PipeRules.
        /// </summary>
        private ICollectionView LoadPipeRules()
        {
            ICollectionView d = CollectionViewSource.GetDefaultView(PipeRules);
            d.GroupDescriptions.Add(new PropertyGroupDescription("Text"));
            d.SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));
            return d;
        }

        /// <summary>
        /// Same view setup as LoadStructureStyles, over StructureMaterials.
        /// </summary>
        private ICollectionView LoadStructureMats()
        {
            ICollectionView d = CollectionViewSource.GetDefaultView(StructureMaterials);
            d.GroupDescriptions.Add(new PropertyGroupDescription("Text"));
            d.SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));
            return d;
        }

        /// <summary>
        /// Same view setup as LoadStructureStyles, over PipeMaterials.
        /// </summary>
        private ICollectionView LoadPipeMats()
        {
            ICollectionView d = CollectionViewSource.GetDefaultView(PipeMaterials);
            d.GroupDescriptions.Add(new PropertyGroupDescription("Text"));
            d.SortDescriptions.Add(new SortDescription("Text", ListSortDirection.Ascending));
            return d;
        }

        #endregion methods

        #region commands

        /// <summary>
        /// Declare command which executes action method. Action method takes a window object parameter and
        /// closes it with a positive result when rules, materials or styles are to be applied; otherwise
        /// the user is asked whether to exit the command. Button binding in other words. We're also using
        /// an anonymous function (lambda) for the command declaration
        /// </summary>
        public ICommand CommandSelect => _select ?? (_select = new RelayCommand(
            x =>
            {
                // A null parameter does nothing; any other parameter is cast to Window, so the
                // binding must pass the dialog itself.
                if (x != null)
                {
                    Window uiWindow = (Window)x;

                    // At least one of the three kinds has to be switched on to close with a true
                    // result; the parts-list or manual mode is not checked here.
                    if (ApplyRules || ApplyMaterials || ApplyStyles)
                    {
                        uiWindow.DialogResult = true;
                        uiWindow.Close();
                    }
                    else
                    {
                        // Only a Yes answer closes the dialog, with a false result; any other
                        // answer leaves it open so the user can change the selection.
                        if (UiUtility.ShowMessageBoxQuestion(_appData.AppName, MessageStrings.MessageNoSelectionToApply, MessageStrings.MessageConfirmCommandExit, null) == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                        {
                            uiWindow.DialogResult = false;
                            uiWindow.Close();
                        }
                    }

                }
            }));
        #endregion commands
    }
}
