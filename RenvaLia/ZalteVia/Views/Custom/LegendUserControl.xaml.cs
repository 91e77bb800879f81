using System.Windows.Controls;

namespace ZalteVia.Views.Custom
{
    /// <summary>
    /// Interaction logic for LegendUserControl.xaml
    /// </summary>
    public partial class LegendUserControl : UserControl
    {
        /// <summary>
        /// Builds the control from its XAML; legend entries come from the inherited data context.
        /// </summary>
        public LegendUserControl()
        {
            InitializeComponent();
        }
    }
}
