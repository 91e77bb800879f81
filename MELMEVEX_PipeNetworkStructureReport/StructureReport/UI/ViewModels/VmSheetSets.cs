/*
 * Lets the user pick a sheet set and whether to add the report to it. The list of sheet sets is
 * read once in the constructor, and saved settings are applied straight after.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PipeNetworkStructureReport.StructureReport;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;
using Pipe_Network_Structure_Report_Settings;

namespace PipeNetworkStructureReport.StructureReport.UI.ViewModels {
   public class VmSheetSets : BaseViewModel<SettingsSRSheetSets> {
      private VmSheetSet _sheetSet;
      private bool _addToSS;

      public ObservableCollection<VmSheetSet> SheetSets {get; set;}
      public VmSheetSet SheetSet {
         get => _sheetSet;
         set {
            SetProperty(ref _sheetSet, value);
            // Every assignment, including the one in ApplySettings, loads the subsets of the
            // chosen set; null skips this.
            value?.LoadSubSets();
         }
      }
      public bool AddToSS {
         get => _addToSS;
         set => SetProperty(ref _addToSS, value);
      }

      public VmSheetSets(BaseViewModel parent, SettingsSRSheetSets settings) : base(parent) {
         // SheetSets must be filled before ApplySettings, because it matches the saved name
         // against this list.
         SheetSets = new ObservableCollection<VmSheetSet>(PipeNetworkStructureReport.StructureReport.SheetSet.GetSheetSets(this));
         ApplySettings(settings);
      }

      public override SettingsSRSheetSets ToSetting() {
         return new SettingsSRSheetSets() {
            AddToSS = AddToSS,
            SheetSet = SheetSet?.ToSetting()
         };
      }

      public override void ApplySettings(SettingsSRSheetSets setting) {
         if(setting is null) {
            return;
         }
         AddToSS = setting.AddToSS;
         // Matches by name, ignoring case, else takes the first set. With no sheet sets at all,
         // the saved settings of the set are not applied.
         SheetSet = SheetSets.FirstOrDefault(s => s.Name.Equals(setting.SheetSet?.Name, StringComparison.OrdinalIgnoreCase)) ?? SheetSets.FirstOrDefault();
         if(SheetSet == null) {
            return;
         }
         // Runs after the setter has called LoadSubSets on this set.
         SheetSet.ApplySettings(setting.SheetSet);
      }
   }
}
