/*
 * Formats an int with zero padding chosen by a display label: "001, 002, 003... " maps to
 * "{0:000}", so 7 gives "007". Labels must match exactly, trailing space included; any other
 * label, null too, yields unpadded "7".
 */
namespace SCSettings.Extensions
{
    public static class intExtensions
    {
        public static string ToStringWithFormat(this int value, string format)
        {
            string numberFormat = GetPadding(format);

            return string.Format(numberFormat, value);
        }

        private static string GetPadding(string format)
        {
            switch (format)
            {
                case "1, 2, 3... ":
                    return "{0:0}";
                case "01, 02, 03... ":
                    return "{0:00}";
                case "001, 002, 003... ":
                    return "{0:000}";
                case "0001, 0002, 0003... ":
                    return "{0:0000}";
                case "00001, 00002, 00003... ":
                    return "{0:00000}";
                default:
                    return "{0:0}";
            }
        }
    }
}
