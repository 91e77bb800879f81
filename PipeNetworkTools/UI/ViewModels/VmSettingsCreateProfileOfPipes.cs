/*
 * Backs a WPF dialog that makes a profile from a pipe network, binding its controls to a
 * SettingsCreateProfileOfPipes object held in the inherited Settings. Getters fall back to
 * defaults, or to the first entry of a freshly built list, when no settings exist or a stored name
 * is not found. Setters write through and notify only when settings exist. ProfileName lives in a
 * local field seeded from the settings' ObjectName and is not written back by this class. Both
 * constructors set the command icon and call SetValuesFromSettings, which fixes the window size.
 * CommandSelect closes the window with a true DialogResult so the caller proceeds.
 */
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using RaldaTia.Localization;
using Settings;
using Settings.Enums;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using MelmevexMessageBoxResults = MELMEVEX_AppCoreResources.Core.MelmevexMessageBox.MelmevexMessageBoxResults;
using MelmevexMessageBoxImages = MELMEVEX_AppCoreResources.Core.MelmevexMessageBox.MelmevexMessageBoxImages;



namespace PipeNetworkTools.UI.ViewModels
{
    /// <summary>
    /// The view model for creating a profile based on a network of pipes
    /// </summary>
    public class VmSettingsCreateProfileOfPipes : VmPNPTContainerBase {
        #region Profile Direction
        /// <summary>
        /// Holds the profile name being edited; it starts as settings.ObjectName and changes only
        /// through ProfileName.
        /// </summary>
        private string _profileName;
        public AlignMode ElevationMode {
            get {
                return Settings != null ? ((SettingsCreateProfileOfPipes)Settings).ElevationMode : AlignMode.Global;
            }
            set {
                if (Settings != null) {
                    ((SettingsCreateProfileOfPipes)Settings).ElevationMode = value;
                    OnPropertyChanged(nameof(ElevationMode));
                }
            }
        }

        public bool AlignModeUseGlobals {
            get {
                SettingsCreateProfileOfPipes set = (SettingsCreateProfileOfPipes)Settings;
                return set != null && set.AlignModeUseGlobals;
            }
            set {
                // Casts once into a local; with no settings attached, nothing is written and no
                // notification is raised.
                SettingsCreateProfileOfPipes set = (SettingsCreateProfileOfPipes)Settings;
                if (set != null) {
                    set.AlignModeUseGlobals = value;
                    OnPropertyChanged(nameof(AlignModeUseGlobals));
                }
            }
        }

        /// <summary>
        /// Collapsed, so the 3D polyline checkbox stays hidden for profiles; the feature line view
        /// model returns Visible.
        /// </summary>
        public Visibility ShowCreatePolylineCheckbox => Visibility.Collapsed;

        public string ProfileName {
            get {
                return _profileName;
            }
            set {
                // Unlike the settings-backed properties, there is no null check, so the name can
                // be edited without settings. Every set raises a notification, even when the value
                // is the same.
                _profileName = value;
                OnPropertyChanged(nameof(ProfileName));
            }
        }

        #endregion

        #region Civil settings
        public bool UseCivilDrawingSettings {
            get {
                return Settings != null && ((SettingsCreateProfileOfPipes)Settings).UseCivilSettings;
            }
            set {
                if (Settings != null) {
                    ((SettingsCreateProfileOfPipes)Settings).UseCivilSettings = value;
                    OnPropertyChanged(nameof(UseCivilDrawingSettings));
                }
            }
        }

        public string SelectedObjectLayer {
            get {
                if (Settings != null) {
                    var set = (SettingsCreateProfileOfPipes)Settings;
                    // The stored layer is used only when VmItemSources.Layers has an entry of that
                    // name; otherwise that list's first entry is shown.
                    if (set.ObjectLayer != null
                        && (VmItemSources.Layers.Where(x => x.Text == set.ObjectLayer).Any())) {
                        return set.ObjectLayer;
                    }
                }
                return VmItemSources.Layers[0].Text;
            }
            set {
                if (Settings != null) {
                    ((SettingsCreateProfileOfPipes)Settings).ObjectLayer = value;
                    OnPropertyChanged(nameof(SelectedObjectLayer));
                }
            }
        }
        public string SelectedObjectStyle {
            get {
                if (Settings != null) {
                    var set = (SettingsCreateProfileOfPipes)Settings;
                    // StylesList is rebuilt for the check and again for the fallback. There is no
                    // try/catch around reading profile styles, so an exception there propagates
                    // out of this getter.
                    if (set.ObjectStyle != null
                        && (StylesList.Where(x => x.Text == set.ObjectStyle).Any())) {
                        return set.ObjectStyle;
                    }
                }
                return StylesList[0].Text;
            }
            set {
                if (Settings != null) {
                    ((SettingsCreateProfileOfPipes)Settings).ObjectStyle = value;
                    OnPropertyChanged(nameof(SelectedObjectStyle));
                }
            }
        }

