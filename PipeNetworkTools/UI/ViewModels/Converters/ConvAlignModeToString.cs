/*
 * Converts an AlignMode to its localized keyword for display and, on the way back, keyword text to
 * an AlignMode. Convert checks the value against each of the five cases in turn. ConvertBack first
 * matches the text by value equality; when nothing matches, it treats the input as an AlignMode
 * and returns that mode's keyword, so the type it returns depends on the input.
 */
using System;
using System.Windows.Data;

using Settings;
using Settings.Enums;

using RaldaTia.Localization;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    /// <summary>
    /// Two-way mapping between AlignMode and its localized keyword.
    /// </summary>
    class ConvAlignModeToString : System.Windows.Data.IValueConverter
    {

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Values outside the five cases give an empty string.
            string retval = "";

            // A value that is not an AlignMode, null included, makes this unboxing cast throw, so
            // the binding source must supply the enum itself.
            AlignMode temp = (AlignMode)value;

            // These are separate ifs rather than else-ifs; the cases are distinct, so at most one
            // of them assigns.
            if (temp == AlignMode.Top)
            {
                retval = Keywords.KeywordTop;
            }
            if (temp == AlignMode.Crown)
            {
                retval = Keywords.KeywordCrown;
            }
            if (temp == AlignMode.Centerline)
            {
                retval = Keywords.KeywordCenterline;
            }
            if (temp == AlignMode.Invert)
            {
                retval = Keywords.KeywordInvert;
            }
            if (temp == AlignMode.Bottom)
            {
                retval = Keywords.KeywordBottom;
            }

            return retval;
        }
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Value comparison on the text; unmatched input falls through to the cast below,
            // which throws unless it is already an AlignMode.
            if (object.Equals(value, Keywords.KeywordTop))
            {
                return AlignMode.Top;
            }
            // Example: a string whose text equals Keywords.KeywordCrown fails the first check,
            // passes this one, and gives AlignMode.Crown.
            if (object.Equals(value, Keywords.KeywordCrown))
            {
                return AlignMode.Crown;
            }
            if (object.Equals(value, Keywords.KeywordCenterline))
            {
                return AlignMode.Centerline;
            }
            if (object.Equals(value, Keywords.KeywordInvert))
            {
                return AlignMode.Invert;
            }
            if (object.Equals(value, Keywords.KeywordBottom))
            {
                return AlignMode.Bottom;
            }


            // When an AlignMode is passed in, its keyword is returned.
            AlignMode temp = (AlignMode)value;
            if (temp == AlignMode.Top)
            {
                return Keywords.KeywordTop;
            }
            if (temp == AlignMode.Crown)
            {
                return Keywords.KeywordCrown;
            }
            if (temp == AlignMode.Centerline)
            {
                return Keywords.KeywordCenterline;
            }
            if (temp == AlignMode.Invert)
            {
                return Keywords.KeywordInvert;
            }
            if (temp == AlignMode.Bottom)
            {
                return Keywords.KeywordBottom;
            }

            // Reached only by an AlignMode outside the five cases, since other unmatched input has
            // already thrown at the cast.
            return null;
        }

    }
}
