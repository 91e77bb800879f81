/*
 * Code-behind for the precast barrel dialog. It binds the given VmPrecastBarrels, checks its
 * choices before closing with a true result, and positions the legend popup beside its label.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using MELMEVEX_AppCoreResources.Core;
using PipeNetworkStructureReport.Extensions;
using PipeNetworkStructureReport.PrecastBarrels.UI.ViewModels;

namespace PipeNetworkStructureReport.PrecastBarrels.UI.Views
{
  public partial class PrecastBarrelsWindow
  {
    public PrecastBarrelsWindow(VmPrecastBarrels model)
    {
      InitializeComponent();
      DataContext = model;
    }

    /// <summary>
    /// Checks run in a fixed order, and the first failure shows a message and leaves the dialog
    /// open. The order is: a top size, a bottom size, at least one ticked middle size, then a
    /// non-zero tolerance. Only when all pass is DialogResult set to true.
    /// </summary>
    private void ButtonOk_Click(object sender, RoutedEventArgs e)
    {
      if (!(DataContext is VmPrecastBarrels model))
      {
        UiUtility.ShowMessageBoxInfo("Precast Barrels", "Something went wrong");
        return;
      }

      if (model.TopBarrelSize == null)
      {
        UiUtility.ShowMessageBoxInfo("Precast Barrels", "Select a top barrel size!");
        return;
      }

      if (model.BottomBarrelSize == null)
      {
        UiUtility.ShowMessageBoxInfo("Precast Barrels", "Select a bottom barrel size!");
        return;
      }

      if (!model.MiddleBarrelSizes.Where(x => x.IsSelected).Any())
      {
        UiUtility.ShowMessageBoxInfo("Precast Barrels", "Select a middle barrel sizes!");
        return;
      }

      // This rejects any tolerance that IsClose treats as zero.
      if (model.Tolerance.IsClose(0))
      {
        UiUtility.ShowMessageBoxInfo("Precast Barrels", "Select a tolerance value greater than 0!");
        return;
      }

      DialogResult = true;
      Close();
    }

    /// <summary>
    /// The offsets are set at Loaded priority so the label's ActualWidth and ActualHeight are
    /// measured when they are read. The popup is then shifted by the label's width and height.
    /// </summary>
    private void LegendPopup_Opened(object sender, EventArgs e)
    {
      LegendPopup.Dispatcher.BeginInvoke(
        new Action(() =>
        {
          var w = LegendLabel.ActualWidth;
          var h = LegendLabel.ActualHeight;

          LegendPopup.HorizontalOffset = w;
          LegendPopup.VerticalOffset = h;
        }), DispatcherPriority.Loaded);
    }
  }
}
