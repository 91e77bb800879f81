/*
 * Wraps one label standard for profile labels of pipe network parts as a bindable view model. It
 * translates between the stored LabelStandard record, whose placement and anchor fields are
 * display strings, and the Civil 3D enum values. Every constructor first loads pipe or structure
 * defaults from the active document's SettingsCmdAddNetworkPartProfLabel through
 * GetAnchorSettingsFromDrawing. When built from a LabelStandard, it then overwrites those defaults
 * with the stored values. AnchorType and PlotHeight read and write the Value of the settings
 * objects obtained there, so the settings must be loaded before those properties are used.
 */
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkTools.Objects;
using RaldaTia.Localization;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.Settings;

namespace PipeNetworkTools.UI.ViewModels
{
    /// <summary>
    /// Setters raise PropertyChanged with the calling property's name, except ID, whose setter only
    /// stores the value.
    /// </summary>
    public class VmLabelProfileLabelStandard : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Lets code outside the class raise PropertyChanged for any property name, such as after
        /// changing state that no setter reported. The handler is copied to a local first so an
        /// unsubscribe between the null check and the call cannot leave it null.
        /// </summary>
        public void TriggerChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private double _dimensionAnchor;
        /// <summary>
        /// _dimensionAnchorType and _dimensionPlotHeight hold the objects returned by the drawing
        /// settings, and stay null until GetAnchorSettingsFromDrawing assigns them for a pipe or a
        /// structure.
        /// </summary>
        private PropertyEnum<DimensionAnchorType> _dimensionAnchorType;
        /// <summary>
        /// Text form of the anchor: a ListStrings display string after the AnchorType2 setter runs,
        /// or the raw enum name when loaded for a pipe.
        /// </summary>
        private string _anchorType;
        private PropertyDouble _dimensionPlotHeight;
        
        private StructureProfileLabelPlacementType _structureLabelPlacementType;
        /// <summary>
        /// Selects which half of the drawing settings is read; it is set only in constructors,
        /// since EntityType has no setter.
        /// </summary>
        private Autodesk.Civil.DatabaseServices.PartType _entityType;

        private string _styleName;
        private int _id;

        public Autodesk.Civil.DatabaseServices.PartType EntityType
        {
            get => _entityType;
        }

        public int ID
        {
            get => _id;
            set => _id = value;
        }

        public string StyleName
        {
            get => _styleName;
            set
            {
                _styleName = value;
                OnPropertyChanged();
            }
        }


