/*
 * Binds a SettingsPipeLabel object to the pipe label options dialog. Each property casts the base
 * Settings value to SettingsPipeLabel. When that is null, the getter returns a fixed fallback and
 * the setter returns without storing or notifying. Otherwise the setter writes the field and
 * raises OnPropertyChanged with the property's own name. Two booleans are views of one stored
 * flag. ElevationMode and the abbreviations sit beside UseGlobals switches that this class only
 * stores. The object given to the constructor is modified directly by the setters.
 */
using System.Windows;
using RaldaTia.Localization;

using Settings;
using Settings.Enums;
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;

namespace PipeNetworkTools.UI.ViewModels
{
    /// <summary>
    /// View model for the pipe label options. Getters return fixed fallbacks and setters do nothing
    /// while Settings is null.
    /// </summary>
    public class VmSettingsPipeLabel : VmPNPTContainerBase
    {
        #region Private Properties


        #endregion

        #region Public Properties
        #region Label Settings
        /// <summary>
        /// LabelTypeIsMLeader and LabelTypeIsMText are two views of one stored flag, UseMLeader, so
        /// setting either one flips the other.
        /// </summary>
        public bool LabelTypeIsMLeader
        {
            // With null Settings the fallback is true, which matches LabelTypeIsMText's fallback
            // of false, so the pair stays consistent even without settings.
            get 
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return setting.UseMLeader; }
                return true;
            }

