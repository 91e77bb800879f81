/*
 * A one-way converter that subtracts the binding parameter from the bound value, both parsed as
 * doubles; for example, value 300 with parameter "40" gives 260, and if either fails to parse the
 * result is 100.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    public class ConvComputeGroupboxContentHeight: IValueConverter
    {
       public object  Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double left;
            double right;

            // TryParse without a format provider uses the current culture rather than the culture
            // argument, and a null value or parameter throws on ToString.
            if (double.TryParse(value.ToString() , out left) && double.TryParse(parameter.ToString(), out right))
            {
                return left - right;
            }
            else
            {
                return 100d;
            }
        }

        public object ConvertBack(object value, Type targetTypes, object parameters, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
