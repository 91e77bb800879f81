/*
 * Converts measurement units to and from keyword list items. Convert turns a MeasUnitType of inch
 * or mm into a ListItem with the matching unit keyword and two empty strings. ConvertBack maps a
 * keyword string, such a ListItem or a MeasUnitType back to the unit. It tries these in order:
 * plain string equality first, then ListItem text, then a boxed MeasUnitType, with a catch block
 * that reads the value as a MeasUnitType if the try block throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using static PipeNetworkTools.PipeStandardData;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    internal class ConvUnitToString : IValueConverter
    {
        #region --- Converters ---

        object IValueConverter.Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            ListItem lstItem = null;
            // Unboxing throws for null or another type; a unit other than inch or mm returns null.
            MeasUnitType unit = (MeasUnitType)value;
            if (unit == MeasUnitType.inch)
            {
                lstItem = new ListItem(Keywords.KeywordUnitInches, "", "");
            }
            if (unit == MeasUnitType.mm)
            {
                lstItem = new ListItem(Keywords.KeywordUnitMillimeter, "", "");
            }
            return lstItem;
        }

        object IValueConverter.ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Try if value is string
            if (value as string == Keywords.KeywordUnitInches)
            {
                // These string-equality checks run before the try block, so equal keyword text is
                // matched here whichever string instance carries it.
                return MeasUnitType.inch;
            }
            if (value as string == Keywords.KeywordUnitMillimeter)
            {
                return MeasUnitType.mm;
            }
            try
            {
                // Try if value is ListItem
                if (value is ListItem)
                {
                    ListItem lstItem = value as ListItem;
                    if (lstItem.Text == Keywords.KeywordUnitInches)
                    {
                        return MeasUnitType.inch;
                    }
                    if (lstItem.Text == Keywords.KeywordUnitMillimeter)
                    {
                        return MeasUnitType.mm;
                    }
                }
                // value is string or MeasUnitType
                else
                {
                    // Here value is typed object, so == compares references and matches only the
                    // very keyword instance; strings with equal text were already returned by the
                    // checks at the top.
                    if (value == Keywords.KeywordUnitInches)
                    {
                        return MeasUnitType.inch;
                    }
                    if (value == Keywords.KeywordUnitMillimeter)
                    {
                        return MeasUnitType.mm;
                    }
                    // The is test guards the unbox, so a value of another type skips these checks
                    // and falls through to null without throwing.
                    if (value is MeasUnitType && (MeasUnitType)value == MeasUnitType.inch)
                    {
                        return MeasUnitType.inch;
                    }
                    if (value is MeasUnitType && (MeasUnitType)value == MeasUnitType.mm)
                    {
                        return MeasUnitType.mm;
                    }
                }
            }
            catch (Exception)
            {
                // Try if value is MeasUnitType
                MeasUnitType valEnum = (MeasUnitType)value;
                {
                    // Try if value is MeasUnitType
                    if (valEnum == MeasUnitType.inch)
                    {
                        return MeasUnitType.inch;
                    }
                    if (valEnum == MeasUnitType.mm)
                    {
                        return MeasUnitType.mm;
                    }
                }
            }
            return null;
        }

        #endregion
    }
}
