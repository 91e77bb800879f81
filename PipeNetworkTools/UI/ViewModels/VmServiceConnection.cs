/*
 * Presents one service connection between a main pipe and a service pipe to WPF bindings. Almost
 * every public property reads or writes the wrapped ServiceConnection. Numbers are formatted with
 * the global precision and leading-zero settings, and slopes are converted between the stored
 * decimal form and the vertical-per-unit-length form when that slope mode applies. Text setters
 * accept only numeric input or the ignore keyword, lock the active AutoCAD document while writing,
 * and announce the dependent display properties. GetSettings loads settings from application data
 * and GetPipeData fills a separate set of private fields from the drawing.
 */
using System;
using System.ComponentModel;

using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Modules;
using PipeNetworkToolsCore.Objects;
using Settings;
using Settings.Enums;
using PipeNetworkTools.UI;

using RaldaTia.Localization;

using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Input;


namespace PipeNetworkTools.UI.ViewModels
{
    /// <summary>
    /// The parameterless constructor leaves the wrapped connection unset, so properties that read
    /// it need an instance built by one of the other two constructors.
    /// </summary>
    public class VmServiceConnection : INotifyPropertyChanged
    {
        /// <summary>
        /// Source of nearly every public property; the constructors set it and ConnectionSettings
        /// writes its Settings.
        /// </summary>
        ServiceConnection _serviceConnection;

        /// <summary>
        /// Set by GetSettings or ConnectionSettings. This copy, not the connection's Settings, is
        /// the one GetPipeData reads.
        /// </summary>
        SettingsServiceConnections _settings;
        SettingsGlobals _settingsGlobals;

        /// <summary>
        /// These fields are written by GetPipeData and are not what the public properties show,
        /// which read the wrapped connection instead. GetPipeData reads _mainPipeId and
        /// _servicePipeId, so both must hold the pipe ids before it runs.
        /// </summary>
        private ObjectId _mainPipeId;
        private ObjectId _servicePipeId;
        private double _connectionAdjustment;
        private double _setServiceSlope;
        private double _serviceElevationAtMain;
        private double _mainPipeElevation;
        private double _actualServiceSlope;
        bool _ignoreSlope;
        bool _legacyNoData;


        #region Events
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling member's name when no argument is given, and the
        /// null-conditional call skips raising when nobody is subscribed.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Raises the same event as OnPropertyChanged; setters use it to announce other properties
        /// whose display depends on the value just written.
        /// </summary>
        public void TriggerChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Properties

        public long ID
        {
            get { return _serviceConnection.ConnectionId; }
        }

        /// <summary>
        /// The name is looked up from the pipe id on every read rather than stored.
        /// </summary>
        public string MainPipeName
        {
            get { return GenPipeNetworkFunctions.GetPartName(_serviceConnection.MainPipeId); }
        }

        public string ServicePipeName
        {
            get { return GenPipeNetworkFunctions.GetPartName(_serviceConnection.ServicePipeId); }
        }

        public string ServiceElevationAtMain
        {
            get
            {
                string sretval;

                // The branch reads SettingsGlobals, so without them the default precision is used.
                if (_serviceConnection.SettingsGlobals != null)
                {
                    // Correct Length, add zeros
                    sretval = Formatting.LeadingDigits(Formatting.CorrectPrecision(_serviceConnection.ServiceElevationAtMain, _serviceConnection.SettingsGlobals.Precision), _serviceConnection.SettingsGlobals.LeadingZeros);
                }
                else
                {
                    // Default Length
                    sretval = Formatting.CorrectPrecision(_serviceConnection.ServiceElevationAtMain, 2);
                }

                return sretval;
            }
        }

        /// <summary>
        /// Formatted like ServiceElevationAtMain: global precision and leading zeros when
        /// SettingsGlobals exists, otherwise precision 2 with no leading-zero step.
        /// </summary>
        public string MainPipeElevation
        {
            get
            {
                string sretval;

                if (_serviceConnection.SettingsGlobals != null)
                {
                    // Correct Length, add zeros
                    sretval = Formatting.LeadingDigits(Formatting.CorrectPrecision(_serviceConnection.MainPipeElevation, _serviceConnection.SettingsGlobals.Precision), _serviceConnection.SettingsGlobals.LeadingZeros);
                }
                else
                {
                    // Default Length
                    sretval = Formatting.CorrectPrecision(_serviceConnection.MainPipeElevation, 2);
                }

                return sretval;
            }
        }

