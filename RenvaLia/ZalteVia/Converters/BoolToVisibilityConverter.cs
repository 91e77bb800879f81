/*
 * Maps a boolean binding value to Visible or Collapsed, and a parameter of "Inverse" swaps the
 * two; a null value always gives Collapsed, and ConvertBack hands the value back unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ZalteVia.Converters
{
	public class BoolToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null) { return Visibility.Collapsed; }
			// Any other parameter, or none, keeps the direct mapping.
			if (parameter != null && parameter.ToString() == "Inverse")
			{
				return !(bool)value ? Visibility.Visible : Visibility.Collapsed;
			}
			return (bool)value ? Visibility.Visible : Visibility.Collapsed;
		}
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value;
		}
	}
}
