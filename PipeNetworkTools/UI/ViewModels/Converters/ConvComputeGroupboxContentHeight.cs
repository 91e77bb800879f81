/*
 * Computes the height left for a groupbox's content by subtracting the height of everything else,
 * given as the converter parameter, from the bound groupbox height.
 */
namespace PipeNetworkTools.UI.ViewModels.Converters
{
    public class ConvComputeGroupboxContentHeight : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double size_out; //height of groupbox
            double size_in;  //height of everything else
            // Both operands are parsed from ToString with the current culture, so 300 and 120 give
            // 180. A failed parse yields 100, and a null value or parameter throws before parsing.
            if (double.TryParse(value.ToString(), out size_out) && double.TryParse(parameter.ToString(), out size_in))
                return size_out - size_in;
            return 100d;
        }
        public object ConvertBack(object value, System.Type targetTypes, object parameters, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