        public string ConnectionAdjustment
        {
            get
            {
                // Unlike the two elevations, the fallback here still runs LeadingDigits, with 0 as
                // its count.
                if (_serviceConnection.SettingsGlobals != null)
                {
                    // Correct Length, add zeros
                    return Formatting.LeadingDigits(Formatting.CorrectPrecision(_serviceConnection.ConnectionAdjustment, _serviceConnection.SettingsGlobals.Precision), _serviceConnection.SettingsGlobals.LeadingZeros);
                }
                else
                {
                    // Default Length
                    return Formatting.LeadingDigits(Formatting.CorrectPrecision(_serviceConnection.ConnectionAdjustment, 2), 0);
                }
            }
            set
            {
                // The active document is locked for the write and unlocked when the using block
                // ends. With no active document, the property access throws before any lock is
                // taken.
                using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    // Non-numeric text leaves the old adjustment in place and raises no change
                    // notice.
                    if (GenMath.IsNumeric(value))
                    {
                        // Double.Parse reads the text with the current culture.
                        _serviceConnection.ConnectionAdjustment = Double.Parse(value);
                        OnPropertyChanged("ConnectionAdjustment");
                        // Bindings to ServiceElevationAtMain are told to reread it after each
                        // accepted adjustment.
                        TriggerChanged("ServiceElevationAtMain");
                    }
                }
            }
        }

        public string ActualServiceSlope
        {
            get
            {
                string sretval;

                if (_serviceConnection.SettingsGlobals != null)
                {
                    // Configure slope settings
                    bool uspcent = true;
                    // SlopeModeUseGlobals picks which settings object supplies the slope mode, and
                    // the global slope mode is used when Settings is null.
                    if (_serviceConnection.Settings == null || _serviceConnection.Settings.SlopeModeUseGlobals)
                    {
                        if (_serviceConnection.SettingsGlobals.SlopeMode == SlopeMode.VerticalPerUnitLength)
                            uspcent = false;
                    }
                    else
                    {
                        if (_serviceConnection.Settings.SlopeMode == SlopeMode.VerticalPerUnitLength)
                            uspcent = false;
                    }

                    // Convert slope
                    double slp = _serviceConnection.ActualServiceSlope;
                    // The connection stores slopes as decimals. When the governing mode is
                    // VerticalPerUnitLength, the value is converted for display with
                    // ConvertDecimalToSlope; in any other mode it is shown as stored.
                    if (uspcent == false)
                    {
                        slp = GenMath.ConvertDecimalToSlope(slp, SlopeMode.VerticalPerUnitLength);
                    }

                    // Correct Length, add zeros
                    sretval = Formatting.LeadingDigits(Formatting.CorrectPrecision(slp, _serviceConnection.SettingsGlobals.Precision), _serviceConnection.SettingsGlobals.LeadingZeros);
                }
                else
                {
                    // Default Length
                    sretval = Formatting.CorrectPrecision(_serviceConnection.ActualServiceSlope, 2);
                }

                return sretval;
            }
        }

