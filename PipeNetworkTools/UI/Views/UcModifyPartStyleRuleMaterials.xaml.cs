namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcModifyPartStyleRuleMaterials.xaml
    /// </summary>
    public partial class UcModifyPartStyleRuleMaterials
    {
        /// <summary>
        /// Parameterless only; the DataContext is set from outside.
        /// </summary>
        public UcModifyPartStyleRuleMaterials()
        {
            this.InitializeComponent();
        }
    }
}
