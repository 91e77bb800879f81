/*
 * Exposes a SettingsGlobals object to the global defaults dialog as bindable properties. Each
 * getter casts the base Settings value to SettingsGlobals and reads one field, or returns a fixed
 * fallback when Settings is null. Each setter writes the field and raises OnPropertyChanged with
 * the property's own name. The two prompt checkboxes also notify the derived
 * IsSelection...DefaultEnabled flags, so the default pickers follow them. The list properties
 * supply the picker choices, and the matching Selected... properties hold the chosen enum values
 * in the settings object.
 */
using System;
using System.Collections.ObjectModel;

using MELMEVEX_AppCoreResources.Core;

using PipeNetworkTools.Graphics;
using Settings;
using Settings.Enums;

using RaldaTia.Localization;

namespace PipeNetworkTools.UI.ViewModels
{
    /// <summary>
    /// View model for the global defaults: selection mode and filter prompts, part description
    /// filter, elevation and slope modes, number formatting and abbreviations.
    /// </summary>
    public class VmSettingsGlobal : VmPNPTContainerBase
    {
        #region Private Properties


        #endregion

        #region Public Properties

        /// <summary>
        /// The fallback is true, so with no settings the prompt reads as on and
        /// IsSelectionModeDefaultEnabled reads as false.
        /// </summary>
        public bool PromptForSelectionMode
        {
            get
            {
                // A failed cast throws rather than yielding null, so only a null Settings reaches
                // the fallback value.
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null) { return setting.PromptForSelectionMode; }
                return true;
            }

