/*
 * Shows an element only while the bound value equals the converter parameter and collapses it
 * otherwise; both members are explicit interface implementations, reachable only through
 * IValueConverter.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace ZalteVia.Converters
{
	public class EnumToVisibilityConverter : IValueConverter
	{
		object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value.Equals(parameter) ? Visibility.Visible : Visibility.Collapsed;
		}

		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value.Equals(true) ? parameter : Binding.DoNothing;
		}
	}
}
