/*
 * A view model for the swap-parts settings page. It exposes the description flag, the elevation
 * alignment mode and the use-globals flag of a SettingsSwapMultipleNetworkParts object, with
 * fallbacks of false or Invert when no settings are present.
 */
using MELMEVEX_AppCoreResources.Core;

namespace PipeNetworkTools.UI.ViewModels
{
    /// <summary>
    /// Settings page for swapping parts; the backing _settings may come from the constructor or be
    /// re-read from Settings by ElevationMode and MaintainDescriptions.
    /// </summary>
    class VmSettingsSwapMultipleParts : VmPNPTContainerBase
    {
        /// <summary>
        /// Any getter or setter of MaintainDescriptions or ElevationMode reassigns this from
        /// Settings whenever Settings is non-null. Settings therefore overrides the constructor
        /// value, and a Settings object of another type clears it to null through the as cast.
        /// </summary>
        private Settings.SettingsSwapMultipleNetworkParts _settings;

        public bool MaintainDescriptions
        {   get
            {
                if (Settings != null) _settings = Settings as Settings.SettingsSwapMultipleNetworkParts;
                if (_settings != null)
                    return _settings.MaintainDescriptions;
                // False is the default when neither source holds settings.
                return false;
            }
            set 
            {
                if (Settings != null) _settings = Settings as Settings.SettingsSwapMultipleNetworkParts;
                if (_settings != null)
                {
                    _settings.MaintainDescriptions = value;
                    // Unlike ElevationMode, this notification is skipped when no settings object
                    // exists.
                    OnPropertyChanged("MaintainDescriptions");
                }
            }
        }

        public Settings.Enums.AlignMode ElevationMode
        {
            get
            {
                if(Settings != null)
                {
                    _settings = Settings as Settings.SettingsSwapMultipleNetworkParts;
                }
                if(_settings != null)
                {
                    return _settings.ElevationMode;
                }
                // Invert is the fallback elevation mode.
                return global::Settings.Enums.AlignMode.Invert;
            }
            set
            {
                if (Settings != null)
                {
                    _settings = Settings as Settings.SettingsSwapMultipleNetworkParts;
                }
                if (_settings != null)
                {
                    _settings.ElevationMode = value;
                }
                // Raised even when no settings object received the value.
                OnPropertyChanged("ElevationMode");
            }
        }

        public bool AlignModeUseGlobals
        {
            get
            {
                // A null Settings casts to null and reads as false; Settings of any other type
                // throws here.
                Settings.SettingsSwapMultipleNetworkParts settings = (Settings.SettingsSwapMultipleNetworkParts)Settings;
                return settings != null && settings.AlignModeUseGlobals;
            }
            set
            {
                if (Settings != null)
                {
                    ((Settings.SettingsSwapMultipleNetworkParts)Settings).AlignModeUseGlobals = value;
                    OnPropertyChanged("AlignModeUseGlobals");
                }
            }
        }



        public VmSettingsSwapMultipleParts()
        {
        }
        /// <summary>
        /// Only _settings is set, not Settings, so AlignModeUseGlobals reads false and discards
        /// writes until Settings is assigned elsewhere.
        /// </summary>
        public VmSettingsSwapMultipleParts(Settings.SettingsSwapMultipleNetworkParts settings)
        {
            _settings = settings;
        }
    }
}
