/*
 * Backs a pipe preview canvas inside a custom template. It holds the main pipe geometry values and
 * a label toggle, and every assignment through those properties makes the parent template rebuild
 * its parts and the preview control redraw. It also copies the preview control's zoom and offset
 * values into rounded properties for display. Commands zoom to extents or switch the parent to its
 * display settings view, and its values can be turned into a SettingsCanvas model. Both
 * constructors create the preview control before any property setter runs, because the redraw path
 * depends on it.
 */
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using ZalteVia.Preview;
using ZalteVia.Services;
using SCSettings;
using SCSettings.Templates;
using System;
using System.Windows;
using System.Windows.Input;

namespace ZalteVia.ViewModels.Settings.Templates
{

    public class VmCanvas : BaseViewModel
    {
        /// <summary>
        /// Owning template: UpdateMainPipe calls its UpdateParts, and OnRunDisplaySettings switches
        /// its visibility flags.
        /// </summary>
        public VmTemplateCustom Parent { get; set; }

        /// <summary>
        /// Preview drawn with Parent as its template; while it is null, UpdateMainPipe and
        /// OnZoomToExtents return without doing anything.
        /// </summary>
        public PreviewControl PreviewControl { get; set; }

        #region Main Pipe Props

        private double _mainElevation;
        public double MainElevation
        {
            get => _mainElevation;
            set
            {
                // Each main pipe setter stores the value first and then calls UpdateMainPipe, so
                // the rebuild and redraw already see the new value.
                SetProperty(ref _mainElevation, value);
                UpdateMainPipe();
            }
        }

        private double _length;
        public double Length
        {
            get => _length;
            set
            {
                SetProperty(ref _length, value);
                UpdateMainPipe();
            }
        }

        private double _surfaceElevation;
        public double SurfaceElevation
        {
            get => _surfaceElevation;
            set
            {
                SetProperty(ref _surfaceElevation, value);
                UpdateMainPipe();
            }
        }

        private double _mainDiameter;
        public double MainDiameter
        {
            get => _mainDiameter;
            set
            {
                SetProperty(ref _mainDiameter, value);
                UpdateMainPipe();
            }
        }

        private double _mainWallThickness;
        public double MainWallThickness
        {
            get => _mainWallThickness;
            set
            {
                SetProperty(ref _mainWallThickness, value);
                UpdateMainPipe();
            }
        }

        private double _structureDiameter;
        public double StructureDiameter
        {
            get => _structureDiameter;
            set
            {
                SetProperty(ref _structureDiameter, value);
                UpdateMainPipe();
            }
        }

        /// <summary>
        /// Computed on each read: x is always 0 and y follows MainElevation, so an elevation of 100
        /// gives the point (0, 100).
        /// </summary>
        public VmPoint2d MainPipeLocation => new VmPoint2d(0, MainElevation);

        private bool _showLabels;
        public bool ShowLabels
        {
            get => _showLabels;
            set
            {
                SetProperty(ref _showLabels, value);
                // The label toggle also goes through the rebuild path, so switching it redraws the
                // preview.
                UpdateMainPipe();
            }
        }

        #endregion

        #region Debug Setup

        private double _actualWidth;
        public double ActualWidth { get => _actualWidth; set => SetProperty(ref _actualWidth, value); }

        private double _actualHeight;
        public double ActualHeight { get => _actualHeight; set => SetProperty(ref _actualHeight, value); }

        private double _zoomScale;
        public double ZoomScale { get => _zoomScale; set => SetProperty(ref _zoomScale, value); }

        private double _adjustment;
        public double Adjustment { get => _adjustment; set => SetProperty(ref _adjustment, value); }

        private double _originOffsetX;
        public double OriginOffsetX { get => _originOffsetX; set => SetProperty(ref _originOffsetX, value); }

        private double _originOffsetY;
        public double OriginOffsetY { get => _originOffsetY; set => SetProperty(ref _originOffsetY, value); }

        private double _offsetX;
        public double OffsetX { get => _offsetX; set => SetProperty(ref _offsetX, value); }

        private double _offsetY;
        public double OffsetY { get => _offsetY; set => SetProperty(ref _offsetY, value); }

        /// <summary>
        /// Copies the preview control's size, zoom and offsets, each rounded to five decimals, so
        /// 1.234567891 becomes 1.23457. It reads PreviewControl without a null check;
        /// OnZoomToExtents checks it before calling here.
        /// </summary>
        public void UpdateDebugProps()
        {
            ActualWidth = Math.Round(PreviewControl.ActualWidth, 5);
            ActualHeight = Math.Round(PreviewControl.ActualHeight, 5);
            ZoomScale = Math.Round(PreviewControl.ZoomScale, 5);
            Adjustment = Math.Round(PreviewControl.Adjustment, 5);
            OriginOffsetX = Math.Round(PreviewControl.OriginOffsetX, 5);
            OriginOffsetY = Math.Round(PreviewControl.OriginOffsetY, 5);
            OffsetX = Math.Round(PreviewControl.OffsetX, 5);
            OffsetY = Math.Round(PreviewControl.OffsetY, 5);
        }

