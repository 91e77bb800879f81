/*
 * Maps an integer to a flag for bindings: zero or more converts to true and negatives to false,
 * while back-conversion returns 0 for true and -1 otherwise.
 */
using System;
using System.Text;
using System.Windows.Data;

namespace PipeNetworkTools.UI.ViewModels
{
    class ListBoxValueToBool : IValueConverter
    {
        object IValueConverter.Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool returnVal = false;

            // A null or non-int value makes the unboxing cast throw, and the catch leaves the
            // result false; so 5 gives true, -2 gives false, and "5" gives false.
            try
            {
                if ((int)value < 0)
                {
                    returnVal = false;
                };

                if ((int)value >= 0)
                {
                    returnVal = true;
                }
            }
            catch (Exception)
            {
            }

            return returnVal;
        }

        /// <summary>
        /// Each result converts back to the same flag through Convert: 0 gives true and -1 gives
        /// false.
        /// </summary>
        object IValueConverter.ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                if ((bool)value)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                return -1;
            }
        }
    }
}
