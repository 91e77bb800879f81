/*
 * Maps SlopeMode Decimal and Percentage to their keyword strings and back; ConvertBack also
 * accepts a SlopeMode and returns its keyword string.
 */
using System.Globalization;
using System.Windows.Data;
using Settings.Enums;
using RaldaTia.Localization;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    public class ConvSlopeModeToString : IValueConverter
    {
        #region --- Converters ---

        object IValueConverter.Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Other SlopeMode values give an empty string; a null or non-SlopeMode value throws on
            // the unbox.
            string returnValue = "";
            SlopeMode val = (SlopeMode)value;
            if (val == SlopeMode.Decimal)
            {
                returnValue = Keywords.KeywordDecimal;
            }
            if (val == SlopeMode.Percentage)
            {
                returnValue = Keywords.KeywordPercentage;
            }
            return returnValue;
        }

        object IValueConverter.ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Value comparison: any string equal to the keyword text matches.
            if (Equals(value, Keywords.KeywordDecimal))
            {
                return SlopeMode.Decimal;
            }
            if (Equals(value, Keywords.KeywordPercentage))
            {
                return SlopeMode.Percentage;
            }
            {
                // Reached for any value that is neither keyword: a SlopeMode is unboxed and turned
                // into its keyword text, while a non-matching string or null throws here.
                SlopeMode slopeMode = (SlopeMode)value;
                if (slopeMode == SlopeMode.Decimal)
                {
                    return Keywords.KeywordDecimal;
                }
                if (slopeMode == SlopeMode.Percentage)
                {
                    return Keywords.KeywordPercentage;
                }
            }
            // A SlopeMode other than Decimal or Percentage ends here with null.
            return null;
        }

        #endregion
    }
}
