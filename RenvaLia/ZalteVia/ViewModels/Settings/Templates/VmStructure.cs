/*
 * Holds the editable placement and drawing state of one structure in a custom service-connection
 * template, and keeps its derived geometry in step with its inputs. Most input setters store the
 * value and pass their own name to UpdateValues. The current GeometryType then decides which of
 * DeltaX, DeltaY, Angle, Distance and Slope are inputs and which are recalculated through backing
 * fields. UpdateLocation places the structure from its ConnectionStructure, the main pipe or the
 * canvas length, and GetVisuals draws it. Structures are built fresh or from a SettingsStructure,
 * and ToModel writes one back. Connection references are resolved by Id afterwards, in
 * UpdateConnectionStructures.
 */
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Autodesk.Civil.Settings;
using PipeNetworkTools;
using TorraTra;
using ObroTia.Alias;
using SCSettings;
using SCSettings.Enums;
using SCSettings.Templates;
using Settings.Enums;
using System;
using ZalteVia.Preview;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DashStyle = System.Windows.Media.DashStyle;

namespace ZalteVia.ViewModels.Settings.Templates
{
    public class VmStructure : VmPart
    {
        VmEnumListItem<StructureGeometryType> _geometryType;
        VmStructure _connectionStructure;
        /// <summary>
        /// Holds a Visibility value as an int; the property casts in both directions.
        /// </summary>
        int _showGeometery;
        double _deltaX;
        double _deltaY;
        double _angle;
        double _distance;
        double _slope;
        bool _addPipe;
        bool _omitStructure;
        VmStructure _connectionStructureIntersectionPoint;
        /// <summary>
        /// Mirrors whether _slope is infinite; an infinite slope is how a vertical line is stored.
        /// </summary>
        bool _isSlopeVertical;
        double _slopeIntersection;
        bool _isSlopeIntersectionVertical;
        VmEnumListItem<EndStructureElevationMode> _endStructureElevationMode;
        double _endCover;
        double _endSlope;
        double _endElevation;
        double _EndOtherCover;
        int _showEndOtherCover;
        int _showPipeVisibility;

        public VmPoint2d Location { get; set; }

        public VmPartSelect StructurePartSelect { get; set; }

        public VmPartSelect PipePartSelect { get; set; }


        /// <summary>
        /// Changing the geometry type only redraws the preview. Nothing is recalculated until one
        /// of the new type's inputs is set.
        /// </summary>
        public VmEnumListItem<StructureGeometryType> GeometryType
        {
            get { return _geometryType; }
            set
            {
                SetProperty(ref _geometryType, value);
                Parent.VmCanvas.PreviewControl.Regen();
            }
        }

        /// <summary>
        /// The pipe visibility is reset first, so AddPipe is already cleared for an omitted partner
        /// before recalculation. Parent.UpdateParts is called here as well because UpdateValues
        /// returns before reaching it when the member name is not an input of the current geometry
        /// type.
        /// </summary>
        public VmStructure ConnectionStructure
        {
            get { return _connectionStructure; }
            set
            {
                SetProperty(ref _connectionStructure, value);
                SetShowPipeVisibilityAndAddPipe();
                UpdateValues("ConnectionStructure");
                Parent.UpdateParts();
            }
        }

        /// <summary>
        /// Visible only for Center parts, as set in both constructors.
        /// </summary>
        public Visibility ShowGeometery
        {
            get { return (Visibility)_showGeometery; }
            set { SetProperty(ref _showGeometery, (int)value); }
        }

        public double DeltaX
        {
            get { return _deltaX; }
            set
            {
                SetProperty(ref _deltaX, value);
                UpdateValues("DeltaX");
            }
        }

        public double DeltaY
        {
            get { return _deltaY; }
            set
            {
                SetProperty(ref _deltaY, value);
                UpdateValues("DeltaY");
            }
        }

        public double Angle
        {
            get { return _angle; }
            set
            {
                SetProperty(ref _angle, value);
                UpdateValues("Angle");
            }
        }

        public double Distance
        {
            get { return _distance; }
            set
            {
                SetProperty(ref _distance, value);
                UpdateValues("Distance");
            }
        }

        /// <summary>
        /// The vertical flag is set through its backing field with an explicit name, so bindings
        /// refresh without running the IsSlopeVertical setter, which would overwrite Slope again.
        /// </summary>
        public double Slope
        {
            get { return _slope; }
            set
            {
                SetProperty(ref _slope, value);
                SetProperty(ref _isSlopeVertical, double.IsInfinity(value), nameof(IsSlopeVertical));
                UpdateValues("Slope");
            }
        }

        public bool AddPipe
        {
            get { return _addPipe; }
            set
            {
                SetProperty(ref _addPipe, value);
                Parent.VmCanvas.PreviewControl.Regen();
            }
        }


