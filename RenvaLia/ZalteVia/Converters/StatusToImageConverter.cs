/*
 * Picks the image for a conflict collection: an empty collection shows OkIcon, a non-empty one
 * shows ErrorIcon, and any other value, including null, gives no image. ConvertBack throws, so the
 * binding has to be one-way.
 */
using ZalteVia.ViewModels.Linking;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace ZalteVia.Converters
{
    //------------------------------------------------------------
    //To get the status image for the circle of the confiict
    //------------------------------------------------------------
    public class StatusToImageConverter : IValueConverter
    {
        /// <summary>
        /// Both icons are set by whoever declares the converter; an unset icon makes Convert return
        /// null for that state.
        /// </summary>
        public ImageSource OkIcon { get; set; }
        public ImageSource ErrorIcon { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is ObservableCollection<VmConflict> conflicts))
                return null;

            return conflicts.Any() ? ErrorIcon : OkIcon;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