        public ObservableCollection<ListItem> StylesList {
            get {
                var StylesList = new ObservableCollection<ListItem>();
                // Get All Profile Styles
                foreach (var item in GenC3DFunctions.getProfileStyles()) {
                    StylesList.Add(new ListItem(item, PipeNetworkTools.Graphics.Icons.Profile_Style, ""));
                }
                return StylesList;
            }
        }

        public ObservableCollection<string> LayerList => new ObservableCollection<string>(GenACADFunctions.GetLayers());

        public string SelectedSpecial {
            get {
                if (Settings != null) {
                    var set = (SettingsCreateProfileOfPipes)Settings;
                    // Matches the stored label set by name against a freshly built SpecialList;
                    // with no match the first label set style is shown, which needs at least one
                    // to exist.
                    if (set.LabelSet != null
                        && (SpecialList.Where(x => x.Text == set.LabelSet).Any())) {
                        return set.LabelSet;
                    }
                }
                return SpecialList[0].Text;
            }
            set {
                if (Settings != null) {
                    ((SettingsCreateProfileOfPipes)Settings).LabelSet = value;
                    OnPropertyChanged(nameof(SelectedSpecial));
                }
            }
        }

        public ObservableCollection<ListItem> SpecialList {
            get {
                // There is no none entry here, unlike the feature line site list, so index 0 is
                // the first label set style read from the drawing.
                var SpecialList = new ObservableCollection<ListItem>();
                // Get All LabelSets
                foreach (var item in GenC3DFunctions.getProfileLabelSetStyles()) {
                    SpecialList.Add(new ListItem(item, Icons.ProfileLabelSet, ""));
                }
                return SpecialList;
            }
        }

        public string CreationSettingsHeaderText {
            get {
                return string.Format(UIStrings.GroupBoxHeaderCivilObjectCreationSettings, UIStrings.GeneralProfile);
            }
        }
        public string UseCivilSettingsText {
            get {
                return string.Format(UIStrings.CheckBoxUseCivilDrawingSettings, UIStrings.GeneralProfile);
            }
        }

        public string SpecialListSelectLabelText {
            get {
                return UIStrings.LabelSelectProfileLabelSet;
            }
        }
        #endregion


        /// <summary>
        /// Initializes a new instance of the VmSettingsCreateProfileOfPipes class without settings.
        /// </summary>
        public VmSettingsCreateProfileOfPipes() {
            // This constructor assigns no settings, so the settings-backed properties return their
            // fallbacks and ignore sets.
            CommandIconPath = Graphics.Commands.CreateProfilePipes;
            SetValuesFromSettings();
        }

        /// <summary>
        /// The application name is passed to the help message box.
        /// </summary>
        private string _appName;
        public VmSettingsCreateProfileOfPipes(SettingsCreateProfileOfPipes settings, string appName) {

            _appName = appName;
            CommandIconPath = Graphics.Commands.CreateProfilePipes;
            CommandIconPath = Graphics.Commands.CreateProfilePipes;
            Settings = settings;
            // Copied once; later edits go only to _profileName, not back to settings.ObjectName.
            _profileName = settings.ObjectName;
            // Force users to set their own
            settings.ObjectSite = null;
            // Runs last, after Settings and the profile name are in place.
            SetValuesFromSettings();

        } // end of VmSettingsCreateProfileOfPipes(SettingsCreateProfileOfPipes settings, string AppName)

        /// <summary>
        /// Calls the base version first, then sets 550 by 450 as both the size and the minimum, so
        /// the dialog can grow but never shrinks below where it opens.
        /// </summary>
        public void SetValuesFromSettings() {
            base.SetValuesFromSettings();
            WindowHeight = 450;
            WindowWidth = 550;
            WindowMinHeight = 450;
            WindowMinWidth = 550;
        }

        private ICommand _helpClick;
        /// <summary>
        /// Created on first read and reused after that. Nothing shows unless a non-null parameter
        /// is passed. The box offers only OK, which is also its default result.
        /// </summary>
        public ICommand HelpClick => _helpClick ?? (_helpClick = new RelayCommand(x => {
            if (x != null) {
                MelmevexMessageBoxResults[] buttons = {
                            MelmevexMessageBoxResults.OK
                };
                var mb = new Dlg_MelmevexMessageBox(
                    MelmevexMessageBoxImages.None,
                    _appName,
                    "Help clicked",
                    "From inside the Create Profile of Pipes",
                    buttons,
                    MelmevexMessageBoxResults.OK,
                    MelmevexMessageBoxResults.None);
                mb.ShowDialog();
            }
        }));

        private ICommand _select;
        /// <summary>
        /// Apply of the dialog: the parameter is the window, closed with a true result so the
        /// caller creates the profile with the values chosen.
        /// </summary>
        public ICommand CommandSelect => _select ?? (_select = new RelayCommand(x => {
            // The parameter must be the dialog Window; null does nothing. DialogResult true
            // becomes the return value of ShowDialog for the caller, and setting it requires the
            // window to have been opened with ShowDialog.
            if (x != null) {
                ((System.Windows.Window)x).DialogResult = true;
                ((System.Windows.Window)x).Close();
            }
        }));
    }

}
