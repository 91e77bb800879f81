/*
 * Models one service connection for the UI: its graph of nodes and branches, its conflicts, its
 * main pipe, and the setting, rule set and template it was built from. The three source setters
 * mark HasChanges, and OnApply sends the connection through the service and clears the flag.
 * Selecting the row highlights the subclass's objects inside a document lock. ApplyNameFormat
 * fills Name from the setting's tokens and advances the setting's counter. ConvertTo rebuilds the
 * connection as another subclass.
 */
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ObroTia.Alias;
using SCSettings.Extensions;
using ZalteVia.Extensions;
using ZalteVia.Services;
using ZalteVia.ViewModels.Linking;
using ZalteVia.ViewModels.Settings;
using ZalteVia.ViewModels.Settings.RuleSets;
using ZalteVia.ViewModels.Settings.Templates;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace ZalteVia.ViewModels.ServiceConnections
{
    public abstract class VmServiceConnectionBase : BaseViewModel
    {
        #region Class Vaiables

        // The Id of the service connection
        public Guid Id { get; set; }
        public Guid? MainNodeId { get; set; }
        public ObservableCollection<VmConflict> Conflicts { get; set; }
        public ObservableCollection<VmBranchNode> Graph { get; set; }
        public ObservableCollection<VmBranch> Branches { get; set; }

        // This is the Network that the service will be linked to
        public IAcadObjectId LateralNetworkObjId { get; set; }
        // This is the Surface that the service will be linked to
        public IAcadObjectId SurfaceObjId { get; set; }

        // Main pipe that all service connections most be connected to.
        private VmPipeMain _pipeMain;
        public VmPipeMain PipeMain { get { return _pipeMain; } set { SetProperty(ref _pipeMain, value); } }

        // All service connections are built from a service setting.
        // Need to know when a new setting is set
        private VmServiceConnectionsSetting _setting;
        /// <summary>
        /// HasChanges only goes from false to true here; reassigning the same setting leaves it
        /// true, and only OnApply or a subclass update clears it. The test uses !=, which is
        /// reference equality unless the type overloads it. The constructor assigns through this
        /// setter while the field is still null, so any non-null setting marks a new connection as
        /// changed.
        /// </summary>
        public VmServiceConnectionsSetting Setting { get { return _setting; } set {
                if (!HasChanges)
                {
                    HasChanges = _setting != value; // A new setting has been set. If they are equal, they are the same and no changes have been made
                }
                SetProperty(ref _setting, value); }
        }

        // All service connections are built from a rule set.
        // Need to know when a new rule set is set
        private VmRuleSet _ruleSet;
        /// <summary>
        /// Same change rule as Setting, applied to the rule set.
        /// </summary>
        public VmRuleSet RuleSet { get { return _ruleSet; } set {
                if (!HasChanges)
                {
                    HasChanges = _ruleSet != value; // A new rule set has been set. If they are equal, they are the same and no changes have been made
                }
                SetProperty(ref _ruleSet, value); }
        }

        // All service connections are built from a template service.
        // Need to know when a new template is set
        private VmTemplateBase _template;
        /// <summary>
        /// Same change rule as Setting, applied to the template.
        /// </summary>
        public VmTemplateBase Template { get { return _template; } set {
                if (!HasChanges)
                {
                    HasChanges = _template != value; // A new template has been set. If they are equal, they are the same and no changes have been made
                }
                SetProperty(ref _template, value); }
        }

        public readonly IServiceConnectionService ServiceConnectionService;

        private bool _isRowSelectedLinking;
        /// <summary>
        /// Stores the flag first. It then highlights the subclass's ids when the flag is true and
        /// removes the highlight when false, holding the lock from GetDocLoc until the call ends.
        /// The highlight call runs even if the value did not change.
        /// </summary>
        public bool IsRowSelectedLinking { get { return _isRowSelectedLinking; }
            set
            {
                SetProperty(ref _isRowSelectedLinking, value);
                using (ServiceConnectionService.GetDocLoc())
                {
                    ServiceConnectionService.Highlight(GetObjectIdsToHighlight(), value);
                }
            }
        }

        private bool _hasChanges;
        public bool HasChanges { get { return _hasChanges; } set { SetProperty(ref _hasChanges, value); } }

        // This is used for displaying elevation on the location and slope on linking pages
        private bool _showElevation;
        public bool ShowElevation { get { return _showElevation; } set { SetProperty(ref _showElevation, value); } }
        private bool _showSlope;
        public bool ShowSlope { get { return _showSlope; } set { SetProperty(ref _showSlope, value); } }

        private VmConflictParameters _conflictParams;
        public VmConflictParameters ConflictParams { get { return _conflictParams; } set { SetProperty(ref _conflictParams, value); } }

        public ICommand _apply;
        #endregion

        /// <summary>
        /// The collections and the service are in place before Setting, RuleSet and Template go
        /// through their setters. vmTemplate must not be null, because its ConflictParams seeds a
        /// field that is written directly, without notification.
        /// </summary>
        public VmServiceConnectionBase(IServiceConnectionService serviceConnection, VmServiceConnectionsSetting vmSetting, VmRuleSet vmRuleSet, VmTemplateBase vmTemplate, IAcadObjectId lateralNetworkObjId, IAcadObjectId surfObjId) : base(Icons.Name)
        {
            Conflicts = new ObservableCollection<VmConflict>();
            Graph = new ObservableCollection<VmBranchNode>();
            ServiceConnectionService = serviceConnection;
            Branches = new ObservableCollection<VmBranch>();
            Setting = vmSetting;
            RuleSet = vmRuleSet;
            Template = vmTemplate;
            ShowElevation = false;
            ShowSlope = false;
            LateralNetworkObjId = lateralNetworkObjId;
            SurfaceObjId = surfObjId;
            _conflictParams = new VmConflictParameters(vmTemplate.ConflictParams);
        }
        
        /// <summary>
        /// Sets the selection flag without the highlighting done by the IsRowSelectedLinking
        /// setter; ConvertTo uses it to carry the selection over.
        /// </summary>
        public void UpdateIsRowSelectedLinking(bool value)
        {
            SetProperty(ref _isRowSelectedLinking, value);
        }

        public void DeleteServiceConnection()
        {
            ServiceConnectionService.DeleteServiceConnection(this);    
        }        

        /// <summary>
        /// Replaces every occurrence of each listed token, matching case-sensitively; unlisted
        /// tokens stay as written. With no setting, the method returns before touching Name or the
        /// counter.
        /// </summary>
        public void ApplyNameFormat()
        {

            if (Setting == null)
                return;

            string name = Setting.NameFormatServices.Format;

            #region Counter
            if (name.Contains("<[Next Counter]>"))
            {
                name = name.Replace("<[Next Counter]>", Setting.NameFormatServices.StartingNumber.ToStringWithFormat(Setting.NameFormatServices.NumberFormat));
            }
            
            // The counter advances on every call, even without a counter token, and it lives on
            // the shared setting. For example, StartingNumber 5 and Increment 2 put 5 into this
            // name and leave 7 for the next.
            Setting.NameFormatServices.StartingNumber += Setting.NameFormatServices.Increment;
            #endregion

            #region Start Structure
            if (name.Contains("<[Start Structure]>"))
            {
                // When there are no branches this falls back to an empty string, like the End
                // Structure token.
                name = name.Replace("<[Start Structure]>", Branches.FirstOrDefault()?.StartNode?.StructureName ?? "");
            }
            #endregion

            #region End Structure
            if (name.Contains("<[End Structure]>"))
            {
                // Custom connections use the node of the last custom part on the first branch;
                // other types use NodeB of the first branch's last link. A null anywhere in either
                // chain gives an empty string.
                name = name.Replace("<[End Structure]>", this is VmServiceConnectionCustom? (Branches.FirstOrDefault()?.CustomParts?.LastOrDefault()?.Node?.StructureName ?? "") : (Branches.FirstOrDefault()?.Links?.LastOrDefault()?.NodeB?.StructureName ?? ""));
            }
            #endregion

            #region Main Pipe
            if (name.Contains("<[Main Pipe]>"))
            {
                // Unlike the other tokens, a missing main pipe becomes "Not Set" rather than an
                // empty string.
                name = name.Replace("<[Main Pipe]>", PipeMain?.Name ?? "Not Set");
            }
            #endregion

            #region Service Connection Settings
            if (name.Contains("<[Setting]>"))
            {
                name = name.Replace("<[Setting]>", Setting?.Name ?? "");
            }
            #endregion

            #region Rule Set
            if (name.Contains("<[Rule Set]>"))
            {
                name = name.Replace("<[Rule Set]>", RuleSet?.Name ?? "");
            }
            #endregion

            #region Template
            if (name.Contains("<[Template]>"))
            {
                name = name.Replace("<[Template]>", Template?.Name ?? "");
            }
            #endregion

            #region Slope
            if (name.Contains("<[Slope]>"))
            {
                // Only slope connections fill this token. "0.00" rounds to two decimals using the
                // current culture's separator, so a slope of 1.5 becomes "1.50".
                name = name.Replace("<[Slope]>", (this is VmServiceConnectionSlope) ? (this as VmServiceConnectionSlope).Slope.ToString("0.00") : "");
            }
            #endregion

            #region Elevation
            if (name.Contains("<[Elevation]>"))
            {
                // Same as the slope token but for elevation connections; for example, 102.346
                // becomes "102.35".
                name = name.Replace("<[Elevation]>", (this is VmServiceConnectionElevation) ? (this as VmServiceConnectionElevation).Elevation.ToString("0.00") : "");
            }
            #endregion

            Name = name;
        }

        public ICommand Apply { 
            get {
                // While _apply is null, each read builds a new RelayCommand that ignores its
                // parameter and calls OnApply.
                return _apply ?? new RelayCommand(x =>
                {
                    OnApply();
                });
            }
        }
        /// <summary>
        /// Under the document lock, this updates through the service with checkForMain false and
        /// then clears HasChanges. Unlike the custom subclass's update, it raises no Conflicts
        /// notification and writes no message.
        /// </summary>
        public void OnApply()
        {
            using (ServiceConnectionService.GetDocLoc())
            {
                ServiceConnectionService.UpdateServiceConnection(this, false);
                HasChanges = false;
            }
        }

        #region Components
        /// <summary>
        /// Returns source itself when source or targetType is null or targetType does not derive
        /// from this class. Any target type other than elevation or slope becomes a custom
        /// connection. vmTemplate must match the target's template class, or the casts below yield
        /// null.
        /// </summary>
        public static VmServiceConnectionBase ConvertTo(VmServiceConnectionBase source, Type targetType,
            VmServiceConnectionsSetting vmSetting, VmRuleSet vmRuleSet, VmTemplateBase vmTemplate)
        {

            if (source == null || targetType == null || !typeof(VmServiceConnectionBase).IsAssignableFrom(targetType))
                return source;

            VmServiceConnectionBase target;
            // Create an instance of the target type
            if (targetType == typeof(VmServiceConnectionElevation))
            {
                target = new VmServiceConnectionElevation(source.ServiceConnectionService, source.Setting, source.RuleSet, vmTemplate as VmTemplateElevation, source.LateralNetworkObjId, source.SurfaceObjId);
            }
            else if (targetType == typeof(VmServiceConnectionSlope))
            {
                target = new VmServiceConnectionSlope(source.ServiceConnectionService, source.Setting, source.RuleSet, vmTemplate as VmTemplateSlope, source.LateralNetworkObjId, source.SurfaceObjId);
            }
            else
            {
                target = new VmServiceConnectionCustom(source.ServiceConnectionService, source.Setting, source.RuleSet, vmTemplate as VmTemplateCustom, source.LateralNetworkObjId, source.SurfaceObjId);
            }


            // Copy properties from the source object to the target object
            target.Id = source.Id;
            target.Name = source.Name;
            target.MainNodeId = source.MainNodeId;
            
            // Copy collections from the source object to the target object
            target.Graph.AddRange(source.Graph);
            target.Branches.AddRange(source.Branches);

            // Copy object ID objects
            target.LateralNetworkObjId = source.LateralNetworkObjId;
            target.SurfaceObjId = source.SurfaceObjId;

            target.PipeMain = source.PipeMain;

            // These replace the source's setting and rule set that the constructor received. They
            // go through the setters, so the target's HasChanges follows their change rule.
            target.Setting = vmSetting;
            target.RuleSet = vmRuleSet;
            target.Template = vmTemplate;

            target.UpdateIsRowSelectedLinking(source.IsRowSelectedLinking);

            // For a custom source, the drawn connection is deleted and the custom parts are
            // cleared on every branch the target now holds, so none carry over.
            if (source is VmServiceConnectionCustom vmSrc)
            {
                vmSrc.DeleteServiceConnection();
                foreach (var branch in target.Branches)
                {
                    branch.CustomParts.Clear();
                }

            }

            // Elevation and slope targets take their value from the template.
            if (target is VmServiceConnectionElevation vmEl)
            {
                vmEl.Elevation = (vmTemplate as VmTemplateElevation).Elevation;
            }
            else if (target is VmServiceConnectionSlope vmSl)
            {
                vmSl.Slope = (vmTemplate as VmTemplateSlope).Slope;
            }
            else if (target is VmServiceConnectionCustom vmCu)
            {
                // Converting to a custom connection deletes the source's drawn connection through
                // the service.
                source.DeleteServiceConnection();
            }

            return target;
        }
        #endregion

        /// <summary>
        /// Lets views bound to Conflicts refresh when the collection changed without being
        /// reassigned.
        /// </summary>
        public void NotifyPropertyChangedConflicts()
        {
            NotifyPropertyChanged("Conflicts");

        }

        /// <summary>
        /// Supplies the ids that the IsRowSelectedLinking setter highlights.
        /// </summary>
        public abstract List<IAcadObjectId> GetObjectIdsToHighlight();

        public void WriteUpdateMessage()
        {
            ServiceConnectionService.WriteMessage(UIStringsAlias.ProcessedService + ": " + Name);
        }

        /// <summary>
        /// The custom subclass passes checkForMain straight to the service's update.
        /// </summary>
        public abstract void UpdateServiceConnection(bool checkForMain);
    }
}
