/*
 * Backs the rename-parts dialog. Its properties read and write a shared SettingsRenameParts
 * object, so edits in the dialog land directly in the settings instance the caller passed in. The
 * settings constructors store that object and the app data, then SetValuesFromSettings fills in
 * the window chrome and falls back to the first counter style and the first placeholder field
 * where none is set. The selection constructor also counts how many of the given ids are pipes and
 * how many are not. CommandInsert puts a bracketed placeholder token at the caret of the pipe or
 * structure name box, and CommandSelect closes the window with a true result.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Autodesk.AutoCAD.DatabaseServices;
using FlexLicense;
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using MELMEVEX_AppCoreResources.UI;
using RaldaTia.Localization;
using RaldaTia.Modules;
using Settings;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmRenameParts : VmPNPTContainerBase
    {
        #region Fields

        /// <summary>
        /// Placeholder field chosen in the pipe combo box, which CommandInsert maps to a token. It
        /// is kept in the view model, not in the settings, so it starts null on each new instance.
        /// </summary>
        private string _selectedPipeFormat;

        private string _selectedStructureFormat;

        /// <summary>
        /// Counted once in the selection constructor, where every id that is not a pipe lands in
        /// _structCount. Neither count raises a change notification.
        /// </summary>
        private int _pipeCount;

        private int _structCount;

        /// <summary>
        /// Supplies the application name for the window title, so SetValuesFromSettings needs it
        /// set.
        /// </summary>
        private FlexAppData _appData;

        private SettingsRenameParts _settings;

        private ICommand _insert;

        private ICommand _select;

        #endregion

        #region Properties

        /// <summary>
        /// Every wrapper property below reads and writes through this object. Getters fall back to
        /// a default when it is null, but setters dereference it. A value may therefore be assigned
        /// only after settings are in place, as the two settings constructors do.
        /// </summary>
        public SettingsRenameParts Settings
        {
            get => _settings ?? null;
            set
            {
                _settings = value;
                OnPropertyChanged(nameof(Settings));
            }
        }

        public bool IncludeStructure
        {
            get => _settings != null && _settings.IncludeStruct;
            set
            {
                _settings.IncludeStruct = value;
                OnPropertyChanged(nameof(IncludeStructure));
            }
        }

        public string StructureFormat
        {
            get => _settings != null ? _settings.StructureFormat : "";
            set
            {
                _settings.StructureFormat = value;
                OnPropertyChanged(nameof(StructureFormat));
            }
        }

        public string StructureNumberFormat
        {
            get => _settings != null ? _settings.StructureNumberFormat : "";
            set
            {
                _settings.StructureNumberFormat = value;
                OnPropertyChanged(nameof(StructureNumberFormat));
            }
        }

        public int StructureIncrement
        {
            // Falls back to 1 without settings, while PipeIncrement falls back to 0.
            get => _settings?.StructureIncrement ?? 1;
            set
            {
                _settings.StructureIncrement = value;
                OnPropertyChanged(nameof(StructureIncrement));
            }
        }

        public bool IncludePipe
        {
            get => _settings != null && _settings.IncludePipe;
            set
            {
                _settings.IncludePipe = value;
                OnPropertyChanged(nameof(IncludePipe));
            }
        }

        public string PipeFormat
        {
            get => _settings != null ? _settings.PipeFormat : "";
            set
            {
                _settings.PipeFormat = value;
                OnPropertyChanged(nameof(PipeFormat));
            }
        }

        public string PipeNumberFormat
        {
            get => _settings != null ? _settings.PipeNumberFormat : "";
            set
            {
                _settings.PipeNumberFormat = value;
                OnPropertyChanged(nameof(PipeNumberFormat));
            }
        }

        public int PipeIncrement
        {
            get => _settings?.PipeIncrement ?? 0;
            set
            {
                _settings.PipeIncrement = value;
                OnPropertyChanged(nameof(PipeIncrement));
            }
        }

        public int PipeStartingNumber
        {
            get => _settings?.PipeStartNumber ?? 0;
            set
            {
                _settings.PipeStartNumber = value;
                OnPropertyChanged(nameof(PipeStartingNumber));
            }
        }

        public int StructureStartingNumber
        {
            get => _settings?.StructureStartNumber ?? 0;
            set
            {
                _settings.StructureStartNumber = value;
                OnPropertyChanged(nameof(StructureStartingNumber));
            }
        }

        public int StructureCount => _structCount;

        public int PipeCount => _pipeCount;

        public string SelectedPipeFormat
        {
            get => _selectedPipeFormat;
            set
            {
                _selectedPipeFormat = value;
                OnPropertyChanged(nameof(SelectedPipeFormat));
            }
        }

        public string SelectedStructureFormat
        {
            get => _selectedStructureFormat;
            set
            {
                _selectedStructureFormat = value;
                OnPropertyChanged(nameof(SelectedStructureFormat));
            }
        }

        /// <summary>
        /// Builds a new collection on every read, so nothing added to it persists. The order
        /// matters because SetValuesFromSettings takes entry 0 as the default, and CommandInsert
        /// matches the chosen text against these same localized strings.
        /// </summary>
        public ObservableCollection<string> PipePropertyFields => new ObservableCollection<string>()
        {
            UIStrings.ComboRenameNetworkName,
            UIStrings.ComboRenameRefSurfName,
            UIStrings.ComboRenameRefAlignName,
            UIStrings.ComboRenamePartSizeName,
            UIStrings.ComboRenameNextCounter,
            UIStrings.ComboRenameUpStructName,
            UIStrings.ComboRenameDownStructName
        };

        public ObservableCollection<string> StructurePropertyFields => new ObservableCollection<string>()
        {
            UIStrings.ComboRenameNetworkName,
            UIStrings.ComboRenameRefSurfName,
            UIStrings.ComboRenameRefAlignName,
            UIStrings.ComboRenamePartSizeName,
            UIStrings.ComboRenameNextCounter
        };

        /// <summary>
        /// Display strings, each ending in a space. The chosen entry itself is stored as the number
        /// format, and entry 0 is the default.
        /// </summary>
        public ObservableCollection<string> CounterList => new ObservableCollection<string>()
        {
            "1, 2, 3... ", "01, 02, 03... ", "001, 002, 003... ", "0001, 0002, 0003... ", "00001, 00002, 00003... "
        };

        #endregion

        #region Constructurs

        /// <summary>
        /// Leaves settings and app data null. Getters return their fallbacks, but setters and
        /// SetValuesFromSettings would throw.
        /// </summary>
        public VmRenameParts()
        {
        }

        // Used for ui initialization
        public VmRenameParts(ref SettingsRenameParts settings, FlexAppData appData)
        {
            // Goes through the property so the Settings change notification fires.
            // SetValuesFromSettings must come after both assignments because it reads the settings
            // command name and the app name.
            this.Settings = settings;
            _appData = appData;
            SetValuesFromSettings();
        }

        // Used for ui selection changes
        public VmRenameParts(ref SettingsRenameParts settings, FlexAppData appData, ObjectIdCollection selectedIdCollection)
        {
            this.Settings = settings;
            _appData = appData;
            SetValuesFromSettings();
            // Classifies by IsPipe alone, so with two pipes and one structure selected PipeCount
            // is 2 and StructureCount is 1. Any non-pipe id, whatever its kind, raises
            // StructureCount.
            foreach (ObjectId id in selectedIdCollection)
            {
                if (GenPipeNetworkFunctions.IsPipe(id))
                    _pipeCount++;
                else
                    _structCount++;
            }
        }

        #endregion

        #region Methods

        private void SetValuesFromSettings()
        {
            WindowTitle = _appData.AppName + " | " + this.Settings.CommandName;
            CommandName = this.Settings.CommandName;

            // Only an empty string counts as unset here. An empty format gets the 1, 2, 3 counter
            // style, written back into the settings through the setter, while a null format stored
            // in the settings is left as it is.
            if (this.PipeNumberFormat == "")
                this.PipeNumberFormat = CounterList[0];

            if (this.StructureNumberFormat == "")
                this.StructureNumberFormat = CounterList[0];

            // These selections start null on every new instance, so here they always default to
            // the network-name field.
            if (this.SelectedPipeFormat == null)
                this.SelectedPipeFormat = PipePropertyFields[0];
            if (this.SelectedStructureFormat == null)
                this.SelectedStructureFormat = StructurePropertyFields[0];

            this.WindowWidth = 500;
            this.WindowHeight = 700;
            this.HelpVisibility = true;
            this.WindowIconPath = Ui.AppLogo;

            this.CommandIconPath = Graphics.Commands.RenameParts;
        }

        #endregion

        #region CommandMethods

        /// <summary>
        /// Bound with the target TextBox as its parameter, and the exact-type check skips anything
        /// else, subclasses included. The token chosen from the combo selection is inserted into
        /// the box's current text at SelectionStart, and the whole result replaces the format in
        /// the settings. Example: text "P-" with the caret at 2 and network name selected gives
        /// "P-&lt;[Network Name]&gt;".
        /// </summary>
        public ICommand CommandInsert => _insert ?? (_insert = new RelayCommand(x =>
        {
            if (x != null && x.GetType() == typeof(System.Windows.Controls.TextBox))
            {
                // Stays empty when the selection matches no field, so the insert leaves the text
                // unchanged but still writes it back.
                string format = "";
                System.Windows.Controls.TextBox txt =
                    (System.Windows.Controls.TextBox)x; // cast as Windows.Control.TextBox

                // Check which textbox is selected
                if (txt.Name == "PipeNameTextBox")
                {
                    if (this.SelectedPipeFormat == UIStrings.ComboRenameNetworkName)
                        format = "<[Network Name]>";
                    else if (this.SelectedPipeFormat == UIStrings.ComboRenameRefSurfName)
                        format = "<[Ref Surface Name]>";
                    else if (this.SelectedPipeFormat == UIStrings.ComboRenameRefAlignName)
                        format = "<[Ref Alignment Name]>";
                    else if (this.SelectedPipeFormat == UIStrings.ComboRenamePartSizeName)
                        format = "<[Part Size Name]>";
                    else if (this.SelectedPipeFormat == UIStrings.ComboRenameNextCounter)
                        format = "<[Next Counter]>";
                    else if (this.SelectedPipeFormat == UIStrings.ComboRenameUpStructName)
                        format = "<[Upsteam Structure Name]>";
                    else if (this.SelectedPipeFormat == UIStrings.ComboRenameDownStructName)
                        format = "<[Downstream Structure Name]>";

                    this.PipeFormat = txt.Text.Insert(txt.SelectionStart, format);
                }
                else if (txt.Name == "StructureNameTextBox")
                {
                    // Structures offer only the first five fields, so there are no upstream or
                    // downstream branches here.
                    if (this.SelectedStructureFormat == UIStrings.ComboRenameNetworkName)
                        format = "<[Network Name]>";
                    else if (this.SelectedStructureFormat == UIStrings.ComboRenameRefSurfName)
                        format = "<[Ref Surface Name]>";
                    else if (this.SelectedStructureFormat == UIStrings.ComboRenameRefAlignName)
                        format = "<[Ref Alignment Name]>";
                    else if (this.SelectedStructureFormat == UIStrings.ComboRenamePartSizeName)
                        format = "<[Part Size Name]>";
                    else if (this.SelectedStructureFormat == UIStrings.ComboRenameNextCounter)
                        format = "<[Next Counter]>";

                    this.StructureFormat = txt.Text.Insert(txt.SelectionStart, format);
                }
            }
        }));

        /// <summary>
        /// Apply of the dialog: the parameter is the window, closed with a true result so the
        /// caller renames the parts by the settings edited above.
        /// </summary>
        public ICommand CommandSelect => _select ?? (_select = new RelayCommand(x =>
        {
            // A null parameter does nothing and leaves the dialog open. Any other non-Window
            // argument fails the cast.
            if (x != null)
            {
                ((System.Windows.Window)x).DialogResult = true;
                ((System.Windows.Window)x).Close();
            }
        }));

        #endregion
    }
}
