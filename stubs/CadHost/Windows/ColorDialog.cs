// Stand-in for the CAD host's colour dialog (Autodesk.AutoCAD.Windows.ColorDialog): the console host asks for a colour index (0 ByBlock .. 256 ByLayer).
using System.Globalization;
using Autodesk.AutoCAD.Colors;
using CadHost;

namespace Autodesk.AutoCAD.Windows
{
    public class ColorDialog
    {
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);

        /// <summary>
        /// No dialog opens here: it prompts for an index from 0 to 256, where empty keeps Color and
        /// cancel or end of input gives Cancel.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowDialog()
        {
            while (true)
            {
                var line = Prompt.Ask("Select color index (0-256) <" + Color.ColorIndex + ">: ");
                if (line == null || line == Prompt.CancelAnswer) return System.Windows.Forms.DialogResult.Cancel;
                if (line.Length == 0) return System.Windows.Forms.DialogResult.OK;
                if (short.TryParse(line, NumberStyles.Integer, CultureInfo.InvariantCulture, out var index) && index >= 0 && index <= 256)
                {
                    Color = Color.FromColorIndex(index == 256 ? ColorMethod.ByLayer : index == 0 ? ColorMethod.ByBlock : ColorMethod.ByAci, index);
                    return System.Windows.Forms.DialogResult.OK;
                }
            }
        }
    }
}
