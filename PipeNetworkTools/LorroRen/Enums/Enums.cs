using System;
using System.Linq;

namespace LorroRen.Enums
{
    /// <summary>
    /// The Object DisplayView type enumeration
    /// </summary>
    public enum ObjectDisplayView
    {
        /// <summary>
        /// The plan object display view
        /// </summary>
        Plan,

        /// <summary>
        /// The model object display view
        /// </summary>
        Model,

        /// <summary>
        /// The profile object display view
        /// </summary>
        Profile,

        /// <summary>
        /// The section object display view
        /// </summary>
        Section,
    }

    /// <summary>
    /// The reference type enumeration
    /// </summary>
    public enum ReferenceType
    {
        /// <summary>
        /// The none reference type. The object exists in the local drawing, and doesn't appear to be derived from anywhere else
        /// </summary>
        None,

        /// <summary>
        /// The external reference type. The object exists in an XRef
        /// </summary>
        ExternalReference,

        /// <summary>
        /// The data reference type, the object is derived from a DataShortcut
        /// </summary>
        DataReference,
    }

    /// <summary>
    /// The pipe network type enumeration
    /// </summary>
    public enum NetworkType
    {
        /// <summary>
        /// The gravity pipe network type
        /// </summary>
        Gravity = 0,

        /// <summary>
        /// The pressure pipe network type
        /// </summary>
        Pressure = 1,
    }

    /// <summary>
    /// The polyline type enumeration
    /// </summary>
    public enum PolylineType
    {
        /// <summary>
        /// The lightweight polyline type
        /// </summary>
        Polyline = 0,

        /// <summary>
        /// The 2d polyline type
        /// </summary>
        Polyline2d = 1,

        /// <summary>
        /// The 3d polyline type
        /// </summary>
        Polyline3d = 2,
    }

    /// <summary>
    /// The surface analysis type enumeration
    /// </summary>
    public enum SurfaceAnalysisType
    {
        /// <summary>
        /// The contour analysis data
        /// </summary>
        ContourData = 0,

        /// <summary>
        /// The direction analysis data
        /// </summary>
        DirectionData = 1,

        /// <summary>
        /// The elevation analysis data
        /// </summary>
        ElevationData = 2,

        /// <summary>
        /// The slope arrow analysis data
        /// </summary>
        SlopeArrowData = 3,

        /// <summary>
        /// The slope analysis data
        /// </summary>
        SlopeData = 4,

        /// <summary>
        /// The user defined contour analysis data
        /// </summary>
        UserDefinedContourData = 5,

        /// <summary>
        /// The watershed analysis data
        /// </summary>
        WatershedData = 6,
    }

    /// <summary>
    /// The surface boundary type enumeration
    /// </summary>
    public enum SurfaceBoundaryType
    {
        /// <summary>
        /// The show boundary type
        /// </summary>
        Show = 1,

        /// <summary>
        /// The hide boundary type
        /// </summary>
        Hide = 2,

        /// <summary>
        /// The outer boundary type
        /// </summary>
        Outer = 4,

        /// <summary>
        /// The data clip boundary type
        /// </summary>
        DataClip = 8,
    }

    /// <summary>
    /// The surface selection type enumeration
    /// </summary>
    public enum SurfaceSelectionType
    {
        /// <summary>
        /// All surfaces
        /// </summary>
        AllSurfaces = 0,

        /// <summary>
        /// Only TIN surfaces
        /// </summary>
        TinOnly = 1,

        /// <summary>
        /// Only grid surfaces
        /// </summary>
        GridOnly = 2,

        /// <summary>
        /// Only TIN volume surfaces
        /// </summary>
        TinVolumeOnly = 3,

        /// <summary>
        /// Only grid volume surfaces
        /// </summary>
        GridVolumeOnly = 4,

        /// <summary>
        /// TIN and grid surfaces
        /// </summary>
        TinAndGrid = 5,