        public bool OmitStructure
        {
            get { return _omitStructure; }
            set
            {
                SetProperty(ref _omitStructure, value);
                SetShowPipeVisibilityAndAddPipe();
                UpdateValues("OmitStructure");
            }
        }

        public VmStructure ConnectionStructureIntersectionPoint
        {
            get { return _connectionStructureIntersectionPoint; }
            set
            {
                SetProperty(ref _connectionStructureIntersectionPoint, value);
                UpdateValues("ConnectionStructureIntersectionPoint");
            }
        }

        /// <summary>
        /// Checking stores +∞ through Slope, whose setter sets the same flag again and
        /// recalculates. Unchecking resets the slope to 0 rather than restoring the earlier value.
        /// </summary>
        public bool IsSlopeVertical
        {
            get { return _isSlopeVertical; }
            set
            {
                SetProperty(ref _isSlopeVertical, value);

                if (value)
                {
                    Slope = double.PositiveInfinity;
                }
                else
                {
                    Slope = 0;
                }
            }
        }

        /// <summary>
        /// Same pattern as Slope: an infinite value marks the second intersection line as vertical.
        /// </summary>
        public double SlopeIntersection
        {
            get { return _slopeIntersection; }
            set
            {
                SetProperty(ref _slopeIntersection, value);
                SetProperty(ref _isSlopeIntersectionVertical, double.IsInfinity(value), nameof(IsSlopeIntersectionVertical));
                UpdateValues("SlopeIntersection");
            }
        }

        /// <summary>
        /// Unchecking resets SlopeIntersection to 0, and checking stores +∞.
        /// </summary>
        public bool IsSlopeIntersectionVertical
        {
            get { return _isSlopeIntersectionVertical; }
            set
            {
                SetProperty(ref _isSlopeIntersectionVertical, value);

                if (value)
                {
                    SlopeIntersection = double.PositiveInfinity;
                }
                else
                {
                    SlopeIntersection = 0;
                }
            }
        }

        /// <summary>
        /// The new value is stored before the null check, so a null mode is kept but none of the
        /// steps below run.
        /// </summary>
        public VmEnumListItem<EndStructureElevationMode> EndStructureElevMode
        {
            get { return _endStructureElevationMode; }
            set
            {
                SetProperty(ref _endStructureElevationMode, value);
                if (value == null) return;
                // The extra cover field is shown only for the two modes that read EndOtherCover in
                // UpdateLocation.
                ShowEndOtherCover = _endStructureElevationMode.Value == EndStructureElevationMode.OtherStructure_Cover || _endStructureElevationMode.Value == EndStructureElevationMode.InvertOfMainPipe_Cover
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                // An error whose text contains "intersection" is cleared once the mode is anything
                // but Slope, and the parent then collects the errors again.
                if (!string.IsNullOrEmpty(Error) && Error.Contains("intersection") && _endStructureElevationMode.Value != EndStructureElevationMode.Slope)
                {
                    Error = "";
                    Parent.UpdateErrors();
                }

                UpdateValues("EndStructureElevMode");
            }
        }

        public double EndCover
        {
            get { return _endCover; }
            set
            {
                SetProperty(ref _endCover, value);
                UpdateValues("EndCover");
            }
        }

        public double EndSlope
        {
            get { return _endSlope; }
            set
            {
                SetProperty(ref _endSlope, value);
                UpdateValues("EndSlope");
            }
        }

        public double EndElevation
        {
            get { return _endElevation; }
            set
            {
                SetProperty(ref _endElevation, value);
                UpdateValues("EndElevation");
            }
        }

        public double EndOtherCover
        {
            get { return _EndOtherCover; }
            set
            {
                SetProperty(ref _EndOtherCover, value);
                UpdateValues("EndOtherCover");
            }
        }

        /// <summary>
        /// Unlike the other Visibility properties, this setter also triggers UpdateValues and so a
        /// parent refresh.
        /// </summary>
        public Visibility ShowEndOtherCover
        {
            get { return (Visibility)_showEndOtherCover; }
            set
            {
                SetProperty(ref _showEndOtherCover, (int)value);
                UpdateValues("ShowEndOtherCover");
            }
        }

        /// <summary>
        /// Drives whether the pipe options are shown, as set by SetShowPipeVisibilityAndAddPipe.
        /// </summary>
        public Visibility ShowPipeVisibility
        {
            get { return (Visibility)_showPipeVisibility; }
            set { SetProperty(ref _showPipeVisibility, (int)value); }
        }

