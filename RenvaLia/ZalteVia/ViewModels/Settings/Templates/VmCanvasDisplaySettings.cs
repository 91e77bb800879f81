/*
 * Exposes the preview canvas display settings as bindable colour objects and doubles, read from a
 * SettingsCanvasDisplaySettings in the constructor and written into a new one by ToModel. Each
 * numeric setter stores its value through SetProperty and then raises a change for a derived
 * ...Legend property, which multiplies the stored value by a fixed factor for display.
 * AskUserIfCanvasBackground receives the colour that changed. When that colour is the background
 * and the user answers yes, it adjusts the other fourteen colours against the new background.
 * Parent supplies the dialog service and owner window for that question.
 */
using System.Windows.Media;
using SCSettings;
using SCSettings.Templates;

namespace ZalteVia.ViewModels.Settings.Templates
{
    /// <summary>
    /// View model for the preview canvas colours and line widths; each width has a matching legend
    /// value scaled for display in the settings panel.
    /// </summary>
    public class VmCanvasDisplaySettings : BaseViewModel
    {
        /// <summary>
        /// Read only in AskUserIfCanvasBackground, for its ServiceConnectionService and its own
        /// Parent's Window. Because of the &amp;&amp; there, both are dereferenced only when the
        /// changed colour is the background, so they must be set before that can happen.
        /// </summary>
        public VmServiceConnectionsSettings Parent { get; set; }

        #region Fields

        /// <summary>
        /// Read only by MainPipeDiameterLegend. The constructor leaves it null, so until a canvas
        /// is assigned that legend uses a factor of 1.
        /// </summary>
        private VmCanvas _currentCanvas;
        private VmColor _canvasBackground;
        private VmColor _labelColor;
        /// <summary>
        /// Each stored double below is copied from the settings model in the constructor and back
        /// out in ToModel. Only these raw values are saved; the legend values are always recomputed
        /// on read.
        /// </summary>
        private double _mainPipeDiameter;
        private double _pipeLineWidthSelected;
        private double _pipeLineWidthUnselected;
        private double _structureDiameterMultiplierSelected;
        private double _structureDiameterMultiplierUnselected;
        private double _structureOmitDiameterMultiplierSelected;
        private double _structureOmitDiameterMultiplierUnselected;
        private double _structurePipeLineWidthSelected;
        private double _structurePipeLineWidthUnselected;
        private double _labelHeightUnselected;
        private double _labelHeightSelected;
        private double _surfaceWidth;
        private double _intersectionWidth;
        #endregion

        #region Properties

        /// <summary>
        /// Not copied into the model by ToModel and not set by the constructor.
        /// </summary>
        public VmCanvas CurrentCanvas { get => _currentCanvas; set => SetProperty(ref _currentCanvas, value); }

        /// <summary>
        /// AskUserIfCanvasBackground compares the colour it is given with the object held here
        /// using ==. Replacing this object changes which colour counts as the background.
        /// </summary>
        public VmColor CanvasBackground { get => _canvasBackground; set => SetProperty(ref _canvasBackground, value); }
        
        public VmColor LabelColor { get => _labelColor; set => SetProperty(ref _labelColor, value); }

        /// <summary>
        /// Plain auto-properties: replacing one of these colour objects raises no change
        /// notification, unlike the background and label colours above.
        /// </summary>
        public VmColor MainPipe { get; set; }

        public double MainPipeDiameter
        {
            get => _mainPipeDiameter;
            set
            {
                // The legend value is derived, so its change must be raised by hand after the
                // stored value changes.
                SetProperty(ref _mainPipeDiameter, value);
                NotifyPropertyChanged(nameof(MainPipeDiameterLegend));
            }
        }

        /// <summary>
        /// Legend size scales the diameter by half the canvas main diameter, then by 20; with no
        /// canvas the factor is 2/2 = 1, so a diameter of 0.5 gives 0.5 * 1 * 20 = 10.
        /// </summary>
        public double MainPipeDiameterLegend => MainPipeDiameter * ((CurrentCanvas?.MainDiameter ?? 2) / 2) * 20;

