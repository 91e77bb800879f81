/*
 * Wraps one pipe-crossing label for a bound list: getters read through to the label and its
 * crossing, formatting numbers with the drawing's unit suffix and the precision from global
 * settings. The counter, style, surface and alignment setters ignore input while _isLoading is
 * set, write the change to the label, then call UpdateCrossingAndObjects, which puts the label
 * back into its crossing's label list and calls Update. The label's Modified event refreshes the
 * icon and derived values, except while _modifyingLabel suppresses events raised during that
 * write-back.
 */
using CysaVia;
using RaldaTia.Localization;
using RaldaTia.Modules;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Styles;
using Settings;
using Settings.Enums;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Runtime.CompilerServices;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmPipeCrossingLabel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public void TriggerChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Supplies LeadingZeros and Precision for formatted numbers; when null, SurfaceElevation
        /// and AlignmentStationOffset load it from the drawing and keep it, after which Location
        /// and SeparationDistance switch from N2 to the configured precision.
        /// </summary>
        public SettingsGlobals GlobalSettings { get; set; }
        /// <summary>
        /// The setter announces only when a different image object is assigned.
        /// </summary>
        public BitmapImage ExistsImage
        {
            get
            {
                return _imageSource;
            }
            set
            {
                if (_imageSource != value)
                {
                    _imageSource = value;
                    OnPropertyChanged(nameof(ExistsImage));
                }
            }
        }
        /// <summary>
        /// Picks the check icon for a drawn label and the cross icon otherwise, including when
        /// there is no label.
        /// </summary>
        private void UpdateExistsImage()
        {
            if (_crossingLabel?.IsDrawn == true)
            {
                ExistsImage = new BitmapImage(new Uri("pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/ActionButtonIcon_Check_Active_96x96.png"));
            }
            else
            {
                ExistsImage = new BitmapImage(new Uri("pack://application:,,,/MELMEVEX_AppCoreResources;component/Resources/ActionButtonIcon_X_Active_96x96.png"));
            }
            OnPropertyChanged(nameof(ExistsImage));

        }
        /// <summary>
        /// Reads IsDrawn live, so HandleCrossingLabelModified has to announce it for bound views to
        /// follow.
        /// </summary>
        public bool Exists
        {
            get
            {
                return _crossingLabel.IsDrawn;
            }
        }

        public string LabelView
        {
            get
            {
                string label = "";
                // Any profile style marks the label as a profile label; otherwise it counts as a
                // plan label.
                if (_crossingLabel.ProfileStyle != null)
                {
                    label = Keywords.KeywordProfile;
                }
                else
                {
                    label = Keywords.KeywordPlan;
                }
                return label;
            }
        }
        public long ID
        {
            get
            {
                return _crossingLabel.ID;
            }
        }
        public int Counter
        {
            get
            {
                return _crossingLabel.CrossingNumber;
            }
            set
            {
                // Input during construction is dropped by the _isLoading check; an equal value or
                // a read-only label also leaves the number unchanged and raises nothing.
                if (_isLoading == false)
                {
                    if (_crossingLabel.CrossingNumber != value && _crossingLabel.IsReadOnly == false)
                    {
                        _crossingLabel.CrossingNumber = value;
                        UpdateCrossingAndObjects();
                        OnPropertyChanged();
                    }
                }
            }
        }
        public bool HasStyle
        {
            get
            {
                if (_crossingLabel.Style != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public string SelectedStyle
        {
            get
            {
                // The label's own style name is shown only when it has both a crossing and a
                // style; otherwise the first style in the shared collection is displayed, and an
                // empty collection gives "".
                if (_crossingLabel.PipeCrossing != null && _crossingLabel.Style != null)
                {
                    return _crossingLabel.Style.Name;
                }
                else
                {
                    CrossingLabelStylesCollection styles = StylesCollections.CrossingLabelStylesCollection;
                    if (styles.Count > 0)
                    {
                        return styles[0].Name;
                    }
                }
                return "";
            }
            set
            {
                if (_isLoading == false)
                {
                    // Nothing changes unless the label already has a style and the new name
                    // differs; a name with no matching style leaves the style as it was but still
                    // runs the write-back below.
                    if (_crossingLabel.PipeCrossing != null && _crossingLabel.Style != null && _crossingLabel.Style.Name != value)
                    {
                        foreach (ICrossingLabelStyle style in StylesCollections.CrossingLabelStylesCollection)
                        {
                            // The first style whose name matches exactly is taken, so duplicate
                            // names resolve to the earlier one.
                            if (style.Name == value)
                            {
                                _crossingLabel.Style = style;
                                break;
                            }
                        }

                        UpdateCrossingAndObjects();
                        OnPropertyChanged();
                    }
                }
            }
        }
        public string SelectedSurface
        {
            get
            {
                // A surface that is set but not drawn reads as the none keyword, the same as
                // having no surface.
                if (_crossingLabel.PipeCrossing != null && _crossingLabel.Surface != null && _crossingLabel.Surface.IsDrawn == true)
                {
                    return _crossingLabel.Surface.Name;
                }
                return Keywords.KeywordNone;
            }
            set
            {
                if (_isLoading == false)
                {
                    // Acts when no surface is set or the name differs; the none keyword and an
                    // empty string both clear the surface, while an unknown name keeps the current
                    // one.
                    if (_crossingLabel.PipeCrossing != null && (_crossingLabel.Surface == null || _crossingLabel.Surface.Name != value))
                    {
                        if (Keywords.KeywordNone == value || value == "")
                        {
                            _crossingLabel.Surface = null;
                        }
                        else
                        {
                            foreach (ISurface surface in Globals.Drawing.Surfaces)
                            {
                                if (surface.Name == value)
                                {
                                    _crossingLabel.Surface = surface;
                                    break;
                                }
                            }
                        }

                        UpdateCrossingAndObjects();
                        OnPropertyChanged();
                        // The elevation depends on the surface, so its binding is refreshed too.
                        TriggerChanged(nameof(SurfaceElevation));
                    }
                }
            }
        }
        public string SurfaceElevation
        {
            get
            {
                // Stays empty when the label, crossing or surface is missing, when the surface
                // gives NaN at the crossing, or when any step throws.
                string strSurfaceElevation = "";

                // Write the details if it's all okay
                if (_crossingLabel != null &&
                    _crossingLabel.PipeCrossing != null &&
                    _crossingLabel.Surface != null)
                {
                    try
                    {
                        // Create string with correct units
                        string unitsShort = Globals.Drawing.UnitIsFeet == true ? "'" : " m";

                        // Settings are read from the drawing once; the result is kept in
                        // GlobalSettings for later reads by every formatter here.
                        if (GlobalSettings == null)
                        {
                            string settingsString = GenSettingsFunctions.ReadSettingsFromDrawing(Globals.AppData);
                            SettingsCollection settings = new SettingsCollection();
                            settings.ReadSettings(settingsString);
                            GlobalSettings = settings.GetSettingsByType(typeof(SettingsGlobals)) as SettingsGlobals;
                        }

                        // write the format string
                        string sFormat = "#";
                        // Example: LeadingZeros 2 and Precision 3 build "00#.000", so an elevation
                        // of 5.4 shows as "005.400", or "005.400 m" in a metric drawing.
                        for (int i = 0; i < GlobalSettings.LeadingZeros; i++)
                        {
                            sFormat = "0" + sFormat;
                        }
                        if (GlobalSettings.Precision > 0)
                        {
                            sFormat += ".";
                        }
                        for (int i = 0; i < GlobalSettings.Precision; i++)
                        {
                            sFormat += "0";
                        }

                        // The surface is sampled at the crossing's plan location.
                        double elevationAtLocation = _crossingLabel.Surface.ElevationAtLocation(_crossingLabel.PipeCrossing.CrossingLocation);
                        if (!double.IsNaN(elevationAtLocation))
                        {
                            strSurfaceElevation = elevationAtLocation.ToString(sFormat) + unitsShort;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                return strSurfaceElevation;
            }
        }
        public string SelectedAlignment
        {
            get
            {
                if (_crossingLabel.PipeCrossing != null && _crossingLabel.Alignment != null && _crossingLabel.Alignment.IsDrawn == true)
                {
                    return _crossingLabel.Alignment.Name;
                }
                return Keywords.KeywordNone;
            }
            set
            {
                if (_isLoading == false)
                {
                    if (_crossingLabel.PipeCrossing != null && (_crossingLabel.Alignment == null || _crossingLabel.Alignment.Name != value))
                    {
                        if (value == Keywords.KeywordNone || value == "")
                        {
                            _crossingLabel.Alignment = null;
                        }
                        else
                        {
                            foreach (IAlignment alignment in Globals.Drawing.Alignments)
                            {
                                if (alignment.Name == value)
                                {
                                    _crossingLabel.Alignment = alignment;
                                    break;
                                }
                            }
                        }

                        UpdateCrossingAndObjects();
                        OnPropertyChanged();
                        TriggerChanged(nameof(AlignmentStationOffset));
                    }
                }
            }
        }
        public string AlignmentStationOffset
        {
            get
            {
                // Requires a drawn alignment as well as the label and crossing; any other case, a
                // NaN station or a thrown error gives an empty string.
                if (_crossingLabel != null &&
                   _crossingLabel.PipeCrossing != null &&
                   _crossingLabel.Alignment != null &&
                   _crossingLabel.Alignment.IsDrawn == true)
                {
                    try
                    {
                        //create string with correct units
                        string unitsShort = Globals.Drawing.UnitIsFeet == true ? "'" : " m";
                        // Item1 is used as the station and Item2 as the signed offset.
                        Tuple<double, double> result = _crossingLabel.Alignment.StationOffsetAtPoint(_crossingLabel.PipeCrossing.CrossingLocation);
                        if (!double.IsNaN(result.Item1))
                        {
                            // Same lazy settings load as in SurfaceElevation, reached here only
                            // once a valid station exists.
                            if (GlobalSettings == null)
                            {
                                string settingsString = GenSettingsFunctions.ReadSettingsFromDrawing(Globals.AppData);
                                SettingsCollection settings = new SettingsCollection();
                                settings.ReadSettings(settingsString);
                                GlobalSettings = settings.GetSettingsByType(typeof(SettingsGlobals)) as SettingsGlobals;
                            }

                            //write the format string
                            string sFormat = "#";
                            for (int i = 0; i < GlobalSettings.LeadingZeros; i++)
                            {
                                sFormat = "0" + sFormat;
                            }
                            if (GlobalSettings.Precision > 0)
                            {
                                sFormat += ".";
                            }
                            for (int i = 0; i < GlobalSettings.Precision; i++)
                            {
                                sFormat += "0";
                            }
                            // Example: station 125.5 and offset -3.2 with Precision 1 and no
                            // leading zeros use "#.0" and give "125.5, 3.2 m L"; the unit follows
                            // only the offset, and an offset of exactly 0 is marked L.
                            return result.Item1.ToString(sFormat) + ", " + Math.Abs(result.Item2).ToString(sFormat) + unitsShort + " " + (result.Item2 > 0 ? "R" : "L");
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                return "";
            }
        }
        public string HigherPipeElevation
        {
            get
            {
                if (_crossingLabel.PipeCrossing != null)
                {
                    // Uses AlignMode.Auto and plain ToString, so this value ignores the precision
                    // settings and carries no unit.
                    return _crossingLabel.PipeCrossing.GetHigherPipeElevation(AlignMode.Auto).ToString();
                }
                return "";
            }
        }
        public long HigherPipeId
        {
            get
            {
                return _crossingLabel.PipeCrossing.HigherPipe.Handle;
            }
        }
        public string LowerPipeElevation
        {
            get
            {
                if (_crossingLabel.PipeCrossing != null)
                {
                    return _crossingLabel.PipeCrossing.GetLowerPipeElevation(AlignMode.Auto).ToString();
                }
                return "";
            }
        }
        public long LowerPipeId
        {
            get
            {
                return _crossingLabel.PipeCrossing.LowerPipe.Handle;
            }
        }
        public string StyleName
        {
            get
            {
                if (_crossingLabel != null)
                {
                    // Returns the plan style name even for labels that LabelView reports as
                    // profile labels.
                    return _crossingLabel.PlanStyle.Name;
                }
                else
                {
                    return "";
                }
            }
        }
        public bool IsReadOnly
        {
            get
            {
                return _crossingLabel.IsReadOnly;
            }
        }

        public string Location
        {
            get
            {
                var result = "";
                if (_crossingLabel.PipeCrossing != null)
                {
                    var point = _crossingLabel.PipeCrossing.CrossingLocation;
                    if (point != null)
                    {
                        // N formats use the current culture's separators, so X 1234.5 with
                        // Precision 2 shows as 1,234.50 under an English culture; without settings
                        // N2 is used.
                        if (GlobalSettings != null)
                        {
                            result = point.X.ToString("N" + GlobalSettings.Precision.ToString(), CultureInfo.CurrentCulture) + ", ";
                            result = result + point.Y.ToString("N" + GlobalSettings.Precision.ToString(), CultureInfo.CurrentCulture);
                        }
                        else
                        {
                            result = point.X.ToString("N2") + ", ";
                            result = result + point.Y.ToString("N2");
                        }
                    }
                }
                return result;
            }
        }
        public string SeparationDistance
        {
            get
            {
                // Feet drawings get an apostrophe and all others a space and m.
                var unitsShort = Globals.Drawing.UnitIsFeet == true ? "'" : " m";

                var result = "";
                if (_crossingLabel.PipeCrossing != null)
                {
                    var value = _crossingLabel.PipeCrossing.SeparationDistance;
                    // A NaN distance returns an empty string, without the unit suffix.
                    if (double.IsNaN(value)) return "";

                    if (GlobalSettings != null)
                    {
                        result = value.ToString("N" + GlobalSettings.Precision.ToString(), CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        result = value.ToString("N2");
                    }
                    result += unitsShort;
                }
                return result;
            }
        }

        /// <summary>
        /// Starts true so the setters ignore input until a constructor body finishes; this
        /// initializer runs before either constructor body.
        /// </summary>
        private bool _isLoading = true;

        public VmPipeCrossingLabel()
        {
            _isLoading = false;
            UpdateExistsImage();
        }

        /// <summary>
        /// Settings may be null here; the elevation and station getters then load them on demand.
        /// </summary>
        public VmPipeCrossingLabel(LorroRen.Interfaces.Labels.IPipeCrossingLabel label, SettingsGlobals globalSettings)
        {
            GlobalSettings = globalSettings;
            _crossingLabel = label;
            // Subscribing before _isLoading is cleared lets later changes to the label refresh
            // this view model.
            _crossingLabel.Modified += HandleCrossingLabelModified; ;
            UpdateExistsImage();
            _isLoading = false;
        }

        /// <summary>
        /// Replaces this label in the crossing's label collection and assigns the collection back to the crossing
        /// </summary>
        private void UpdateCrossingAndObjects()
        {
            // While set, HandleCrossingLabelModified ignores events raised as the list is
            // rewritten and assigned back.
            _modifyingLabel = true;
            var labels = _crossingLabel.PipeCrossing.CrossingLabels;
            // Scans from the end and replaces the first entry with the same ID, which moves this
            // label to the end of the list; with no match the list is assigned back unchanged.
            for (int i = labels.Count - 1; i >= 0; i--)
            {
                if (labels[i].ID == _crossingLabel.ID)
                {
                    labels.RemoveAt(i);
                    labels.Add(_crossingLabel);
                    break;
                }
            }
            _crossingLabel.PipeCrossing.CrossingLabels = labels;
            _modifyingLabel = false;

            // Update runs after the flag is cleared, so a Modified event it raises is handled
            // normally.
            _crossingLabel.Update();
        }
        /// <summary>
        /// Applies a surface and an alignment choice in one pass with a single write-back, then
        /// announces only what changed.
        /// </summary>
        public void ChangeSurfaceAndAlignment(string surfaceName, string alignmentName)
        {
            bool surfaceModified = false;
            bool alignmentModified = false;

            if (_crossingLabel.PipeCrossing != null)
            {
                // Compared with the displayed text, so an undrawn surface counts as the none
                // keyword; unlike the setter, an empty name is looked up by name instead of
                // clearing the surface, and _isLoading is not checked.
                if (surfaceName != SelectedSurface)
                {
                    if (surfaceName == Keywords.KeywordNone)
                    {
                        _crossingLabel.Surface = null;
                    }
                    else
                    {
                        foreach (ISurface surface in Globals.Drawing.Surfaces)
                        {
                            if (surface.Name == surfaceName)
                            {
                                _crossingLabel.Surface = surface;
                                break;
                            }
                        }
                    }
                    surfaceModified = true;
                }

                if (alignmentName != SelectedAlignment)
                {
                    if (alignmentName == Keywords.KeywordNone)
                    {
                        _crossingLabel.Alignment = null;
                    }
                    else
                    {
                        foreach (IAlignment alignment in Globals.Drawing.Alignments)
                        {
                            if (alignment.Name == alignmentName)
                            {
                                _crossingLabel.Alignment = alignment;
                                break;
                            }
                        }

                    }
                    alignmentModified = true;
                }

                // One write-back covers both changes.
                if (surfaceModified || alignmentModified)
                {
                    UpdateCrossingAndObjects();
                }

                if (surfaceModified)
                {
                    OnPropertyChanged(nameof(SelectedSurface));
                    TriggerChanged(nameof(SurfaceElevation));
                }
                if (alignmentModified)
                {
                    OnPropertyChanged(nameof(SelectedAlignment));
                    TriggerChanged(nameof(AlignmentStationOffset));
                }
            }
        }
        /// <summary>
        /// Returns the same label object this view model edits.
        /// </summary>
        public LorroRen.Interfaces.Labels.IPipeCrossingLabel GetLabelFromVm()
        {
            return _crossingLabel;
        }
        /// <summary>
        /// Refreshes the icon and every value derived from the label or its crossing; events raised
        /// inside UpdateCrossingAndObjects are skipped through _modifyingLabel.
        /// </summary>
        private void HandleCrossingLabelModified(object sender, EventArgs e)
        {
            if (!_modifyingLabel)
            {
                UpdateExistsImage();
                OnPropertyChanged(nameof(Exists));
                OnPropertyChanged(nameof(Location));
                OnPropertyChanged(nameof(SeparationDistance));
                TriggerChanged(nameof(SurfaceElevation));
                TriggerChanged(nameof(AlignmentStationOffset));
                TriggerChanged(nameof(HigherPipeElevation));
                TriggerChanged(nameof(LowerPipeElevation));
            }

        }

        private LorroRen.Interfaces.Labels.IPipeCrossingLabel _crossingLabel;

        private BitmapImage _imageSource;

        /// <summary>
        /// True only during the list rewrite in UpdateCrossingAndObjects.
        /// </summary>
        private bool _modifyingLabel ;
    }
}
