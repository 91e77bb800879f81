/*
 * Relays four daylight options, the elevation and slope modes and their use-globals flags, between
 * the view and the settings object held in the base class's Settings property. Settings comes from
 * the second constructor or is assigned later.
 */
using MELMEVEX_AppCoreResources.Core;
using Settings;
using Settings.Enums;


namespace PipeNetworkTools.UI.ViewModels
{
    
    /// <summary>
    /// Exposes daylight pipe-to-surface options; every accessor tolerates a missing settings
    /// object.
    /// </summary>
    class VmSettingsDaylightPipeToSurface : VmPNPTContainerBase
    {
        public AlignMode ElevationMode
        {
            // Without settings the modes read as KeepExisting and the flags as false, and setters
            // ignore writes.
            get => Settings != null ? ((Settings.SettingsDaylightPipeToSurface)Settings).ElevationMode : AlignMode.KeepExisting;
            // The direct cast throws if Settings holds another settings type; the flag getters use
            // as and fall back to false instead.
            set
            {
                if (Settings == null) return;

                ((Settings.SettingsDaylightPipeToSurface)Settings).ElevationMode = value;

                // No equality check comes first, so every accepted write notifies, even one that
                // repeats the stored value.
                OnPropertyChanged(nameof(ElevationMode));
            }
        }
        public SlopeMode SlopeMode
        {
            get => Settings != null ? ((Settings.SettingsDaylightPipeToSurface)Settings).SlopeMode : SlopeMode.KeepExisting;
            set
            {
                if (Settings == null) return;

                ((Settings.SettingsDaylightPipeToSurface)Settings).SlopeMode = value;

                OnPropertyChanged(nameof(SlopeMode));
            }
        }

        public bool AlignModeUseGlobals
        {
            get => (Settings as Settings.SettingsDaylightPipeToSurface)?.AlignModeUseGlobals ?? false;
            set
            {
                // The early return also skips the notification, so the view is never told about a
                // write that was dropped.
                if (Settings == null) return;

                ((Settings.SettingsDaylightPipeToSurface)Settings).AlignModeUseGlobals = value;

                OnPropertyChanged(nameof(AlignModeUseGlobals));
            }
        }
        public bool SlopeModeUseGlobals
        {
            get => (Settings as Settings.SettingsDaylightPipeToSurface)?.SlopeModeUseGlobals ?? false;
            set
            {
                if (Settings == null) return;

                ((Settings.SettingsDaylightPipeToSurface)Settings).SlopeModeUseGlobals = value;

                OnPropertyChanged(nameof(SlopeModeUseGlobals));
            }
        }

        /// <summary>
        /// Leaves Settings unset, so the properties return their defaults until settings are
        /// assigned.
        /// </summary>
        public VmSettingsDaylightPipeToSurface()
        {
            
        }

        
        public VmSettingsDaylightPipeToSurface(Settings.SettingsDaylightPipeToSurface settings)
        {
            // A null argument is accepted and behaves like the parameterless constructor.
            Settings = settings;
        }
    }
}