            // Example: setting true stores UseMLeader as true, after which LabelTypeIsMText reads
            // false; with null Settings the value is dropped.
            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null)
                {
                    setting.UseMLeader = value;
                    // Only this property's notification is raised, so a view bound to
                    // LabelTypeIsMText is not told that it changed too.
                    OnPropertyChanged("LabelTypeIsMLeader");
                }
            }
        }

        public bool LabelTypeIsMText
        {
            get 
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return !setting.UseMLeader; }
                return false;
            }

            // Example: setting false stores UseMLeader as true, the same result as setting
            // LabelTypeIsMLeader to true.
            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null)
                {
                    // Stored inverted: true here means UseMLeader is false.
                    setting.UseMLeader = !value;
                    OnPropertyChanged("LabelTypeIsMText");
                }
            }
        }

        
        /// <summary>
        /// The fallback Outside matches the elevation fallback on the global settings screen.
        /// </summary>
        public AlignMode ElevationMode
        {
            get
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return setting.ElevationMode; }
                return AlignMode.Outside;
            }

            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null)
                {
                    setting.ElevationMode = value;
                    OnPropertyChanged("ElevationMode");
                }
            }
        }

        /// <summary>
        /// Stored alongside ElevationMode; nothing in this class changes or hides ElevationMode
        /// based on this flag.
        /// </summary>
        public bool AlignModeUseGlobals
        {
            get 
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return setting.AlignModeUseGlobals; }
                return false;
            }

            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if(setting != null)
                {
                    setting.AlignModeUseGlobals = value;
                    OnPropertyChanged("AlignModeUseGlobals");
                }
            }
        }

        /// <summary>
        /// Goes with the five abbreviation properties below; setting it leaves their stored strings
        /// untouched.
        /// </summary>
        public bool AbbrevUseGlobals
        {
            get
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return setting.AbbrevUseGlobals; }
                return false;
            }

            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null)
                {
                    setting.AbbrevUseGlobals = value;
                    OnPropertyChanged("AbbrevUseGlobals");
                }
            }
        }

        /// <summary>
        /// This and the following label toggles, through AllCaps, all fall back to true, so with
        /// null Settings every toggle reads as on.
        /// </summary>
        public bool LabelSurfaceElevation
        {
            get 
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return setting.LabelSurfaceElevation; }
                return true;
            }

            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null)
                {
                    setting.LabelSurfaceElevation = value;
                    OnPropertyChanged("LabelSurfaceElevation");
                }
            }
        }

        /// <summary>
        /// Reads and writes a stored field of the same name, unlike the next two properties, whose
        /// stored names differ from their public names.
        /// </summary>
        public bool LabelAlignmentStation
        {
            get 
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return setting.LabelAlignmentStation; }
                return true;
            }

            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null)
                {
                    setting.LabelAlignmentStation = value;
                    OnPropertyChanged("LabelAlignmentStation");
                }
            }
        }

        /// <summary>
        /// The public name differs from the stored field: this maps to LabelStationOffset.
        /// </summary>
        public bool LabelAlignmentOffset
        {
            get 
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return setting.LabelStationOffset; }
                return true;
            }

            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null)
                {
                    setting.LabelStationOffset = value;
                    // The notification uses the public name, not the stored field name, because
                    // bindings listen for the property name.
                    OnPropertyChanged("LabelAlignmentOffset");
                }
            }
        }

        /// <summary>
        /// This maps to LabelAlignmentSide, despite the offset-side name.
        /// </summary>
        public bool LabelOffsetSide
        {
            get 
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return setting.LabelAlignmentSide; }
                return true;
            }

            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null)
                {
                    setting.LabelAlignmentSide = value;
                    OnPropertyChanged("LabelOffsetSide");
                }
            }
        }

        /// <summary>
        /// Only stored here; this class converts no text to capitals.
        /// </summary>
        public bool AllCaps
        {
            get
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return setting.AllCaps; }
                return true;
            }

            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null)
                {
                    setting.AllCaps = value;
                    OnPropertyChanged("AllCaps");
                }
            }
        }

        /// <summary>
        /// Abbreviation strings fall back to empty and are stored as given, null included, with no
        /// trimming or length check.
        /// </summary>
        public string AbbrevCrown
        {
            get
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return setting.AbbreviationCrown; }
                return "";
            }
            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null)
                {
                    setting.AbbreviationCrown = value;
                    OnPropertyChanged("AbbrevCrown");
                }
            }
        }

        /// <summary>
        /// The plural public name maps to the singular stored field AbbreviationCrownWithWall;
        /// bindings and notifications use AbbrevCrownWithWalls.
        /// </summary>
        public string AbbrevCrownWithWalls
        {
            get
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return setting.AbbreviationCrownWithWall; }
                return "";
            }
            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null)
                {
                    setting.AbbreviationCrownWithWall = value;
                    OnPropertyChanged("AbbrevCrownWithWalls");
                }
            }
        }


        public string AbbrevCenterline
        {
            get
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return setting.AbbreviationCenterline; }
                return "";
            }
            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null)
                {
                    setting.AbbreviationCenterline = value;
                    OnPropertyChanged("AbbrevCenterline");
                }
            }
        }


        public string AbbrevInvert
        {
            get
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return setting.AbbreviationInvert; }
                return "";
            }
            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null)
                {
                    setting.AbbreviationInvert = value;
                    OnPropertyChanged("AbbrevInvert");
                }
            }
        }


        /// <summary>
        /// As with AbbrevCrownWithWalls, the public name is plural while the stored field
        /// AbbreviationInvertWithWall is singular.
        /// </summary>
        public string AbbrevInvertWithWalls
        {
            get
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return setting.AbbreviationInvertWithWall; }
                return "";
            }
            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null)
                {
                    setting.AbbreviationInvertWithWall = value;
                    OnPropertyChanged("AbbrevInvertWithWalls");
                }
            }
        }
        #endregion


        #region View Control Items

        /// <summary>
        /// Stored without a range check, so a negative value is kept as is. The fallback of 0
        /// matches VmSettingsGlobal.Precision.
        /// </summary>
        public int Precision
        {
            get
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null) { return setting.Precision; }
                return 0;
            }
            set
            {
                SettingsPipeLabel setting = (SettingsPipeLabel)Settings;
                if (setting != null)
                {
                    setting.Precision = value;
                    OnPropertyChanged("Precision");
                }
            }
        }
        #endregion
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Assigns nothing to Settings, so while it is null every property uses its fallback and
        /// every setter does nothing.
        /// </summary>
        public VmSettingsPipeLabel() : base() { }

        /// <summary>
        /// A null argument is accepted and gives the fallback behavior. A non-null one is edited in
        /// place by the setters.
        /// </summary>
        public VmSettingsPipeLabel(SettingsPipeLabel settings) : base() 
        {
            Settings = settings;
        }
        #endregion

        #region Commands





        #endregion
    }
}
