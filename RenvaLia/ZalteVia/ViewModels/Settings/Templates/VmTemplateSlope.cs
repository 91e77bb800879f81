/*
 * Edits a service connection template of the slope type. It has the same four part selectors,
 * align mode, connection adjustment and conflict parameters as the elevation template, but a
 * single Slope value in place of the elevation and end settings. One constructor fills defaults
 * and the other loads a SettingsTemplateSlope. Both set up the four selectors before
 * UpdateErrorMessages reads them, and ToModel writes the same fields back.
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
	public class VmTemplateSlope : VmTemplateBase
    {
        #region Constructors

        public VmTemplateSlope(VmServiceConnectionsSetting parent) : base(parent, ServiceConnectionType.Slope)
        {
            StructureStartSelect = new VmPartSelect(this, true);
            StructureIntermediateSelect = new VmPartSelect(this, true);
            StructureEndSelect = new VmPartSelect(this, true);
            PipeSelect = new VmPartSelect(this, false);

            // The defaults are the first align mode (null if the list is empty), connection
            // adjustment 0 and slope 1.
            MainPipeAlignMode = VmItemSourcesAlias.AlignModeList.FirstOrDefault();
            ConnectionAdjustment = 0;
            Slope = 1;

            // The number comes from the template count at creation. For example, the fourth
            // template gets the _4 suffix after the slope prefix.
            this.Name = UIStringsAlias.SlopeNamePrefix + "_" + (parent.Templates.Count + 1).ToString();
            UpdateErrorMessages();
        }

        public VmTemplateSlope(VmServiceConnectionsSetting parent, SettingsTemplateSlope templateSlope) : base(parent, ServiceConnectionType.Slope)
        {
            Id = templateSlope.Id;
            StructureStartSelect = new VmPartSelect(this, templateSlope.StructureStartSelect);
            StructureIntermediateSelect = new VmPartSelect(this, templateSlope.StructureIntermediateSelect);
            StructureEndSelect = new VmPartSelect(this, templateSlope.StructureEndSelect);
            PipeSelect = new VmPartSelect(this, templateSlope.PipeSelect);

            // If no list entry matches the saved align value, MainPipeAlignMode is left null.
            MainPipeAlignMode = VmItemSourcesAlias.AlignModeList.FirstOrDefault(x => x.Value == templateSlope.AlignMode);
            ConnectionAdjustment = templateSlope.ConnectionAdjustment;
            // The saved conflict parameters are wrapped in a new view model.
            ConflictParams = new VmConflictParameters(templateSlope.ConflictParams);
            Slope = templateSlope.Slope;
            this.Name = templateSlope.Name;
            UpdateErrorMessages();
        }

        #endregion

        #region Public Properties

        public VmPartSelect StructureStartSelect { get; set; }
        public VmPartSelect StructureEndSelect { get; set; }
        public VmPartSelect PipeSelect { get; set; }

        /// <summary>
        /// Stored as entered with no range enforced here, so zero or negative slopes are kept.
        /// </summary>
        private double _slope;
        public double Slope
        {
            get { return _slope; }
            set
            {
                SetProperty(ref _slope, value);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Every selector, MainPipeAlignMode and ConflictParams must be non-null here, since each
        /// is dereferenced.
        /// </summary>
        public override SettingsSCBase ToModel()
        {
            return new SettingsTemplateSlope()
            {
                Id = this.Id,
                Name = this.Name,
                StructureStartSelect = StructureStartSelect.ToModel() as SettingsPartSelect,
                StructureIntermediateSelect = StructureIntermediateSelect.ToModel() as SettingsPartSelect,
                StructureEndSelect = StructureEndSelect.ToModel() as SettingsPartSelect,
                PipeSelect = PipeSelect.ToModel() as SettingsPartSelect,
                Slope = Slope,
                AlignMode = MainPipeAlignMode.Value,
                ConnectionAdjustment = ConnectionAdjustment,
                ConflictParams = ConflictParams.ToModel() as SettingConflictParameters,
            };
        }

        /// <summary>
        /// Each selector with a null parts list, family or size adds one message, checked in the
        /// order start, end, intermediate, pipe.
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

            // Any message selects the error icon, otherwise the SlopeMode_Center icon is used. The
            // tooltip joins the messages with newlines and is empty when there are none.
            ImageSource = errorMessages.Any() ? Icons.ErrorComment : Icons.SlopeMode_Center;
            this.ErrorToolTip = string.Join(System.Environment.NewLine, errorMessages);

            // Explicit notifications make bound views refresh the tooltip and icon.
            NotifyPropertyChanged(nameof(this.ErrorToolTip));
            NotifyPropertyChanged(nameof(this.ImageSource));
        }

        #endregion
    }
}
