/*
 * Converts Civil 3D DimensionAnchorType values to ListStrings display text and back through a
 * fixed table of five anchor types. Convert returns an empty string for any other anchor type, and
 * ConvertBack returns null for text outside the table.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using Autodesk.Civil;
using RaldaTia.Localization;
using PipeNetworkTools.Graphics;
using PipeNetworkTools.Settings.Enums;
using PipeNetworkTools.UI.Helpers;
using MELMEVEX_AppCoreResources.Core;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    /// <summary>
    /// The table pairs InvertLeft with GraphViewTop, InvertRight with GraphViewBottom, Fixed with
    /// GraphViewFixed, TopLeft with GraphViewAbove and BottomLeft with GraphViewBelow; ConvertBack
    /// uses the same pairs in reverse.
    /// </summary>
    class ConvAnchorTypeToString : IValueConverter
    {
        #region IValueConverter interface methods

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            string result = "";

            // A null value fails this unboxing with NullReferenceException.
            DimensionAnchorType c = (DimensionAnchorType)value;
            #region IF statements
            if (c == DimensionAnchorType.InvertLeft)
            {
                result = ListStrings.GraphViewTop;
            }

            if (c == DimensionAnchorType.InvertRight)
            {
                result = ListStrings.GraphViewBottom;
            }
            if (c == DimensionAnchorType.Fixed)
            {
                result = ListStrings.GraphViewFixed;
            }
            if (c == DimensionAnchorType.TopLeft)
            {
                result = ListStrings.GraphViewAbove;
            }
            if (c == DimensionAnchorType.BottomLeft)
            {
                result = ListStrings.GraphViewBelow;
            }
            #endregion
            return result;
        }


        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // The as cast turns a non-string value into null, so it matches none of the texts
            // unless one of them is itself null, and ConvertBack ends with null.
            if ((value as string) == ListStrings.GraphViewTop)
            {
                return DimensionAnchorType.InvertLeft;
            }

            if ((value as string) == ListStrings.GraphViewBottom)
            {
                return DimensionAnchorType.InvertRight;
            }
            if ((value as string) == ListStrings.GraphViewFixed)
            {
                return DimensionAnchorType.Fixed;
            }
            if ((value as string) == ListStrings.GraphViewAbove)
            {
                return DimensionAnchorType.TopLeft;
            }
            if ((value as string) == ListStrings.GraphViewBelow)
            {
                return DimensionAnchorType.BottomLeft;
            }

            return null;

        }
        #endregion IValueConverter interface

    }
}
