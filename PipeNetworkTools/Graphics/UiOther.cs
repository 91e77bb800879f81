/*
 * Holds static pack URI strings for logo images and one 64x64 image. These files mostly lack a
 * size suffix, two of them drop the Ui_ prefix, and none has a _Hover variant.
 */
namespace PipeNetworkTools.Graphics
{
    public class UiOther
    {
        public UiOther()
        {
        }
        public static string About_Logo { get; } = "pack://application:,,,/RaldaTia;component/Resources/Ui_About_Logo.png";
        public static string About_Logo_SlopeAcrossPipes { get; } = "pack://application:,,,/RaldaTia;component/Resources/About_Logo_SlopeAcrossPipes.png";
        public static string About_Logo_NetworkQuantitiesLabel { get; } = "pack://application:,,,/RaldaTia;component/Resources/About_Logo_NetworkQuantitiesLabel.png";

        public static string VelsaBex { get; } = "pack://application:,,,/RaldaTia;component/Resources/Ui_VelsaBex_64x64.png";
    }
}
