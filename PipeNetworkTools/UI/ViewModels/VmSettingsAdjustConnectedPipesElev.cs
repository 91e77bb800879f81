/*
 * A bindable view model for the "adjust connected pipes elevation" settings tab. It exposes that
 * settings object's align mode, slope mode and their two "use globals" flags as properties. The
 * base Settings reference is cast to SettingsAdjustConnectedPipesElev on every access; with no
 * settings object, getters return 0 or false and setters do nothing. A change notification is
 * raised only when a value is actually stored.
 */
using Settings.Enums;

namespace PipeNetworkTools.UI.ViewModels
{
    class VmSettingsAdjustConnectedPipesElev : VmPNPTContainerBase
    {
        public AlignMode ElevationMode
        {
            get
            {
                if (Settings != null)
                {
                    return ((Settings.SettingsAdjustConnectedPipesElev)Settings).AlignMode;
                }
                // With no settings object, the getter returns the AlignMode value 0.
                return 0;
            }
            set
            {
                if (this.Settings != null)
                {
                    ((Settings.SettingsAdjustConnectedPipesElev)Settings).AlignMode = value;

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
                    return ((Settings.SettingsAdjustConnectedPipesElev)Settings).SlopeMode;
                }
                return 0;
            }
            set
            {
                if (this.Settings != null)
                {
                    ((Settings.SettingsAdjustConnectedPipesElev)Settings).SlopeMode = value;

                    OnPropertyChanged("SlopeMode");
                }
            }
        }
        public bool AlignModeUseGlobals
        {
            get
            {
                // The cast is applied before the null check. A null Settings passes through the
                // cast as null, but a Settings object of another type throws InvalidCastException.
                if(((Settings.SettingsAdjustConnectedPipesElev)Settings)!= null)
                {
                    return ((Settings.SettingsAdjustConnectedPipesElev)Settings).AlignModeUseGlobals;
                }
                return false;
            }
            set
            {
                if (this.Settings != null)
                {
                    ((Settings.SettingsAdjustConnectedPipesElev)Settings).AlignModeUseGlobals = value;

                    OnPropertyChanged(nameof(this.AlignModeUseGlobals));
                }
            }
        }
        public bool SlopeModeUseGlobals
        {
            get
            {
                if (((Settings.SettingsAdjustConnectedPipesElev)Settings) != null)
                {
                    return ((Settings.SettingsAdjustConnectedPipesElev)Settings).SlopeModeUseGlobals;
                }
                return false;
            }
            set
            {
                if (this.Settings != null)
                {
                    ((Settings.SettingsAdjustConnectedPipesElev)Settings).SlopeModeUseGlobals = value;

                    OnPropertyChanged(nameof(this.SlopeModeUseGlobals));
                }
            }
        }

        /// <summary>
        /// Leaves Settings unassigned, so every property reads its default until a settings object
        /// is set.
        /// </summary>
        public VmSettingsAdjustConnectedPipesElev() { }
        public VmSettingsAdjustConnectedPipesElev(Settings.SettingsAdjustConnectedPipesElev settings) : base()
        {
            this.Settings = settings;
        }
    }
}
