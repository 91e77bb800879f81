// Stand-in for the CAD host's civil extension (Autodesk.Civil.*): the enums with the values the plug-in uses.
// Several names stand for one value where the plug-in names a value in more than one way.
namespace Autodesk.Civil
{
    public enum DimensionAnchorType { Fixed, AnchorTopOfPipe, AnchorBottomOfPipe, AnchorFixedElevation, AnchorAbovePipeCenter, AnchorBelowPipeCenter, Top, Bottom, Above, Below }
    public enum DimensionAnchorOptionType { StructureTopElevation, StructureSumpElevation, FixedElevation, AboveASurface, BelowASurface, HydraulicGradeline }
    public enum StructureProfileLabelPlacementType { Above, LevelWithByPlotHeight, Below, Top, Middle, Bottom }
    public enum RoundingType { ToNearest }
    public enum LinearUnitType { Meter, Foot }
    public enum SignType { NegativeSign }
    /// <summary>
    /// The host's FeatureLinePointType also has AllPoints; this stub has only these two, so
    /// GetPoints here returns either the elevation points or the PI points, never both at once.
    /// </summary>
    public enum FeatureLinePointType { ElevationPoint, PIPoint }
    public enum SurfaceExtractionSettingsType { Plan }
}

namespace Autodesk.Civil.DatabaseServices
{
    public enum PartType
    {
        Pipe, PartPipe = Pipe, StructNull, Null = StructNull, StructJunction, Structure = StructJunction,
        StructInletOutlet, InletOutlet = StructInletOutlet, Generic, PartCatchBasin, PartStation,
        EndWall, Riser, JunctionStructureWithoutFrame, dWye, PartChamber = StructJunction, JunctionStructureWithFrame = StructJunction
    }
    public enum SweptShapeType { Circular, Round = Circular, Pipe = Circular, Elliptical, Egg, Eggshaped = Egg, Rectangular, Box, GothicArch, Arch }
    public enum BoundingShapeType { Undefined, Cylinder, Round = Cylinder, Box, Rectangular = Box, Sphere }
    public enum DomainType { Pipe, Structure, StructureBased = Structure }
    public enum ConnectorPositionType { Start, End }
    public enum FlowDirectionType { StartToEnd, EndToStart }
    public enum StructureControlSumpType { SumpDepth, Depth = SumpDepth, SumpElevation }
    public enum PartContextType { FlowAnalysisManning, FlowAnalysisHazenWilliams, FlowAnalysisDarcyWeisbach }
    public enum PipeSubEntityType { Straight, Curved }

    /// The plug-in also names a pipe's segment kind through these two names.
    public static class SubEntityType
    {
        public const PipeSubEntityType Line = PipeSubEntityType.Straight;
        public const PipeSubEntityType Arc = PipeSubEntityType.Curved;
    }

    public static class stylePartSubEntityType
    {
        public const PipeSubEntityType Information = PipeSubEntityType.Straight;
        public const PipeSubEntityType Raw = PipeSubEntityType.Curved;
    }
}

namespace Autodesk.Civil.Settings
{
    public enum DrawingUnitType { Feet = 1, Meters = 2, Metric = Meters }
    public enum SettingsObjectLayerType { FeatureLine, CreatedProfile }
}
