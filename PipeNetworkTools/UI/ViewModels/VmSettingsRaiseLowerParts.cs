/*
 * View model for the raise/lower-parts settings page. Each of its four properties casts the base
 * Settings object to SettingsRaiseLowerPipes and reads or writes one field. Getters return a
 * default and setters skip both the write and the notification while no settings object is set.
 * Whatever settings object the constructor receives is the one every property edits.
 */
using System.Runtime.CompilerServices;

using Settings;
using Settings.Enums;

namespace PipeNetworkTools.UI.ViewModels
{
    class VmSettingsRaiseLowerParts : VmPNPTContainerBase
    {
        #region ViewModel functions/properties

        /// <summary>
        /// The fallbacks are AlignMode.TopOffset here and SlopeMode.GradeTopToTop below. If
        /// Settings holds another type, the casts throw InvalidCastException.
        /// </summary>
        public AlignMode ElevationMode
        {
            get
            {
                return Settings != null ? ((SettingsRaiseLowerPipes)Settings).ElevationMode : AlignMode.TopOffset;
            }
            set
            {
                if (Settings != null)
                {
                    ((SettingsRaiseLowerPipes)Settings).ElevationMode = value;
                    OnPropertyChanged("ElevationMode");
                }
            }
        }

        public SlopeMode SlopeMode
        {
            get
            {
                return Settings != null ? ((SettingsRaiseLowerPipes)Settings).SlopeMode : SlopeMode.GradeTopToTop;
            }
            set
            {
                if (Settings != null)
                {
                    ((SettingsRaiseLowerPipes)Settings).SlopeMode = value;
                    OnPropertyChanged("SlopeMode");
                }
            }
        }

        public bool AlignModeUseGlobals
        {
            get
            {
                // A null Settings casts to null without throwing, so the getter returns false.
                var s = (SettingsRaiseLowerPipes)Settings;
                return s != null && s.AlignModeUseGlobals;
            }
            set
            {
                if (Settings != null)
                {
                    ((SettingsRaiseLowerPipes)Settings).AlignModeUseGlobals = value;
                    OnPropertyChanged("AlignModeUseGlobals");
                }
            }
        }

        public bool SlopeModeUseGlobals
        {
            get
            {
                var s = (SettingsRaiseLowerPipes)Settings;
                return s != null && s.SlopeModeUseGlobals;
            }
            set
            {
                if (Settings != null)
                {
                    ((SettingsRaiseLowerPipes)Settings).SlopeModeUseGlobals = value;
                    OnPropertyChanged("SlopeModeUseGlobals");
                }
            }
        }
        #endregion


        #region constructors

        /// <summary>
        /// Leaves Settings unassigned, so the properties return their fallbacks.
        /// </summary>
        public VmSettingsRaiseLowerParts() : base()
        {
        }

        /// <summary>
        /// A null argument is stored as given, and the properties then behave as with the
        /// parameterless constructor.
        /// </summary>
        public VmSettingsRaiseLowerParts(SettingsRaiseLowerPipes settings) : base()
        {
            Settings = settings;
        }
        #endregion
    }
}