        // Editable property
        public double SetServiceSlope
        {
            // Returns a rounded number rather than text. Math.Round throws if the global precision
            // is outside 0 to 15, and it rounds midpoints to even, so 0.125 at 2 places gives
            // 0.12.
            get
            {
                double dretval;

                if (_serviceConnection.SettingsGlobals != null)
                {
                    // Configure slope settings
                    bool uspcent = true;
                    if (_serviceConnection.Settings == null || _serviceConnection.Settings.SlopeModeUseGlobals)
                    {
                        if (_serviceConnection.SettingsGlobals.SlopeMode == SlopeMode.VerticalPerUnitLength)
                            uspcent = false;
                    }
                    else
                    {
                        if (_serviceConnection.Settings.SlopeMode == SlopeMode.VerticalPerUnitLength)
                            uspcent = false;
                    }

                    // Convert slope
                    double slp = _serviceConnection.SetServiceSlope;
                    if (uspcent == false)
                    {
                        slp = GenMath.ConvertDecimalToSlope(slp, SlopeMode.VerticalPerUnitLength);
                    }

                    // Correct Length
                    dretval = Math.Round(slp, _serviceConnection.SettingsGlobals.Precision);
                }
                else
                {
                    // Default Length
                    dretval = Math.Round(_serviceConnection.SetServiceSlope, 2);
                }

                return dretval;
            }
            // Unlike the getter, this reads Settings.SlopeModeUseGlobals without a null test, so
            // Settings must be set first, and SettingsGlobals as well when the global mode is
            // used. ConvertSlopeToDecimal undoes the getter's conversion.
            set
            {
                // Configure slope settings
                bool uspcent = true;
                if (_serviceConnection.Settings.SlopeModeUseGlobals)
                {
                    if (_serviceConnection.SettingsGlobals.SlopeMode == SlopeMode.VerticalPerUnitLength)
                        uspcent = false;
                }
                else
                {
                    if (_serviceConnection.Settings.SlopeMode == SlopeMode.VerticalPerUnitLength)
                        uspcent = false;
                }

                // Convert slope
                double slp = value;
                if (uspcent == false)
                {
                    slp = GenMath.ConvertSlopeToDecimal(value, SlopeMode.VerticalPerUnitLength);
                }
                
                _serviceConnection.SetServiceSlope = slp;
                OnPropertyChanged("SetServiceSlope");
            }
        }

        public bool IgnoreServiceSlope
        {
            get { return _serviceConnection.IgnoreSlope; }
            // ServiceSlopeValue is announced as well, because its text switches to the ignore
            // keyword while IgnoreSlope is true.
            set 
            {
                _serviceConnection.IgnoreSlope = value;
                OnPropertyChanged("IgnoreServiceSlope");
                OnPropertyChanged("ServiceSlopeValue");
            }
        }

