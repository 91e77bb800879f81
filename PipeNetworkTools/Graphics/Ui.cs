/*
 * Exposes the application logo and its hover variant as static pack URI strings, following the
 * same base and _Hover pattern.
 */
namespace PipeNetworkTools.Graphics
{
    public class Ui
    {
        public Ui()
        {
        }
        public static string AppLogo { get; } = "pack://application:,,,/RaldaTia;component/Resources/Ui_AppLogo_256x256.png";
        public static string AppLogo_Hover { get; } = "pack://application:,,,/RaldaTia;component/Resources/Ui_AppLogo_Hover_256x256.png";
    }
}
