/*
 * Edits a service connection template of the elevation-pipe type. It holds four part selectors
 * (start, intermediate and end structures, and the pipe), the main-pipe align mode, an elevation,
 * and three end values with their mode. One constructor fills defaults and the other loads a
 * SettingsTemplateElevation; both finish with UpdateErrorMessages. ToModel builds the same model
 * type back, and UpdateErrorMessages turns unset part selections into the error icon and tooltip.
 * The intermediate selector, align mode, connection adjustment and conflict parameters are
 * inherited members.
 */
using System.Collections.Generic;
using System.Linq;
using PipeNetworkTools.Graphics;
using ObroTia.Alias;
using ZalteVia.ViewModels.Settings;
using SCSettings;
using SCSettings.Enums;
using SCSettings.Linking;
using SCSettings.Templates;
using Settings.Enums;

namespace ZalteVia.ViewModels.Settings.Templates
{
	public class VmTemplateElevation : VmTemplateBase
    {
        #region Constructors

        public VmTemplateElevation(VmServiceConnectionsSetting parent) : base(parent, ServiceConnectionType.ElevationPipe)
        {
            // The number comes from the template count at creation. For example, with two
            // templates the new one gets the _3 suffix.
            Name = UIStringsAlias.Elevation + "_" + (parent.Templates.Count + 1);

            StructureStartSelect = new VmPartSelect(this, true);
            StructureIntermediateSelect = new VmPartSelect(this, true);
            StructureEndSelect = new VmPartSelect(this, true);
            PipeSelect = new VmPartSelect(this, false);

            // Takes the first align mode in the list, or null if the list is empty.
            MainPipeAlignMode = VmItemSourcesAlias.AlignModeList.FirstOrDefault();
            Elevation = 100;
            EndElevationCalculationMode = ElevationCalculationMode.MainPipeCenterElevation;
            EndElevation = 100;
            EndCover = 5;
            EndSlope = 2;

            // Called last because it reads all four selectors, which must already exist.
            UpdateErrorMessages();
        }

        public VmTemplateElevation(VmServiceConnectionsSetting parent, SettingsTemplateElevation mTemplateElev) : base(parent, ServiceConnectionType.ElevationPipe)
        {
            Id = mTemplateElev.Id;
            Name = mTemplateElev.Name;

            StructureStartSelect = new VmPartSelect(this, mTemplateElev.StructureStartSelect);
            StructureIntermediateSelect = new VmPartSelect(this, mTemplateElev.StructureIntermediateSelect);
            StructureEndSelect = new VmPartSelect(this, mTemplateElev.StructureEndSelect);
            PipeSelect = new VmPartSelect(this, mTemplateElev.PipeSelect);

            // The saved align value is matched against the list entries. No match leaves
            // MainPipeAlignMode null.
            MainPipeAlignMode = VmItemSourcesAlias.AlignModeList.FirstOrDefault(x => x.Value == mTemplateElev.AlignMode);
            ConnectionAdjustment = mTemplateElev.ConnectionAdjustment;
            // The saved conflict parameters are wrapped in a new view model rather than kept as
            // the model object.
            ConflictParams = new VmConflictParameters(mTemplateElev.ConflictParams);
            Elevation = mTemplateElev.Elevation;

            EndElevationCalculationMode = mTemplateElev.EndElevationCalculationMode;
            EndElevation = mTemplateElev.EndElevation;
            EndCover = mTemplateElev.EndCover;
            EndSlope = mTemplateElev.EndSlope;

            UpdateErrorMessages();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// These are plain auto-properties, so replacing a selector raises no change notification.
        /// </summary>
        public VmPartSelect StructureStartSelect { get; set;}
        public VmPartSelect StructureEndSelect { get; set; }
        public VmPartSelect PipeSelect { get; set; }

        private double _elevation;
        public double Elevation
        {
            get { return _elevation; }
            set
            {
                SetProperty(ref _elevation, value);
            }
        }

        /// <summary>
        /// The mode, EndElevation, EndCover and EndSlope are all stored and saved whatever the mode
        /// is.
        /// </summary>
        private ElevationCalculationMode _endElevationCalculationMode;
        public ElevationCalculationMode EndElevationCalculationMode
        {
            get { return _endElevationCalculationMode; }
            set
            {
                SetProperty(ref _endElevationCalculationMode, value);
            }
        }

        private double _endSlope;
        public double EndSlope
        {
            get { return _endSlope; }
            set
            {
                SetProperty(ref _endSlope, value);
            }
        }

        private double _endCover;
        public double EndCover
        {
            get { return _endCover; }
            set
            {
                SetProperty(ref _endCover, value);
            }
        }

        private double _endElevation;
        public double EndElevation
        {
            get { return _endElevation; }
            set
            {
                SetProperty(ref _endElevation, value);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// MainPipeAlignMode, ConflictParams and all four selectors must be non-null, since each is
        /// dereferenced. The model is built fresh from the current values.
        /// </summary>
        public override SettingsSCBase ToModel()
        {
            return new SettingsTemplateElevation()
            {
                Id = this.Id,
                Name = this.Name,
                StructureStartSelect = StructureStartSelect.ToModel() as SettingsPartSelect,
                StructureIntermediateSelect = StructureIntermediateSelect.ToModel() as SettingsPartSelect,
                StructureEndSelect = StructureEndSelect.ToModel() as SettingsPartSelect,
                PipeSelect = PipeSelect.ToModel() as SettingsPartSelect,
                Elevation = Elevation,
                AlignMode = MainPipeAlignMode.Value,
                ConnectionAdjustment = ConnectionAdjustment,
                ConflictParams = ConflictParams.ToModel() as SettingConflictParameters,
                EndElevationCalculationMode = EndElevationCalculationMode,
                EndSlope = EndSlope,
                EndCover = EndCover,
                EndElevation = EndElevation
            };
        }

        /// <summary>
        /// A selector counts as unset when its parts list, family or size is null. One message is
        /// added per unset selector, in the order start, end, intermediate, pipe.
        /// </summary>
        public override void UpdateErrorMessages()
        {
            List<string> errorMessages = new List<string>();

            if (StructureStartSelect.PartsList == null || StructureStartSelect.PartFamily == null || StructureStartSelect.PartSize == null)
            {
                errorMessages.Add(UIStringsAlias.TemplateStructureSelectStartNotSet);
            }
            if (StructureEndSelect.PartsList == null || StructureEndSelect.PartFamily == null || StructureEndSelect.PartSize == null)
            {
                errorMessages.Add(UIStringsAlias.TemplateStructureSelectEndNotSet);
            }
            if (StructureIntermediateSelect.PartsList == null || StructureIntermediateSelect.PartFamily == null || StructureIntermediateSelect.PartSize == null)
            {
                errorMessages.Add(UIStringsAlias.TemplateStructureSelectIntermediateNotSet);
            }
            
            if (PipeSelect.PartsList == null || PipeSelect.PartFamily == null || PipeSelect.PartSize == null)
            {
                errorMessages.Add(UIStringsAlias.TemplateStructureSelectStartNotSet);
            }

            // Any message selects the error icon, otherwise the Structure_Domain icon is used.
            // With no messages, the tooltip is an empty string.
            ImageSource = errorMessages.Any() ? Icons.ErrorComment : Icons.Structure_Domain;
            this.ErrorToolTip = string.Join(System.Environment.NewLine, errorMessages);

            // Raises change notifications for both properties so bound views re-read the tooltip
            // and icon.
            NotifyPropertyChanged(nameof(this.ErrorToolTip));
            NotifyPropertyChanged(nameof(this.ImageSource));
        }

        #endregion
    }
}
