/*
 * Represents one sheet set database so the user can pick a subset from it. It reads the set's name
 * and file path up front. LoadSubSets later flattens every subset, nested ones included, into a
 * list that starts with a "<Parent>" entry. Each subset is identified by its name plus how many
 * same-named subsets came before it in depth-first order. GetSubSet walks the set again in that
 * same order to map a model back to the live AcSmSubset. Settings applied before loading are held
 * and replayed once the list exists.
 */
using ACSMCOMPONENTS24Lib;
using Pipe_Network_Structure_Report_Settings;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PipeNetworkStructureReport.StructureReport.UI.ViewModels
{
    public class VmSheetSet : BaseViewModel<SettingsSRSheetSet>
    {
        private VmSubSet _subSet;
        private SettingsSRSheetSet _pendingSetting;
        /// <summary>
        /// The "&lt;Parent&gt;" entry, with index 0, stands for the sheet set root rather than any
        /// real subset.
        /// </summary>
        public const string ParentString = "<Parent>";
        public string Name { get; set; }
        public string FullPath { get; set; }
        public ObservableCollection<VmSubSet> SubSets { get; set; }
        public VmSubSet SubSet { get => _subSet; set => SetProperty(ref _subSet, value); }
        public AcSmSheetSet SS { get; set; }

        public VmSheetSet(BaseViewModel parent, AcSmDatabase db, SettingsSRSheetSet setting) : base(parent)
        {
            SubSets = new ObservableCollection<VmSubSet>();
            SS = db.GetSheetSet();
            Name = SS.GetName();
            FullPath = db.GetFileName();
            ApplySettings(setting);
        }

        public bool IsSubSetsLoaded { get; set; }

        public void LoadSubSets()
        {
            // This guard stops repeated calls from appending a second copy of every entry.
            if (IsSubSetsLoaded) return;
            SubSets.Add(new VmSubSet(this, ParentString, 0));
            var subSetNameDict = new Dictionary<string, int>();
            IAcSmEnumComponent compEnum = SS.GetSheetEnumerator();
            LoopThroughSheetSetForSubSets(subSetNameDict, compEnum);
            // Selection defaults to the "<Parent>" entry.
            SubSet = SubSets.FirstOrDefault();
            IsSubSetsLoaded = true;
            // At this point IsSubSetsLoaded is true, so ApplySettings selects from the filled list
            // instead of storing the setting again.
            if (_pendingSetting?.SubSet is not null) ApplySettings(_pendingSetting);
            _pendingSetting = null;
        }

        /// <summary>
        /// Adds each subset before recursing into its own enumerator, giving depth-first order.
        /// Components that are not subsets are skipped.
        /// </summary>
        private void LoopThroughSheetSetForSubSets(Dictionary<string, int> subSetNameDict, IAcSmEnumComponent compEnum)
        {
            IAcSmComponent comp;
            while ((comp = compEnum.Next()) is not null)
            {
                var typeName = comp.GetTypeName();
                if (typeName == "AcSmSubset")
                {
                    var subSet = (AcSmSubset)comp;
                    var name = subSet.GetName();
                    // The first subset named "A" gets 0 and the next one gets 1, wherever each is
                    // nested.
                    if (!subSetNameDict.TryGetValue(name, out var index)) subSetNameDict.Add(name, 0);
                    else subSetNameDict[name]++;
                    SubSets.Add(new VmSubSet(this, name, subSetNameDict[name]));
                    LoopThroughSheetSetForSubSets(subSetNameDict, subSet.GetSheetEnumerator());
                }
            }
        }

        public AcSmSubset GetSubSet(VmSubSet subSetMdl)
        {
            var currentIndex = 0;
            var compEnum = SS.GetSheetEnumerator();
            TryLoopThroughSheetSet(subSetMdl, ref currentIndex, compEnum, out AcSmSubset subSet);
            return subSet;
        }

        /// <summary>
        /// Must visit components in the same order as LoopThroughSheetSetForSubSets so that
        /// same-named subsets are counted identically. currentIndex is passed by ref so the count
        /// carries across recursion levels. For example, the model ("A", 1) skips the first "A"
        /// (currentIndex goes 0→1) and returns the second.
        /// </summary>
        private static bool TryLoopThroughSheetSet(VmSubSet subSetMdl, ref int currentIndex, IAcSmEnumComponent compEnum, out AcSmSubset subSet)
        {
            IAcSmComponent comp;
            while ((comp = compEnum.Next()) is not null)
            {
                var typeName = comp.GetTypeName();
                if (typeName == "AcSmSubset")
                {
                    var curSubSet = (AcSmSubset)comp;
                    var name = curSubSet.GetName();
                    if (name.Equals(subSetMdl.Name))
                    {
                        if (subSetMdl.Index == currentIndex)
                        {
                            subSet = curSubSet;
                            return true;
                        }
                        currentIndex++;
                    }
                    // Descends even after a name match whose index was wrong, because a later
                    // occurrence may be nested inside that subset.
                    if (TryLoopThroughSheetSet(subSetMdl, ref currentIndex, curSubSet.GetSheetEnumerator(), out subSet))
                        return true;
                }
            }
            subSet = null;
            return false;
        }

        public override SettingsSRSheetSet ToSetting() => new SettingsSRSheetSet
        {
            Name = Name,
            FullPath = FullPath,
            SubSet = SubSet?.ToSetting(),
        };

        public override void ApplySettings(SettingsSRSheetSet setting)
        {
            if (setting is null) return;
            if (!IsSubSetsLoaded) _pendingSetting = setting;
            // Matches on name only, ignoring case and the saved Index. If no name matches, it
            // falls back to the first entry. Before loading, SubSets is empty, so SubSet becomes
            // null. A setting without a subset clears the selection.
            SubSet = setting.SubSet is not null 
                ? SubSets.FirstOrDefault(s => s.Name.Equals(setting.SubSet.Name, StringComparison.OrdinalIgnoreCase)) ?? SubSets.FirstOrDefault()
                : null;
        }
    }
}
