/*
 * One subset entry of a VmSheetSet. Index counts the earlier subsets with the same name in
 * depth-first order, and VmSheetSet.GetSubSet uses it to find the live subset among duplicates.
 * ToSetting saves both the name and that index.
 */
using Pipe_Network_Structure_Report_Settings;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;

namespace PipeNetworkStructureReport.StructureReport.UI.ViewModels
{
    public class VmSubSet : BaseViewModel<SettingsSRSubSet>
    {
        private string _name;
        private int _index;
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public int Index { get => _index; set => SetProperty(ref _index, value); }

        public VmSubSet(VmSheetSet parent, string name, int index) : base(parent)
        {
            _name = name;
            Index = index;
        }

        public override SettingsSRSubSet ToSetting() => new SettingsSRSubSet
        {
            Name = Name,
            Index = Index
        };

        public override void ApplySettings(SettingsSRSubSet setting)
        {
            if (setting is null) return;
        }
    }
}
