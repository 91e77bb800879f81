/*
 * Converts Civil 3D DimensionAnchorType values to localized text for display and back again. Both
 * directions use the same five ListStrings entries, so each entry must be distinct.
 */
using System;
using System.Windows.Data;

using RaldaTia.Localization;

using Autodesk.Civil;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    class ConvAnchorTypeToString : System.Windows.Data.IValueConverter
    {

        /// <summary>
        /// Unboxing throws on null or on any value that is not a DimensionAnchorType. An anchor
        /// type outside the five shown yields an empty string rather than null.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string retval = "";

            DimensionAnchorType temp = (DimensionAnchorType)value;

            if (temp == DimensionAnchorType.Top)
            {
                retval = ListStrings.GraphViewTop;
            }
            if (temp == DimensionAnchorType.Bottom)
            {
                retval = ListStrings.GraphViewBottom;
            }
            if (temp == DimensionAnchorType.Fixed)
            {
                retval = ListStrings.GraphViewFixed;
            }
            if (temp == DimensionAnchorType.Above)
            {
                retval = ListStrings.GraphViewAbove;
            }
            if (temp == DimensionAnchorType.Below)
            {
                retval = ListStrings.GraphViewBelow;
            }

            return retval;
        }
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The as cast turns non-string input into null, which matches none of the entries
            // while they hold text. Any value left unmatched returns null.
            if (value as string == ListStrings.GraphViewTop)
            {
                return DimensionAnchorType.Top;
            }
            if (value as string == ListStrings.GraphViewBottom)
            {
                return DimensionAnchorType.Bottom;
            }
            if (value as string == ListStrings.GraphViewFixed)
            {
                return DimensionAnchorType.Fixed;
            }
            if (value as string == ListStrings.GraphViewAbove)
            {
                return DimensionAnchorType.Above;
            }
            if (value as string == ListStrings.GraphViewBelow)
            {
                return DimensionAnchorType.Below;
            }

            return null;
        }

    }
}
