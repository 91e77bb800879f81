/*
 * One naming scheme: a format string that can embed the bracketed token constants, a label
 * choosing counter padding, and a starting number and increment both defaulting to 1.
 * SettingsServiceConnectionSetting holds three of these, for services, structures and pipes.
 */
using Settings;

using SCSettings.Extensions;

namespace SCSettings
{
    public class SettingsServiceConnectionNameFormat : SettingsSCBase
    {
        public const string NameFormatNext = "<[Next Counter]>";
        public const string NameFormatStartStructure = "<[Start Structure]>";
        public const string NameFormatEndStructure = "<[End Structure]>";
        public const string NameFormatMainPipe = "<[Main Pipe]>";
        public const string NameFormatSetting = "<[Setting]>";
        public const string NameFormatRuleSet = "<[Rule Set]>";
        public const string NameFormatTemplate = "<[Template]>";
        public const string NameFormatSlope = "<[Slope]>";
        public const string NameFormatElevation = "<[Elevation]>";
        public const string NameFormatNetworkName = "<[Network Name]>";
        public const string NameFormatRefSurfaceName = "<[Ref Surface Name]>";
        public const string NameFormatRefAlignmentName = "<[Ref Alignment Name]>";
        public const string NameFormatPartSizeName = "<[Part Size Name]>";
        public const string NameFormatUpstreamStructureName = "<[Upsteam Structure Name]>";
        public const string NameFormatDownstreamStructureName = "<[Downstream Structure Name]>";

        public string NameFormat { get; set; }

        public string NumberFormat { get; set; }

        public int StartingNumber { get; set; }

        public int Increment { get; set; }

        public SettingsServiceConnectionNameFormat() => SetDefaults();

        public override void SetDefaults()
        {
            // The default format text comes from the UIStringsAlias member, not from the token
            // constants.
            NameFormat = ObroTia.Alias.UIStringsAlias.ServiceConnectionNameFormat;
            // Must equal a label in intExtensions.GetPadding, trailing space included; this one
            // gives unpadded numbers.
            NumberFormat = "1, 2, 3... ";
            StartingNumber = 1;
            Increment = 1;
        }
    }
}
