/*
 * Translates between AlignMode values and the entries of a selection list, pairing each of five
 * modes with a localized keyword and an icon. Convert builds a new ListItem on every call.
 * ConvertBack maps the selected ListItem, or a bare keyword string, back to a mode by comparing
 * keyword text, so each keyword must be distinct for a round trip to give back the same mode.
 */
using System;
using System.Windows.Data;

using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Modules;
using Settings;
using Settings.Enums;
using PipeNetworkTools.Graphics;

using RaldaTia.Localization;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    class ConvAlignModeToListItem : System.Windows.Data.IValueConverter
    {

        /// <summary>
        /// Unboxing throws when value is null or is not an AlignMode. A mode other than the five
        /// tested here leaves retval null, so the list gets no item for it.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ListItem retval = null;

            AlignMode temp = (AlignMode)value;

            if (temp == AlignMode.Top)
            {
                // Top and Bottom use the wall icons while Crown and Invert use their own, so each
                // of the five items gets a different icon.
                retval = new ListItem(Keywords.KeywordTop, Icons.SlopeMode_CrownWall, "");
            }
            if (temp == AlignMode.Crown)
            {
                retval = new ListItem(Keywords.KeywordCrown, Icons.SlopeMode_Crown, "");
            }
            if (temp == AlignMode.Centerline)
            {
                retval = new ListItem(Keywords.KeywordCenterline, Icons.SlopeMode_Center, "");
            }
            if (temp == AlignMode.Invert)
            {
                retval = new ListItem(Keywords.KeywordInvert, Icons.SlopeMode_Invert, "");
            }
            if (temp == AlignMode.Bottom)
            {
                retval = new ListItem(Keywords.KeywordBottom, Icons.SlopeMode_InvertWall, "");
            }

            return retval;
        }
        /// <summary>
        /// Matching uses only the item's Text, so the icon and the third field play no part. Input
        /// that matches no keyword falls through to the final null.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // The exact type test sends instances of classes derived from ListItem to the
                // string branch instead of this one.
                if (value != null && value.GetType() == typeof(ListItem))
                {
                    ListItem temp = value as ListItem;
                    if (temp.Text == Keywords.KeywordTop)
                    {
                        return AlignMode.Top;
                    }
                    if (temp.Text == Keywords.KeywordCrown)
                    {
                        return AlignMode.Crown;
                    }
                    if (temp.Text == Keywords.KeywordCenterline)
                    {
                        return AlignMode.Centerline;
                    }
                    if (temp.Text == Keywords.KeywordInvert)
                    {
                        return AlignMode.Invert;
                    }
                    if (temp.Text == Keywords.KeywordBottom)
                    {
                        return AlignMode.Bottom;
                    }
                }
                else
                {
                    // This compares by value, so a string matches when its text equals the keyword.
                    if (object.Equals(value, Keywords.KeywordTop))
                    {
                        return AlignMode.Top;
                    }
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
                }
            }
            catch (Exception)
            {
                // If the try throws, value is cast to AlignMode and the matching keyword string is
                // returned rather than a mode. The cast itself throws when value is null or of
                // another type.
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
            }

            return null;
        }

    }
}
