/*
 * Holds the list of rule sets with one selected entry, plus the commands to add and delete
 * entries. Each command updates the list and then the selection. Both commands are created on
 * first use and reused after that.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using ObroTia.Alias;
using ZalteVia.ViewModels.Settings;
using SCSettings;

namespace ZalteVia.ViewModels.Settings.RuleSets
{
    public class VmRuleSets : BaseViewModel
    {
        #region Public Properties

        public VmServiceConnectionsSetting Parent { get; set; }
        public ObservableCollection<VmRuleSet> RuleSets { get; set; }

        private VmRuleSet _ruleSet;
        public VmRuleSet RuleSet
        {
            get { return _ruleSet; }
            set
            {
                SetProperty(ref _ruleSet, value);
            }
        }
        #endregion

        public VmRuleSets(VmServiceConnectionsSetting parent) : base(Icons.Name)
        {
            Parent = parent;
            RuleSets = new ObservableCollection<VmRuleSet>();
        }

        #region Public Methods
        public ICommand _addRuleSet;
        public ICommand AddRuleSet
        {
            get
            {
                if (_addRuleSet == null) _addRuleSet = new RelayCommand(x => OnAddRuleSet());
                return _addRuleSet;
            }
        }

        public void OnAddRuleSet()
        {
            // The name uses the current count plus one with no uniqueness check. So after deleting
            // the first of two sets, a new set is again named with the _2 suffix.
            var newItem = new VmRuleSet(this) 
            { 
                Name = UIStringsAlias.RuleSetNamePrefix + "_" + (RuleSets.Count() + 1).ToString()
            };
            RuleSets.Add(newItem);
            RuleSet = newItem;
        }

        public ICommand _deleteRuleSet;
        public ICommand DeleteRuleSet
        {
            get
            {
                if (_deleteRuleSet == null) _deleteRuleSet = new RelayCommand(x => OnDeleteRuleSet());
                return _deleteRuleSet;
            }
        }

        public void OnDeleteRuleSet()
        {
            if (RuleSet == null)
                return;
            RuleSets.Remove(RuleSet);
            // The selection moves to the first remaining rule set, or to null when none are left.
            RuleSet = RuleSets.FirstOrDefault();
        }
        #endregion
    }
}
