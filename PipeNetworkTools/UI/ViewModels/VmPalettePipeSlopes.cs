/*
 * View model for one pipe row in a slope palette. It shows the pipe's name, size and measured
 * slope and lets the user set an assigned slope, which is written to the pipe as XData. The
 * assigned slope is kept in decimal form and converted to and from the display slope mode on each
 * read and write. That mode comes from the global settings when SlopeModeUseGlobals is set, and
 * from the palette's own mode otherwise. Every setter of the assigned slope writes the XData at
 * once through AssignSlopes before raising the change.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Civil.DatabaseServices;

using PipeNetworkToolsCore;
using PipeNetworkToolsCore.PaletteSets;

using RaldaTia.Modules;
using RaldaTia.Localization;

using DialogHelper = PipeNetworkTools.Objects.DialogHelper;

using FlexLicense;


using Settings;
using Settings.Enums;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace PipeNetworkTools.UI.ViewModels
{
    public class VmPalettePipeSlopes : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Kept as passed to the first constructor; the slope conversions read _SAPSettings and
        /// _settingsGlobals instead.
        /// </summary>
        private SettingsAssignPipeSlopeValues _settings;
        private SettingsPipeSlopeSingleMultiple _SAPSettings;

        private SettingsGlobals _settingsGlobals;

        private ObjectId _pipeId;

        /// <summary>
        /// Assigned slope in decimal form, the same form that is stored in XData. The getters
        /// convert it to the display mode on every read.
        /// </summary>
        private double _assignedSlope;

        #endregion

        #region Events...

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void TriggerChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Properties...


        public ObjectId PipeId
        {
            get { return _pipeId; }
        }

        public double AssignedSlope
        {
            get
            {
                
                return GenMath.ConvertDecimalToSlope(_assignedSlope,_SAPSettings.SlopeModeUseGlobals ? _settingsGlobals.SlopeMode : _SAPSettings.SlopeMode);
                
                
            }
            set
            {
                // Converts the entered value back to decimal using the same mode choice as the
                // getter, so a later read shows it in the same mode. The XData is then written
                // right away.
                _assignedSlope = GenMath.ConvertSlopeToDecimal(value, _SAPSettings.SlopeModeUseGlobals ? _settingsGlobals.SlopeMode : _SAPSettings.SlopeMode);

                AssignSlopes();
                OnPropertyChanged("AssignedSlope");
            }
        }

        public string AssignedSlopeString
        {
            get
            {
                // Precision and leading zeros fall back to 0 when no global settings were loaded.
                return Formatting.LeadingDigits(Formatting.CorrectPrecision(GenMath.ConvertDecimalToSlope(_assignedSlope, _SAPSettings.SlopeModeUseGlobals ? _settingsGlobals.SlopeMode : _SAPSettings.SlopeMode), _settingsGlobals != null ? _settingsGlobals.Precision : 0), _settingsGlobals != null ? _settingsGlobals.LeadingZeros : 0);
            }
            set
            {
                double slope;
                // TryParse sets slope to 0 when the text is not a number, so unreadable input
                // assigns a zero slope and still writes it to the pipe.
                double.TryParse(value, out slope);


                _assignedSlope = GenMath.ConvertSlopeToDecimal(slope, _SAPSettings.SlopeModeUseGlobals ? _settingsGlobals.SlopeMode : _SAPSettings.SlopeMode);
                AssignSlopes();
                OnPropertyChanged("AssignedSlopeString");
            }
        }

        public double ActualSlope
        {
            get
            {
                // With no pipe the slope is 0. Without pipe-slope settings, the pipe's slope is
                // returned as the raw decimal with no mode conversion.
                if(_pipeId != ObjectId.Null)
                {
                    if(_SAPSettings != null)
                    {
                        return GenMath.ConvertDecimalToSlope(GenPipeNetworkFunctions.GetPipeSlope(_pipeId), _SAPSettings.SlopeModeUseGlobals ? _settingsGlobals.SlopeMode : _SAPSettings.SlopeMode);
                    }
                    else
                    {
                        return GenPipeNetworkFunctions.GetPipeSlope(_pipeId);
                    }
                }

                return 0.0;
            }
        }

        public string ActualSlopeString
        {
            get
            {
                return Formatting.LeadingDigits(Formatting.CorrectPrecision(ActualSlope, _settingsGlobals != null ? _settingsGlobals.Precision : 0), _settingsGlobals != null ? _settingsGlobals.LeadingZeros : 0);
            }
        }

        public string PipeSize
        {
            get
            {
                if(_pipeId !=ObjectId.Null)
                {
                    // Pipe size uses the same precision and leading-zero rules as the slopes; a
                    // null pipe gives an empty string.
                    return Formatting.LeadingDigits(Formatting.CorrectPrecision( GenPipeNetworkFunctions.GetPipeSize(_pipeId), _settingsGlobals != null ? _settingsGlobals.Precision : 0), _settingsGlobals != null ? _settingsGlobals.LeadingZeros : 0);
                }

                return "";
            }
        }

        public string PipeName
        {
            get
            {
                if(_pipeId != ObjectId.Null)
                {
                    return GenPipeNetworkFunctions.GetPartName(_pipeId);
                }

                return "";
            }
        }
        #endregion

        #region Constructor

        public VmPalettePipeSlopes()
        {
            // Only reads settings; PipeId stays null, so the row shows zero slopes and an empty
            // name and size.
            GetSettings();
        }

        /// <summary>
        /// The stored decimal value is kept as it is, as the getters convert it to the slope mode;
        /// it is only set when mode settings exist, otherwise it stays 0.
        /// </summary>
        public VmPalettePipeSlopes(ObjectId pipeId, SettingsAssignPipeSlopeValues settings)
        {
            _settings = settings;
            _pipeId = pipeId;

            GetSettings();

            if(_pipeId != ObjectId.Null)
            {
                // Reads the slope stored earlier on the pipe. Text that is not numeric resets the
                // value to 0, and Double.Parse reads it using the current culture.
                string s = GenPipeNetworkFunctions.XDATAGetAssociatedPipeSlope(_pipeId, Globals.AppData);

                if(GenMath.IsNumeric(s))
                {
                    double pSlope = Double.Parse(s);

                    if(_SAPSettings != null)
                    {
                        _assignedSlope = pSlope;
                    }
                }
                else
                {
                    _assignedSlope = 0.0;
                }

            }
            else
            {
                _assignedSlope = 0.0;
            }
        }

        /// <summary>
        /// As in the other constructor, the stored string is kept as the decimal value with no
        /// conversion.
        /// </summary>
        public VmPalettePipeSlopes(ObjectId pipeId, SettingsPipeSlopeSingleMultiple settings)
        {
            _SAPSettings = settings;
            _pipeId = pipeId;

            GetSettings();

            if (_pipeId != ObjectId.Null)
            {
                string s = GenPipeNetworkFunctions.XDATAGetAssociatedPipeSlope(_pipeId, Globals.AppData);

                if (GenMath.IsNumeric(s))
                {
                    double pSlope = Double.Parse(s);

                    if (_SAPSettings != null)
                    {
                        _assignedSlope = pSlope;
                    }
                }
                else
                {
                    _assignedSlope = 0.0;
                }

            }
            else
            {
                _assignedSlope = 0.0;
            }
        }

        #endregion


        #region Functions...

        public void AssignSlopes()
        {       
            // The transaction is started before the lock is taken, and both are disposed in the
            // reverse order.
            using (Transaction t = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    try
                    {
                        // An id that is not a pipe gives null here; the resulting exception is
                        // caught below.
                        Pipe p = t.GetObject(_pipeId, OpenMode.ForRead) as Pipe;

                        // The value is written with the current culture's ToString, which matches
                        // the Double.Parse the constructors use to read it back.
                        GenPipeNetworkFunctions.AddPipeSlopeXdata(_pipeId, p.Handle.ToString(), _assignedSlope.ToString(), Globals.AppData);
                        t.Commit();
                    }
                    catch (Exception)
                    {

                        // Returning before Commit disposes the transaction uncommitted, so any
                        // partial change is rolled back.
                        return;
                    }
                }
            }
        }


        private void GetSettings()
        {
            // Every instance re-reads the settings from the shared application object.
            SettingsCollection settings = PipeNetworkToolsCommands.appDataObject.ReadSettings(false, "");

            // The `as` casts leave a field null when the collection has no settings of that type.
            _SAPSettings = settings.GetSettingsByType(typeof(SettingsPipeSlopeSingleMultiple)) as SettingsPipeSlopeSingleMultiple;
            _settingsGlobals = settings.GetSettingsByType(typeof(SettingsGlobals)) as SettingsGlobals;
        }

        /// <summary>
        /// Bindings re-read the measured and assigned slopes after the drawing or the settings
        /// change.
        /// </summary>
        public void RefreshData()
        {
            TriggerChanged("ActualSlope");
            TriggerChanged("AssignedSlope");
        }

        #endregion
    }
}
