/*
 * Converts StructureProfileLabelPlacementType to ListStrings placement text and back: AboveProfile
 * to PlacementTop, AlignedMiddleProfile to PlacementMiddle and BelowProfile to PlacementBottom.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using Autodesk.Civil;
using RaldaTia.Localization;
using PipeNetworkTools.Graphics;
using PipeNetworkTools.Settings.Enums;
using PipeNetworkTools.UI.Helpers;
using MELMEVEX_AppCoreResources.Core;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    class ConvLabelPlacementTypeToString : IValueConverter
    {
        #region IValueConverter interface methods

        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Remains empty for any placement type other than the three handled, so such a type
            // shows as blank text.
            string result = "";

            // Unboxes directly, so a null value throws instead of returning the empty fallback.
            StructureProfileLabelPlacementType c = (StructureProfileLabelPlacementType)value;
            #region IF statements
            if (c == StructureProfileLabelPlacementType.AboveProfile)
            {
                result = ListStrings.PlacementTop;
            }

            if (c == StructureProfileLabelPlacementType.AlignedMiddleProfile)
            {
                result = ListStrings.PlacementMiddle;
            }
            if (c == StructureProfileLabelPlacementType.BelowProfile)
            {
                result = ListStrings.PlacementBottom;
            }
            #endregion
            return result;
        }


        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Strings are matched exactly with ==. A non-string value becomes null through the as
            // cast and, like unmatched text, ends in the null return.
            if ((value as string) == ListStrings.PlacementTop)
            {
                return StructureProfileLabelPlacementType.AboveProfile;
            }

            if ((value as string) == ListStrings.PlacementMiddle)
            {
                return StructureProfileLabelPlacementType.AlignedMiddleProfile;
            }
            if ((value as string) == ListStrings.PlacementBottom)
            {
                return StructureProfileLabelPlacementType.BelowProfile;
            }
            return null;

        }
        #endregion IValueConverter interface

    }
}
