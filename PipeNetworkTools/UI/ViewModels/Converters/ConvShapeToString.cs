/*
 * Converts pipe cross-section shapes to and from keyword list items for WPF bindings. Convert
 * turns a PipeCrossShape into a ListItem carrying the circular, rectangular or ellipse keyword and
 * two empty strings. ConvertBack accepts such a ListItem or a bare keyword string and returns the
 * matching PipeCrossShape. If the try block throws, the catch block reads the value as a
 * PipeCrossShape and returns it unchanged for the three known shapes.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using static PipeNetworkTools.PipeStandardData;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    internal class ConvShapeToString : IValueConverter
    {
        #region --- Converters ---

        object IValueConverter.Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            ListItem lstItem = null;
            // Unboxing throws for null or non-PipeCrossShape input; a shape outside the three
            // returns null.
            PipeCrossShape val = (PipeCrossShape)value;
            if (val == PipeCrossShape.Circle)
            {
                lstItem = new ListItem(Keywords.KeywordShapeCircular, "", "");
            }
            if (val == PipeCrossShape.Rectangle)
            {
                lstItem = new ListItem(Keywords.KeywordShapeRectangular, "", "");
            }
            if (val == PipeCrossShape.Ellipse)
            {
                lstItem = new ListItem(Keywords.KeywordShapeEllipse, "", "");
            }
            return lstItem;
        }

        object IValueConverter.ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Try if value is ListItem
                if (value is ListItem)
                {
                    // The is test accepts ListItem and any derived type, and is false for null,
                    // which then goes to the string branch.
                    ListItem lstItem = value as ListItem;
                    if (lstItem.Text == Keywords.KeywordShapeCircular)
                    {
                        return PipeCrossShape.Circle;
                    }
                    if (lstItem.Text == Keywords.KeywordShapeRectangular)
                    {
                        return PipeCrossShape.Rectangle;
                    }
                    if (lstItem.Text == Keywords.KeywordShapeEllipse)
                    {
                        return PipeCrossShape.Ellipse;
                    }
                }
                // value is string
                else
                {
                    // As string comparisons, these match any equal keyword text.
                    if ((value as string) == Keywords.KeywordShapeCircular)
                    {
                        return PipeCrossShape.Circle;
                    }
                    if ((value as string) == Keywords.KeywordShapeRectangular)
                    {
                        return PipeCrossShape.Rectangle;
                    }
                    if ((value as string) == Keywords.KeywordShapeEllipse)
                    {
                        return PipeCrossShape.Ellipse;
                    }
                }
            }
            catch (Exception)
            {
                // Try if value is PipeCrossShape
                PipeCrossShape valEnum = (PipeCrossShape)value;
                {
                    // Try if value is PipeCrossShape
                    if (valEnum == PipeCrossShape.Circle)
                    {
                        // Known shapes come back as the same enum value, so this path passes a
                        // PipeCrossShape through rather than converting it.
                        return PipeCrossShape.Circle;
                    }
                    if (valEnum == PipeCrossShape.Rectangle)
                    {
                        return PipeCrossShape.Rectangle;
                    }
                    if (valEnum == PipeCrossShape.Ellipse)
                    {
                        return PipeCrossShape.Ellipse;
                    }
                }
            }
            // Also reached when a PipeCrossShape arrives without an exception: it is not a
            // ListItem, and the as cast turns it into null for the keyword checks.
            return null;
        }

        #endregion
    }
}
