/*
 * Loads the view's XAML, and the second constructor also sets a VmFindReplacePartNameDescription
 * as DataContext so the markup's bindings resolve against it.
 */
using PipeNetworkTools.UI.ViewModels;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// Interaction logic for UcFindReplacePartNameDescription.xaml
    /// </summary>
    public partial class UcFindReplacePartNameDescription
    {
        public UcFindReplacePartNameDescription()
        {
            this.InitializeComponent();
        }

        public UcFindReplacePartNameDescription(VmFindReplacePartNameDescription vm)
        {
            this.InitializeComponent();
            this.DataContext = vm;
        }
    }
}
