using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using FlexLicense;
using PipeNetworkTools.UI;
using Settings;
using Settings.Enums;
using System;
using System.Globalization;
using Pipe = Autodesk.Civil.DatabaseServices.Pipe;

namespace PipeNetworkToolsCore.Objects
{
    /// <summary>
    /// A service pipe tied to a main pipe. The tie, the elevation adjustment and the assigned
    /// slope live in the service pipe's XData ("-WyePipe" and "-PipeSlope" sections); the
    /// elevations and the actual slope are read from the two pipes. Slopes are in the units of
    /// the slope mode of the settings.
    /// </summary>
    public class ServiceConnection : IComparable<ServiceConnection>
    {
        private readonly FlexAppData appData;

        public ObjectId MainPipeId { get; }

        public ObjectId ServicePipeId { get; }

        public SettingsGlobals SettingsGlobals { get; set; }

        public SettingsServiceConnections Settings { get; set; }

        public ServiceConnection(ObjectId mainPipeId, ObjectId servicePipeId, SettingsCollection settingsCollection, FlexAppData appData)
        {
            MainPipeId = mainPipeId;
            ServicePipeId = servicePipeId;
            this.appData = appData;
            SettingsGlobals = settingsCollection?.GetSettingsByType(typeof(SettingsGlobals)) as SettingsGlobals;
            Settings = settingsCollection?.GetSettingsByType(typeof(SettingsServiceConnections)) as SettingsServiceConnections;
        }

        public long ConnectionId => ServicePipeId.Handle.Value;

        private AlignMode ElevationMode => Settings == null || (Settings.AlignModeUseGlobals && SettingsGlobals != null) ? SettingsGlobals?.AlignPipesMode ?? AlignMode.Invert : Settings.ElevationMode;

        private SlopeMode SlopeMode => Settings == null || (Settings.SlopeModeUseGlobals && SettingsGlobals != null) ? SettingsGlobals?.SlopeMode ?? SlopeMode.Percentage : Settings.SlopeMode;

        /// <summary>
        /// The rise of the service connection above the elevation worked out from the main pipe;
        /// setting it stores it, moves the connection end and keeps the assigned slope.
        /// </summary>
        public double ConnectionAdjustment
        {
            get
            {
                return double.TryParse(GenPipeNetworkFunctions.XDATAGetAssociatedServiceConnAdj(ServicePipeId, appData), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;
            }
            set
            {
                GenPipeNetworkFunctions.AddServiceXdata(ServicePipeId, MainPipeId.Handle.ToString(), value.ToString(CultureInfo.InvariantCulture), ElevationMode.ToString(), appData);
                GenPipeNetworkFunctions.SetServiceConnectionElevation(MainPipeId, ServicePipeId, ElevationMode, value);
                if (!IgnoreSlope) GenPipeNetworkFunctions.SetServiceSlope(MainPipeId, ServicePipeId, GenMath.ConvertSlopeToDecimal(SetServiceSlope, SlopeMode));
            }
        }

        /// <summary>
        /// The slope assigned to the service pipe; setting it stores it and regrades the pipe from
        /// its connection end.
        /// </summary>
        public double SetServiceSlope
        {
            get
            {
                return double.TryParse(GenPipeNetworkFunctions.XDATAGetAssociatedPipeSlope(ServicePipeId, appData), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;
            }
            set
            {
                GenPipeNetworkFunctions.AddPipeSlopeXdata(ServicePipeId, MainPipeId.Handle.ToString(), value.ToString(CultureInfo.InvariantCulture), appData);
                GenPipeNetworkFunctions.SetServiceSlope(MainPipeId, ServicePipeId, GenMath.ConvertSlopeToDecimal(value, SlopeMode));
            }
        }

        /// <summary>
        /// True when no slope is assigned; setting it drops the assigned slope.
        /// </summary>
        public bool IgnoreSlope
        {
            get { return GenPipeNetworkFunctions.XDATAGetAssociatedPipeSlope(ServicePipeId, appData) == "n/a"; }
            set { if (value) GenPipeNetworkFunctions.RemovePipeSlopeXDATA(ServicePipeId, appData); }
        }

        /// <summary>
        /// The service pipe end nearest the main pipe's line, and the other end.
        /// </summary>
        private bool Ends(out Pipe main, out Point3d connection, out Point3d far)
        {
            main = MainPipeId.IsNull || MainPipeId.IsErased ? null : MainPipeId.GetObject(OpenMode.ForRead) as Pipe;
            var service = ServicePipeId.IsNull || ServicePipeId.IsErased ? null : ServicePipeId.GetObject(OpenMode.ForRead) as Pipe;
            connection = far = Point3d.Origin;
            if (main == null || service == null) return false;
            bool atStart = GenACADFunctions.DistanceToLine(main.StartPoint, main.EndPoint, service.StartPoint) < GenACADFunctions.DistanceToLine(main.StartPoint, main.EndPoint, service.EndPoint);
            connection = atStart ? service.StartPoint : service.EndPoint;
            far = atStart ? service.EndPoint : service.StartPoint;
            return true;
        }

        public double ServiceElevationAtMain => Ends(out _, out Point3d connection, out _) ? connection.Z : 0;

        public double MainPipeElevation => Ends(out Pipe main, out Point3d connection, out _) ? GenPipeNetworkFunctions.GetElevOnMainAtPoint(main, new Point2d(connection.X, connection.Y)) : 0;

        /// <summary>
        /// Rise from the connection end to the far end over their plan distance.
        /// </summary>
        public double ActualServiceSlope
        {
            get
            {
                if (!Ends(out _, out Point3d connection, out Point3d far)) return 0;
                double run = new Point2d(connection.X, connection.Y).GetDistanceTo(new Point2d(far.X, far.Y));
                return run == 0 ? 0 : GenMath.ConvertDecimalToSlope((far.Z - connection.Z) / run, SlopeMode);
            }
        }

        public int CompareTo(ServiceConnection other)
        {
            return ConnectionId.CompareTo(other?.ConnectionId ?? long.MinValue);
        }
    }
}
