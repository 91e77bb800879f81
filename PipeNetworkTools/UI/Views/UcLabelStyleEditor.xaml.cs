/*
 * The constructor loads the control's XAML, and no handlers are defined here, so its behavior
 * comes from the markup and its bindings.
 */
using System.Windows.Controls;
using FenviLia;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcLabelStyleEditor.xaml
    /// </summary>
    public partial class UcLabelStyleEditor : UserControl
    {
        #region constructor

        public UcLabelStyleEditor()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