        public VmColor PipeUnselected { get; set; }

        public VmColor PipeSelected { get; set; }

        public double PipeLineWidthSelected
        {
            get => _pipeLineWidthSelected;
            set
            {
                SetProperty(ref _pipeLineWidthSelected, value);
                // Notifying after SetProperty means a handler that reads the legend during this
                // event already sees the new stored width.
                NotifyPropertyChanged(nameof(PipeLineWidthSelectedLegend));
            }
        }

        /// <summary>
        /// Selected widths use twice the unselected factor, so equal settings of 0.5 give a legend
        /// of 5 here and 2.5 for the unselected one.
        /// </summary>
        public double PipeLineWidthSelectedLegend => PipeLineWidthSelected * 10;

        public double PipeLineWidthUnselected
        {
            get => _pipeLineWidthUnselected;
            set
            {
                SetProperty(ref _pipeLineWidthUnselected, value);
                NotifyPropertyChanged(nameof(PipeLineWidthUnselectedLegend));
            }
        }

        /// <summary>
        /// A width of 0.3 gives 0.3 * 5 = 1.5 here, while the same value set as the selected width
        /// would show 3.
        /// </summary>
        public double PipeLineWidthUnselectedLegend => PipeLineWidthUnselected * 5;

        public VmColor StructureUnselected { get; set; }

        public VmColor StructureSelected { get; set; }

        public double StructureDiameterMultiplierSelected
        {
            get => _structureDiameterMultiplierSelected;
            set
            {
                SetProperty(ref _structureDiameterMultiplierSelected, value);
                NotifyPropertyChanged(nameof(StructureDiameterMultiplierSelectedLegend));
            }
        }

        /// <summary>
        /// Structure legends use 20 for selected and 10 for unselected, so a multiplier of 1 shows
        /// as 20 and 10.
        /// </summary>
        public double StructureDiameterMultiplierSelectedLegend => StructureDiameterMultiplierSelected * 20;

        public double StructureDiameterMultiplierUnselected
        {
            get => _structureDiameterMultiplierUnselected;
            set
            {
                SetProperty(ref _structureDiameterMultiplierUnselected, value);
                NotifyPropertyChanged(nameof(StructureDiameterMultiplierUnselectedLegend));
            }
        }

        /// <summary>
        /// A multiplier of 0.5 shows as 0.5 * 10 = 5 here and as 10 on the selected legend.
        /// </summary>
        public double StructureDiameterMultiplierUnselectedLegend => StructureDiameterMultiplierUnselected * 10;

        public VmColor StructureOmitUnselected { get; set; }

        public VmColor StructureOmitSelected { get; set; }

        public double StructureOmitDiameterMultiplierSelected
        {
            get => _structureOmitDiameterMultiplierSelected;
            set
            {
                SetProperty(ref _structureOmitDiameterMultiplierSelected, value);
                NotifyPropertyChanged(nameof(StructureOmitDiameterMultiplierSelectedLegend));
            }
        }

        /// <summary>
        /// Omitted structures use the same factors as ordinary structures, 20 selected and 10
        /// unselected, so 0.75 shows as 15 here.
        /// </summary>
        public double StructureOmitDiameterMultiplierSelectedLegend => StructureOmitDiameterMultiplierSelected * 20;

        public double StructureOmitDiameterMultiplierUnselected
        {
            get => _structureOmitDiameterMultiplierUnselected;
            set
            {
                SetProperty(ref _structureOmitDiameterMultiplierUnselected, value);
                NotifyPropertyChanged(nameof(StructureOmitDiameterMultiplierUnselectedLegend));
            }
        }

        /// <summary>
        /// With 0.75 this gives 7.5, half the selected legend for the same multiplier.
        /// </summary>
        public double StructureOmitDiameterMultiplierUnselectedLegend => StructureOmitDiameterMultiplierUnselected * 10;

        public VmColor StructurePipeUnselected { get; set; }

        public VmColor StructurePipeSelected { get; set; }

