/*
 * A bindable view model for the "adjust pipe elevations to surface" settings tab. It wraps a
 * SettingsAdjustPipeElevationsToSurface object and exposes its elevation mode, slope mode and the
 * two flags that choose global values instead. Every getter and setter casts the base Settings
 * reference to that type. With no settings object, getters return 0 or false and setters neither
 * store a value nor raise a notification.
 */
using Settings.Enums;

namespace PipeNetworkTools.UI.ViewModels
{
    class VmSettingsAdjustPipeToSurface : VmPNPTContainerBase
    {
        /// <summary>
        /// Bound as ElevationMode, but it is typed as AlignMode and maps to the settings object's
        /// ElevationMode.
        /// </summary>
        public AlignMode ElevationMode
        {
            get
            {
                if (Settings != null)
                {
                    return ((Settings.SettingsAdjustPipeElevationsToSurface)Settings).ElevationMode;
                }
                return 0;
            }
            set
            {
                if (this.Settings != null)
                {
                    ((Settings.SettingsAdjustPipeElevationsToSurface)Settings).ElevationMode = value;

                    OnPropertyChanged("ElevationMode");
                }
            }
        }
        public SlopeMode SlopeMode
        {
            get
            {
                if (Settings != null)
                {
                    return ((Settings.SettingsAdjustPipeElevationsToSurface)Settings).SlopeMode;
                }
                return 0;
            }
            set
            {
                if (this.Settings != null)
                {
                    ((Settings.SettingsAdjustPipeElevationsToSurface)Settings).SlopeMode = value;

                    OnPropertyChanged("SlopeMode");
                }
            }
        }
        public bool AlignModeUseGlobals
        {
            get
            {
                // The direct cast on a null Settings yields null, so this check behaves like the
                // one in the setter. A Settings object of another type would throw
                // InvalidCastException here instead.
                if (((Settings.SettingsAdjustPipeElevationsToSurface)Settings) != null)
                {
                    return ((Settings.SettingsAdjustPipeElevationsToSurface)Settings).AlignModeUseGlobals;
                }
                return false;
            }
            set
            {
                if (this.Settings != null)
                {
                    ((Settings.SettingsAdjustPipeElevationsToSurface)Settings).AlignModeUseGlobals = value;

                    OnPropertyChanged(nameof(this.AlignModeUseGlobals));
                }
            }
        }
        public bool SlopeModeUseGlobals
        {
            get
            {
                if (((Settings.SettingsAdjustPipeElevationsToSurface)Settings) != null)
                {
                    return ((Settings.SettingsAdjustPipeElevationsToSurface)Settings).SlopeModeUseGlobals;
                }
                return false;
            }
            set
            {
                if (this.Settings != null)
                {
                    ((Settings.SettingsAdjustPipeElevationsToSurface)Settings).SlopeModeUseGlobals = value;

                    OnPropertyChanged(nameof(this.SlopeModeUseGlobals));
                }
            }
        }

        /// <summary>
        /// Without a settings object, every property returns its default value and ignores writes.
        /// </summary>
        public VmSettingsAdjustPipeToSurface() { }
        public VmSettingsAdjustPipeToSurface(Settings.SettingsAdjustPipeElevationsToSurface settings) : base()
        {
            this.Settings = settings;
        }
    }
}
