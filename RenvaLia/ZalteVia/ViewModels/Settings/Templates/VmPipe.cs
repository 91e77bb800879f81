/*
 * Represents a pipe part in a custom template that links a start structure and an end structure,
 * both chosen from the part's connection structures. A pipe is built blank or from a stored
 * SettingsPipe, and its links are restored by id in UpdateConnectionStructures once the structures
 * exist. Changing either link through its property makes the parent template update its parts. The
 * pipe draws as a line between the two structure locations with an optional name label, converts
 * back to SettingsPipe, and checks itself for missing links or an incomplete part selection.
 */
using System.Collections.Generic;
using System.Linq;
using SCSettings;
using SCSettings.Enums;
using SCSettings.Templates;
using ZalteVia.Extensions;
using ZalteVia.Preview;
using ObroTia.Alias;

namespace ZalteVia.ViewModels.Settings.Templates
{
    public class VmPipe : VmPart
    {
        public VmPartSelect PipePartSelect { get; set; }

        private VmStructure _startStructure;
        /// <summary>
        /// Every assignment calls Parent.UpdateParts, including the null writes from
        /// RemoveConnectionStructure and the defaults from SetDefaultConnectionStructures.
        /// </summary>
        public VmStructure StartStructure { get => _startStructure; set { SetProperty(ref _startStructure, value); Parent.UpdateParts(); } }

        private VmStructure _endStructure;
        public VmStructure EndStructure { get => _endStructure; set { SetProperty(ref _endStructure, value); Parent.UpdateParts(); } }


        public VmPipe(VmTemplateCustom parent) : base(parent)
        {
            ImageSource = PipeNetworkTools.Graphics.Icons.Pipe_PartList;
            PartType = ServiceConnectionPartType.Pipe;
            PipePartSelect = new VmPartSelect(parent, false);
        }

        public VmPipe(VmTemplateCustom parent, SettingsPipe mPipe) : base(parent)
        {
            ImageSource = PipeNetworkTools.Graphics.Icons.Pipe_PartList;
            Id = mPipe.Id;
            Name = mPipe.Name;
            Order = mPipe.Order;
            PartType = ServiceConnectionPartType.Pipe;
            PipePartSelect = new VmPartSelect(parent, mPipe.PipePartSelect);
        }

        public override void UpdateConnectionStructures(List<VmStructure> connectionStructures, SettingsPart partSetting)
        {
            AddConnectionStructures(connectionStructures);

            // Restores the links from stored ids by writing the fields directly, so UpdateParts is
            // not called; a missing or unmatched id leaves that end null.
            if (!(partSetting is SettingsPipe pipeSetting)) return;
            
            _startStructure = ConnectionStructures.FirstOrDefault(x => x.Id == pipeSetting.StartStructureId);
            _endStructure = ConnectionStructures.FirstOrDefault(x => x.Id == pipeSetting.EndStructureId);
        }

        public override List<VisualObject> GetVisuals(VmCanvasDisplaySettings settings, double adjustment, bool isSelected, bool showLabels)
        {
            //if file is stored incorrectly, skip everything
            if (StartStructure == null || EndStructure == null)
            {
                return new List<VisualObject>();
            }

            List<VisualObject> visuals = new List<VisualObject>();
      
            // The selection highlight uses twice the selected width and is added before the normal
            // line in the returned list.
            if (isSelected)
            {
                visuals.Add(new LineObject(this, StartStructure.Location, EndStructure.Location, settings.PipeSelected.Color.Color, settings.PipeLineWidthSelected * 2));
            }
            visuals.Add(new LineObject(this, StartStructure.Location, EndStructure.Location, settings.PipeUnselected.Color.Color, settings.PipeLineWidthUnselected * 1));

            if (showLabels)
            {
                var (midX, midY) = UtilsUI.GetMidPoint(
                    StartStructure.Location.X, 
                    StartStructure.Location.Y, 
                    EndStructure.Location.X, 
                    EndStructure.Location.Y);
                visuals.Add(new TextObject(this, new VmPoint2d(midX, midY), isSelected ? settings.LabelUnselected.Color.Color : settings.LabelSelected.Color.Color, Name, settings.LabelHeightUnselected));
            }

            return visuals;
        }

