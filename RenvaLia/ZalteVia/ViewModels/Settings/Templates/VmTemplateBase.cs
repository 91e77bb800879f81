/*
 * Template view model base that holds the settings every service connection template shares (main
 * pipe alignment, connection adjustment, conflict parameters and identity) and turns them into
 * elevations for the first connection point. Changing the alignment or the adjustment re-lays the
 * parts of a custom template at once, so its preview follows the edit. Subclasses supply their own
 * error checking, which runs whenever the template loses selection. GetTemplateType maps each
 * subclass to its connection kind and the view model type used for its connections.
 */
using ObroTia.Alias;
using SCSettings.Enums;
using SCSettings.Templates;
using Settings.Enums;
using System;
using PipeNetworkTools.Graphics;
using System.Linq;
using ZalteVia.ViewModels.ServiceConnections;

namespace ZalteVia.ViewModels.Settings.Templates
{
    public abstract class VmTemplateBase : BaseViewModel
    {
        /// <summary>
        /// Subclasses gather their own validation messages here; the base calls it from
        /// OnDeselected so errors refresh as the user leaves the template.
        /// </summary>
        public abstract void UpdateErrorMessages();

        public VmServiceConnectionsSetting Parent { get; set; }
        public Guid Id { get; set; }
        public VmPartSelect StructureIntermediateSelect { get; set; }
        private VmEnumListItem<AlignMode> _mainPipeAlignMode;
        public VmEnumListItem<AlignMode> MainPipeAlignMode
        {
            get { return _mainPipeAlignMode; }
            set
            {
                SetProperty(ref _mainPipeAlignMode, value, nameof(MainPipeAlignMode));
                // Only a custom template is re-laid here; while it is still being constructed its
                // VmCanvas is null, so UpdateParts returns without doing any work.
                if (this is VmTemplateCustom customTemplate)
                {
                    customTemplate.UpdateParts();
                }
            }
        }

        private double _connectionAdjustment;
        public double ConnectionAdjustment
        {
            get { return _connectionAdjustment; }
            set
            {
                SetProperty(ref _connectionAdjustment, value, nameof(ConnectionAdjustment));
                if (this is VmTemplateCustom customTemplate)
                {
                    customTemplate.UpdateParts();
                }
            }
        }

        private VmConflictParameters _conflictParams;
        public VmConflictParameters ConflictParams { get { return _conflictParams; } set { SetProperty(ref _conflictParams, value, nameof(ConflictParams)); } }

        public ServiceConnectionType TemplateType { get; set; }
        public string ErrorToolTip { get; set; }

        /// <summary>
        /// A new template gets a fresh Guid, an empty name and the first alignment mode in the
        /// shared list.
        /// </summary>
        public VmTemplateBase(VmServiceConnectionsSetting parent, ServiceConnectionType templateType) : base(Icons.Name)
        {
            Parent = parent;
            Id = Guid.NewGuid();
            Name = string.Empty;
            TemplateType = templateType;
            MainPipeAlignMode = VmItemSourcesAlias.AlignModeList.FirstOrDefault();
            ConflictParams = new VmConflictParameters();
        }

        public VmTemplateBase(VmServiceConnectionsSetting parent, SettingsTemplateBase templateBase) : base(Icons.Name)
        {
            Parent = parent;
            Id = templateBase.Id;
            Name = templateBase.Name;
            TemplateType = templateBase.TemplateType;
            // Picks the first list entry whose Value equals the saved alignment mode.
            MainPipeAlignMode = VmItemSourcesAlias.AlignModeList.FirstOrDefault(x => x.Value == templateBase.AlignMode);
            ConflictParams = new VmConflictParameters();
        }

        /// <summary>
        /// The service pipe centerline sits at the start elevation, and its outer top is half its
        /// inner size plus its wall above that; e.g. a start centerline of 101.7, inner 0.6 and
        /// wall 0.05 give 102.05.
        /// </summary>
        public double GetStartTopPipeElevation(double mainPipeCenterlineElev, double mainPipeInnerDiameterOrHeight, double mainPipeWallThickness, double scPipeInnerDiameterOrHeight, double scPipeWallThickness, out double centerlinePipeElev)
        {
            centerlinePipeElev = GetStartCenterlinePipeElevation(mainPipeCenterlineElev, mainPipeInnerDiameterOrHeight, mainPipeWallThickness);
            return centerlinePipeElev + scPipeInnerDiameterOrHeight / 2 + scPipeWallThickness;
        }

        /// <summary>
        /// Gets the elevation where on top of the main pipe the first service connection point is defined.
        /// </summary>
        public double GetStartCenterlinePipeElevation(double mainPipeCenterlineElev, double mainPipeInnerDiameterOrHeight, double mainPipeWallThickness)
        {
            // Each mode adds ConnectionAdjustment to a reference on the main pipe: with centerline
            // 100, inner 2, wall 0.2 and adjustment 0.5, CrownTop gives 101.7, Crown 101.5,
            // Centerline 100.5, Base 99.5 and BaseBottom 99.3; any other mode falls back to the
            // centerline.
            return MainPipeAlignMode.Value switch
            {
                AlignMode.CrownTop => mainPipeCenterlineElev + mainPipeInnerDiameterOrHeight / 2 + mainPipeWallThickness + ConnectionAdjustment,
                AlignMode.Crown => mainPipeCenterlineElev + mainPipeInnerDiameterOrHeight / 2 + ConnectionAdjustment,
                AlignMode.Centerline => mainPipeCenterlineElev + ConnectionAdjustment,
                AlignMode.Base => mainPipeCenterlineElev - mainPipeInnerDiameterOrHeight / 2 + ConnectionAdjustment,
                AlignMode.BaseBottom => mainPipeCenterlineElev - mainPipeInnerDiameterOrHeight / 2 - mainPipeWallThickness + ConnectionAdjustment,
                _ => mainPipeCenterlineElev + ConnectionAdjustment,
            };
        }

        /// <summary>
        /// Slope and elevation templates map to their own kinds; every other subclass counts as
        /// custom.
        /// </summary>
        public (ServiceConnectionType, Type) GetTemplateType()
        {
            if (this is VmTemplateSlope)
            {
                return (ServiceConnectionType.Slope, typeof(VmServiceConnectionSlope));
            }
            else if (this is VmTemplateElevation)
            {
                return (ServiceConnectionType.Elevation, typeof(VmServiceConnectionElevation));
            }

            return (ServiceConnectionType.Custom, typeof(VmServiceConnectionCustom));
        }

        /// <summary>
        /// Rechecks errors when the user leaves the template so its error state stays current.
        /// </summary>
        protected override void OnDeselected()
        {
            UpdateErrorMessages();
        }
    }
}
