/*
 * The reverse of EnumToVisibilityConverter: the element stays Visible for every bound value except
 * the one equal to the parameter, which collapses it; ConvertBack returns the parameter only for
 * true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ZalteVia.Converters
{
	public class EnumToVisibilityInvertConverter : IValueConverter
	{
		object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return !value.Equals(parameter) ? Visibility.Visible : Visibility.Collapsed;
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value.Equals(true) ? parameter : Binding.DoNothing;
		}
	}
}