        /// <summary>
        /// TIN and grid volume surfaces
        /// </summary>
        TinAndGridVolume = 6,
    }

    /// <summary>
    /// The surface type enumeration
    /// </summary>
    public enum SurfaceType
    {
        /// <summary>
        /// The TIN surface type
        /// </summary>
        TinSurface = 0,

        /// <summary>
        /// The grid surface type
        /// </summary>
        GridSurface = 1,

        /// <summary>
        /// The TIN volume surface type
        /// </summary>
        TinVolumeSurface = 2,

        /// <summary>
        /// The grid volume surface type
        /// </summary>
        GridVolumeSurface = 3,
    }

    /// <summary>
    /// The Unit Type to specify label input/output
    /// </summary>
    public enum UnitType
    {
        /// <summary>
        /// The foot unit
        /// </summary>
        foot = 0,

        /// <summary>
        /// The meter unit
        /// </summary>
        meter = 1,

        /// <summary>
        /// The mile unit
        /// </summary>
        mile = 2,

        /// <summary>
        /// The kilometer unit
        /// </summary>
        kilometer = 3,

        /// <summary>
        /// The inch unit
        /// </summary>
        inch = 4,

        /// <summary>
        /// The yard unit
        /// </summary>
        yard = 5,

        /// <summary>
        /// The centimeter unit
        /// </summary>
        centimeter = 6,

        /// <summary>
        /// The decimeter unit
        /// </summary>
        decimeter = 7,
    }

    /// <summary>
    /// The Style Type enumeration
    /// </summary>
    public enum StyleType
    {
        /// <summary>
        /// The label style type
        /// </summary>
        Labels = 0,

        /// <summary>
        /// The text style type
        /// </summary>
        TextStyle = 1,

        /// <summary>
        /// The m leader style type
        /// </summary>
        MLeaderStyle = 2,

        /// <summary>
        /// The table style type
        /// </summary>
        TableStyle = 3,

        /// <summary>
        /// The dimension style type
        /// </summary>
        DimensionStyle = 4,

        /// <summary>
        /// The comment style type
        /// </summary>
        Comments = 5,

        /// <summary>
        /// The surface statistic label style type
        /// </summary>
        SurfaceStatisticLabelStyle = 10
    }

    /// <summary>
    /// The Type of Pipe-Surface reference between a pipe and a surface
    /// </summary>
    public enum LabelType
    {
        /// <summary>
        /// The surface contour major/minor references
        /// </summary>
        SurfaceContourGroup = 0,

        /// <summary>
        /// The surface contour user defined references
        /// </summary>
        SurfaceContour,

        /// <summary>
        /// The surface spot label references
        /// </summary>
        SurfaceSpot,

        /// <summary>
        /// The surface slope one point label references
        /// </summary>
        SurfaceSlopeOnePoint,

        /// <summary>
        /// The surface slope two point label references
        /// </summary>
        SurfaceSlopeTwoPoint,

        /// <summary>
        /// The pipe crossing label references
        /// </summary>
        PipeCrossing
    }

    /// <summary>
    /// The Pipe-Surface label style base type enumeration
    /// </summary>
    public enum LabelStylePropertyBaseType
    {
        /// <summary>
        /// The distance type
        /// </summary>
        Distance,

        /// <summary>
        /// The elevation type
        /// </summary>
        Elevation,

        /// <summary>
        /// The grade type
        /// </summary>
        Grade,

        /// <summary>
        /// The slope type
        /// </summary>
        Slope,

        /// <summary>
        /// The grade slope type
        /// </summary>
        GradeSlope,

        /// <summary>
        /// The string type
        /// </summary>
        String,

        /// <summary>
        /// The station type
        /// </summary>
        Station,

        /// <summary>
        /// The northing/easting type
        /// </summary>
        LatLong,

        /// <summary>
        /// The coordinate type
        /// </summary>
        Coordinate,

