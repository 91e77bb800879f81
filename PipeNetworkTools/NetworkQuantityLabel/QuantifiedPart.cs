/*
 * Measures one pipe network part and splits that measurement over depth ranges for quantity
 * labels. A part built from an ObjectId fills in its type, description, size name and network,
 * then loads the drawing's depth range settings or defaults. A public Quantify overload first
 * reads the pipe length, or asks GetStructureHeight for the structure height, and then runs the
 * private Quantify. For pipes, that step walks stations along a temporary line or arc rebuilt from
 * the pipe's end points and compares surface elevation with the pipe elevation. For structures, it
 * marks the ranges that hold the structure's depth. Results go to DepthData, and a failure is kept
 * in QuantifyError with IsQuantified left false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;
using FlexLicense;
using Settings;
using RaldaTia.Localization;
using RaldaTia.Modules;
using static PipeNetworkTools.UI.GenACADFunctions;
using static PipeNetworkTools.UI.GenSurfaceFunctions;
using static PipeNetworkTools.UI.GenPipeNetworkFunctions;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Curve = Autodesk.AutoCAD.DatabaseServices.Curve;
using Surface = Autodesk.Civil.DatabaseServices.Surface;

namespace PipeNetworkTools.NetworkQuantityLabel
{
    public class QuantifiedPart
    {
        /// <summary>
        /// Drawing data passed to DepthRangeSettings.GetSettingsFromDrawing whenever the depth
        /// range settings are loaded.
        /// </summary>
        private FlexAppData _appData;
        private ObjectId _partId = ObjectId.Null;
        private ObjectId _networkId = ObjectId.Null; 
        private PartType _partType;
        private string _description;
        private string _partSizeName;
        private bool _isQuantified;
        private double _pipeLength;
        private double _structureHeight;
        /// <summary>
        /// Message of the last exception caught by the private Quantify.
        /// </summary>
        private string _quantifyError;
        /// <summary>
        /// One entry per depth range, in range order: for a pipe the length counted in that range,
        /// for a structure 1 when the range holds its depth and 0 otherwise.
        /// </summary>
        private List<KeyValuePair<DepthRange, double>> _depthData;
        /// <summary>
        /// Settings of the current Quantify call; they choose the pipe length type, the surface,
        /// the pipe depth reference point and the structure depth mode.
        /// </summary>
        private Settings.SettingsNetworkQuantityLbl _quantitySettings;
        /// <summary>
        /// Depth range settings from the drawing, from defaults or from the caller; CheckPipeDepth
        /// takes its SampleFrequency from here.
        /// </summary>
        private DepthRangeSettings _depthRangeSettings;
        /// <summary>
        /// Ranges for this part's type, chosen by LoadDepthRangeSettings; never assigned while the
        /// part type is Null.
        /// </summary>
        private List<DepthRange> _depthRanges;

        public ObjectId PartId
        {
            get { return _partId; }
            set { _partId = value; }
        }

        public PartType PartType
        {
            get { return _partType; }
            set { _partType = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string PartSizeName
        {
            get { return _partSizeName; }
            set { _partSizeName = value; }
        }

        public ObjectId NetworkId
        {
            get { return _networkId; }
            set { _networkId = value; }
        }

        public bool IsQuantified
        {
            get { return _isQuantified; }
        }

        public double Length
        {
            get { return _pipeLength; }
            set { _pipeLength = value; }
        }

        public double Height
        {
            get { return _structureHeight; }
            set { _structureHeight = value; }
        }

        /// <summary>
        /// Returns an empty list instead of null when no ranges were chosen, as for a part whose
        /// type is still Null.
        /// </summary>
        public List<DepthRange> DepthRanges
        {
            get
            {
                if (_depthRanges == null)
                {
                    _depthRanges = new List<DepthRange>();
                }

                return _depthRanges;
            }
        }

        /// <summary>
        /// Created on first read, so the depth checks can clear and add to it without a null check.
        /// </summary>
        public List<KeyValuePair<DepthRange, double>> DepthData
        {
            get
            {
                if (_depthData == null)
                {
                    _depthData = new List<KeyValuePair<DepthRange, double>>();
                }

                return _depthData;
            }
            set { _depthData = value; }
        }

        public string QuantifyError
        {
            get { return _quantifyError; }
            set { _quantifyError = value; }
        }

        /// <summary>
        /// Leaves the part unset with type Null, so settings are loaded but no ranges are chosen; a
        /// later Quantify(settings) reloads them using whatever PartType is set by then.
        /// </summary>
        public QuantifiedPart(FlexAppData appData)
        {
            _appData = appData;
            _isQuantified = false;
            _partType = PartType.Null;
            LoadDepthRangeSettings();
        }

        /// <summary>
        /// Reads the part's type from the drawing before loading the settings, because
        /// LoadDepthRangeSettings picks pipe or structure ranges by that type.
        /// </summary>
        public QuantifiedPart(FlexAppData appData, ObjectId partId)
        {
            _appData = appData;
            _isQuantified = false;

            _partId = partId;

            _partType = GetPartType(partId);
            _description = GetPartDescription(partId);
            _partSizeName = GetPartSizeName(partId);
            // The network ID is resolved through the part's network name rather than read from the
            // part directly.
            _networkId = GetPipeNetworkIdByName(GetPartNetworkName(partId));
            LoadDepthRangeSettings();
        }

        /// <summary>
        /// Falls back to the default settings when the drawing has none or when both its pipe and
        /// structure range lists are empty.
        /// </summary>
        private void LoadDepthRangeSettings()
        {
            _depthRangeSettings = DepthRangeSettings.GetSettingsFromDrawing(_appData);

            if (_depthRangeSettings == null ||
                (_depthRangeSettings.StructureRanges.Count == 0 && _depthRangeSettings.PipeRanges.Count == 0))
            {
                _depthRangeSettings = DepthRangeSettings.CreateDefaultSettings();
            }

            // With type Null, _depthRanges is left as it was.
            if (_partType != PartType.Null)
            {
                //Pipe
                if (_partType == PartType.Pipe)
                {
                    // Pipes get an extra range before and after the configured ones. The trailing
                    // one's ID equals the final count minus one, which is how CheckPipeDepth finds
                    // it. Example: three configured ranges become four with the leading one, the
                    // trailing one gets ID 4, and the list ends with five.
                    _depthRanges = _depthRangeSettings.PipeRanges;
                    //insert leading not covered range
                    _depthRanges.Insert(0, new DepthRange(-1, double.NegativeInfinity, 0));
                    //insert trailing not covered range
                    _depthRanges.Add(new DepthRange(_depthRanges.Count, double.PositiveInfinity, double.NegativeInfinity));
                }
                else
                {
                    // Every type other than Pipe and Null uses the structure ranges.
                    _depthRanges = _depthRangeSettings.StructureRanges;
                }
            }
        }

        /// <summary>
        /// Uses the given depth range settings for this run instead of reloading them, while the
        /// ranges stay as chosen when the part was built. The length or height is read before the
        /// private Quantify, because CheckPipeDepth walks the pipe only up to that length; with
        /// null quantity settings this step is skipped.
        /// </summary>
        public void Quantify(SettingsNetworkQuantityLbl quantitySettings, DepthRangeSettings depthRangeSettings)
        {
            _depthRangeSettings = depthRangeSettings;
            _quantitySettings = quantitySettings;

            if (_quantitySettings != null)
            {
                if (_partType == PartType.Pipe)
                {
                    GetPipeLength();
                }
                else
                {
                    _structureHeight = GetStructureHeight(_partId, _quantitySettings.MeasureStructureDepth);
                }
            }

            Quantify();
        }

        /// <summary>
        /// Reloads the depth range settings and ranges from the drawing before measuring, so a
        /// PartType set after construction takes effect here.
        /// </summary>
        public void Quantify(SettingsNetworkQuantityLbl quantitySettings)
        {
            _quantitySettings = quantitySettings;

            Globals.Logger.Current.Add(new FenviLia.LogData("Loading depth range settings"));

            LoadDepthRangeSettings();

            if (_quantitySettings != null)
            {
                if (_partType == PartType.Pipe)
                {
                    Globals.Logger.Current.Add(new FenviLia.LogData("Getting pipe length."));

                    GetPipeLength();
                }
                else
                {
                    Globals.Logger.Current.Add(new FenviLia.LogData("Measuring structure depth"));

                    _structureHeight = GetStructureHeight(_partId, _quantitySettings.MeasureStructureDepth);
                }
            }

            Quantify();
        }

        /// <summary>
        /// Only a part with an ObjectId is checked. Types that are neither a pipe nor one of the
        /// three structure types get no depth data but are still marked quantified. Any exception,
        /// including those CheckPipeDepth rethrows, is stored as QuantifyError and clears
        /// IsQuantified.
        /// </summary>
        private void Quantify()
        {
            try
            {
                Globals.Logger.Current.Add(new FenviLia.LogData("About to quantify part data"));

                if (!_partId.IsNull)
                {
                    if (_partType == PartType.Pipe)
                    {
                        CheckPipeDepth();
                    }

                    if (_partType == PartType.JunctionStructureWithFrame ||
                        _partType == PartType.JunctionStructureWithoutFrame ||
                        _partType == PartType.InletOutlet)
                    {
                        CheckStructureDepth();
                    }

                    _isQuantified = true;
                }
            }
            catch (Exception e)
            {
                _quantifyError = e.Message;
                _isQuantified = false;
            }
        }

        /// <summary>
        /// Marks the structure with 1 in each range whose IsWithinRange accepts its depth: the rim
        /// to sump height, plus the floor thickness when the settings measure to the bottom. Any
        /// setting other than the bottom option measures to the sump. Any failure, such as a part
        /// that is not a Structure or null quantity settings, falls through to
        /// CheckStructureDepthByStructureHeightValue. Example: rim to sump 2.4 with a floor of 0.2,
        /// measured to the bottom, gives 2.6, which gets 1 in the range holding 2.6 and 0 in the
        /// others.
        /// </summary>
        private void CheckStructureDepth()
        {
            try
            {
                DepthData.Clear();
                bool measureToBottom = false;

                if (_quantitySettings.MeasureStructureDepth == ListStrings.MeasureStructureToSump)
                {
                    measureToBottom = false;
                }

                if (_quantitySettings.MeasureStructureDepth == ListStrings.MeasureStructureToBottom)
                {
                    measureToBottom = true;
                }

                using (var trans = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager
                    .StartOpenCloseTransaction())
                {
                    Structure str = trans.GetObject(_partId, OpenMode.ForRead) as Structure;
                    double structureHeight = str.RimToSumpHeight;

                    if (measureToBottom)
                    {
                        structureHeight += str.FloorThickness;
                    }

                    foreach (DepthRange range in _depthRanges)
                    {
                        KeyValuePair<DepthRange, double> rangeData;

                        if (range.IsWithinRange(structureHeight))
                        {
                            rangeData = new KeyValuePair<DepthRange, double>(range, 1);
                        }
                        else
                        {
                            rangeData = new KeyValuePair<DepthRange, double>(range, 0);
                        }

                        DepthData.Add(rangeData);
                    }

                    // Nothing was changed, so the transaction is aborted rather than committed.
                    trans.Abort();
                }
            }
            catch (Exception)
            {
                //handle structure shape graph view
                CheckStructureDepthByStructureHeightValue();
            }
        }

        /// <summary>
        /// Gives the same 1 or 0 marking from the structure's Height, whatever the measure setting.
        /// DepthData is cleared first, so a failure leaves it empty or holding only the entries
        /// added before the error, and the error itself is dropped.
        /// </summary>
        private void CheckStructureDepthByStructureHeightValue()
        {
            try
            {
                DepthData.Clear();
                
                using (var trans = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager
                    .StartOpenCloseTransaction())
                {
                    Structure str = trans.GetObject(_partId, OpenMode.ForRead) as Structure;
                    double structureHeight = str.Height;

                    foreach (DepthRange range in _depthRanges)
                    {
                        KeyValuePair<DepthRange, double> rangeData;

                        if (range.IsWithinRange(structureHeight))
                        {
                            rangeData = new KeyValuePair<DepthRange, double>(range, 1);
                        }
                        else
                        {
                            rangeData = new KeyValuePair<DepthRange, double>(range, 0);
                        }

                        DepthData.Add(rangeData);
                    }

                    trans.Abort();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Picks one of the pipe's four length properties by the length type; any other value
        /// leaves the previous length. The pipe is opened through ObjectId.GetObject, which needs a
        /// transaction already running on the database.
        /// </summary>
        private void GetPipeLength()
        {
            Pipe pipe = _partId.GetObject(OpenMode.ForRead) as Pipe;

            switch (_quantitySettings.PipeLengthType)
            {
                case Settings.Enums.PipeLengthType.Center2D:
                    _pipeLength = pipe.Length2DCenterToCenter;
                    return;
                case Settings.Enums.PipeLengthType.Center3D:
                    _pipeLength = pipe.Length3DCenterToCenter;
                    return;
                case Settings.Enums.PipeLengthType.InsideEdge2D:
                    _pipeLength = pipe.Length2DToInsideEdge;
                    return;
                case Settings.Enums.PipeLengthType.InsideEdge3D:
                    _pipeLength = pipe.Length3DToInsideEdge;
                    return;
            }
        }

        /// <summary>
        /// This samples the pipe every SampleFrequency units from the start station over the pipe
        /// length. At each sample it adds the sample step to every range that contains the cover
        /// depth, which is the surface elevation minus the measured pipe elevation. Any exception
        /// leaves DepthData as it was before the call and goes on to Quantify, which keeps it.
        /// </summary>
        private void CheckPipeDepth()
        {
            try
            {

                Pipe pipe = _partId.GetObject(OpenMode.ForRead) as Pipe;

                // Center lengths walk from station 0, and inside-edge lengths start half a
                // structure width in, using the end structure when flow runs end to start.
                // Example: a start structure 1.2 wide gives a start station of 0.6, so a 57.3
                // length ends at 57.9.
                double startSta = 0;

                switch (_quantitySettings.PipeLengthType)
                {
                    case Settings.Enums.PipeLengthType.InsideEdge2D:
                        if (pipe.FlowDirection == FlowDirectionType.EndToStart)
                        {
                            startSta = GetPipeEndInsideSta(pipe);
                        }
                        else
                        {
                            startSta = GetPipeStartSta(pipe);
                        }

                        break;

                    case Settings.Enums.PipeLengthType.InsideEdge3D:
                        if (pipe.FlowDirection == FlowDirectionType.EndToStart)
                        {
                            startSta = GetPipeEndInsideSta(pipe);
                        }
                        else
                        {
                            startSta = GetPipeStartSta(pipe);
                        }

                        break;
                }

                // One running total per range, indexed like DepthRanges.
                List<double> depths = new List<double>();

                for (int i = 0; i < DepthRanges.Count; i++)
                {
                    depths.Add(0);
                }

                using (var trans = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager
                    .StartOpenCloseTransaction())
                {
                    double currentSta = startSta;
                    double previousSta = startSta;
                    double endSta = startSta + _pipeLength;
                    Surface surface = null;

                    // Without a named surface, every sample is treated as having no surface
                    // elevation.
                    if (_quantitySettings.Surface != null)
                    {
                        ObjectId surfaceId = GetSurfaceIdByName(_quantitySettings.Surface);
                        surface = surfaceId.GetObject(OpenMode.ForRead) as Surface;
                    }

                    // Worked case with a surface, a step of 1, start 0 and length 57.3. Samples
                    // fall at 0, 1 … 57, then 58 is pulled back to 57.3. Station 0 adds nothing,
                    // each of 1 to 57 adds 1, and 57.3 adds 0.3, so a pipe lying in one range gets
                    // 57.3 there.
                    while (currentSta <= endSta)
                    {
                        Point3d pointOnPipe = GetPointAtDist(pipe, currentSta);

                        double ex = 0;

                        bool usePipeInvert = false;

                        if (surface != null)
                        {
                            try
                            {
                                ex = surface.FindElevationAtXY(pointOnPipe.X, pointOnPipe.Y);
                            }
                            catch (PointNotOnEntityException)
                            {
                                // A sample off the surface is handled the same as having no
                                // surface.
                                usePipeInvert = true;
                            }
                        }
                        else
                        {
                            usePipeInvert = true;
                        }

                        // Shifts the elevation from the sampled curve point to the reference point
                        // the settings ask for: half the inner size up for the inside crown, down
                        // for the inside invert, and the wall thickness on top of that for the
                        // outside ones. Example: Z 100.00, inner diameter 0.60, wall 0.05 and
                        // outside crown give 100.35; a surface at 102.00 then gives a cover depth
                        // of 1.65.
                        double iv = pointOnPipe.Z;

                        // Circular pipes use the inner diameter, other shapes the inner height.
                        if (pipe.CrossSectionalShape == SweptShapeType.Circular)
                        {
                            if (_quantitySettings.MeasurePipeDepth == Settings.Enums.AlignMode.Centerline)
                            {
                                iv = iv;
                            }

                            if (_quantitySettings.MeasurePipeDepth == Settings.Enums.AlignMode.CrownOutside)
                            {
                                iv = iv + (pipe.InnerDiameterOrWidth / 2);
                                iv = iv + pipe.WallThickness;
                            }

                            if (_quantitySettings.MeasurePipeDepth == Settings.Enums.AlignMode.CrownInside)
                            {
                                iv = iv + (pipe.InnerDiameterOrWidth / 2);
                            }

                            if (_quantitySettings.MeasurePipeDepth == Settings.Enums.AlignMode.InvertInside)
                            {
                                iv = iv - (pipe.InnerDiameterOrWidth / 2);
                            }

                            if (_quantitySettings.MeasurePipeDepth == Settings.Enums.AlignMode.InvertOutside)
                            {
                                iv = iv - (pipe.InnerDiameterOrWidth / 2);
                                iv = iv - pipe.WallThickness;
                            }
                        }
                        else
                        {
                            if (_quantitySettings.MeasurePipeDepth == Settings.Enums.AlignMode.Centerline)
                            {
                                iv = iv;
                            }

                            if (_quantitySettings.MeasurePipeDepth == Settings.Enums.AlignMode.CrownOutside)
                            {
                                iv = iv + (pipe.InnerHeight / 2);
                                iv = iv + pipe.WallThickness;
                            }

                            if (_quantitySettings.MeasurePipeDepth == Settings.Enums.AlignMode.CrownInside)
                            {
                                iv = iv + (pipe.InnerHeight / 2);
                            }

                            if (_quantitySettings.MeasurePipeDepth == Settings.Enums.AlignMode.InvertInside)
                            {
                                iv = iv - (pipe.InnerHeight / 2);
                            }

                            if (_quantitySettings.MeasurePipeDepth == Settings.Enums.AlignMode.InvertOutside)
                            {
                                iv = iv - (pipe.InnerHeight / 2);
                                iv = iv - pipe.WallThickness;
                            }
                        }

                        // Without a surface elevation, only the trailing range, whose ID equals
                        // the range count minus one, collects length. The start station adds a
                        // full step here too.
                        for (int i = 0; i < DepthRanges.Count; i++)
                        {
                            if (usePipeInvert)
                            {
                                //test if pipe invert is deeper then deepest range to account for notcovered ranges
                                if (DepthRanges[i].ID == _depthRanges.Count - 1)
                                {
                                    // The samples of the last step add only what is left of the
                                    // pipe, not a full step. For example, with a length of 57.3
                                    // station 57 adds 0.3 and the end station 57.3 adds nothing.
                                    if (currentSta >= endSta - _depthRangeSettings.SampleFrequency)
                                    {
                                        depths[i] = depths[i] + endSta - currentSta;
                                    }
                                    else
                                    {
                                        depths[i] = depths[i] + _depthRangeSettings.SampleFrequency;
                                    }
                                }
                            }
                            else
                            {
                                // The sample at the start station is skipped, so the first interval
                                // is counted at the end of its step.
                                if (DepthRanges[i].IsWithinRange(ex - iv) && currentSta > startSta)
                                {
                                    // Only the sample snapped to the end station adds the shorter
                                    // last interval; every other sample adds one full step.
                                    if (currentSta == endSta)
                                    {
                                        depths[i] = depths[i] + currentSta - previousSta;
                                    }
                                    else
                                    {
                                        depths[i] = depths[i] + _depthRangeSettings.SampleFrequency;
                                    }
                                }
                            }
                        }

                        previousSta = currentSta;
                        currentSta = currentSta +
                                     _depthRangeSettings.SampleFrequency;

                        // A step that lands less than one step past the end is pulled back to the
                        // end station. Once the end station itself is sampled, the next step lands
                        // exactly one step past it, fails the strict test and ends the loop.
                        if (currentSta >= endSta && currentSta < endSta + _depthRangeSettings.SampleFrequency)
                        {
                            currentSta = endSta;
                        }
                    }

                    // DepthData is replaced only after the whole walk finishes, pairing each range
                    // with its total.
                    DepthData.Clear();

                    for (int i = 0; i < DepthRanges.Count; i++)
                    {
                        DepthData.Add(new KeyValuePair<DepthRange, double>(DepthRanges[i], depths[i]));
                    }

                    trans.Dispose();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Half the start structure's inner diameter or width, or 0 when the pipe has no start
        /// structure, the object is not a Structure, or reading it fails.
        /// </summary>
        private double GetPipeStartSta(Pipe pipe)
        {
            double startSta = 0;

            try
            {
                if (pipe.StartStructureId != ObjectId.Null)
                {
                    Structure startStr = pipe.StartStructureId.GetObject(OpenMode.ForRead) as Structure;

                    if (startStr != null)
                    {
                        startSta = startStr.InnerDiameterOrWidth / 2;
                    }
                }
            }
            catch (Exception)
            {
            }

            return startSta;
        }

        /// <summary>
        /// The same measure taken from the end structure, with the same 0 fallback.
        /// </summary>
        private double GetPipeEndInsideSta(Pipe pipe)
        {
            double endSta = 0;

            try
            {
                if (pipe.EndStructureId != ObjectId.Null)
                {
                    Structure endStr = pipe.EndStructureId.GetObject(OpenMode.ForRead) as Structure;

                    if (endStr != null)
                    {
                        endSta = endStr.InnerDiameterOrWidth / 2;
                    }
                }
            }
            catch (Exception)
            {
            }

            return endSta;
        }

        /// <summary>
        /// Builds a temporary line or three-point arc between the pipe's end points, reads the
        /// point at the given distance along it, then erases it. Returns Point3d.Origin when the
        /// distance passes the curve's end, when the pipe is neither a line nor an arc, or on any
        /// failure.
        /// </summary>
        private Point3d GetPointAtDist(Pipe pipe, double length)
        {
            Point3d ptOnPipe = Point3d.Origin;
            Point3d pipeStart = pipe.StartPoint;
            Point3d pipeEnd = pipe.EndPoint;
            ObjectId plineId = ObjectId.Null;

            if (pipe.SubEntityType == SubEntityType.Line)
            {
                plineId = AddLine(pipeStart, pipeEnd);
            }
            else if (pipe.SubEntityType == SubEntityType.Arc)
            {
                Curve2d c2d = pipe.Curve2d;
                // The middle of the plan curve's parameter range is the middle of the arc.
                Point2d midPt = c2d.EvaluatePoint((c2d.GetInterval().LowerBound + c2d.GetInterval().UpperBound) / 2);
                // The arc's middle point sits halfway between the end elevations; ends at 10.0 and
                // 9.0 give 9.5.
                double midPtZ = pipeEnd.Z + ((pipeStart.Z - pipeEnd.Z) / 2);

                plineId = AddArcBy3Pts(pipeStart,
                    new Point3d(midPt.X, midPt.Y, midPtZ),
                    pipeEnd);
            }

            try
            {
                // Opened for write so the finally block can erase it, which runs even when reading
                // the point fails.
                Curve curve = plineId.GetObject(OpenMode.ForWrite) as Curve;

                try
                {
                    // The curve's full length is its distance at its end point; a longer request
                    // keeps the origin.
                    if (length <= curve.GetDistAtPoint(curve.EndPoint))
                    {
                        ptOnPipe = curve.GetPointAtDist(length);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    curve.Erase();
                }
            }
            catch (Exception)
            {
            }

            return ptOnPipe;
        }
    }
}