        /// <summary>
        /// Defaults are written to backing fields so that building the object does not run the
        /// recalculating setters. If ConnectionStructures is empty, the connection starts as null.
        /// The geometry type starts as Deltas, and the first listed end elevation mode is used.
        /// </summary>
        public VmStructure(VmTemplateCustom parent, ServiceConnectionPartType partType) : base(parent)
        {
            ImageSource = PipeNetworkTools.Graphics.Icons.Structure_PartList; 
            Location = new VmPoint2d();
            StructurePartSelect = new VmPartSelect(Parent, true);
            PipePartSelect = new VmPartSelect(Parent, false);

            PartType = partType;
            // Takes whatever the base list holds at construction time;
            // SetDefaultConnectionStructures can choose another later.
            _connectionStructure = ConnectionStructures.FirstOrDefault();

            _geometryType = parent.GeometryTypes.Where(x => x.Value == StructureGeometryType.Deltas).FirstOrDefault();
            _endStructureElevationMode = Parent.EndStructureElevationModes.FirstOrDefault();
            // Default end values: slope 2 percent, elevation 105, and both covers 5.
            _endSlope = 2;
            _endElevation = 105;
            _EndOtherCover = 5;
            _endCover = 5;
             

            ShowGeometery = partType == ServiceConnectionPartType.Center ? Visibility.Visible : Visibility.Collapsed;
            // This goes through the ShowEndOtherCover setter and so through UpdateValues. For Main
            // and End parts, that already calls Parent.UpdateParts during construction. The mode
            // list must not be empty here, because .Value is read directly.
            ShowEndOtherCover = _endStructureElevationMode.Value == EndStructureElevationMode.OtherStructure_Cover ||
                                _endStructureElevationMode.Value == EndStructureElevationMode.InvertOfMainPipe_Cover
                ? Visibility.Visible
                : Visibility.Collapsed;
            SetShowPipeVisibilityAndAddPipe();
        }

        /// <summary>
        /// Sets the ShowPipeVisibility property and handles related logic for the AddPipe property.
        /// </summary>
        /// <remarks>
        /// The ShowPipeVisibility property is set to Collapsed for the main part, for an omitted structure
        /// or when the connection structure is omitted. Otherwise, it is set to Visible.
        /// If the visibility is set to Collapsed, the AddPipe property is also set to false.
        /// </remarks>
        private void SetShowPipeVisibilityAndAddPipe()
        {
            // Example: a Center part whose ConnectionStructure has OmitStructure set gives true,
            // so the pipe options collapse.
            bool val = PartType == ServiceConnectionPartType.Main || OmitStructure || ConnectionStructure?.OmitStructure == true;
            ShowPipeVisibility = val ? Visibility.Collapsed : Visibility.Visible;
            // Writes the backing field so the preview is not redrawn here. This only ever turns
            // AddPipe off; turning it back on is left to the user.
            if(val) SetProperty(ref _addPipe, false, nameof(AddPipe));
        }

        /// <summary>
        /// Every stored value is copied into a backing field, so loading does not recalculate
        /// geometry or refresh the parent. Connection references are not set here, because the
        /// other structures may not exist yet.
        /// </summary>
        public VmStructure(VmTemplateCustom parent, SettingsStructure structureSetting) : base(parent)
        {
            ImageSource = PipeNetworkTools.Graphics.Icons.Structure_PartList;
            Location = new VmPoint2d();
            Id = structureSetting.Id;
            Name = structureSetting.Name;
            Order = structureSetting.Order;
            PartType = structureSetting.PartType;
            _addPipe = structureSetting.AddPipe;
            _omitStructure = structureSetting.OmitStructure;
            _angle = structureSetting.Angle;
            _deltaX = structureSetting.DeltaX;
            _deltaY = structureSetting.DeltaY;
            _endCover = structureSetting.EndCover;
            _endElevation = structureSetting.EndElevation;
            _EndOtherCover = structureSetting.EndOtherCover;
            _endSlope = structureSetting.EndSlope;
            _endStructureElevationMode = Parent.EndStructureElevationModes.FirstOrDefault(x => x.Value == structureSetting.EndStructureElevationMode);
            _geometryType = Parent.GeometryTypes.FirstOrDefault(x => x.Value == structureSetting.GeometryType);
            _isSlopeIntersectionVertical = structureSetting.IsSlopeIntersectionVertical;
            // The vertical flag is derived from an infinite stored Slope. The intersection flag,
            // by contrast, is read as stored.
            _isSlopeVertical = double.IsInfinity(structureSetting.Slope);
            _slope = structureSetting.Slope;
            _slopeIntersection = structureSetting.SlopeIntersection;

            PipePartSelect = new VmPartSelect(parent, structureSetting.PipePartSelect);
            StructurePartSelect = new VmPartSelect(parent, structureSetting.StructurePartSelect);
             
            ShowGeometery = PartType == ServiceConnectionPartType.Center ? Visibility.Visible : Visibility.Collapsed;
            ShowEndOtherCover = _endStructureElevationMode.Value == EndStructureElevationMode.OtherStructure_Cover ||
                                _endStructureElevationMode.Value == EndStructureElevationMode.InvertOfMainPipe_Cover
                ? Visibility.Visible
                : Visibility.Collapsed;
            SetShowPipeVisibilityAndAddPipe();
        }

