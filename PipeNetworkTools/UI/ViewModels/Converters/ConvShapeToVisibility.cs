/*
 * Two one-way converters that show or hide controls by pipe cross-section shape: the first makes
 * them visible only for circles, and the inverter only for rectangles and ellipses. Any other
 * shape value keeps the Hidden default in both.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using static PipeNetworkTools.PipeStandardData;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    public class ConvShapeToVisibility : IValueConverter
    {
        object IValueConverter.Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden keeps the element's layout space, unlike Collapsed, so hidden controls still
            // take room in their panel.
            Visibility retVis = Visibility.Hidden;
            // Null or a non-PipeCrossShape value throws on this unbox.
            PipeCrossShape val = (PipeCrossShape)value;
            if (val == PipeCrossShape.Circle)
            {
                retVis = Visibility.Visible;
            }
            if (val == PipeCrossShape.Rectangle)
            {
                retVis = Visibility.Hidden;
            }
            if (val == PipeCrossShape.Ellipse)
            {
                retVis = Visibility.Hidden;
            }
            return retVis;
        }

        /// <summary>
        /// Returns null, so a two-way binding gets no shape back from the target.
        /// </summary>
        object IValueConverter.ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    public class ConvShapeToVisibilityInverter : IValueConverter
    {
        object IValueConverter.Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            Visibility retVis = Visibility.Hidden;
            PipeCrossShape val = (PipeCrossShape)value;
            if (val == PipeCrossShape.Circle)
            {
                retVis = Visibility.Hidden;
            }
            if (val == PipeCrossShape.Rectangle)
            {
                retVis = Visibility.Visible;
            }
            if (val == PipeCrossShape.Ellipse)
            {
                retVis = Visibility.Visible;
            }
            return retVis;
        }

        object IValueConverter.ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
