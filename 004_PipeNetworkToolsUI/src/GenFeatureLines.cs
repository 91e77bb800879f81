using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;

using Civil = Autodesk.Civil.ApplicationServices;

namespace PipeNetworkTools.UI
{
    /// <summary>
    /// Static helpers that read the active Civil 3D document's drawing settings for feature lines.
    /// </summary>
    public class GenFeatureLines
    {
        /// <summary>
        /// Gets the Layer Property for Drawing Autodesk Civil 3D Drawings FeatureLines.
        /// </summary>
        /// <returns>Returns the Layer Property set for Drawing Autodesk Civil 3D Drawings FeatureLines</returns>
        public static string GetDrawingFeatureLineLayer()
        {
            // Reads the layer from the drawing-level object layer settings for the FeatureLine
            // object type, so the value follows whatever the active drawing defines.
            return Civil.CivilApplication.ActiveDocument.Settings.DrawingSettings.ObjectLayerSettings.GetObjectLayerSetting(Autodesk.Civil.Settings.SettingsObjectLayerType.FeatureLine).LayerName;
        }

        /// <summary>
        /// Gets the Style Property for Drawing Autodesk Civil 3D Drawings FeatureLines.
        /// </summary>
        /// <returns>Returns the Style Property set for Drawing Autodesk Civil 3D Drawings FeatureLines</returns>
        public static string GetDrawingFeatureLineStyle()
        {
            // The create-feature-lines command settings are read through the SettingsGrading type,
            // because the feature line style is taken from its Styles group.
            Autodesk.Civil.Settings.SettingsGrading settingGrading = (Autodesk.Civil.Settings.SettingsGrading)Civil.CivilApplication.ActiveDocument.Settings.GetSettings<Autodesk.Civil.Settings.SettingsCmdCreateFeatureLines>();
            
            return settingGrading.Styles.FeatureLineStyle.Value;
        }
    }
}
