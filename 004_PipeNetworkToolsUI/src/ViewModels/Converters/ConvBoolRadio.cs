using System;
using System.Globalization;
using System.Windows.Data;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    /// <summary>
    /// Lets two radio buttons share one bool, one of them with Inverse set. Only the button being
    /// checked writes back: true from the plain one and false from the inverted one.
    /// </summary>
    class ConvBoolRadio : IValueConverter
    {
        // The variable used to invert the value shown in the GUI
        public bool Inverse { get; set; }

        public object Convert(object value, Type targetType, object parameter,
                              CultureInfo culture)
        {
            // Convert to boolean
            bool boolValue = (bool)value;
            // Return the inversed boolean value if the 'Inverse' property is set.
            return Inverse ? !boolValue : boolValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  CultureInfo culture)
        {
            // If this value is 'false', then nothing needs to be done, so return the 
            // 'Binding.DoNothing'.
            if ((bool)value == false)
            {
                return System.Windows.Data.Binding.DoNothing;
            }
            // return the inversed boolean value if the 'Inverse' property is set.
            return !Inverse;
        }
    }
}