        public double StructurePipeLineWidthSelected
        {
            get => _structurePipeLineWidthSelected;
            set
            {
                SetProperty(ref _structurePipeLineWidthSelected, value);
                NotifyPropertyChanged(nameof(StructurePipeLineWidthSelectedLegend));
            }
        }

        /// <summary>
        /// Structure pipe lines share the pipe line factors, 10 selected and 5 unselected, so a
        /// width of 0.4 shows as 4.
        /// </summary>
        public double StructurePipeLineWidthSelectedLegend => StructurePipeLineWidthSelected * 10;

        public double StructurePipeLineWidthUnselected
        {
            get => _structurePipeLineWidthUnselected;
            set
            {
                SetProperty(ref _structurePipeLineWidthUnselected, value);
                NotifyPropertyChanged(nameof(StructurePipeLineWidthUnselectedLegend));
            }
        }

        /// <summary>
        /// With 0.4 this gives 2, half the selected legend for the same width.
        /// </summary>
        public double StructurePipeLineWidthUnselectedLegend => StructurePipeLineWidthUnselected * 5;

        public VmColor LabelSelected { get; set; }

        public VmColor LabelUnselected { get; set; }

        public double LabelHeightUnselected
        {
            get => _labelHeightUnselected;
            set
            {
                SetProperty(ref _labelHeightUnselected, value);
                NotifyPropertyChanged(nameof(LabelHeightUnselectedLegend));
            }
        }

        /// <summary>
        /// Both label heights use the same factor of 10, so a height of 1.2 shows as 12 whether
        /// selected or not.
        /// </summary>
        public double LabelHeightUnselectedLegend => LabelHeightUnselected * 10;

        public double LabelHeightSelected
        {
            get => _labelHeightSelected;
            set
            {
                SetProperty(ref _labelHeightSelected, value);
                NotifyPropertyChanged(nameof(LabelHeightSelectedLegend));
            }
        }

        public double LabelHeightSelectedLegend => LabelHeightSelected * 10;

        public VmColor SurfaceColor { get; set; }

        public double SurfaceWidth
        {
            get => _surfaceWidth;
            set
            {
                SetProperty(ref _surfaceWidth, value);
                // SurfaceWidthLegend always equals SurfaceWidth, so a width of 2.5 shows as 2.5 in
                // both bindings.
                NotifyPropertyChanged(nameof(SurfaceWidthLegend));
            }
        }

        /// <summary>
        /// Multiplying by 1.0 keeps this legend in the same form as the others while leaving the
        /// value unchanged.
        /// </summary>
        public double SurfaceWidthLegend => SurfaceWidth * 1.0;

        public VmColor IntersectionSlope { get; set; }

        public double IntersectionWidth
        {
            get => _intersectionWidth;
            set
            {
                SetProperty(ref _intersectionWidth, value);
                // The field is written first, so a binding that refreshes on this event reads
                // IntersectionWidth * 2, for example 6 for a width of 3.
                NotifyPropertyChanged(nameof(IntersectionWidthLegend));
            }
        }

        /// <summary>
        /// An intersection width of 3 shows as a legend of 6.
        /// </summary>
        public double IntersectionWidthLegend => IntersectionWidth * 2;
        #endregion


