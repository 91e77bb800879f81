/*
 * Converts between AlignMode values and the keyword list items shown for them, with the usual
 * directions swapped: Convert reads a ListItem or keyword string and yields an AlignMode, while
 * ConvertBack builds a ListItem with keyword and icon from an AlignMode. Both directions key on
 * the same three keywords for Crown, Centerline and Invert. When the try block in Convert throws,
 * its catch block reads the value as an AlignMode and returns the keyword string instead.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using PipeNetworkTools.Graphics;
using Settings.Enums;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    internal class ConvListItemToAlignMode : IValueConverter
    {
        #region --- Converters ---

        /// <summary>
        /// Unboxes value as AlignMode, so a null or a value of another type throws; a mode outside
        /// the three returns null.
        /// </summary>
        object IValueConverter.ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            ListItem listItem = null;
            AlignMode mode = (AlignMode)value;
            if (mode == AlignMode.Crown)
            {
                listItem = new ListItem(Keywords.KeywordCrown, Icons.SlopeMode_Crown);
            }
            if (mode == AlignMode.Centerline)
            {
                listItem = new ListItem(Keywords.KeywordCenterline, Icons.SlopeMode_Center);
            }
            if (mode == AlignMode.Invert)
            {
                listItem = new ListItem(Keywords.KeywordInvert, Icons.SlopeMode_Invert);
            }
            return listItem;
        }

        /// <summary>
        /// An AlignMode input is not a ListItem, so it takes the string branch, where the as cast
        /// gives null for the keyword checks.
        /// </summary>
        object IValueConverter.Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Try if value is ListItem
                if (value.GetType() == typeof(ListItem))
                {
                    // Reached only on an exact ListItem type match, so an instance of a derived
                    // type falls to the string branch instead; GetType on a null value throws and
                    // sends control to the catch block.
                    ListItem lstItem = value as ListItem;
                    if (lstItem.Text == Keywords.KeywordCrown)
                    {
                        return AlignMode.Crown;
                    }
                    if (lstItem.Text == Keywords.KeywordCenterline)
                    {
                        return AlignMode.Centerline;
                    }
                    if (lstItem.Text == Keywords.KeywordInvert)
                    {
                        return AlignMode.Invert;
                    }
                }
                // value is string
                else
                {
                    // Compared as strings, so an equal copy of the keyword matches as well
                    // as the same string instance.
                    if ((value as string) == Keywords.KeywordCrown)
                    {
                        return AlignMode.Crown;
                    }
                    if ((value as string) == Keywords.KeywordCenterline)
                    {
                        return AlignMode.Centerline;
                    }
                    if ((value as string) == Keywords.KeywordInvert)
                    {
                        return AlignMode.Invert;
                    }
                }
            }
            catch (Exception)
            {
                // Try if value is AlignMode
                AlignMode modeEnum = (AlignMode)value;
                {
                    // Try if value is AlignMode
                    if (modeEnum == AlignMode.Crown)
                    {
                        // This branch returns keyword strings rather than AlignMode values, and
                        // the cast above it throws again for null or non-AlignMode input.
                        return Keywords.KeywordCrown;
                    }
                    if (modeEnum == AlignMode.Centerline)
                    {
                        return Keywords.KeywordCenterline;
                    }
                    if (modeEnum == AlignMode.Invert)
                    {
                        return Keywords.KeywordInvert;
                    }
                }
            }
            // Reached when no keyword or mode matched in whichever branch ran.
            return null;
        }

        #endregion
    }
}
