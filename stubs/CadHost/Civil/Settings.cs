// Stand-in for the CAD host's civil extension (Autodesk.Civil.Settings): the drawing and command settings the plug-in reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Civil.Settings
{
    public class SettingsRoot
    {
        readonly Database db;
        readonly Dictionary<Type, SettingsAmbient> commands = new Dictionary<Type, SettingsAmbient>();
        internal SettingsRoot(Database db) { this.db = db; }

        /// The drawing's own settings object when the drawing holds one, else the defaults.
        public SettingsDrawing DrawingSettings => db.Objects.OfType<SettingsDrawing>().FirstOrDefault(s => !s.IsErased) ?? defaults;
        SettingsDrawing defaults = new SettingsDrawing();

        public T GetSettings<T>() where T : SettingsAmbient, new()
        {
            // Each command-settings type is created once per root with its parameterless
            // constructor, so its Distance and Elevation are always in meters with fixed
            // precisions, even in a drawing set to feet; in Civil 3D command settings are kept in
            // the drawing and take the drawing's ambient values.
            if (!commands.TryGetValue(typeof(T), out var s)) commands[typeof(T)] = s = new T();
            return (T)s;
        }
    }

    /// Saved in the drawing as a SettingsDrawing element (attribute DrawingUnits = Meters or Feet).
    public class SettingsDrawing : DBObject
    {
        internal DrawingUnitType units = DrawingUnitType.Meters;
        public SettingsUnitZone UnitZoneSettings => new SettingsUnitZone(this);
        public SettingsAmbient AmbientSettings => new SettingsAmbient(units);
        public SettingsObjectLayers ObjectLayerSettings { get; } = new SettingsObjectLayers();

        internal override void SaveTo(XElement e) { base.SaveTo(e); e.SetAttributeValue("DrawingUnits", units); }
        internal override void LoadFrom(XElement e, CadHost.DrawingReader r)
        {
            base.LoadFrom(e, r);
            if (e.Attribute("DrawingUnits") != null) units = (DrawingUnitType)Enum.Parse(typeof(DrawingUnitType), (string)e.Attribute("DrawingUnits"));
        }
    }

    public class SettingsUnitZone
    {
        readonly SettingsDrawing owner;
        internal SettingsUnitZone(SettingsDrawing owner) { this.owner = owner; }
        public DrawingUnitType DrawingUnits => owner.units;
    }

    public class SettingsObjectLayers
    {
        readonly Dictionary<SettingsObjectLayerType, SettingsObjectLayer> layers = new Dictionary<SettingsObjectLayerType, SettingsObjectLayer>();
        public SettingsObjectLayer GetObjectLayerSetting(SettingsObjectLayerType settingsType)
        {
            // Here a layer name is made from the type's name as "C-" plus that name in upper case,
            // and it is kept per type; Civil 3D reads it from the drawing's object layer settings.
            if (!layers.TryGetValue(settingsType, out var l)) layers[settingsType] = l = new SettingsObjectLayer { LayerName = "C-" + settingsType.ToString().ToUpperInvariant() };
            return l;
        }
    }

    public class SettingsObjectLayer
    {
        public string LayerName { get; set; }
    }

    public class SettingsAmbient
    {
        public SettingsAmbient() : this(DrawingUnitType.Meters) { }
        internal SettingsAmbient(DrawingUnitType units)
        {
            var unit = units == DrawingUnitType.Feet ? LinearUnitType.Foot : LinearUnitType.Meter;
            Distance = new SettingsUnitNumber(unit, 2);
            Elevation = new SettingsUnitNumber(unit, units == DrawingUnitType.Feet ? 2 : 3);
        }
        public SettingsUnitNumber Distance { get; }
        public SettingsUnitNumber Elevation { get; }

        public class SettingsUnitlessNumber
        {
            internal SettingsUnitlessNumber(int precision) { Precision = new PropertyInt(precision); }
            public PropertyInt Precision { get; }
            public PropertyEnum<RoundingType> Rounding { get; } = new PropertyEnum<RoundingType>(RoundingType.ToNearest);
            public PropertyEnum<SignType> Sign { get; } = new PropertyEnum<SignType>(SignType.NegativeSign);
        }

        public class SettingsUnitNumber : SettingsUnitlessNumber
        {
            internal SettingsUnitNumber(LinearUnitType unit, int precision) : base(precision) { Unit = new PropertyEnum<LinearUnitType>(unit); }
            public PropertyEnum<LinearUnitType> Unit { get; }
        }
    }

    public class SettingsPipeNetwork : SettingsAmbient
    {
        public SettingsProfileLabelPlacement ProfileLabelPlacement { get; } = new SettingsProfileLabelPlacement();

        public class SettingsProfileLabelPlacement
        {
            public PropertyDouble DimensionAnchorElevationValueForPipes { get; } = new PropertyDouble(0);
            public PropertyEnum<DimensionAnchorType> DimensionAnchorOptionForPipes { get; } = new PropertyEnum<DimensionAnchorType>(DimensionAnchorType.AnchorTopOfPipe);
            public PropertyDouble DimensionAnchorPlotHeightValueForPipes { get; } = new PropertyDouble(0.5);
            public PropertyDouble DimensionAnchorElevationValueForStructures { get; } = new PropertyDouble(0);
            public PropertyEnum<DimensionAnchorType> DimensionAnchorOptionForStructures { get; } = new PropertyEnum<DimensionAnchorType>(DimensionAnchorType.Above);
            public PropertyDouble DimensionAnchorPlotHeightValueForStructures { get; } = new PropertyDouble(0.5);
            public PropertyEnum<StructureProfileLabelPlacementType> StructureLabelPlacement { get; } = new PropertyEnum<StructureProfileLabelPlacementType>(StructureProfileLabelPlacementType.Above);
        }
    }

    public class SettingsCmdAddNetworkPartProfLabel : SettingsPipeNetwork { }

    public class SettingsGrading : SettingsAmbient
    {
        public SettingsStyles Styles { get; } = new SettingsStyles();

        public class SettingsStyles
        {
            public PropertyString FeatureLineStyle { get; } = new PropertyString("Standard");
        }
    }

    public class SettingsCmdCreateFeatureLines : SettingsGrading { }
}
