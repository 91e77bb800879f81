using System.Windows.Controls;

namespace ZalteVia.Views.Custom
{
    /// <summary>
    /// Interaction logic for ColorUserControl.xaml
    /// </summary>
    public partial class ColorUserControl : UserControl
    {
        /// <summary>
        /// Builds the control from its XAML; colours are bound through the inherited data context.
        /// </summary>
        public ColorUserControl()
        {
            InitializeComponent();
        }
    }
}
