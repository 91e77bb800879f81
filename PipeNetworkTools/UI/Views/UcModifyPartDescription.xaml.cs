using PipeNetworkTools.UI.ViewModels;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcModifyPartDescription.xaml
    /// </summary>
    public partial class UcModifyPartDescription
    {
        public UcModifyPartDescription()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Same pattern as the other views: the injected view model becomes the DataContext after
        /// the markup loads.
        /// </summary>
        public UcModifyPartDescription(VmModifyPartDescriptions vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
