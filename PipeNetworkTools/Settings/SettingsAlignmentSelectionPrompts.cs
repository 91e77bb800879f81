/*
 * Holds left, right, start and end offsets and four locate flags used when selecting parts along
 * an alignment. Each value gets its default from an initializer and is serialized as an XML
 * element. The selected alignment and network id collections are XmlIgnore and are never written.
 * The constructor calls SetDefaults, which only clears Description.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Xml.Serialization;

namespace Settings
{
    /// <summary>
    /// Settings that are used when prompted to select an alignment and PipeNetwork
    /// parts in your drawing.
    /// </summary>
    [Serializable]
    public class SettingsAlignmentSelectionPrompts : SettingsBase
    {

        [XmlElement]
        public double OffsetLeft { get; set; } = 30.0;

        [XmlElement]
        public double OffsetRight { get; set; } = 30.0;

        [XmlElement]
        public double OffsetStart { get; set; } = 20.0;

        [XmlElement]
        public double OffsetEnd { get; set; } = 20.0;

        [XmlElement]
        public bool PipeLocateCoords { get; set; } = true;

        [XmlElement]
        public bool PipeLocateCoordsInsideConstraints { get; set; } = true;

        [XmlElement]
        public bool PipeLocateCross { get; set; } = true;

        [XmlElement]
        public bool LocateStructures { get; set; } = true;

        public override int OrderId => 3;

        /// <summary>
        /// ObjectIdCollection values are not serialized; these start null and are set at run time
        /// for the current selection.
        /// </summary>
        [XmlIgnore]
        public ObjectIdCollection SelectedAlignmentIds { get; set; }

        [XmlIgnore]
        public ObjectIdCollection SelectedNetworkIds { get; set; }
        
        /// <summary>
        /// Overrides the base command name, like the other settings classes.
        /// </summary>
        [XmlIgnore]
        public override string CommandName => GenSettingsFunctions.FormatCommandName(RaldaTia.Localization.UIStrings.SelectPartsAlongAlignment);

        public SettingsAlignmentSelectionPrompts()
        {
            SetDefaults();
        }

        public override void SetDefaults()
        {
            Description = null;
        }
    }
}