        /// <summary>
        /// Each colour takes a fallback brush used when the stored colour string is null or cannot
        /// be parsed.
        /// </summary>
        public VmCanvasDisplaySettings(VmServiceConnectionsSettings parent, SettingsCanvasDisplaySettings settings) : base(PipeNetworkTools.Graphics.Icons.Name)
        {
            Parent = parent;

            // The background and label colours are written to the fields, so no change
            // notification is raised while the object is being built.
            _canvasBackground = new VmColor(this, Brushes.White, settings.BackgroundColor);
           
            // With no stored strings, the White and Black fallbacks give a light canvas with dark
            // labels.
            _labelColor = new VmColor(this, Brushes.Black, settings.LabelColor);

            // Each VmColor is given this view model, a fallback brush and the stored string.
            // Magenta is the fallback for every selected pipe, structure, omitted structure and
            // structure pipe colour below.
            MainPipe = new VmColor(this, Brushes.Blue, settings.MainPipeColor);
            // These setters run during construction and raise notifications for the legend values
            // as well.
            MainPipeDiameter = settings.MainPipeDiameter;
            
            PipeUnselected = new VmColor(this, Brushes.Orange, settings.PipeUnselectedColor);
            PipeSelected = new VmColor(this, Brushes.Magenta, settings.PipeSelectedColor);
            // Selected and unselected widths are independent values, and nothing here keeps one
            // larger than the other.
            PipeLineWidthSelected = settings.PipeLineWidthSelected;
            PipeLineWidthUnselected = settings.PipeLineWidthUnselected;

            StructureUnselected = new VmColor(this, Brushes.Black, settings.StructureUnselectedColor);
            StructureSelected = new VmColor(this, Brushes.Magenta, settings.StructureSelectedColor);
            // Each legend reads only its own stored value, except the main pipe legend, which also
            // reads CurrentCanvas. The order of these assignments therefore does not change any
            // legend result.
            StructureDiameterMultiplierSelected = settings.StructureDiameterMultiplierSelected;
            StructureDiameterMultiplierUnselected = settings.StructureDiameterMultiplierUnselected;

            StructureOmitSelected = new VmColor(this, Brushes.Magenta, settings.StructureOmitSelectedColor); 
            StructureOmitUnselected = new VmColor(this, Brushes.Red, settings.StructureOmitUnselectedColor);
            StructureOmitDiameterMultiplierSelected = settings.StructureOmitDiameterMultiplierSelected;
            StructureOmitDiameterMultiplierUnselected = settings.StructureOmitDiameterMultiplierUnselected;

            StructurePipeUnselected = new VmColor(this, Brushes.Gray, settings.StructurePipeUnselectedColor);
            StructurePipeSelected = new VmColor(this, Brushes.Magenta, settings.StructurePipeSelectedColor);
            StructurePipeLineWidthSelected = settings.StructurePipeLineWidthSelected;
            StructurePipeLineWidthUnselected = settings.StructurePipeLineWidthUnselected;

            // Selected labels fall back to Black and unselected labels to Green.
            LabelSelected = new VmColor(this, Brushes.Black, settings.LabelSelectedColor);
            LabelUnselected = new VmColor(this, Brushes.Green, settings.LabelUnselectedColor);
            LabelHeightUnselected = settings.LabelHeightUnselected;
            LabelHeightSelected = settings.LabelHeightSelected;

            SurfaceColor = new VmColor(this, Brushes.Gray, settings.SurfaceColor);
            SurfaceWidth = settings.SurfaceWidth;

            IntersectionSlope = new VmColor(this, Brushes.DarkCyan, settings.IntersectionSlopeColor);
            // This is the last statement, so the IntersectionWidthLegend change is the final
            // notification raised during construction.
            IntersectionWidth = settings.IntersectionWidth;
        }
        