        public override void SetDefaultConnectionStructures()
        {
            // The end is filled first: the last structure in list order whose Order is below the
            // pipe's and differs from the start's. The start then follows the same rule, excluding
            // the end's Order. With structures ordered 1, 2, 3 and a pipe of Order 4, both unset,
            // the end becomes 3 and the start 2. Each assignment goes through its setter and
            // updates the parent's parts.
            if (EndStructure == null) EndStructure = ConnectionStructures.Where(p => p.Order < Order && StartStructure?.Order != p.Order).LastOrDefault();
            if (StartStructure == null) StartStructure = ConnectionStructures.Where(p => p.Order < Order && EndStructure?.Order != p.Order).LastOrDefault();
        }
        
        public override void AddConnectionStructure(VmStructure vmStructure)
        {
            // Raises change notifications for both ends after the list changes.
            AddConnectionStructureBase(vmStructure);
            NotifyPropertyChanged(nameof(StartStructure));
            NotifyPropertyChanged(nameof(EndStructure));
        }

        public override void AddConnectionStructures(IEnumerable<VmStructure> vmStructures)
        {
            AddConnectionStructuresBase(vmStructures);
            NotifyPropertyChanged(nameof(StartStructure));
            NotifyPropertyChanged(nameof(EndStructure));
        }

        public override void RemoveConnectionStructure(VmStructure vmStructure)
        {
            // A structure used as both ends clears both, each through its setter, before it is
            // removed from the list.
            if (vmStructure == null) return;
            //Remove from either StartStructure or EndStructure
            if (StartStructure == vmStructure)
            {
                StartStructure = null; 
            }
            if (EndStructure == vmStructure)
            {
                EndStructure = null; 
            }
            ConnectionStructures.Remove(vmStructure);
        }

        /// <summary>
        /// Unset ends are stored as null ids; the as cast yields null if the part selection returns
        /// some other type.
        /// </summary>
        public override SettingsSCBase ToModel()
        {
            SettingsPipe settingsPipe = new SettingsPipe();
            settingsPipe.Id = Id;
            settingsPipe.Name = Name;
            settingsPipe.Order = Order;
            settingsPipe.PipePartSelect = PipePartSelect.ToModel() as SettingsPartSelect;
            settingsPipe.StartStructureId = StartStructure?.Id;
            settingsPipe.EndStructureId = EndStructure?.Id;
            return settingsPipe;
        }

        /// <summary>
        /// Adds one message per problem, each followed by the pipe's name, then sets the icon and a
        /// newline-joined tooltip from the result. Returns true when there is any error.
        /// </summary>
        public override bool HasTemplateErrors(out List<string> errors)
        {
            errors = new List<string>();
            
            if (StartStructure == null)
            {
                errors.Add(UIStringsAlias.TemplateCustomStartStructureNotSet + " " + Name);
            }
            if (EndStructure == null)
            {
                errors.Add(UIStringsAlias.TemplateCustomEndStructureNotSet + " " + Name);
            }

            if (!PipePartSelect.IsComplete())
            {
                errors.Add(UIStringsAlias.TemplatePipeSelectNotSet + " " + Name);
            }
            ImageSource = errors.Any() ? PipeNetworkTools.Graphics.Icons.ErrorComment : PipeNetworkTools.Graphics.Icons.Pipe_Domain;
            ErrorToolTip = string.Join("\n", errors);
            NotifyPropertyChanged(nameof(ErrorToolTip));
            NotifyPropertyChanged(nameof(ImageSource));
            return errors.Any();
        }

        protected override void OnDeselected()
        {
            // Revalidates only to refresh the icon and tooltip; the error list is discarded.
            HasTemplateErrors(out List<string> errors);
        }
    }
}