        /// <summary>
        /// Text form of the set slope for an editable field: the ignore keyword while slopes are
        /// ignored, otherwise the converted and formatted slope.
        /// </summary>
        public string ServiceSlopeValue
        {
            get 
            {
                if (_serviceConnection.IgnoreSlope)
                {
                    return Keywords.KeywordIgnore;
                }
                else
                {
                    // Conversion needs both settings objects. If either is missing, the stored
                    // decimal is shown at precision 2 with no slope-mode conversion.
                    if (_serviceConnection.Settings != null && _serviceConnection.SettingsGlobals != null)
                    {
                        // Configure slope settings
                        bool uspcent = true;
                        if (_serviceConnection.Settings.SlopeModeUseGlobals)
                        {
                            if (_serviceConnection.SettingsGlobals.SlopeMode == SlopeMode.VerticalPerUnitLength)
                                uspcent = false;
                        }
                        else
                        {
                            if (_serviceConnection.Settings.SlopeMode == SlopeMode.VerticalPerUnitLength)
                                uspcent = false;
                        }

                        // Convert Slope
                        double slp = _serviceConnection.SetServiceSlope;
                        if (uspcent == false)
                            slp = GenMath.ConvertDecimalToSlope(slp, SlopeMode.VerticalPerUnitLength);

                        // Correct Length
                        return Formatting.LeadingDigits(Formatting.CorrectPrecision(slp, _serviceConnection.SettingsGlobals.Precision), _serviceConnection.SettingsGlobals.LeadingZeros);
                    }
                    else
                    {
                        // Default Length
                        return Formatting.CorrectPrecision(_serviceConnection.SetServiceSlope, 2);
                    }
                }
            }
            // Numeric text clears the ignore flag and stores the slope, converted to decimal when
            // the mode calls for it. The ignore keyword sets the flag. Any other text changes
            // nothing, though both notices still fire.
            set
            {
                using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    if (GenMath.IsNumeric(value))
                    {
                        _serviceConnection.IgnoreSlope = false;
                        if (_serviceConnection.Settings != null)
                        {
                            // Configure slope settings
                            bool uspcent = true;
                            // Settings was tested for null above but SettingsGlobals was not, so a
                            // connection that uses the global slope mode must carry global
                            // settings.
                            if (_serviceConnection.Settings.SlopeModeUseGlobals)
                            {
                                if (_serviceConnection.SettingsGlobals.SlopeMode == SlopeMode.VerticalPerUnitLength)
                                    uspcent = false;
                            }
                            else
                            {
                                if (_serviceConnection.Settings.SlopeMode == SlopeMode.VerticalPerUnitLength)
                                    uspcent = false;
                            }

                            double slp = double.Parse(value);
                            if (uspcent == false)
                            {
                                slp = GenMath.ConvertSlopeToDecimal(slp, SlopeMode.VerticalPerUnitLength);
                            }
                            
                            // Correct Length
                            _serviceConnection.SetServiceSlope = slp;
                        }
                        else
                        {
                            // Default Length
                            _serviceConnection.SetServiceSlope = double.Parse(value);
                        }
                    }
                    else
                    {
                        if (value == Keywords.KeywordIgnore)
                        {
                            _serviceConnection.IgnoreSlope = true;
                        }
                    }
                }

                // These run after the lock is released, whether or not the input was accepted.
                OnPropertyChanged("ServiceSlopeValue");
                TriggerChanged("ActualServiceSlope");
            }
        }

        public ObjectId MainPipeId
        {
            get
            {
                return _serviceConnection.MainPipeId;
            }
        }

        public ObjectId ServicePipeId
        {
            get
            {
                return _serviceConnection.ServicePipeId;
            }
        }

        /// <summary>
        /// Keeps the view model's copy and the connection's settings in step by writing both.
        /// </summary>
        internal SettingsServiceConnections ConnectionSettings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
                _serviceConnection.Settings = value;
                OnPropertyChanged("Settings");
            }
        }

        public VmServiceConnection()
        {
        }

        /// <summary>
        /// Builds a new connection from the two pipe ids, using the settings collection read from
        /// application data and the shared Globals.AppData.
        /// </summary>
        public VmServiceConnection(ObjectId mainPipeId, ObjectId servicePipeId)
        {
            _serviceConnection = new ServiceConnection(mainPipeId, servicePipeId, PipeNetworkToolsCommands.appDataObject.ReadSettings(false, ""), Globals.AppData);
        }

        public VmServiceConnection(ServiceConnection serviceConnection)
        {
            _serviceConnection = serviceConnection;
        }

        /// <summary>
        /// GetSettingsByType results are cast with as, so either field ends up null when its
        /// settings type is missing or has another class.
        /// </summary>
        private void GetSettings()
        {
            // Settings
            SettingsCollection tempCollection = PipeNetworkToolsCommands.appDataObject.ReadSettings(false, "");
            _settings = tempCollection.GetSettingsByType(typeof(SettingsServiceConnections)) as SettingsServiceConnections;
            _settingsGlobals = tempCollection.GetSettingsByType(typeof(SettingsGlobals)) as SettingsGlobals;
        }

        /// <summary>
        /// The two XData reads sit outside the try, so their exceptions reach the caller.
        /// </summary>
        private void GetPipeData()
        {
            string tmpConnAdj = GenPipeNetworkFunctions.XDATAGetAssociatedServiceConnAdj(_servicePipeId, Globals.AppData);
            string tmpPipeSlp = GenPipeNetworkFunctions.XDATAGetAssociatedPipeSlope(_servicePipeId, Globals.AppData);

            // Any exception inside is swallowed. Fields assigned before the failure keep their new
            // values, and the rest keep their old ones.
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document adoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Autodesk.AutoCAD.DatabaseServices.Database acDB = adoc.Database;
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tx = adoc.TransactionManager.StartOpenCloseTransaction())
                {
                    // A missing id or an object that is not a pipe yields null here, and its first
                    // use below throws into the catch.
                    Autodesk.Civil.DatabaseServices.Pipe mainPipe = tx.GetObject(_mainPipeId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Pipe;
                    Autodesk.Civil.DatabaseServices.Pipe connPipe = tx.GetObject(_servicePipeId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Pipe;

                    // get the pipe slope associated with connecting pipe, and find the elevation along the main pipe that the connecting pipe would have that slope going into it
                    if (GenMath.IsNumeric(tmpPipeSlp))
                    {
                        _setServiceSlope = Double.Parse(tmpPipeSlp);
                    }
                    else
                    {
                        // Text that is not numeric and is neither n/a nor the ignore keyword
                        // leaves all three slope fields as they were.
                        if (tmpPipeSlp == "n/a")
                        {
                            _legacyNoData = true;
                        }
                        if (tmpPipeSlp == Keywords.KeywordIgnore)
                        {
                            _ignoreSlope = true;
                        }
                    }

                    // Each end of the service pipe is measured to the main pipe's line, and the
                    // nearer end is taken as the one meeting the main. For example, distances of
                    // 0.3 and 14.0 pick the start point, and equal distances pick the end point.
                    double eP1 = GenACADFunctions.DistanceToLine(mainPipe.StartPoint, mainPipe.EndPoint, connPipe.StartPoint);
                    double eP2 = GenACADFunctions.DistanceToLine(mainPipe.StartPoint, mainPipe.EndPoint, connPipe.EndPoint);

                    // determine if p1ToLineDist is less then p2ToLineDist, if so, it's inverted
                    double pointLocation;
                    if (eP1 < eP2)
                    {
                        // closer to the start of main pipe
                        pointLocation = GenPipeNetworkFunctions.GetElevOnMainAtPoint(mainPipe, new Autodesk.AutoCAD.Geometry.Point2d(connPipe.StartPoint.X, connPipe.StartPoint.Y));
                    }
                    else
                    {
                        // closer to the end of main pipe
                        pointLocation = GenPipeNetworkFunctions.GetElevOnMainAtPoint(mainPipe, new Autodesk.AutoCAD.Geometry.Point2d(connPipe.EndPoint.X, connPipe.EndPoint.Y));
                    }

                    // CalculateConnPipeElevation also writes the main pipe's elevation through the
                    // ref argument. ElevationMode comes from _settings, which must be set before
                    // this runs.
                    _serviceElevationAtMain = GenPipeNetworkFunctions.CalculateConnPipeElevation(mainPipe, connPipe, pointLocation, _settings.ElevationMode, ref _mainPipeElevation);
                    // Double.Parse throws on a non-numeric adjustment, which skips the
                    // actual-slope read as well.
                    _connectionAdjustment = Double.Parse(tmpConnAdj);
                    _actualServiceSlope = GenPipeNetworkFunctions.GetPipeSlope(_servicePipeId);


                    // Commit ends the transaction; both pipes were opened only for read.
                    tx.Commit();
                }
            }
            catch (Exception)
            {
            }
        }

        internal void UpdatePipe()
        {
        }
        #endregion

        #region Commands

        /// <summary>
        /// Each command is created on first read and then cached. It acts only when the binding
        /// passes a non-null command parameter.
        /// </summary>
        ICommand _zoomToService;
        public ICommand ZoomToService
        {
            get
            {
                return _zoomToService ??
                    (_zoomToService = new RelayCommand(x =>
                    {
                        if (x != null)
                        {
                            GenACADFunctions.ZoomToEntityById(_serviceConnection.ServicePipeId);
                        }
                    },
                       null)
                    );
            }
        }

        ICommand _selectService;
        public ICommand SelectService
        {
            get
            {
                return _selectService ??
                    (_selectService = new RelayCommand(x =>
                    {
                        if (x != null)
                        {
                            GenACADFunctions.SelectEntities(new ObjectId[] { _serviceConnection.ServicePipeId });
                        }
                    },
                       null)
                    );
            }
        }

        /// <summary>
        /// Same pattern as the service commands, aimed at the main pipe.
        /// </summary>
        ICommand _zoomToMain;
        public ICommand ZoomToMain
        {
            get
            {
                return _zoomToMain ??
                    (_zoomToMain = new RelayCommand(x =>
                    {
                        if (x != null)
                        {
                            GenACADFunctions.ZoomToEntityById(_serviceConnection.MainPipeId);
                        }
                    },
                       null)
                    );
            }
        }

        ICommand _selectMain;
        public ICommand SelectMain
        {
            get
            {
                return _selectMain ??
                    (_selectMain = new RelayCommand(x =>
                    {
                        if (x != null)
                        {
                            GenACADFunctions.SelectEntities(new ObjectId[] { _serviceConnection.MainPipeId });
                        }
                    },
                       null)
                    );
            }
        }

        #endregion

    }
}
