/*
 * Two WPF value converters translate the AlignMode enum for binding: one to a keyword string, the
 * other to a ListItem that pairs that keyword with a slope-mode icon. Each Convert runs a chain of
 * separate if checks against five handled modes and returns a fallback for anything else. Each
 * ConvertBack reverses the keyword mapping. When its input is not a recognized keyword, it reads
 * the input as an AlignMode and hands back the keyword string instead, so one converter can answer
 * in either direction.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using RaldaTia.Localization;
using PipeNetworkTools.Graphics;
using PipeNetworkTools.Settings.Enums;
using PipeNetworkTools.UI.Helpers;
using MELMEVEX_AppCoreResources.Core;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    /// <summary>
    /// Maps AlignMode to one of five Keywords strings and back, so the displayed text is whatever
    /// those Keywords members return.
    /// </summary>
    class ConvAlignModeToString : IValueConverter
    {
        #region IValueConverter interface methods

        /// <summary>
        /// Unboxes value straight to AlignMode, so a null value throws NullReferenceException
        /// instead of reaching the empty fallback.
        /// </summary>
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Stays empty for any AlignMode outside the five checked below, so an unhandled mode
            // shows as blank text.
            string result = "";

            AlignMode c = (AlignMode)value;
            #region IF statements
            if (c == AlignMode.Top)
            {
                result = Keywords.KeywordTop;
            }

            if (c == AlignMode.Crown)
            {
                result = Keywords.KeywordCrown;
            }
            if (c == AlignMode.Centerline)
            {
                result = Keywords.KeywordCenterline;
            }
            if (c == AlignMode.Invert)
            {
                result = Keywords.KeywordInvert;
            }
            if (c == AlignMode.Bottom)
            {
                result = Keywords.KeywordBottom;
            }
            #endregion
            return result;
        }


        /// <summary>
        /// Equals here is the static object.Equals, so a string input matches a keyword only on
        /// exactly equal text, and the first keyword that matches decides the returned member.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (Equals(value, Keywords.KeywordTop))
            {
                return AlignMode.Top;
            }

            if (Equals(value, Keywords.KeywordCrown))
            {
                return AlignMode.Crown;
            }
            if (Equals(value, Keywords.KeywordCenterline))
            {
                return AlignMode.Centerline;
            }
            if (Equals(value, Keywords.KeywordInvert))
            {
                return AlignMode.Invert;
            }
            if (Equals(value, Keywords.KeywordBottom))
            {
                return AlignMode.Bottom;
            }

            // Reached only when value matched no keyword. Value is then cast to AlignMode and its
            // keyword string is returned, so an AlignMode passed in comes back as text. A string
            // that matched nothing fails this cast and throws InvalidCastException.
            if (((AlignMode)value) == AlignMode.Top)
            {
                return Keywords.KeywordTop;
            }

            if (((AlignMode)value) == AlignMode.Crown)
            {
                return Keywords.KeywordCrown;
            }
            if (((AlignMode)value) == AlignMode.Centerline)
            {
                return Keywords.KeywordCenterline;
            }
            if (((AlignMode)value) == AlignMode.Invert)
            {
                return Keywords.KeywordInvert;
            }
            if (((AlignMode)value) == AlignMode.Bottom)
            {
                return Keywords.KeywordBottom;
            }
            // Reached for an AlignMode outside the five handled members.
            return null;

        }
        #endregion IValueConverter interface

    }

    /// <summary>
    /// Maps AlignMode to a ListItem carrying the keyword text and an icon; for example, Crown gives
    /// Keywords.KeywordCrown with Icons.SlopeMode_Crown. ConvertBack recognizes an item by its
    /// Text.
    /// </summary>
    class ConvAlignModeToListItem : IValueConverter
    {
        #region IValueConverter interface methods

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Stays null for an unhandled AlignMode, so the binding receives no item.
            ListItem result = null;

            AlignMode c = (AlignMode)value;
            #region IF statements
            if (c == AlignMode.Top)
            {
                // A new ListItem is built on every call, which is why ConvertBack matches items by
                // Text and not by reference.
                result = new ListItem(Keywords.KeywordTop, Icons.SlopeMode_CrownWall, "");
            }

            if (c == AlignMode.Crown)
            {
                result = new ListItem(Keywords.KeywordCrown, Icons.SlopeMode_Crown, "");
            }
            if (c == AlignMode.Centerline)
            {
                result = new ListItem(Keywords.KeywordCenterline, Icons.SlopeMode_Center, "");
            }
            if (c == AlignMode.Invert)
            {
                result = new ListItem(Keywords.KeywordInvert, Icons.SlopeMode_Invert, "");
            }
            if (c == AlignMode.Bottom)
            {
                result = new ListItem(Keywords.KeywordBottom, Icons.SlopeMode_InvertWall, "");
            }
            #endregion
            return result;
        }


        /// <summary>
        /// Accepts either a ListItem or a bare keyword string; input whose text matches nothing
        /// falls through to null.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // This is an exact type comparison, so an instance of a class derived from
                // ListItem takes the else branch and is compared to the keyword strings as a whole
                // object.
                if (value.GetType() == typeof(ListItem))
                {
                    var vl = value as ListItem;
                    if (vl.Text == Keywords.KeywordTop)
                    {
                        return AlignMode.Top;
                    }

                    if (vl.Text == Keywords.KeywordCrown)
                    {
                        return AlignMode.Crown;
                    }
                    if (vl.Text == Keywords.KeywordCenterline)
                    {
                        return AlignMode.Centerline;
                    }
                    if (vl.Text == Keywords.KeywordInvert)
                    {
                        return AlignMode.Invert;
                    }
                    if (vl.Text == Keywords.KeywordBottom)
                    {
                        return AlignMode.Bottom;
                    }
                }
                else
                {

                    // Covers bindings that pass a plain keyword string instead of a ListItem.
                    if (Equals(value, Keywords.KeywordTop))
                    {
                        return AlignMode.Top;
                    }

                    if (Equals(value, Keywords.KeywordCrown))
                    {
                        return AlignMode.Crown;
                    }
                    if (Equals(value, Keywords.KeywordCenterline))
                    {
                        return AlignMode.Centerline;
                    }
                    if (Equals(value, Keywords.KeywordInvert))
                    {
                        return AlignMode.Invert;
                    }
                    if (Equals(value, Keywords.KeywordBottom))
                    {
                        return AlignMode.Bottom;
                    }
                }
            }
            catch (Exception)
            {
                // The catch branch treats value as an AlignMode and returns its keyword string; if
                // this cast also fails, the exception propagates out of ConvertBack.
                var vl = (AlignMode)value;
                if (vl == AlignMode.Top)
                {
                    return Keywords.KeywordTop;
                }

                if (vl == AlignMode.Crown)
                {
                    return Keywords.KeywordCrown;
                }
                if (vl == AlignMode.Centerline)
                {
                    return Keywords.KeywordCenterline;
                }
                if (vl == AlignMode.Invert)
                {
                    return Keywords.KeywordInvert;
                }
                if (vl == AlignMode.Bottom)
                {
                    return Keywords.KeywordBottom;
                }

            }
            
            // Reached for a ListItem or string with unmatched text, or for an unhandled AlignMode
            // in the catch branch.
            return null;

        }
        #endregion IValueConverter interface

    }
}