        /// <summary>
        /// The long type
        /// </summary>
        Unitless,

        /// <summary>
        /// The angle type
        /// </summary>
        Angle,

        /// <summary>
        /// The area type
        /// </summary>
        Area,

        /// <summary>
        /// The azimuth type
        /// </summary>
        Azimuth,

        /// <summary>
        /// The dimension type
        /// </summary>
        Dimension,

        /// <summary>
        /// The direction type
        /// </summary>
        Direction,

        /// <summary>
        /// The double type
        /// </summary>
        Double,

        /// <summary>
        /// The volume type
        /// </summary>
        Volume
    }

    /// <summary>
    /// The Land Desktop label style property names
    /// </summary>
    public enum LabelStylePropertyType
    {
        /// <summary>
        /// The expression
        /// </summary>
        Expression = -1,

        // Pipe
        /// <summary>
        /// The higher pipe inner pipe diameter
        /// </summary>
        HigherPipeInnerPipeDiameter = 0,

        /// <summary>
        /// The higher pipe inner pipe width
        /// </summary>
        HigherPipeInnerPipeWidth,

        /// <summary>
        /// The higher pipe inner pipe height
        /// </summary>
        HigherPipeInnerPipeHeight,

        /// <summary>
        /// The higher pipe outer pipe diameter
        /// </summary>
        HigherPipeOuterPipeDiameter,

        /// <summary>
        /// The higher pipe outer pipe width
        /// </summary>
        HigherPipeOuterPipeWidth,

        /// <summary>
        /// The higher pipe outer pipe height
        /// </summary>
        HigherPipeOuterPipeHeight,

        /// <summary>
        /// The higher pipe part size name
        /// </summary>
        HigherPipePartSizeName,

        /// <summary>
        /// The higher pipe pipe description
        /// </summary>
        HigherPipePipeDescription,

        /// <summary>
        /// The higher pipe pipe material
        /// </summary>
        HigherPipePipeMaterial,

        /// <summary>
        /// The higher pipe pipe invert
        /// </summary>
        HigherPipePipeInvert,

        /// <summary>
        /// The higher pipe pipe bottom
        /// </summary>
        HigherPipePipeBottom,

        /// <summary>
        /// The higher pipe pipe centerline
        /// </summary>
        HigherPipePipeCenterline,

        /// <summary>
        /// The higher pipe pipe crown
        /// </summary>
        HigherPipePipeCrown,

        /// <summary>
        /// The higher pipe pipe top
        /// </summary>
        HigherPipePipeTop,
        
        /// <summary>
        /// The lower pipe inner pipe diameter
        /// </summary>
        LowerPipeInnerPipeDiameter,

        /// <summary>
        /// The lower pipe inner pipe width
        /// </summary>
        LowerPipeInnerPipeWidth,

        /// <summary>
        /// The lower pipe inner pipe height
        /// </summary>
        LowerPipeInnerPipeHeight,

        /// <summary>
        /// The lower pipe outer pipe diameter
        /// </summary>
        LowerPipeOuterPipeDiameter,

        /// <summary>
        /// The lower pipe outer pipe width
        /// </summary>
        LowerPipeOuterPipeWidth,

        /// <summary>
        /// The lower pipe outer pipe height
        /// </summary>
        LowerPipeOuterPipeHeight,

        /// <summary>
        /// The lower pipe part size name
        /// </summary>
        LowerPipePartSizeName,

        /// <summary>
        /// The lower pipe pipe description
        /// </summary>
        LowerPipePipeDescription,

        /// <summary>
        /// The lower pipe pipe material
        /// </summary>
        LowerPipePipeMaterial,

        /// <summary>
        /// The lower pipe pipe invert
        /// </summary>
        LowerPipePipeInvert,

        /// <summary>
        /// The lower pipe pipe bottom
        /// </summary>
        LowerPipePipeBottom,

        /// <summary>
        /// The lower pipe pipe centerline
        /// </summary>
        LowerPipePipeCenterline,

