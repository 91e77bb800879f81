/*
 * Resolves icon image paths by name, with this class's own icon fields and the inherited graphics
 * icons as sources. GetString checks the public static properties of Icons first, then this
 * class's public static fields, and falls back to the unknown-error image.
 */
using System.Reflection;
using PipeNetworkTools.Graphics;

namespace ObroTia.Alias
{
    public class IconsAlias : PipeNetworkTools.Graphics.Icons
    {
        /// <summary>
        /// Gets an string value from static fields or properties.
        /// </summary>
        /// <param name="key">The field or property name.</param>
        /// <returns>A string.</returns>
        public static string GetString(string key)
        {
            // Only public static properties declared on Icons match here, so an Icons property
            // with the same name as a field below wins.
            var property = typeof(Icons).GetProperty(key, BindingFlags.Public | BindingFlags.Static);
            if (property != null)
            {
                return (string)property.GetValue(null);
            }
            else
            {
                // The search then moves to this class's public static fields, such as the image
                // paths and align-mode entries declared below.
                var field = typeof(IconsAlias).GetField(key, BindingFlags.Public | BindingFlags.Static);
                if (field != null)
                {
                    return (string)field.GetValue(null);
                }
            }
            // Reached when neither lookup finds the key, so an unknown name yields an image path
            // rather than null.
            return UnknownErrorImage;
        }

        /// <summary>
        /// WPF pack URIs that point to images compiled into the service-connections component
        /// assembly.
        /// </summary>
        public static string UnknownErrorImage = "pack://application:,,,/PipeNetworkToolsServiceConnections;component/Images/UnknownErrorImage.png";
        public static string EvaluationErrorImage = "pack://application:,,,/PipeNetworkToolsServiceConnections;component/Images/EvaluationErrorImage.png";
        public static string FalseImage = "pack://application:,,,/PipeNetworkToolsServiceConnections;component/Images/FalseImage.png";
        public static string InvalidVariablesImage = "pack://application:,,,/PipeNetworkToolsServiceConnections;component/Images/InvalidVariablesImage.png";
        public static string NoneImage = "pack://application:,,,/PipeNetworkToolsServiceConnections;component/Images/NoneImage.png";
        public static string SyntaxErrorImage = "pack://application:,,,/PipeNetworkToolsServiceConnections;component/Images/SyntaxErrorImage.png";
        public static string TrueImage = "pack://application:,,,/PipeNetworkToolsServiceConnections;component/Images/TrueImage.png";

        /// <summary>
        /// Alignment modes reuse the slope-mode icons: the top maps to the crown wall and the
        /// bottom maps to the invert wall.
        /// </summary>
        public static string AlignMode_Top = Icons.SlopeMode_CrownWall;
        public static string AlignMode_Crown = Icons.SlopeMode_Crown;
        public static string AlignMode_Centerline = Icons.SlopeMode_Center;
        public static string AlignMode_Invert = Icons.SlopeMode_Invert;
        public static string AlignMode_Bottom = Icons.SlopeMode_InvertWall;
    }
}
