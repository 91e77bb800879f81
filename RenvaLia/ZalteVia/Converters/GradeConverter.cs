/*
 * Formats a double as a percentage with two decimals, writing infinities as "∞%" or "-∞%", and
 * parses such text back, turning unparseable text into 0.
 */
using System;
using System.Windows.Data;

namespace ZalteVia.Converters
{
	public class GradeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			double val = (double)value;

			if (double.IsPositiveInfinity(val))
			{
				return "∞%";
			}
			else if (double.IsNegativeInfinity(val))
			{
				return "-∞%";
			}
			return $"{val:F2}%";
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string strValue = value as string;

			if (strValue == "∞%" || strValue == "Infinity")
			{
				return double.PositiveInfinity;
			}
			else if (strValue == "-∞%" || strValue == "-Infinity")
			{
				return double.NegativeInfinity;
			}
			else if (double.TryParse(strValue.Replace("%", ""), out double parsedValue))
			{
				return parsedValue;
			}
			return 0.0;
		}
	}
}