        /// <summary>
        /// The lower pipe pipe crown
        /// </summary>
        LowerPipePipeCrown,

        /// <summary>
        /// The lower pipe pipe top
        /// </summary>
        LowerPipePipeTop,

        // Alignment
        /// <summary>
        /// The reference alignment name
        /// </summary>
        ReferenceAlignmentName,

        /// <summary>
        /// The reference alignment station
        /// </summary>
        ReferenceAlignmentStation,

        /// <summary>
        /// The reference alignment offset
        /// </summary>
        ReferenceAlignmentOffset,

        /// <summary>
        /// The reference alignment side
        /// </summary>
        ReferenceAlignmentSide,

        /// <summary>
        /// The alignment name
        /// </summary>
        AlignmentName,

        /// <summary>
        /// The alignment station
        /// </summary>
        AlignmentStation,

        /// <summary>
        /// The alignment offset
        /// </summary>
        AlignmentOffset,

        /// <summary>
        /// The alignment side
        /// </summary>
        AlignmentSide,

        // Surface
        /// <summary>
        /// The surface name
        /// </summary>
        SurfaceName,

        /// <summary>
        /// The surface elevation
        /// </summary>
        SurfaceElevation,
        
        // Pipe conflict
        /// <summary>
        /// The counter
        /// </summary>
        Counter,

        /// <summary>
        /// The separation distance
        /// </summary>
        SeparationDistance,

        /// <summary>
        /// The conflict text
        /// </summary>
        ConflictText,
        
        /// <summary>
        /// The northing
        /// </summary>
        Northing,

        /// <summary>
        /// The easting
        /// </summary>
        Easting,

        /// <summary>
        /// The latitude
        /// </summary>
        Latitude,

        /// <summary>
        /// The longitude
        /// </summary>
        Longitude,
    }

    /// <summary>
    /// The Pipe-Surface label style modifier type
    /// </summary>
    public enum LabelStyleModifierType
    {
        /// <summary>
        /// The decimal character
        /// </summary>
        DecimalCharacter, // Can be "period" (default), or "comma", or "hyphen"

        /// <summary>
        /// The station character position
        /// </summary>
        StationCharacterPosition, // Can be positions -8 (before) to 8 (after). Default is 0.

        /// <summary>
        /// The capitalization
        /// </summary>
        Capitalization, // When Boolean = True returns "NORTH" or "SOUTH". Otherwise, returns "north" or "south"

        /// <summary>
        /// The direction
        /// </summary>
        Direction, // Can be "angle", or "quadrant" (default). Enum data type used for Azimuth properties to specify format output.

        /// <summary>
        /// The Boolean property to drop zeros
        /// </summary>
        DropLeadingZeroes, // When Boolean = True returns "0+00" instead of "000+00". Valid only for profile station-based properties.

        /// <summary>
        /// The minimum width of desired returned value
        /// </summary>
        MinDisplayWidth, // For Station/LineOfSight: When <> 0, determines the minimum display width of the returned value.

        /// <summary>
        /// The Boolean property to drop decimal places
        /// </summary>
        DropDecimal, // When Boolean = True returns "101" instead of "101.00". Valid only for profile station-based properties.

        /// <summary>
        /// The Boolean to explicitly instruct how to format the station value
        /// </summary>
        FormatStation, // Valid only for profile station-based properties. Overrides AlignmentStyle.ShowSameBackAheadStationAs property.

        /// <summary>
        /// The Boolean to explicitly instruct how to format the grade value
        /// </summary>
        FormatGrade, // Valid only for profile grade-based properties. Overrides alignStyle.PVILabelFormat property.

        /// <summary>
        /// The Boolean to explicitly instruct how to format the slope value
        /// </summary>
        FormatSlope, // Valid only for profile slope-based properties. Overrides alignStyle.PVILabelFormat property.