        /// <summary>
        /// Offers every structure except this one as a connection candidate. The stored Ids are
        /// then matched against that list, and an Id with no match leaves the reference null.
        /// Backing fields are used, so no recalculation runs.
        /// </summary>
        public override void UpdateConnectionStructures(List<VmStructure> connectionStructures, SettingsPart partSetting)
        {
            AddConnectionStructures(connectionStructures.Where(s => s != this));
            var structureSetting = partSetting as SettingsStructure;
            // A part setting of another type only refreshes the candidate list.
            if (structureSetting == null) return;
            _connectionStructure = ConnectionStructures.FirstOrDefault(x => x.Id == structureSetting.ConnectionStructureId);
            _connectionStructureIntersectionPoint = ConnectionStructures.FirstOrDefault(x =>
                x.Id == structureSetting.ConnectionStructureIntersectionPointId);
        }

        /// <summary>
        /// The caller's member name says which input changed. Derived values are written with
        /// SetProperty on backing fields and explicit names. This refreshes the bindings without
        /// re-entering the setters, which would call back into this method.
        /// </summary>
        public void UpdateValues([CallerMemberName] string memberName = "")
        {
            // An empty name cannot be matched against any input, so nothing is recalculated.
            if (string.IsNullOrEmpty(memberName)) return;
            // Main and End positions are computed in UpdateLocation and not from these inputs, so
            // only a parent refresh is needed.
            if (PartType == ServiceConnectionPartType.Main || PartType == ServiceConnectionPartType.End || memberName == nameof(OmitStructure))
            {
                Parent.UpdateParts();
                return;
            }

            switch (GeometryType.Value)
            {
                // Inputs are DeltaX and Angle in degrees; DeltaY = DeltaX·tan(Angle). Example:
                // DeltaX 10 and Angle 45 give DeltaY 10.
                case StructureGeometryType.Deflection_Angle_Distance:
                    if (memberName != nameof(Angle) && memberName != nameof(DeltaX)) return;
                    SetProperty(ref _deltaY, _deltaX * Math.Tan(_angle * Math.PI / 180), nameof(DeltaY));
                    SetProperty(ref _distance, UtilsUI.GetDistance(_deltaX, _deltaY), nameof(Distance));
                    SetProperty(ref _slope, UtilsUI.GetSlope(_deltaX, _deltaY), nameof(Slope));
                    break;
                // Inputs are DeltaY and Angle; DeltaX = DeltaY / tan(Angle). Example: DeltaY 5 and
                // Angle 45 give DeltaX 5.
                case StructureGeometryType.Deflection_Angle_DeltaY:
                    if (memberName != nameof(Angle) && memberName != nameof(DeltaY)) return;
                    SetProperty(ref _deltaX, _deltaY / Math.Tan(Angle * Math.PI / 180), nameof(DeltaX));
                    SetProperty(ref _distance, UtilsUI.GetDistance(_deltaX, _deltaY), nameof(Distance));
                    SetProperty(ref _slope, UtilsUI.GetSlope(_deltaX, _deltaY), nameof(Slope));
                    break;
                // Inputs are Distance and Angle, converted from polar form. Example: Distance 10
                // and Angle 30 give DeltaX ≈ 8.66 and DeltaY 5.
                case StructureGeometryType.Distance_Angle_Deflection:
                    if (memberName != nameof(Angle) && memberName != nameof(Distance)) return;
                    SetProperty(ref _deltaX, Distance * Math.Cos(Angle * Math.PI / 180), nameof(DeltaX));
                    SetProperty(ref _deltaY, Distance * Math.Sin(Angle * Math.PI / 180), nameof(DeltaY));
                    SetProperty(ref _slope, UtilsUI.GetSlope(_deltaX, _deltaY), nameof(Slope));
                    break;
                // Both deltas are inputs; Angle, Distance and Slope are derived from them.
                case StructureGeometryType.Deltas:
                    if (memberName != nameof(DeltaX) && memberName != nameof(DeltaY)) return;
                    SetProperty(ref _angle, UtilsUI.GetAngle(_deltaX, _deltaY), nameof(Angle));
                    SetProperty(ref _distance, UtilsUI.GetDistance(_deltaX, _deltaY), nameof(Distance));
                    SetProperty(ref _slope, UtilsUI.GetSlope(_deltaX, _deltaY), nameof(Slope));
                    break;
                // Slope is a percentage. Example: DeltaX 20 and Slope 2 give DeltaY 20·0.02 = 0.4.
                case StructureGeometryType.DeltaX_Slope:
                    if (memberName != nameof(Slope) && memberName != nameof(DeltaX)) return;
                    SetProperty(ref _deltaY, DeltaX * (Slope / 100), nameof(DeltaY));
                    SetProperty(ref _angle, UtilsUI.GetAngle(_deltaX, _deltaY), nameof(Angle));
                    SetProperty(ref _distance, UtilsUI.GetDistance(_deltaX, _deltaY), nameof(Distance));
                    break;
                // Inverse of the previous case. Example: DeltaY 0.5 and Slope 2 give DeltaX 0.5 /
                // 0.02 = 25.
                case StructureGeometryType.DeltaY_Slope:
                    if (memberName != nameof(Slope) && memberName != nameof(DeltaY)) return;
                    SetProperty(ref _deltaX, _deltaY / (_slope / 100), nameof(DeltaX));
                    SetProperty(ref _angle, UtilsUI.GetAngle(_deltaX, _deltaY), nameof(Angle));
                    SetProperty(ref _distance, UtilsUI.GetDistance(_deltaX, _deltaY), nameof(Distance));
                    break;
                // The last two modes have no member filter, so any change recomputes the location
                // from the connected structures.
                case StructureGeometryType.Slope_To_Surface:
                    GetSlopeToSurfaceLocation();
                    break;
                case StructureGeometryType.Intersection:
                    GetIntersectionLocation();
                    break;
            }
            Parent.UpdateParts();
        }

