/*
 * Hosts the network selection view for crossings. The parameterless constructor leaves DataContext
 * unset, and the other binds the supplied VmSelectNetworkForCrossings.
 */
using System.Windows.Controls;
using PipeNetworkTools.UI.ViewModels;

namespace PipeNetworkTools.UI.Views
{


    /// <summary>
    /// Interaction logic for ucSelectNetworkForCrossings.xaml
    /// </summary>
    public partial class ucSelectNetworkForCrossings : UserControl
    {
            public ucSelectNetworkForCrossings()
            {
                InitializeComponent();
            }

            public ucSelectNetworkForCrossings(VmSelectNetworkForCrossings vm)
            {
                InitializeComponent();
                DataContext = vm;
            }

        
    }
}
