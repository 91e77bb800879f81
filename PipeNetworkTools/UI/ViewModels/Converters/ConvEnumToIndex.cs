using System;
using System.Globalization;
using System.Windows.Data;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    /// <summary>
    /// Binds an enum to a list's SelectedIndex where the list holds one entry per enum value in
    /// value order; no selection (-1) writes nothing back.
    /// </summary>
    public class ConvEnumToIndex : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToInt32(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((int)value < 0) return Binding.DoNothing;
            return Enum.ToObject(targetType, value);
        }
    }
}