        /// <summary>
        /// Places the structure where a line through ConnectionStructure at Slope meets a line
        /// through ConnectionStructureIntersectionPoint at SlopeIntersection. On each rejected
        /// input, Error is set and Location is left unchanged.
        /// </summary>
        private void GetIntersectionLocation()
        {
            if (ConnectionStructureIntersectionPoint == null || ConnectionStructure == null)
            {
                Error = UIStringsAlias.ErrorIntersectionConnectionStructuresNotSet + Name;
                return;
            }
            // An End structure in Slope mode is not accepted as the second reference.
            if (ConnectionStructureIntersectionPoint.PartType == ServiceConnectionPartType.End && ConnectionStructureIntersectionPoint.EndStructureElevMode.Value == EndStructureElevationMode.Slope)
            {
                Error = UIStringsAlias.ErrorEndStructureCannotBeSlope;
                return;
            }
            // The slopes are passed as ratios, for example 2 % becomes 0.02. Location is only
            // replaced after a successful calculation.
            VmPoint2d pt = UtilsUI.GetIntersectionPoint(ConnectionStructure.Location, this.Slope / 100, ConnectionStructureIntersectionPoint.Location, SlopeIntersection / 100, out string err);
            if (!string.IsNullOrEmpty(err))
            {
                Error = err;
                return;
            }
            Location = pt;
            UpdateDeltaXDeltaYAngleDistanceSlopeByIntersectionLocation(Location);
        }

        /// <summary>
        /// Treats the surface as a horizontal line through (0, SurfaceElevation) with zero slope.
        /// The structure lands where the line from ConnectionStructure at Slope meets it.
        /// </summary>
        private void GetSlopeToSurfaceLocation()
        {
            if (ConnectionStructure == null || ConnectionStructure.Location == null)
            {
                Error = UIStringsAlias.ErrorSlopeToSurfaceConnectionStructureNotSet + " " + Name;
                return;
            }
            VmPoint2d pt = UtilsUI.GetIntersectionPoint(ConnectionStructure.Location, Slope / 100, new VmPoint2d(0, Parent.VmCanvas.SurfaceElevation), 0, out string err);
            if (!string.IsNullOrEmpty(err))
            {
                Error = err;
                return;
            }
            // As in the intersection case, Location is only replaced after a successful
            // calculation, and the deltas are taken against the connection structure before
            // Location is set.
            UpdateDeltaXDeltaYAngleDistanceSlopeByIntersectionLocation(pt);
            Location = pt;
        }

        /// <summary>
        /// Deltas are measured from ConnectionStructure to the given point, and Distance and Angle
        /// follow from them. Slope is not recalculated because both callers use it as an input.
        /// </summary>
        private void UpdateDeltaXDeltaYAngleDistanceSlopeByIntersectionLocation(VmPoint2d intersectionPt)
        {
            if (ConnectionStructure == null) return;
            SetProperty(ref _deltaX, intersectionPt.X - ConnectionStructure.Location.X);
            SetProperty(ref _deltaY, intersectionPt.Y - ConnectionStructure.Location.Y);
            SetProperty(ref _distance, UtilsUI.GetDistance(_deltaX, _deltaY), nameof(Distance));
            SetProperty(ref _angle, UtilsUI.GetAngle(_deltaX, _deltaY), nameof(Angle));
        }

