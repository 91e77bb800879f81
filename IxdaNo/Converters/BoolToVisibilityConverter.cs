/*
 * Converts a bool binding value to a WPF Visibility, mapping true to Visible and false to Hidden.
 * Hidden keeps the element's layout space, unlike Collapsed. The conversion works in one direction
 * only.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace IxdaNo.Converters
{
    //reference: https://social.msdn.microsoft.com/Forums/vstudio/en-US/07b36fb3-4d9a-42ca-959b-459c6e3aee5e/boolean-property-to-show-or-hide-a-ui-element?forum=wpf
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class BoolToVisibilityConverter
    {
        public class ConvBoolToVisInvert : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Expects a bool, because the unboxing cast throws on a null or non-bool value.
                if ((bool)value)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Converting from Visibility back to bool always throws, so use this converter
                // only in one-way bindings.
                throw new ArgumentException("Value was not a visibility and could not be converted");
            }
        }
    }
}
