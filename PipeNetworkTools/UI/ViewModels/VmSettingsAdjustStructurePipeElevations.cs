/*
 * A bindable view model for the "adjust structure pipe elevations" settings tab. It exposes an
 * elevation mode, a slope mode and two "use globals" flags. It reads and writes them on the base
 * Settings reference, cast to SettingsAdjustPipeElevationsToSurface, the same settings type the
 * pipe-to-surface tab uses. With no settings object, getters return 0 or false and setters store
 * nothing and raise no notification.
 */
using Settings.Enums;

namespace PipeNetworkTools.UI.ViewModels
{
    class VmSettingsAdjustStructurePipeElevations : VmPNPTContainerBase
    {
        public AlignMode ElevationMode
        {
            get
            {
                if (Settings != null)
                {
                    // The cast requires Settings to be a SettingsAdjustPipeElevationsToSurface.
                    // Any other settings type throws InvalidCastException here.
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
                // A null Settings passes the cast and fails this check, so the getter returns
                // false.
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
        /// Leaves Settings unassigned, so the properties return their defaults and ignore writes
        /// until settings are supplied.
        /// </summary>
        public VmSettingsAdjustStructurePipeElevations() { }
        /// <summary>
        /// Only accepts the pipe-to-surface settings type, which matches the casts in every
        /// property.
        /// </summary>
        public VmSettingsAdjustStructurePipeElevations(Settings.SettingsAdjustPipeElevationsToSurface settings) : base()
        {
            this.Settings = settings;
        }
    }
}
