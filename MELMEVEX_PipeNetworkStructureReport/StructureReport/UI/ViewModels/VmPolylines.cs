/*
 * Holds pipe polyline drawing options and two color tables, one for incoming and one for outgoing
 * pipes, and copies them to and from SettingsSRPolylines. The options are the pipe-at-wall mode
 * and scale, the polyline thickness and the coloring flags. The color tables are built once in the
 * constructor, and loading settings only changes their ColorIndex values, never their rows.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;
using Pipe_Network_Structure_Report_Settings;

namespace PipeNetworkStructureReport.StructureReport.UI.ViewModels {
   public class VmPolylines : BaseViewModel<SettingsSRPolylines> {
      private PipeAtWall _pipeAtWall;
      private double _pipeAtWallScale;
      private double _pipePolylineThickness;
      private bool _applyPipeColors;
      private bool _useOutPipeAsZero;

      public PipeAtWall PipeAtWall {
         get => _pipeAtWall;
         set => SetProperty(ref _pipeAtWall, value);
      }
      public double PipeAtWallScale {
         get => _pipeAtWallScale;
         set => SetProperty(ref _pipeAtWallScale, value);
      }
      public double PipePolylineThickness {
         get => _pipePolylineThickness;
         set => SetProperty(ref _pipePolylineThickness, value);
      }
      public bool ApplyPipeColors {
         get => _applyPipeColors;
         set => SetProperty(ref _applyPipeColors, value);
      }
      public bool UseOutPipeAsZero {
         get => _useOutPipeAsZero;
         set => SetProperty(ref _useOutPipeAsZero, value);
      }
      public ObservableCollection<VmColorIndex> PipeColorsIn {get; set;}
      public ObservableCollection<VmColorIndex> PipeColorsOut {get; set;}

      public VmPolylines(BaseViewModel parent) : base(parent) {
         // Both tables come from the same factory, called with 0 for incoming and 10 for outgoing
         // pipes.
         PipeColorsIn = new ObservableCollection<VmColorIndex>(VmColorIndex.GetModels(this, 0));
         PipeColorsOut = new ObservableCollection<VmColorIndex>(VmColorIndex.GetModels(this, 10));
      }

      public override SettingsSRPolylines ToSetting() {
         return new SettingsSRPolylines() {
            PipeAtWall = PipeAtWall,
            PipeAtWallScale = PipeAtWallScale,
            PipePolylineThickness = PipePolylineThickness,
            ApplyPipeColors = ApplyPipeColors,
            PipeColorsIn = PipeColorsIn.Select(x => x.ToSetting()).ToArray(),
            PipeColorsOut = PipeColorsOut.Select(x => x.ToSetting()).ToArray(),
            UseOutPipeAsZero = UseOutPipeAsZero
         };
      }

      /// <summary>
      /// Colors are matched by PipeIndex rather than by position, so a saved array in another order
      /// or with missing entries still loads. A row with no match gets its own position as text, so
      /// the third row gets "2".
      /// </summary>
      public override void ApplySettings(SettingsSRPolylines setting) {
         if(setting is null) {
            return;
         }
         PipeAtWall = setting.PipeAtWall;
         PipeAtWallScale = setting.PipeAtWallScale;
         PipePolylineThickness = setting.PipePolylineThickness;
         ApplyPipeColors = setting.ApplyPipeColors;
         UseOutPipeAsZero = setting.UseOutPipeAsZero;
         for(int i = 0;i < PipeColorsIn.Count;i++) {
            PipeColorsIn[i].ColorIndex = setting.PipeColorsIn.FirstOrDefault(pc => pc.PipeIndex == PipeColorsIn[i].PipeIndex)?.ColorIndex ?? i.ToString();
         }
         for(int i = 0;i < PipeColorsOut.Count;i++) {
            PipeColorsOut[i].ColorIndex = setting.PipeColorsOut.FirstOrDefault(pc => pc.PipeIndex == PipeColorsOut[i].PipeIndex)?.ColorIndex ?? i.ToString();
         }
      }
   }
}
