/*
 * Convert is true when the bound value equals the parameter; ConvertBack returns the parameter for
 * true and Binding.DoNothing otherwise, so a false value never writes to the source.
 */
using System;
using System.Windows.Data;

namespace ZalteVia.Converters
{
	public class EnumToBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value.Equals(parameter);
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return value.Equals(true) ? parameter : Binding.DoNothing;
		}
	}
}
