/*
 * Custom service connection template editor that keeps an ordered list of structures and pipes
 * beginning with a Start structure and ending with an End structure. Commands insert, delete and
 * reorder parts; move and delete refuse to displace Start or End, and inserts go ahead of End.
 * Each command also updates the lists of connection structures that the affected parts may use.
 * UpdateParts walks the structures in order, placing each relative to the previous one, then
 * regenerates the canvas preview and gathers part errors. ToModel writes the list back to
 * settings, and UpdateErrorMessages sets the template icon and tooltip from the validation result.
 */
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using ObroTia.Alias;
using ZalteVia.Preview;
using SCSettings.Enums;
using SCSettings.Templates;
using Settings.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ZalteVia.ViewModels.Settings.Templates
{
    public class VmTemplateCustom : VmTemplateBase
    {
        public ObservableCollection<VmPart> Parts { get; set; }
        private VmPart _part;
        /// <summary>
        /// Selecting a part while the intermediate structure panel is open only closes the panel;
        /// any other assignment, including clearing the selection, re-lays the parts and the
        /// preview.
        /// </summary>
        public VmPart Part { get => _part; set { SetProperty(ref _part, value); if (Part != null && ShowIntermediateStructures) ShowIntermediateStructures = false; else UpdateParts(); } }
        public VmCanvas VmCanvas { get; set; }
        private bool _showIntermediateStructures;
        public bool ShowIntermediateStructures
        {
            get { return _showIntermediateStructures; }
            set { SetProperty(ref _showIntermediateStructures, value); }
        }

        public List<VmEnumListItem<StructureGeometryType>> GeometryTypes { get; set; }
        public List<VmEnumListItem<EndStructureElevationMode>> EndStructureElevationModes { get; set; }

        private string _errors;
        public string Errors { get => _errors; set => SetProperty(ref _errors, value); }
        private int _canvasDisplaySettingsVisibility;
        /// <summary>
        /// The backing field stores the Visibility as an int and casts it back on each read.
        /// </summary>
        public Visibility CanvasDisplaySettingsVisibility
        {
            get { return (Visibility)_canvasDisplaySettingsVisibility; }
            set { SetProperty(ref _canvasDisplaySettingsVisibility, (int)value); }
        }


        private int _templateVisibility;
        public Visibility TemplateVisibility
        {
            get { return (Visibility)_templateVisibility; }
            set { SetProperty(ref _templateVisibility, (int)value); }
        }


        public VmTemplateCustom(VmServiceConnectionsSetting parent) : base(parent, ServiceConnectionType.Custom)
        {
            _errors = string.Empty;
            CanvasDisplaySettingsVisibility = Visibility.Collapsed;
            TemplateVisibility = Visibility.Visible;
            // The name is numbered from the count of existing templates, so with two templates
            // already in the parent it ends in "_3".
            Name = UIStringsAlias.Custom + $"_{parent.Templates.Count + 1}";
            Parts = new ObservableCollection<VmPart>();
            GeometryTypes = VmEnumListItem<StructureGeometryType>.GetList();
            EndStructureElevationModes = VmEnumListItem<EndStructureElevationMode>.GetList();
            // The canvas has to exist before the End structure, whose offsets come from
            // VmCanvas.Length; with a length of 50 the End sits 50 along and 1 up.
            VmCanvas = new VmCanvas(this);
            StructureIntermediateSelect = new VmPartSelect(this, true);

            var structureStart = new VmStructure(this, ServiceConnectionPartType.Start)
            {
                Order = 0,
                Name = UIStringsAlias.GetString("StructureStart")
            };
            var structureEnd = new VmStructure(this, ServiceConnectionPartType.End)
            {
                Order = 1,
                Name = UIStringsAlias.GetString("StructureEnd"),
                DeltaX = VmCanvas.Length,
                DeltaY = VmCanvas.Length * 0.02
            };
            Parts.Add(structureStart);
            Parts.Add(structureEnd);
            // The End structure's only connection candidate is Start, and it joins Start with a
            // pipe, so a fresh template is a single run from Start to End.
            structureEnd.AddConnectionStructure(structureStart);
            structureEnd.ConnectionStructure = structureStart;
            structureEnd.ConnectionStructureIntersectionPoint = structureStart;
            structureEnd.AddPipe = true;
            UpdateParts();
            UpdateErrorMessages();
        }

        public VmTemplateCustom(VmServiceConnectionsSetting parent, SettingsTemplateCustom mTemplateCustom) : base(parent, ServiceConnectionType.Custom)
        {
            _errors = string.Empty;
            CanvasDisplaySettingsVisibility = Visibility.Collapsed;
            TemplateVisibility = Visibility.Visible;
            Name = mTemplateCustom.Name;
            Id = mTemplateCustom.Id;
            GeometryTypes = VmEnumListItem<StructureGeometryType>.GetList();
            EndStructureElevationModes = VmEnumListItem<EndStructureElevationMode>.GetList();
            Parts = new ObservableCollection<VmPart>();

            MainPipeAlignMode = VmItemSourcesAlias.AlignModeList.FirstOrDefault(x => x.Value == mTemplateCustom.AlignMode);
            ConnectionAdjustment = mTemplateCustom.ConnectionAdjustment;
            ConflictParams = new VmConflictParameters(mTemplateCustom.ConflictParams);

            // Parts are rebuilt in their saved Order; settings parts that are neither pipes nor
            // structures are dropped.
            var orderedParts = new List<(SettingsPart part, VmPart vmPart)>();
            foreach (var part in mTemplateCustom.Parts.OrderBy(x => x.Order))
            {
                if (part is SettingsPipe pipe)
                {
                    orderedParts.Add((part, new VmPipe(this, pipe)));
                }
                else if (part is SettingsStructure structure)
                {
                    orderedParts.Add((part, new VmStructure(this, structure)));
                }
            }
            // The candidate list starts with the Start and End structures and grows with each
            // structure as it is processed, so each part is offered the endpoints plus the
            // structures restored before it.
            var structures = orderedParts.Where(x => x.vmPart.PartType == ServiceConnectionPartType.Start || x.vmPart.PartType == ServiceConnectionPartType.End).Select(x => x.vmPart as VmStructure).ToList();
            foreach (var orderedPart in orderedParts)
            {
                var part = orderedPart.part;
                var vmPart = orderedPart.vmPart;
                vmPart.UpdateConnectionStructures(structures, part);
                if (vmPart is VmStructure structure)
                {
                    structures.Add(structure);
                }
                Parts.Add(vmPart);
            }

            // Templates saved without an intermediate structure selection get a default selector.
            StructureIntermediateSelect = mTemplateCustom.StructureIntermediateSelect == null ? new VmPartSelect(this, true) : new VmPartSelect(this, mTemplateCustom.StructureIntermediateSelect);
            VmCanvas = new VmCanvas(this, mTemplateCustom.Canvas);

            // Runs after VmCanvas exists; the earlier MainPipeAlignMode and ConnectionAdjustment
            // setters also called UpdateParts, but those calls returned early because the canvas
            // was still null.
            UpdateParts();
            UpdateErrorMessages();
        }

        public ICommand _addPipe;
        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public ICommand AddPipe => _addPipe ??= new RelayCommand(x => OnAddPipe());
        public void OnAddPipe()
        {
            // With no selection the insert goes after the part just before End, and a selected End
            // also steps back one, so the new part is placed ahead of End. E.g. in [Start, End]
            // with nothing selected, partIndex is 0 and the pipe goes in at index 1.
            int partIndex = Part == null ? Parts.Count - 2 : Parts.IndexOf(Part);
            if (partIndex == Parts.Count - 1)
            {
                partIndex--;
            }
            // The name counts existing pipes, so adding a third pipe gives the suffix _3; Order
            // here is provisional until UpdateOrder renumbers it.
            var newPipe = new VmPipe(this) 
            { 
                Name = Keywords.KeywordPipe + "_" + (Parts.Where(x => x is VmPipe).Count() + 1).ToString(), 
                Order = partIndex 
            };
            Parts.Insert(partIndex + 1, newPipe);
            UpdateOrder();
            // Selecting the new pipe fires the Part setter, which normally re-lays the parts.
            Part = Parts[partIndex + 1];

            // A new pipe may connect only structures that precede it; it starts at the first of
            // them and ends at the second, and its end is left at the default when only one
            // precedes it.
            var scs = Parts.Where(x => x is VmStructure && x.Order < newPipe.Order).Select(x => x).OfType<VmStructure>();
            newPipe.AddConnectionStructures(scs);
            newPipe.StartStructure = newPipe.ConnectionStructures.FirstOrDefault();
            newPipe.EndStructure = newPipe.ConnectionStructures.Skip(1).FirstOrDefault();
        }

        public ICommand _addStructure;
        public ICommand AddStructure => _addStructure ??= new RelayCommand(x => OnAddStructure());
        public void OnAddStructure()
        {
            int partIndex = Part == null ? Parts.Count - 2 : Parts.IndexOf(Part);
            partIndex = partIndex == Parts.Count - 1 ? partIndex - 1 : partIndex;
            // New structures use the same insert position rule as OnAddPipe and start with fixed
            // offsets of 5 and 1.
            var newStructure = new VmStructure(this, ServiceConnectionPartType.Intermediate)
            { 
                Name = UIStringsAlias.StructureNamePrefix + "_" + (Parts.Where(x => x is VmStructure).Count() + 1).ToString(), 
                Order = partIndex,
                DeltaX = 5,
                DeltaY = 1
            };
            Parts.Insert(partIndex + 1, newStructure);
            UpdateOrder();
            // Candidates are the non-End structures ahead of the new one that are not already
            // listed, and the nearest of them becomes its connection. E.g. adding after Pipe_1 in
            // [Start, Pipe_1, End] inserts at index 2 and offers only Start, and End then gains
            // the new structure as a candidate.
            var newConnectionStructures = Parts.Where(x => x.PartType != ServiceConnectionPartType.End && x is VmStructure && x.Order < newStructure.Order && x != newStructure && !newStructure.ConnectionStructures.Contains(x)).Select(x => x).OfType<VmStructure>();
            newStructure.AddConnectionStructures(newConnectionStructures);
            newStructure.ConnectionStructure = newStructure.ConnectionStructures.LastOrDefault();
            if (newStructure is VmStructure vmStructure)
            {
                // Every part after the new structure may now connect to it.
                for (int i = newStructure.Order + 1; i < Parts.Count; i++)
                {
                    Parts[i].ConnectionStructures.Add(vmStructure);
                }
            }
            Part = newStructure;
            UpdateParts();
        }

        public ICommand _deletePart;
        public ICommand DeletePart => _deletePart ??= new RelayCommand(x => OnDeletePart());
        public void OnDeletePart()
        {
            if (Part == null)
            {
                return;
            }
            var partIndex = Parts.IndexOf(Part);
            if (partIndex == 0)
            {
                Errors = UIStringsAlias.ErrorCannotDeleteStartStructure;
                return;
            }
            if (Part is VmStructure structurePart)
            {
                if (structurePart.PartType == ServiceConnectionPartType.End)
                {
                    Errors = UIStringsAlias.ErrorCannotDeleteEndStructure;
                    return;
                }
                // A deleted structure is first removed from every part's candidates so no
                // remaining part still connects to it.
                for (int i = 0; i < Parts.Count; i++)
                {
                    Parts[i].RemoveConnectionStructure(structurePart);
                }
            }
            Parts.Remove(Part);
            // Start cannot be deleted, so partIndex is at least 1 and the previous part is still
            // there to take the selection.
            Part = Parts[partIndex - 1];
            UpdateOrder();
            VmCanvas.PreviewControl.Regen();
        }
        //!Move parts Up or down in the template list and re-generate the template preview
        public ICommand _moveUp;
        public ICommand MoveUp => _moveUp ??= new RelayCommand(x => OnMoveUp());
        public void OnMoveUp()
        {
            if (Part == null)
            {
                return;
            }
            var partIndex = Parts.IndexOf(Part);
            if (partIndex == 0)
            {
                Errors = UIStringsAlias.ErrorCannotMoveTheStartStructure;
                return;
            }
            // The End structure stays last, so it cannot move up.
            if (Part.PartType == ServiceConnectionPartType.End)
            {
                return;
            }
            // Index 1 would swap with Start, which must stay first.
            if (partIndex == 1)
            {
                Errors = UIStringsAlias.ErrorCannotMoveThePartToStart;
                return;
            }
            SwapParts(partIndex, partIndex - 1);
            // The selection follows the moved part.
            Part = Parts[partIndex - 1];
        }

        public ICommand _moveDown;
        public ICommand MoveDown => _moveDown ??= new RelayCommand(x => OnMoveDown());
        public void OnMoveDown()
        {
            if (Part == null)
            {
                return;
            }
            var partIndex = Parts.IndexOf(Part);
            if (partIndex == 0)
            {
                Errors = UIStringsAlias.ErrorCannotMoveTheStartStructure;
                return;
            }
            // The last part has nothing below it to swap with, and no part may move below the End structure.
            if (partIndex == Parts.Count - 1 || Parts[partIndex + 1].PartType == ServiceConnectionPartType.End)
            {
                return;
            }
            SwapParts(partIndex, partIndex + 1);
            Part = Parts[partIndex + 1];
        }

        /// <summary>
        /// After the tuple swap the part now at the smaller index comes first: if it is a
        /// structure, the later part gains it as a candidate; if the part now later is a structure,
        /// the earlier part loses it and resets its default connections, since it can no longer
        /// connect forward.
        /// </summary>
        private void SwapParts(int index1, int index2)
        {
            (Parts[index2], Parts[index1]) = (Parts[index1], Parts[index2]);
            Parts[index1].Order = index1 + 1;
            Parts[index2].Order = index2 + 1;
            var smallerIndex = Math.Min(index1, index2);
            var largerIndex = Math.Max(index1, index2);
            if (Parts[smallerIndex] is VmStructure newStructure)
            {
                Parts[largerIndex].AddConnectionStructure(newStructure);
            }
            if (Parts[largerIndex] is VmStructure oldStructure)
            {
                Parts[smallerIndex].RemoveConnectionStructure(oldStructure);
                Parts[smallerIndex].SetDefaultConnectionStructures();
            }
        }

        public ICommand _intermediateStructuresSelect;
        public ICommand IntermediateStructuresSelect => _intermediateStructuresSelect ??= new RelayCommand(x => OnIntermediateStructuresSelect());
        public void OnIntermediateStructuresSelect()
        {
            // Clears the selection through SetProperty directly, bypassing the Part setter so no
            // relayout runs, then opens the intermediate structure panel.
            SetProperty(ref _part, null, nameof(Part));
            ShowIntermediateStructures = true;
        }

        public ICommand _closeCanvasDisplaySettings;
        public ICommand CloseCanvasDisplaySettings => _closeCanvasDisplaySettings ??= new RelayCommand(x => OnCloseCanvasDisplaySettings());
        public void OnCloseCanvasDisplaySettings()
        {
            // Returns from the canvas display settings to the template view and redraws the
            // preview with any changed settings.
            CanvasDisplaySettingsVisibility = Visibility.Collapsed;
            TemplateVisibility = Visibility.Visible;
            VmCanvas.PreviewControl.Regen();
        }

        public void UpdateParts()
        {
            // The base constructor sets MainPipeAlignMode, whose setter calls this before the
            // canvas exists; the null check makes those calls no-ops.
            if (VmCanvas == null)
            {
                return;
            }
            // Structures are placed in list order, each from the point returned for the previous
            // one and starting at the origin, so reordering moves every later structure; pipes are
            // skipped. Each structure's error is cleared first so that only errors from this pass
            // remain.
            var point = new VmPoint2d(0, 0);
            foreach (var structure in Parts.OfType<VmStructure>())
            {
                structure.Error = "";
                point = structure.UpdateLocation(point);
            }
            VmCanvas.PreviewControl.Regen();
            VmCanvas.PreviewControl.ZoomToExtents(false);
            UpdateErrors();
        }

        public void UpdateErrors()
        {
            // Joins the non-empty part errors one per line; with none, Errors becomes empty.
            Errors = string.Join("\n", Parts.Where(x => !string.IsNullOrEmpty(x.Error)).Select(x => x.Error));
        }

        private void UpdateOrder()
        {
            // Renumbers every part so its Order matches its list index.
            for (int i = 0; i < Parts.Count; i++)
            {
                Parts[i].Order = i;
            }
        }

        public override SCSettings.SettingsSCBase ToModel()
        {
            // Parts are saved in list order with their current Order values, which the loading
            // constructor sorts by.
            var template = new SettingsTemplateCustom()
            {
                Id = Id,
                Name = Name,
                AlignMode = MainPipeAlignMode.Value,
                ConnectionAdjustment = ConnectionAdjustment,
                ConflictParams = ConflictParams.ToModel() as SCSettings.Linking.SettingConflictParameters,
                Canvas = VmCanvas.ToCanvasSettings(),
                Parts = Parts.Select(x => x.ToModel() as SettingsPart).ToList(),
                StructureIntermediateSelect = StructureIntermediateSelect.ToModel() as SCSettings.SettingsPartSelect
            };
            return template;
        }

        /// <summary>
        /// Do a check on all parts to see whether or not they have any errors. It then updates the <see cref="ErrorToolTip"/> to notify the user and updates the icon on the caller.
        /// </summary>
        public override void UpdateErrorMessages()
        {
            var errorMessages = new List<string>();

            // Collects an error for an unfinished intermediate structure selection plus every
            // part's template errors.
            if (!StructureIntermediateSelect.IsComplete())
            {
                errorMessages.Add(UIStringsAlias.TemplateStructureSelectIntermediateNotSet);
            }
            foreach (var part in Parts)
            {
                if (!part.HasTemplateErrors(out List<string> partErrors))
                {
                    continue;
                }
                errorMessages.AddRange(partErrors);
            }

            // Any error switches the icon to the error image; the tooltip lists one message per
            // line and is empty when there are none.
            ImageSource = errorMessages.Any() ? PipeNetworkTools.Graphics.Icons.ErrorComment : PipeNetworkTools.Graphics.Icons.SelectPartsAlignment;
            ErrorToolTip = string.Join(Environment.NewLine, errorMessages);

            // ErrorToolTip is a plain auto-property that raises no change event itself, so it is
            // announced here together with ImageSource.
            NotifyPropertyChanged(nameof(ErrorToolTip));
            NotifyPropertyChanged(nameof(ImageSource));
        }
    }
}
