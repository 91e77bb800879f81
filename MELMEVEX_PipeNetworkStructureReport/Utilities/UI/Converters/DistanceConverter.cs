/*
 * A WPF value converter that formats a double as text with a unit suffix. The binding parameter
 * chooses both the suffix and, optionally, the numeric format. It also parses text back to a
 * number.
 */
using PipeNetworkStructureReport.Extensions;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PipeNetworkStructureReport.Utilities.UI.Converters
{
    class DistanceConverter : IValueConverter
    {
        #region Public Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string format = "0.00";
            // The suffix comes from ReportConverter.IsMetric. "Inches" gives mm or a double quote,
            // "Unitless" and "Money" give no suffix, and any other value gives m or a single
            // quote.
            var defaultMeasurement = parameter?.ToString().Contains("Inches") == true ? (ReportConverter.IsMetric ? " mm" : "\"")
                : parameter?.ToString().Contains("Unitless") == true ? ""
                : parameter?.ToString().Contains("Money") == true ? "" 
                : (ReportConverter.IsMetric ? " m" : "'");
            if (parameter!= null)
            {
                var param = parameter.ToString() ?? string.Empty;
                // The parameter is used as a format string only when it contains a '0'. For
                // example, "0.0Inches" gives the format "0.0", while "Inches" keeps "0.00".
                format = param.Contains('0') ? param.Replace("Inches", "").Replace("Unitless", "").Replace("Money", "") : format;
            }

            // The value is unboxed as a double, so the bound source must be a double. For example,
            // 2.345 with "0.0Inches" in imperial units gives 2.3".
            return ((double)value).ToString(format) + defaultMeasurement;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var val = value?.ToString() ?? string.Empty;
                return val.ToDouble();
            }
            else
            {
                return value ?? string.Empty;
            }
        }

        #endregion Public Methods
    }
}
