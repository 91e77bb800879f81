/*
 * Value converter that turns Autodesk.Civil structure profile label placements Above,
 * LevelWithByPlotHeight and Below into localized top, middle and bottom strings, and turns those
 * strings back into placements.
 */
using System.Globalization;
using System.Windows.Data;
using RaldaTia.Localization;

namespace PipeNetworkTools.UI.ViewModels.Converters
{
    internal class ConvLabelPlacementTypeToString : IValueConverter
    {
        #region --- Converters ---

        object IValueConverter.Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // Any value other than Above, LevelWithByPlotHeight or Below yields an empty string, and a
            // null or non-enum value throws on the cast below.
            string returnValue = "";
            Autodesk.Civil.StructureProfileLabelPlacementType val = (Autodesk.Civil.StructureProfileLabelPlacementType)value;
            if (val == Autodesk.Civil.StructureProfileLabelPlacementType.Above)
            {
                returnValue = ListStrings.PlacementTop;
            }
            if (val == Autodesk.Civil.StructureProfileLabelPlacementType.LevelWithByPlotHeight)
            {
                returnValue = ListStrings.PlacementMiddle;
            }
            if (val == Autodesk.Civil.StructureProfileLabelPlacementType.Below)
            {
                returnValue = ListStrings.PlacementBottom;
            }
            return returnValue;
        }

        /// <summary>
        /// Each string is compared by value with the same ListStrings entries Convert uses, so
        /// equal text matches even when it is not the instance Convert returned; the as cast turns
        /// a non-string value into null before comparing.
        /// </summary>
        object IValueConverter.ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            if (value as string == ListStrings.PlacementTop)
            {
                return Autodesk.Civil.StructureProfileLabelPlacementType.Above;
            }
            if (value as string == ListStrings.PlacementMiddle)
            {
                return Autodesk.Civil.StructureProfileLabelPlacementType.LevelWithByPlotHeight;
            }
            if (value as string == ListStrings.PlacementBottom)
            {
                return Autodesk.Civil.StructureProfileLabelPlacementType.Below;
            }
            else
            {
                // Null is returned for any text that is not one of the three localized placement
                // strings.
                return null;
            }
        }

        #endregion
    }
}