        /// <summary>
        /// The Boolean to explicitly instruct how to format a grade and slope string value
        /// </summary>
        FormatGradeSlope, // Valid only for profile grade/slope-based properties. Overrides alignStyle.PVILabelFormat property.

        /// <summary>
        /// The Boolean to explicitly instruct how to format a northing/easting string value
        /// </summary>
        FormatLatLong, // When <> "", specifies how to format the Northing and Easting. Overrides either based on drawing settings.
                       // The first character specifies the northing/easting format (H or ':': hours:minutes, P or ' ':
                       // period.minutes, or D or '°': degrees). The remaining characters specify the decimals to
                       // precision in seconds.

        /// <summary>
        /// The digit grouping symbol
        /// </summary>
        DigitGroupingSymbol, // Can be "period" (default), or "comma", or "hyphen"

        /// <summary>
        /// The measurement type for bearing
        /// </summary>
        BearingMeasurementType, // Can be "Angle" or "Direction" (default). Enum data type used for Azimuth propteries to specify
                                // format output.
       
        /// <summary>
        /// The output format
        /// </summary>
        Output, // Change the output format.

        /// <summary>
        /// The output format for stations
        /// </summary>
        OutputStation, // When <> 0, instructs how to format the output value.

        /// <summary>
        /// The strict precision
        /// </summary>
        Precision, // When <> 0, does the following: for N/E it specifies number of decimal numbers to express seconds. No leading zeros added.
                   // For distances, elevations, and coordinates, it specifies number of numbers to either side of decimal place.
                   // Strict: Leading and trailing zeros added or removed to meet expectations. For gap, SelfIntersect and remainder, .5
                   // truncated to 0.
       
        /// <summary>
        /// The prefix
        /// </summary>
        Prefix, // When <> "", appends this string as it's returned.

        /// <summary>
        /// The rounding to some precision
        /// </summary>
        Rounding, // When <> 0, rounds the result to the specified level of precision without differentiation between 0-4 and 5-9.
                  // Permits negative entry specifying precision to the left of the decimal place. No leading zeroes are added.
        
        /// <summary>
        /// The sign
        /// </summary>
        Sign, // SkipNegative (default) or Invert the sign. Absolute value.
        
        /// <summary>
        /// The station character
        /// </summary>
        StationCharacter, // Can be "plus" (default), "d", "equals", or "hyphen".

        /// <summary>
        /// The digit grouping
        /// </summary>
        DigitGrouping, // Ex. 100,000 is by default 3 digit grouping on units scale. You can use 12 to change to a 2 digit
                       // grouping, such as the Indian style, that writes 100,000 as 1,00,000, which is based on the English
                       // Units scale.

        /// <summary>
        /// The unit scale
        /// </summary>
        Unit, // Changes the "Unit Scale" references to foot, meter, yard, centimeter, millimeter, mile, kilometer, or one of the international
        // If other than engineer's chains (feet), it converts the Unit type to Double, if it isn't already.
        
        /// <summary>
        /// The unit scale for area
        /// </summary>
         UnitArea, // Changes the "Unit Area" references to Kilometer², Centimeter², Meter², Mile², Acre, Hectare, Millimeter²,
        // Inch², Foot², or Yard².
        // If other than Foot², it converts the Unit type to Double.
        
        /// <summary>
        /// The unit scale for angle
        /// </summary>
        UnitAngle, // Changes the "Unit Angle" references to Radians, Gradians, or Degrees/Minutes/Seconds.

        /// <summary>
        /// The unit scale for volumn
        /// </summary>
        UnitVolume, // Changes the "Unit Volume" references to Kilometer³, Centimeter³, Meter³, Mile³, Hectare Meter³, Yard³, Foot³,
                    // Inch³, or Millimeter³.

        /// <summary>
        /// The property type
        /// </summary>
        FormatAngle// Toolbar Only. Changes the property type if possible. Valid types are Bearing and Angle.
    }
}
