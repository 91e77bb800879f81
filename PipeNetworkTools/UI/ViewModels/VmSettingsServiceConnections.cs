/*
 * View model for the service-connection settings page. Each of its four properties casts the base
 * Settings object to SettingsServiceConnections and reads or writes a single field. With no
 * settings object set, getters fall back to a default and setters neither write nor notify. The
 * object passed to the constructor is the one the page edits.
 */
using System.Runtime.CompilerServices;

using Settings;
using Settings.Enums;

namespace PipeNetworkTools.UI.ViewModels
{
    class VmSettingsServiceConnections : VmPNPTContainerBase
    {
        #region ViewModel functions/properties

        /// <summary>
        /// Returns AlignMode.TopOffset while Settings is null. A Settings object of another type
        /// makes the cast throw InvalidCastException.
        /// </summary>
        public AlignMode ElevationMode
        {
            get
            {
                return Settings != null ? ((SettingsServiceConnections)Settings).ElevationMode : AlignMode.TopOffset;
            }
            set
            {
                if (Settings != null)
                {
                    ((SettingsServiceConnections)Settings).ElevationMode = value;
                    OnPropertyChanged("ElevationMode");
                }
            }
        }

        public SlopeMode SlopeMode
        {
            get
            {
                // The fallback while no settings object is set is SlopeMode.GradeTopToTop.
                return Settings != null ? ((SettingsServiceConnections)Settings).SlopeMode : SlopeMode.GradeTopToTop;
            }
            set
            {
                if (Settings != null)
                {
                    ((SettingsServiceConnections)Settings).SlopeMode = value;
                    OnPropertyChanged("SlopeMode");
                }
            }
        }

        public bool AlignModeUseGlobals
        {
            get
            {
                // Casting null yields null, so the getter reports false when no settings object is
                // set.
                var s = (SettingsServiceConnections)Settings;
                return s != null && s.AlignModeUseGlobals;
            }
            set
            {
                if (Settings != null)
                {
                    ((SettingsServiceConnections)Settings).AlignModeUseGlobals = value;
                    OnPropertyChanged("AlignModeUseGlobals");
                }
            }
        }

        public bool SlopeModeUseGlobals
        {
            get
            {
                var s = (SettingsServiceConnections)Settings;
                return s != null && s.SlopeModeUseGlobals;
            }
            set
            {
                if (Settings != null)
                {
                    ((SettingsServiceConnections)Settings).SlopeModeUseGlobals = value;
                    OnPropertyChanged("SlopeModeUseGlobals");
                }
            }
        }
        #endregion


        #region constructors

        /// <summary>
        /// Assigns nothing, so every getter returns its fallback until Settings is set.
        /// </summary>
        public VmSettingsServiceConnections() : base()
        {
        }

        /// <summary>
        /// A null argument leaves the page showing its defaults and ignoring edits.
        /// </summary>
        public VmSettingsServiceConnections(SettingsServiceConnections settings)
        {
            Settings = settings;
        }
        #endregion
    }

}