        /// <summary>
        /// Returns the resulting Location so the caller can pass it on as the next lastLocation.
        /// Error messages are set but do not stop the return.
        /// </summary>
        internal VmPoint2d UpdateLocation(VmPoint2d lastLocation)
        {
            if (PartType == ServiceConnectionPartType.Main)
            {
                // Main sits at x = 0. Example: MainElevation 100 in Crown mode, with diameter 0.3
                // and wall 0.05, gives 100 + 0.2 + ConnectionAdjustment.
                Location = new VmPoint2d(0, Parent.VmCanvas.MainElevation + GetStartElevDiff(Parent.VmCanvas.MainDiameter, Parent.VmCanvas.MainWallThickness) + Parent.ConnectionAdjustment);
            }
            else if (PartType == ServiceConnectionPartType.End)
            {
                switch (EndStructureElevMode.Value)
                {
                    // Runs from the connection structure to the canvas end at EndSlope percent.
                    // Example: Length 30 and connection X 10 give DeltaX 20, and EndSlope 2 gives
                    // DeltaY 0.4.
                    case EndStructureElevationMode.Slope:
                        if (ConnectionStructure == null)
                        {
                            Error = UIStringsAlias.WriteMessageConnectionStructureNotSet + Name;
                            return Location;
                        }

                        SetProperty(ref _deltaX, Parent.VmCanvas.Length - ConnectionStructure.Location.X, nameof(DeltaX));
                        SetProperty(ref _deltaY, DeltaX * EndSlope / 100, nameof(DeltaY));
                        Location = new VmPoint2d(ConnectionStructure.Location.X + DeltaX, ConnectionStructure.Location.Y + DeltaY);
                        break;
                    // The remaining modes fix the structure at X = Length with an absolute
                    // elevation. Their deltas are measured from lastLocation and not from
                    // ConnectionStructure. Example: surface 105 and EndCover 5 give elevation 100.
                    case EndStructureElevationMode.Surface_Cover:
                        Location = new VmPoint2d(Parent.VmCanvas.Length, Parent.VmCanvas.SurfaceElevation - EndCover);
                        SetProperty(ref _deltaX, Location.X - lastLocation.X, nameof(DeltaX));
                        SetProperty(ref _deltaY, Location.Y - lastLocation.Y, nameof(DeltaY));
                        break;
                    case EndStructureElevationMode.Elevation:
                        Location = new VmPoint2d(Parent.VmCanvas.Length, EndElevation);
                        SetProperty(ref _deltaX, Location.X - lastLocation.X, nameof(DeltaX));
                        SetProperty(ref _deltaY, Location.Y - lastLocation.Y, nameof(DeltaY));
                        break;
                    // This mode and OtherStructure_Cover compute identically here, both from
                    // EndOtherCover.
                    case EndStructureElevationMode.InvertOfMainPipe_Cover:
                        Location = new VmPoint2d(Parent.VmCanvas.Length, Parent.VmCanvas.SurfaceElevation - EndOtherCover);
                        SetProperty(ref _deltaX, Location.X - lastLocation.X, nameof(DeltaX));
                        SetProperty(ref _deltaY, Location.Y - lastLocation.Y, nameof(DeltaY));
                        break;
                    case EndStructureElevationMode.OtherStructure_Cover:
                        Location = new VmPoint2d(Parent.VmCanvas.Length, Parent.VmCanvas.SurfaceElevation - EndOtherCover);
                        SetProperty(ref _deltaX, Location.X - lastLocation.X, nameof(DeltaX));
                        SetProperty(ref _deltaY, Location.Y - lastLocation.Y, nameof(DeltaY));
                        break;
                }
            }
            else
            {
                if (GeometryType.Value == StructureGeometryType.Intersection)
                {
                    GetIntersectionLocation();
                }
                else if (GeometryType.Value == StructureGeometryType.Slope_To_Surface)
                {
                    GetSlopeToSurfaceLocation();
                }
                else
                {
                    // Without a connection structure, the deltas are applied to lastLocation so
                    // the part still gets a drawable position.
                    if (ConnectionStructure == null)
                    {
                        Error = UIStringsAlias.WriteMessageConnectionStructureNotSet + Name;
                        Location = new VmPoint2d(lastLocation.X + DeltaX, lastLocation.Y + DeltaY);
                        return Location;
                    }

                    Location = new VmPoint2d(ConnectionStructure.Location.X + DeltaX, ConnectionStructure.Location.Y + DeltaY);
                }
            }

            return Location;
        }