            // With null Settings the assigned value is dropped and no notification is raised,
            // including the one for IsSelectionModeDefaultEnabled.
            set
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null)
                {
                    setting.PromptForSelectionMode = value;
                    OnPropertyChanged("PromptForSelectionMode");
                    // Also raised for IsSelectionModeDefaultEnabled, which is derived from this
                    // value, so the default picker enables or disables with the checkbox.
                    OnPropertyChanged("IsSelectionModeDefaultEnabled");
                }
            }
        }

        /// <summary>
        /// The list order matters: the getter fallback below parses the first entry's text as the
        /// default SelectionMode.
        /// </summary>
        public ObservableCollection<ListItem> SelectionModes
        {
            get
            {
                // A new collection and new ListItem objects are built on every read, so any change
                // made to a returned collection is lost and each re-read by a binding gets fresh
                // instances.
                return new ObservableCollection<ListItem>
                {
                    new ListItem(Keywords.KeywordNetwork, Icons.SelectionMode_Network, ""),
                    new ListItem(Keywords.KeywordMultiple, Icons.SelectionMode_Multiple, ""),
                    new ListItem(Keywords.KeywordPath, Icons.SelectionMode_Path, ""),
                    new ListItem(Keywords.KeywordAlignment, Icons.SelectPartsAlignment, "" ),
                };
            }
        }

        /// <summary>
        /// Stored in PromptSelectionMode; the SelectionModes list above only supplies display items
        /// and is read here solely for the null-settings fallback.
        /// </summary>
        public SelectionMode SelectedSelectionModeValue
        {
            get
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null) { return setting.PromptSelectionMode; }

                SelectionMode selectedMode = SelectionMode.Multiple;
                // Parses the keyword of the first list item ignoring case. If it matches no
                // member, TryParse sets the out value to the enum's zero value, not Multiple.
                Enum.TryParse(SelectionModes[0].Text, true, out selectedMode);
                return selectedMode;
            }
            set
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null)
                {
                    setting.PromptSelectionMode = value;
                    OnPropertyChanged("SelectedSelectionModeValue");
                }
            }
        }

        /// <summary>
        /// Same shape as PromptForSelectionMode, stored in PromptForSelectionFiltering, with true
        /// as the fallback.
        /// </summary>
        public bool PromptForSelectionFilter
        {
            get
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null) { return setting.PromptForSelectionFiltering; }
                return true;
            }

            set
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null)
                {
                    setting.PromptForSelectionFiltering = value;
                    OnPropertyChanged("PromptForSelectionFilter");
                    // Keeps IsSelectionFilterDefaultEnabled in step with this checkbox.
                    OnPropertyChanged("IsSelectionFilterDefaultEnabled");
                }
            }
        }

        /// <summary>
        /// Two fixed entries built anew on each read; SelectedFilterPromptValue parses entry 0 as
        /// its fallback, so reordering them changes that fallback.
        /// </summary>
        public ObservableCollection<ListItem> SelectionFilters
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem(Keywords.KeywordYes, Icons._True, 20, 20, ""),
                    new ListItem(Keywords.KeywordNo, Icons._False, 20, 20, ""),
                };
            }

        }

        /// <summary>
        /// Reads and writes SelectionFiltering, a YesNo value kept apart from the
        /// PromptForSelectionFiltering flag above.
        /// </summary>
        public YesNo SelectedFilterPromptValue 
        {
            get
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null) { return setting.SelectionFiltering; }

                YesNo selectedLock =  YesNo.No;
                // Without settings, the first filter entry is parsed as the default; a failed
                // parse leaves the enum's zero value.
                Enum.TryParse(SelectionFilters[0].Text, true, out selectedLock);
                return selectedLock;
            }
            set
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null)
                {
                    setting.SelectionFiltering = value;
                    OnPropertyChanged("SelectedFilterPromptValue");
                }
            }
        }

        /// <summary>
        /// Display choices for the part description filter, rebuilt on each read like the other
        /// lists.
        /// </summary>
        public ObservableCollection<ListItem> FilterPartDescriptionModes
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem(ListStrings.PartNameDescription, Icons.Pipe_PartList, 20, 20, ""),
                    new ListItem(ListStrings.PartDescription, Icons.Description, 20, 20, "")
                };
            }
        }

        public PartDescriptionMode SelectedFilterPartDescriptionModeValue
        {
            get
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null) { return setting.FilterPartDescriptionMode; }
                // The fallback All is a fixed enum member, not parsed from the list above as the
                // selection mode and filter getters do.
                return PartDescriptionMode.All;
            }
            set
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                // The notification fires even when settings are null, unlike the other setters in
                // this class.
                if(setting != null) { setting.FilterPartDescriptionMode = value; }
                OnPropertyChanged("SelectedFilterPartDescriptionModeValue");
            }
        }


        public AlignMode SelectedElevationModeValue 
        {
            get
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null) { return setting.AlignPipesMode; }
                return AlignMode.Outside;
            }
            // This setter and the ones after it do not check for null, so they throw a
            // NullReferenceException when Settings is null, while the getters return fallbacks.
            set
            {

                ((SettingsGlobals)Settings).AlignPipesMode = value;
                // Raised even when the new value equals the stored one, as in every setter here,
                // since none compares the old and new values.
                OnPropertyChanged("SelectedElevationModeValue");
            }
        }


        public SlopeMode SelectedSlopeModeValue
        {
            get
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null) { return setting.SlopeMode; }
                return SlopeMode.Traditional;
            }

            set
            {
                ((SettingsGlobals)Settings).SlopeMode = value;
                OnPropertyChanged("SelectedSlopeModeValue");
            }
        }

        /// <summary>
        /// Any int is stored without a range check, negative values included; with null Settings
        /// the getter returns 0.
        /// </summary>
        public int Precision
        {
            get
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null) { return setting.Precision; }
                return 0;
            }
            set
            {
                ((SettingsGlobals)Settings).Precision = value;
                OnPropertyChanged("Precision");
            }
        }


        /// <summary>
        /// LeadingZeros is stored as given, with no bounds, and falls back to 0.
        /// </summary>
        public int LeadingZeros
        {
            get
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null) { return setting.LeadingZeros; }
                return 0;
            }
            set
            {
                ((SettingsGlobals)Settings).LeadingZeros = value;
                OnPropertyChanged("LeadingZeros");
            }
        }


        /// <summary>
        /// The five abbreviation properties share one pattern: an empty-string fallback on read,
        /// and the string stored as given on write, null included.
        /// </summary>
        public string AbbrevCrownValue
        {
            get
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null) { return setting.AbbreviationCrown; }
                return "";
            }
            set
            {
                ((SettingsGlobals)Settings).AbbreviationCrown = value;
                OnPropertyChanged("AbbrevCrownValue");
            }
        }

        public string AbbrevCrownWithWallValue
        {
            get
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null) { return setting.AbbreviationCrownWithWall; }
                return "";
            }
            set
            {
                ((SettingsGlobals)Settings).AbbreviationCrownWithWall = value;
                OnPropertyChanged("AbbrevCrownWithWallValue");
            }
        }


        public string AbbrevCenterlineValue
        {
            get
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null) { return setting.AbbreviationCenterline; }
                return "";
            }
            set
            {
                ((SettingsGlobals)Settings).AbbreviationCenterline = value;
                OnPropertyChanged("AbbrevCenterlineValue");
            }
        }


        public string AbbrevInvertValue
        {
            get
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null) { return setting.AbbreviationInvert; }
                return "";
            }
            set
            {
                ((SettingsGlobals)Settings).AbbreviationInvert = value;
                OnPropertyChanged("AbbrevInvertValue");
            }
        }


        public string AbbrevInvertWithWallValue
        {
            get
            {
                SettingsGlobals setting = (SettingsGlobals)Settings;
                if (setting != null) { return setting.AbbreviationInvertWithWall; }
                return "";
            }
            set
            {
                ((SettingsGlobals)Settings).AbbreviationInvertWithWall = value;
                OnPropertyChanged("AbbrevInvertWithWallValue");
            }
        }

        /// <summary>
        /// A fixed default is enabled only while the user is not asked at run time.
        /// </summary>
        public bool IsSelectionModeDefaultEnabled { get { return !PromptForSelectionMode; } }
        /// <summary>
        /// Example: with Settings null, PromptForSelectionFilter returns its fallback true, so this
        /// returns false. It has no setter; PromptForSelectionFilter's setter raises its
        /// notification.
        /// </summary>
        public bool IsSelectionFilterDefaultEnabled { get { return !PromptForSelectionFilter; } }

        /// <summary>
        /// Returns a fixed pack URI resource path that does not depend on Settings.
        /// </summary>
        public string CommandActiveIconPath
        {
            get { return "pack://application:,,,/TelteVio;component/Resources/PNPT_Lbl_32"; }
        }

        /// <summary>
        /// Returns the same path string as CommandActiveIconPath.
        /// </summary>
        public string CommandInactiveIconPath
        {
            get { return "pack://application:,,,/TelteVio;component/Resources/PNPT_Lbl_32"; }
        }

        #endregion

        #region Constructor(s)


        /// <summary>
        /// Assigns nothing to Settings. The getters' fallbacks apply only while it is null, and the
        /// unchecked setters from SelectedElevationModeValue onward need it assigned first.
        /// </summary>
        public VmSettingsGlobal() : base() { }

        /// <summary>
        /// The parameter type makes Settings start as a SettingsGlobals, which every cast in this
        /// class requires. A null argument gives the fallback behavior.
        /// </summary>
        public VmSettingsGlobal(SettingsGlobals settings) : base() 
        {
            Settings = settings;
        }

        #endregion

        #region Public Methods


        #endregion
    }

}
