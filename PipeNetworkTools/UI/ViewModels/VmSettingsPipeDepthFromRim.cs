/*
 * View model for the pipe-depth-from-rim settings dialog. Each property reads and writes a field
 * of the inherited Settings object, cast to SettingsSetPipeDepthFromRim. With no settings
 * attached, the getters return fixed fallbacks (Center, Traditional, false), and the setters
 * neither store anything nor raise a notification.
 */
using System.Windows;

using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;

using Settings;
using Settings.Enums;
using PipeNetworkTools.Graphics;

namespace PipeNetworkTools.UI.ViewModels
{
    class VmSettingsPipeDepthFromRim : VmPNPTContainerBase
    {
        #region Private Properties


        #endregion

        #region Public Properties
        public AlignMode ElevationMode
        {
            get
            {
                // If Settings holds another type, the cast throws InvalidCastException.
                if (Settings != null) { return ((SettingsSetPipeDepthFromRim)Settings).ElevationMode; }
                return AlignMode.Center;
            }

            set
            {
                // Without settings the value is dropped and the binding gets no change
                // notification.
                if (Settings != null)
                {
                    ((SettingsSetPipeDepthFromRim)Settings).ElevationMode = value;
                    OnPropertyChanged("ElevationMode");
                }
            }
        }

        public SlopeMode SlopeMode
        {
            get
            {
                if (Settings != null) { return ((SettingsSetPipeDepthFromRim)Settings).SlopeMode; }
                return SlopeMode.Traditional;
            }

            set
            {
                if (Settings != null)
                {
                    ((SettingsSetPipeDepthFromRim)Settings).SlopeMode = value;
                    OnPropertyChanged("SlopeMode");
                }
            }
        }

        public bool AlignModeUseGlobals
        {
            get 
            {
                // A cast of null yields null, so the null check after the cast still works.
                SettingsSetPipeDepthFromRim setting = (SettingsSetPipeDepthFromRim)Settings;
                if (setting != null) { return setting.AlignModeUseGlobals; }
                return false;
            }

            set
            {
                if (Settings != null)
                {
                    ((SettingsSetPipeDepthFromRim)Settings).AlignModeUseGlobals = value;
                    OnPropertyChanged("AlignModeUseGlobals");
                }
            }
        }

        public bool SlopeModeUseGlobals
        {
            get
            {
                SettingsSetPipeDepthFromRim setting = (SettingsSetPipeDepthFromRim)Settings;
                if (setting != null) { return setting.SlopeModeUseGlobals; }
                return false;
            }

            set
            {
                if (Settings != null)
                {
                    ((SettingsSetPipeDepthFromRim)Settings).SlopeModeUseGlobals = value;
                    OnPropertyChanged("SlopeModeUseGlobals");
                }
            }
        }


        #endregion

        #region Constructor(s)
        /// <summary>
        /// Leaves Settings unset, so every property returns its fallback until Settings is
        /// assigned.
        /// </summary>
        public VmSettingsPipeDepthFromRim() : base() { }

        /// <summary>
        /// Stores the given object as the base Settings, which every property reads back through a
        /// cast.
        /// </summary>
        public VmSettingsPipeDepthFromRim(SettingsSetPipeDepthFromRim settings) : base() 
        {
            Settings = settings;
        }



        #endregion

        #region Commands


        #endregion
    }

}