        /// <summary>
        /// Offset from the main pipe centre to the chosen alignment point. Example: diameter 0.3
        /// and wall 0.05 give 0.2 for Crown, 0.15 for Soffit, 0 for Center, −0.15 for Invert and
        /// −0.2 for Sump. An unlisted mode gives 0.
        /// </summary>
        internal double GetStartElevDiff(double mainDia, double mainWTh)
        {
            switch (Parent.MainPipeAlignMode.Value)
            {
                case AlignMode.Crown:
                    return mainDia / 2 + mainWTh;
                case AlignMode.Soffit:
                    return mainDia / 2;
                case AlignMode.Center:
                    return 0;
                case AlignMode.Invert:
                    return -(mainDia / 2);
                case AlignMode.Sump:
                    return -(mainDia / 2 + mainWTh);
                default:
                    return 0;
            }
        }
        
        /// <summary>
        /// Builds the preview shapes: a circle, with an extra circle at the selected size when
        /// selected. Colours switch when the structure is omitted. A pipe line is added only when
        /// AddPipe is set and a connection exists. Slope guidelines are drawn for a selected
        /// Intersection structure, and a name label when requested.
        /// </summary>
        public override List<VisualObject> GetVisuals(VmCanvasDisplaySettings settings, double adjustment, bool isSelected, bool showLabels)
        {
            List<VisualObject> use = new List<VisualObject>();


            if (isSelected)
            {
                use.Add(new CircleObject(this, Location, Parent.VmCanvas.StructureDiameter / 2 * settings.StructureDiameterMultiplierSelected, OmitStructure ? settings.StructureOmitSelected.Color.Color : settings.StructureSelected.Color.Color, 1));
            }

            use.Add(new CircleObject(this, Location, Parent.VmCanvas.StructureDiameter / 2 * settings.StructureDiameterMultiplierUnselected, OmitStructure ? settings.StructureOmitUnselected.Color.Color : settings.StructureUnselected.Color.Color, 1));

            if (AddPipe && ConnectionStructure != null)
            {
                if (isSelected)
                {
                    use.Add(new LineObject(this, Location, ConnectionStructure.Location, settings.StructurePipeSelected.Color.Color, settings.StructurePipeLineWidthSelected * 2));
                }

                use.Add(new LineObject(this, Location, ConnectionStructure.Location, settings.StructurePipeUnselected.Color.Color, settings.StructurePipeLineWidthUnselected * 1));
            }

            if ((GeometryType.Value == StructureGeometryType.Intersection) & isSelected)
            {
                // The guideline half-length is the horizontal gap between the two referenced
                // structures, and at least 10. A missing location counts as X 0. Example: X 5 and
                // 40 give 35, while X 5 and 8 give 10.
                var defaultGuideLineDistance = Math.Max(Math.Abs((ConnectionStructure?.Location?.X ?? 0) - (ConnectionStructureIntersectionPoint?.Location?.X ?? 0)), 10);
                if (ConnectionStructure != null)
                {
                    GetGuidelineDistanceAndElevationDifference(defaultGuideLineDistance, Slope, this.IsSlopeVertical, out double dist, out double elevDiff);
                    AddIntersectionGuideline(settings, use, ConnectionStructure, dist, elevDiff);
                }
                if (ConnectionStructureIntersectionPoint != null)
                {
                    GetGuidelineDistanceAndElevationDifference(defaultGuideLineDistance, SlopeIntersection, this.IsSlopeIntersectionVertical, out double dist, out double elevDiff);
                    AddIntersectionGuideline(settings, use, ConnectionStructureIntersectionPoint, dist, elevDiff);
                }
            }
            if (showLabels)
            {
                // The label sits one structure diameter above the centre.
                use.Add(new TextObject(this, new VmPoint2d(Location.X, Location.Y + Parent.VmCanvas.StructureDiameter), isSelected ? settings.LabelSelected.Color.Color : settings.LabelUnselected.Color.Color, Name, isSelected ? settings.LabelHeightSelected : settings.LabelHeightUnselected));
            }

            return use;
        }

        /// <summary>
        /// Draws a dashed segment centred on connStructure, running from (−dist, −elevDiff) to
        /// (+dist, +elevDiff). It shows the slope line through that structure.
        /// </summary>
        public void AddIntersectionGuideline(VmCanvasDisplaySettings settings, List<VisualObject> visuals, VmStructure connStructure, double dist, double elevDiff)
        {
            visuals.Add(new LineObject(this, new VmPoint2d(connStructure.Location.X - dist, connStructure.Location.Y - elevDiff), new VmPoint2d(connStructure.Location.X + dist, connStructure.Location.Y + elevDiff), settings.IntersectionSlope.Color.Color, settings.IntersectionWidth * 0.1, new System.Windows.Media.DashStyle(new[] { 3d }, 0)));
        }