        public double Anchor
        {
            get => _dimensionAnchor;
            set
            {
                // The value is already a double, so this only round-trips it through its
                // current-culture text; if parsing fails the anchor falls back to 0.
                if (double.TryParse(value.ToString(), out double anchor) == true)
                {
                    _dimensionAnchor = anchor;
                }
                else
                {
                    _dimensionAnchor = 0;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// String counterpart of AnchorType, written to and read from LabelStandard.GraphView.
        /// </summary>
        public string AnchorType2
        {
            get
            {
                // With nothing loaded yet, the first entry of
                // VmItemSources.StructureLabelDimAnchorOptions becomes the default and is cached
                // in _anchorType.
                if (_anchorType == null)
                {
                    _anchorType = VmItemSources.StructureLabelDimAnchorOptions[0].Text;
                }

                return _anchorType;
            } 
            set
            {
                // Loads the settings on demand so the enum can be written below even if no
                // constructor loaded them.
                if (_dimensionAnchorType == null)
                { GetAnchorSettingsFromDrawing(); }



                // Each branch accepts either the localized display string or the enum member name,
                // sets the enum, and normalizes the text to the display string; for example
                // "AnchorFixedElevation" becomes ListStrings.GraphViewFixed. The branches are
                // independent checks, and | evaluates both comparisons.
                if (value == ListStrings.GraphViewTop | value == DimensionAnchorType.AnchorTopOfPipe.ToString())
                {
                    _dimensionAnchorType.Value = DimensionAnchorType.AnchorTopOfPipe;
                    _anchorType = ListStrings.GraphViewTop;
                }

                if (value == ListStrings.GraphViewBottom | value == DimensionAnchorType.AnchorBottomOfPipe.ToString())
                {
                    _dimensionAnchorType.Value = DimensionAnchorType.AnchorBottomOfPipe;
                    _anchorType = ListStrings.GraphViewBottom;
                }

                if (value == ListStrings.GraphViewFixed | value == DimensionAnchorType.AnchorFixedElevation.ToString())
                {
                    _dimensionAnchorType.Value = DimensionAnchorType.AnchorFixedElevation;
                    _anchorType = ListStrings.GraphViewFixed;
                }

                if (value == ListStrings.GraphViewAbove | value == DimensionAnchorType.AnchorAbovePipeCenter.ToString())
                {
                    _dimensionAnchorType.Value = DimensionAnchorType.AnchorAbovePipeCenter;
                    _anchorType = ListStrings.GraphViewAbove;
                }

                if (value == ListStrings.GraphViewBelow | value == DimensionAnchorType.AnchorBelowPipeCenter.ToString())
                {
                    _dimensionAnchorType.Value = DimensionAnchorType.AnchorBelowPipeCenter;
                    _anchorType = ListStrings.GraphViewBelow;
                }

                // A value matching no branch changes neither field, yet PropertyChanged is still
                // raised.
                OnPropertyChanged();

            }
        }

        public DimensionAnchorType AnchorType
        {
            // Requires loaded settings; with _dimensionAnchorType still null this getter throws a
            // NullReferenceException.
            get => _dimensionAnchorType.Value; 
            set
            {
                _dimensionAnchorType.Value = value;
                OnPropertyChanged();
            }
        }

        public StructureProfileLabelPlacementType StructureLabelPlacementType
        {
            get => _structureLabelPlacementType;
            set
            {
                _structureLabelPlacementType = value;
                OnPropertyChanged();
            }
        }

        public double PlotHeight
        {
            get => _dimensionPlotHeight.Value; 
            set
            {
                _dimensionPlotHeight.Value = value;
                OnPropertyChanged();
            }
        }

        public VmLabelProfileLabelStandard()
        {
            // _entityType still holds its default here, so which settings are loaded, if any,
            // depends on whether that default matches a case in GetAnchorSettingsFromDrawing.
            GetAnchorSettingsFromDrawing();
        }

        public VmLabelProfileLabelStandard(int id, string styleName, Autodesk.Civil.DatabaseServices.PartType entityType)
        {
            _id = id;
            _styleName = styleName;
            _entityType = entityType;
            // Runs after _entityType is assigned so that the pipe or structure settings are the
            // ones read.
            GetAnchorSettingsFromDrawing();
        }

        public VmLabelProfileLabelStandard(LabelStandard labelStandard)
        {
            // The entity type must be known before loading settings, because
            // GetAnchorSettingsFromDrawing switches on it; any LabelType other than "Pipe" counts
            // as a structure.
            _entityType = labelStandard.LabelType == "Pipe"
                ? Autodesk.Civil.DatabaseServices.PartType.Pipe
                : Autodesk.Civil.DatabaseServices.PartType.Structure;
            GetAnchorSettingsFromDrawing();

            ID = labelStandard.ID;
            // The stored values below overwrite the drawing defaults just loaded; a Placement or
            // GraphView matching none of the listed strings leaves the default in place.
            Anchor = labelStandard.AnchorVal;
            StyleName = labelStandard.StyleName;
            if (labelStandard.Placement == ListStrings.PlacementTop)
            {
                StructureLabelPlacementType = StructureProfileLabelPlacementType.Above;
            }
            if (labelStandard.Placement == ListStrings.PlacementMiddle)
            {
                StructureLabelPlacementType = StructureProfileLabelPlacementType.LevelWithByPlotHeight;
            }
            if (labelStandard.Placement == ListStrings.PlacementBottom)
            {
                StructureLabelPlacementType = StructureProfileLabelPlacementType.Below;
            }

            if (labelStandard.GraphView == ListStrings.GraphViewTop)
            {
                AnchorType = DimensionAnchorType.AnchorTopOfPipe;
            }
            if (labelStandard.GraphView == ListStrings.GraphViewBottom)
            {
                AnchorType = DimensionAnchorType.AnchorBottomOfPipe;
            }
            if (labelStandard.GraphView == ListStrings.GraphViewFixed)
            {
                AnchorType = DimensionAnchorType.AnchorFixedElevation;
            }
            if (labelStandard.GraphView == ListStrings.GraphViewAbove)
            {
                AnchorType = DimensionAnchorType.AnchorAbovePipeCenter;
            }
            if (labelStandard.GraphView == ListStrings.GraphViewBelow)
            {
                AnchorType = DimensionAnchorType.AnchorBelowPipeCenter;
            }
            // Passing the GraphView text through the AnchorType2 setter also sets _anchorType to
            // the display string; for a matching string it assigns the same enum value again.
            AnchorType2 = labelStandard.GraphView;

            // Reassigns the same entity type as above; the settings are not reloaded.
            if (labelStandard.LabelType == "Pipe")
            {
                _entityType = Autodesk.Civil.DatabaseServices.PartType.Pipe;
            }
            else
            {
                _entityType = Autodesk.Civil.DatabaseServices.PartType.Structure;
            }
        }

        /// <summary>
        /// Reads the pipe or structure anchor defaults from the active Civil 3D document; a part
        /// type matching neither case loads nothing.
        /// </summary>
        private void GetAnchorSettingsFromDrawing()
        {
            SettingsCmdAddNetworkPartProfLabel styles = CivilApplication.ActiveDocument.Settings.GetSettings<SettingsCmdAddNetworkPartProfLabel>();

            switch (_entityType)
            {
                case Autodesk.Civil.DatabaseServices.PartType.Pipe:

                    _dimensionAnchor = styles.ProfileLabelPlacement.DimensionAnchorElevationValueForPipes.Value;
                    _dimensionAnchorType = styles.ProfileLabelPlacement.DimensionAnchorOptionForPipes;
                    // For pipes the enum name is stored as text unchanged, without mapping to a
                    // display string.
                    _anchorType = _dimensionAnchorType.Value.ToString();
                    _dimensionPlotHeight = styles.ProfileLabelPlacement.DimensionAnchorPlotHeightValueForPipes;
                    break;
                case Autodesk.Civil.DatabaseServices.PartType.Structure:

                    _dimensionAnchor = styles.ProfileLabelPlacement.DimensionAnchorElevationValueForStructures.Value;
                    _dimensionAnchorType = styles.ProfileLabelPlacement.DimensionAnchorOptionForStructures;
                    // For structures the text goes through the AnchorType2 setter, which converts
                    // the enum name to its display string and raises PropertyChanged. The line
                    // above must run first, otherwise the setter would find _dimensionAnchorType
                    // null and call this method again.
                    AnchorType2 = _dimensionAnchorType.Value.ToString();
                    _dimensionPlotHeight = styles.ProfileLabelPlacement.DimensionAnchorPlotHeightValueForStructures;
                    // Only structures take a placement default from the drawing.
                    _structureLabelPlacementType = styles.ProfileLabelPlacement.StructureLabelPlacement.Value;
                    break;
            }

        }

        /// <summary>
        /// Builds a storable record. For example, a structure with placement LevelWithByPlotHeight
        /// and AnchorType2 equal to ListStrings.GraphViewFixed yields Placement
        /// ListStrings.PlacementMiddle, GraphView ListStrings.GraphViewFixed and LabelType
        /// "Structure".
        /// </summary>
        public static implicit operator LabelStandard(VmLabelProfileLabelStandard vmLabelProfileLabelStandard)
        {
            LabelStandard _labelStandard = new LabelStandard()
            {
                ID = vmLabelProfileLabelStandard.ID,
                AnchorVal = vmLabelProfileLabelStandard.Anchor,
                StyleName = vmLabelProfileLabelStandard.StyleName
            };

            // GraphView receives whatever text AnchorType2 holds, which for a pipe may be an enum
            // name rather than a display string.
            _labelStandard.GraphView = vmLabelProfileLabelStandard.AnchorType2;

            // A placement value other than the three listed leaves Placement unset.
            if (vmLabelProfileLabelStandard.StructureLabelPlacementType == StructureProfileLabelPlacementType.Above)
            {
                _labelStandard.Placement = ListStrings.PlacementTop;
            }
            if (vmLabelProfileLabelStandard.StructureLabelPlacementType == StructureProfileLabelPlacementType.LevelWithByPlotHeight)
            {
                _labelStandard.Placement = ListStrings.PlacementMiddle;
            }
            if (vmLabelProfileLabelStandard.StructureLabelPlacementType == StructureProfileLabelPlacementType.Below)
            {
                _labelStandard.Placement = ListStrings.PlacementBottom;
            }

            // Every part type other than Pipe is written as "Structure".
            if (vmLabelProfileLabelStandard._entityType == Autodesk.Civil.DatabaseServices.PartType.Pipe)
            {
                _labelStandard.LabelType = "Pipe";
            }
            else
            {
                _labelStandard.LabelType = "Structure";
            }

            return _labelStandard;
        }

        /// <summary>
        /// Uses the same mapping as the LabelStandard constructor, but goes through the
        /// three-argument constructor so the entity type is set before the drawing settings load.
        /// </summary>
        public static explicit operator VmLabelProfileLabelStandard(LabelStandard labelStandard)
        {
            Autodesk.Civil.DatabaseServices.PartType entityType;
            if (labelStandard.LabelType == "Pipe")
            {
                entityType = Autodesk.Civil.DatabaseServices.PartType.Pipe;
            }
            else
            {
                entityType = Autodesk.Civil.DatabaseServices.PartType.Structure;
            }

            VmLabelProfileLabelStandard vmLabelProfileLabelStandard 
                = new VmLabelProfileLabelStandard(labelStandard.ID, labelStandard.StyleName, entityType);

            // ID was already set by the constructor; StyleName is set only there, without raising
            // PropertyChanged.
            vmLabelProfileLabelStandard.ID = labelStandard.ID;
            vmLabelProfileLabelStandard.Anchor = labelStandard.AnchorVal;
            if (labelStandard.Placement == ListStrings.PlacementTop)
            {
                vmLabelProfileLabelStandard.StructureLabelPlacementType = StructureProfileLabelPlacementType.Above;
            }
            if (labelStandard.Placement == ListStrings.PlacementMiddle)
            {
                vmLabelProfileLabelStandard.StructureLabelPlacementType = StructureProfileLabelPlacementType.LevelWithByPlotHeight;
            }
            if (labelStandard.Placement == ListStrings.PlacementBottom)
            {
                vmLabelProfileLabelStandard.StructureLabelPlacementType = StructureProfileLabelPlacementType.Below;
            }

            if (labelStandard.GraphView == ListStrings.GraphViewTop)
            {
                vmLabelProfileLabelStandard.AnchorType = DimensionAnchorType.AnchorTopOfPipe;
            }
            if (labelStandard.GraphView == ListStrings.GraphViewBottom)
            {
                vmLabelProfileLabelStandard.AnchorType = DimensionAnchorType.AnchorBottomOfPipe;
            }
            if (labelStandard.GraphView == ListStrings.GraphViewFixed)
            {
                vmLabelProfileLabelStandard.AnchorType = DimensionAnchorType.AnchorFixedElevation;
            }
            if (labelStandard.GraphView == ListStrings.GraphViewAbove)
            {
                vmLabelProfileLabelStandard.AnchorType = DimensionAnchorType.AnchorAbovePipeCenter;
            }
            if (labelStandard.GraphView == ListStrings.GraphViewBelow)
            {
                vmLabelProfileLabelStandard.AnchorType = DimensionAnchorType.AnchorBelowPipeCenter;
            }
            // As in the constructor, this also sets the display text; GraphView text matching no
            // option keeps the anchor loaded from the drawing.
            vmLabelProfileLabelStandard.AnchorType2 = labelStandard.GraphView;
    
            return vmLabelProfileLabelStandard;
        }
    }
}