        /// <summary>
        /// Called by a colour after it changes. Only a background change shows the yes/no dialog
        /// and, when the user agrees, adjusts the other colours; any other colour is left as chosen.
        /// </summary>
        public void AskUserIfCanvasBackground(VmColor activeColor)
        {
            //Ask user:
            bool tryAllMatchBackgroundColor = activeColor == CanvasBackground && Parent.ServiceConnectionService.ShowTaskDialogYesNo(Parent.Parent.Window, "Canvas Background", "Should other colors automatically adjust for contrast with the new background?", "Changing the canvas background color may affect visibility.", false);
            // CanvasBackground itself is not in the list below, so it is never adjusted against
            // itself.
            if (tryAllMatchBackgroundColor)
            {
                // Each call writes the colour field directly, so it does not call back here and
                // cannot start a loop.
                LabelColor.UpdateColorBasedOnCanvasBackground(CanvasBackground);
                // Together with LabelColor above, these calls cover all fourteen colour properties
                // other than CanvasBackground. A colour added to this class only follows the
                // background if it is also added to this list.
                StructurePipeUnselected.UpdateColorBasedOnCanvasBackground(CanvasBackground);
                MainPipe.UpdateColorBasedOnCanvasBackground(CanvasBackground);
                PipeUnselected.UpdateColorBasedOnCanvasBackground(CanvasBackground);
                PipeSelected.UpdateColorBasedOnCanvasBackground(CanvasBackground);
                StructureUnselected.UpdateColorBasedOnCanvasBackground(CanvasBackground);
                StructureSelected.UpdateColorBasedOnCanvasBackground(CanvasBackground);
                StructureOmitUnselected.UpdateColorBasedOnCanvasBackground(CanvasBackground);
                StructureOmitSelected.UpdateColorBasedOnCanvasBackground(CanvasBackground);
                StructurePipeSelected.UpdateColorBasedOnCanvasBackground(CanvasBackground);
                LabelSelected.UpdateColorBasedOnCanvasBackground(CanvasBackground);
                LabelUnselected.UpdateColorBasedOnCanvasBackground(CanvasBackground);
                SurfaceColor.UpdateColorBasedOnCanvasBackground(CanvasBackground);
                IntersectionSlope.UpdateColorBasedOnCanvasBackground(CanvasBackground);
            }
        }
        
        /// <summary>
        /// Colours are stored as strings from Color.ToString, which the VmColor constructor parses
        /// again with ColorConverter on load.
        /// </summary>
        public override SettingsSCBase ToModel()
        {
            // A new settings object is built on each call and filled only with strings and
            // doubles, so later edits to this view model do not reach a model that was already
            // returned.
            SettingsCanvasDisplaySettings settingsCanvasDisplaySettings = new SettingsCanvasDisplaySettings
            {
                BackgroundColor = CanvasBackground.Color.ToString(),
                LabelColor = LabelColor.Color.ToString(),
                MainPipeColor = MainPipe.Color.ToString(),
                MainPipeDiameter = MainPipeDiameter,
                PipeUnselectedColor = PipeUnselected.Color.ToString(),
                PipeSelectedColor = PipeSelected.Color.ToString(),
                PipeLineWidthSelected = PipeLineWidthSelected,
                PipeLineWidthUnselected = PipeLineWidthUnselected,
                StructureUnselectedColor = StructureUnselected.Color.ToString(),
                StructureSelectedColor = StructureSelected.Color.ToString(),
                StructureOmitSelectedColor = StructureOmitSelected.Color.ToString(),
                StructureOmitUnselectedColor = StructureOmitUnselected.Color.ToString(),
                StructureOmitDiameterMultiplierSelected = StructureOmitDiameterMultiplierSelected,
                StructureOmitDiameterMultiplierUnselected = StructureOmitDiameterMultiplierUnselected,
                StructureDiameterMultiplierSelected = StructureDiameterMultiplierSelected,
                StructureDiameterMultiplierUnselected = StructureDiameterMultiplierUnselected,
                StructurePipeUnselectedColor = StructurePipeUnselected.Color.ToString(),
                StructurePipeSelectedColor = StructurePipeSelected.Color.ToString(),
                StructurePipeLineWidthSelected = StructurePipeLineWidthSelected,
                StructurePipeLineWidthUnselected = StructurePipeLineWidthUnselected,
                LabelSelectedColor = LabelSelected.Color.ToString(),
                LabelUnselectedColor = LabelUnselected.Color.ToString(),
                LabelHeightUnselected = LabelHeightUnselected,
                LabelHeightSelected = LabelHeightSelected,
                SurfaceColor = SurfaceColor.Color.ToString(),
                SurfaceWidth = SurfaceWidth,
                IntersectionSlopeColor = IntersectionSlope.Color.ToString(),
                IntersectionWidth = IntersectionWidth
            };

            // Returned through the SettingsSCBase override signature, so a caller needs a cast to
            // reach the display fields.
            return settingsCanvasDisplaySettings;
        }
    }
}
