using System;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    /// <summary>
    /// Binds a bool to a radio button; Inverse lets the second button of a pair show the opposite
    /// state.
    /// </summary>
    class ConvBoolRadio : System.Windows.Data.IValueConverter
    {
        #region Properties

        /// <summary>
        /// Controls whether the converter returns the value or the reflected value, default is false
        /// </summary>
        public bool Inverse { get; set; }

        #endregion

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool p = (bool)value;

            return Inverse ? !p : p;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a button being checked writes back, so unchecking its partner does not push a
            // second value.
            if (!(bool)value)
                return System.Windows.Data.Binding.DoNothing;

            return !Inverse;
        }
    }
}