        /// <summary>
        /// Example: half-length 35 at slope 2 gives elevDiff 0.7. A vertical slope gives a vertical
        /// segment from −10 to +10 around the structure.
        /// </summary>
        private static void GetGuidelineDistanceAndElevationDifference(double defaultDist, double slope, bool isSlopeVert, out double dist, out double elevDiff)
        {
            dist = isSlopeVert ? 0 : defaultDist;
            elevDiff = isSlopeVert ? 10 : dist * (slope / 100);
        }

        /// <summary>
        /// An existing choice is kept. Otherwise the last candidate in list order with a lower
        /// Order is picked, set through the property so the updates run.
        /// </summary>
        public override void SetDefaultConnectionStructures()
        {
            if (ConnectionStructure != null) return;
            ConnectionStructure = ConnectionStructures.Where(p => p.Order < Order).LastOrDefault();
        }

        public override void AddConnectionStructure(VmStructure vmStructure)
        {
            AddConnectionStructureBase(vmStructure);
        }

        public override void AddConnectionStructures(IEnumerable<VmStructure> vmStructures)
        {
            AddConnectionStructuresBase(vmStructures);
        }

        /// <summary>
        /// References are cleared through their setters so that recalculation and the parent
        /// refresh run, before the structure leaves the candidate list.
        /// </summary>
        public override void RemoveConnectionStructure(VmStructure vmStructure)
        {
            if (vmStructure == null) return;
            if (ConnectionStructure == vmStructure) ConnectionStructure = null;
            if (ConnectionStructureIntersectionPoint == vmStructure) ConnectionStructureIntersectionPoint = null;
            ConnectionStructures.Remove(vmStructure);
        }

        /// <summary>
        /// Converts the current object to a model representation.
        /// </summary>
        /// <returns>A SettingsSCBase object representing the model.</returns>
        public override SettingsSCBase ToModel()
        {
            var stru = new SettingsStructure();
            stru.Id = Id;
            stru.Name = Name;
            stru.Order = Order;
            stru.PartType = PartType;
            stru.EndStructureElevationMode = EndStructureElevMode.Value;
            stru.EndCover = EndCover;
            stru.EndSlope = EndSlope;
            stru.EndElevation = EndElevation;
            stru.EndOtherCover = EndOtherCover;
            stru.SlopeIntersection = SlopeIntersection;
            stru.ConnectionStructureIntersectionPointId = ConnectionStructureIntersectionPoint?.Id;
            stru.AddPipe = AddPipe;
            stru.OmitStructure = OmitStructure;
            stru.Slope = Slope;
            stru.Distance = Distance;
            stru.Angle = Angle;
            stru.DeltaY = DeltaY;
            stru.DeltaX = DeltaX;
            stru.ConnectionStructureId = ConnectionStructure?.Id;
            stru.StructurePartSelect = StructurePartSelect.ToModel() as SettingsPartSelect;
            stru.PipePartSelect = PipePartSelect.ToModel() as SettingsPartSelect;
            stru.GeometryType = GeometryType.Value;
            stru.IsSlopeIntersectionVertical = IsSlopeIntersectionVertical;
            return stru;
        }

        /// <summary>
        /// The structure selection must be complete unless the structure is omitted. The pipe
        /// selection is checked only for non-Main parts with AddPipe set. The icon and tooltip are
        /// updated, with change notices raised explicitly, and the result is true when any error
        /// was found.
        /// </summary>
        public override bool HasTemplateErrors(out List<string> errors)
        {
            errors = new List<string>();
            if (!OmitStructure && !StructurePartSelect.IsComplete())
            {
                errors.Add(UIStringsAlias.TemplateStructureSelectStartNotSet + " " + Name);
            }
            if (PartType != ServiceConnectionPartType.Main && AddPipe && !PipePartSelect.IsComplete())
            {
                errors.Add(UIStringsAlias.TemplatePipeSelectNotSet + " " + Name);
            }
            ImageSource = errors.Any() ? PipeNetworkTools.Graphics.Icons.ErrorComment : PipeNetworkTools.Graphics.Icons.Structure_Domain;
            ErrorToolTip = string.Join("\n", errors);
            NotifyPropertyChanged(nameof(ErrorToolTip));
            NotifyPropertyChanged(nameof(ImageSource));
            return errors.Any();
        }

        /// <summary>
        /// Validates again when selection leaves this part, so its icon and tooltip reflect the
        /// latest edits.
        /// </summary>
        protected override void OnDeselected()
        {
            HasTemplateErrors(out _);
        }
    }
}