        #endregion

        public VmCanvas(VmTemplateCustom parent) : base(Icons.SettingsGlobal)
        {
            Parent = parent;

            // Created before the first property assignment below, because those setters call
            // UpdateMainPipe, which returns early while PreviewControl is null.
            PreviewControl = new PreviewControl { Template = parent };

            //Initial Values
            MainElevation = 100;
            // Length, like MainElevation just above, goes through its setter and triggers a
            // rebuild and redraw. The remaining values are written straight to the fields, so they
            // raise no change notification and start no redraw.
            Length = 30;
            _surfaceElevation = 115;
            _mainDiameter = 2;
            _mainWallThickness = 0.25;
            _structureDiameter = 0.5;
            _showLabels = true;
        }

        public VmCanvas(VmTemplateCustom parent, SettingsCanvas mCanvas) : base(Icons.SettingsGlobal)
        {
            Parent = parent;

            PreviewControl = new PreviewControl { Template = parent };

            //Initial Values
            MainElevation = mCanvas.MainElevation;
            // Only MainElevation above goes through its setter, so one rebuild runs while these
            // fields still hold their defaults; the rest are copied straight into the fields.
            _length = mCanvas.Length;
            _surfaceElevation = mCanvas.SurfaceElevation;
            _mainDiameter = mCanvas.MainDiameter;
            _mainWallThickness = mCanvas.MainWallThickness;
            _structureDiameter = mCanvas.StructureDiameter;
            _showLabels = mCanvas.ShowLabels;
        }

        /// <summary>
        /// Rebuilds through the parent template first and then regenerates the preview, so the
        /// redraw uses the updated parts.
        /// </summary>
        public void UpdateMainPipe()
        {
            if (PreviewControl == null) return;

            Parent.UpdateParts();
            PreviewControl.Regen();
        }

        #region Zoom Button Gen Part Pad Command Onclick Methods

        public ICommand _zoomToExtents;
        public ICommand ZoomToExtents
        {
            // The command is created on the first read and kept in the field, so later reads
            // return the same instance.
            get { return _zoomToExtents ?? (_zoomToExtents = new RelayCommand(x => OnZoomToExtents())); }
        }

        public void OnZoomToExtents()
        {
            if (PreviewControl == null) return;
            PreviewControl.ZoomToExtents(false);

            // Debug values are refreshed after the zoom so they show the new view.
            UpdateDebugProps();
        }

        #endregion Zoom Button Gen Part Pad Command Onclick Methods

        #region User Interface Button Settings

        #region Command Run Display Canvas Settings for Settings
        public ICommand _runDisplaySettings;
        public ICommand RunDisplaySettings
        {
            get { return _runDisplaySettings ?? (_runDisplaySettings = new RelayCommand(x => OnRunDisplaySettings())); }
        }

        public void OnRunDisplaySettings()
        {
            // Hides the template view and shows the canvas display settings view on the parent;
            // nothing here switches them back.
            Parent.TemplateVisibility = Visibility.Collapsed;
            Parent.CanvasDisplaySettingsVisibility = Visibility.Visible;
        }

        #endregion Command Run Display Canvas Settings for Settings
        #endregion User Interface Button Settings

        #region Model Handling

        /// <summary>
        /// Copies the seven values into a new SettingsCanvas; ToModel builds the same object but
        /// returns it as the base type.
        /// </summary>
        public SettingsCanvas ToCanvasSettings()
        {
            return new SettingsCanvas
            {
                MainElevation = MainElevation,
                Length = Length,
                SurfaceElevation = SurfaceElevation,
                MainDiameter = MainDiameter,
                MainWallThickness = MainWallThickness,
                StructureDiameter = StructureDiameter,
                ShowLabels = ShowLabels
            };
        }

        #region Required Base Overrides

        /// <summary>
        /// Same snapshot as ToCanvasSettings, typed as SettingsSCBase for the base class contract.
        /// </summary>
        public override SettingsSCBase ToModel()
        {
            var settingsFromVm = new SettingsCanvas
            {
                MainElevation = MainElevation,
                Length = Length,
                SurfaceElevation = SurfaceElevation,
                MainDiameter = MainDiameter,
                MainWallThickness = MainWallThickness,
                StructureDiameter = StructureDiameter,
                ShowLabels = ShowLabels
            };
            return settingsFromVm;
        }

        #endregion Required Base Overrides
        #endregion Model Handling
    }
}
