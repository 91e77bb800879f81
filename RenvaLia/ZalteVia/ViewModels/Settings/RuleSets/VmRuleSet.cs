/*
 * Edits one rule set: an ordered list of conditions with one selected entry, which the add, delete
 * and move commands act on. Each command changes the list, rewrites Order values and then moves
 * the selection to the entry it touched. ToModel saves the Id, the name and the conditions in list
 * order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using ObroTia.Alias;
using ZalteVia.ViewModels.Settings.Templates;
using SCSettings;
using SCSettings.Enums;
using SCSettings.RuleSets;

namespace ZalteVia.ViewModels.Settings.RuleSets
{
    public class VmRuleSet : BaseViewModel
    {
        #region Constructors
        /// <summary>
        /// A new rule set gets a fresh Guid and one condition. That condition has the _1 suffix, is
        /// linked to the first template (null if there are none), has Order 0 and has the
        /// expression True.
        /// </summary>
        public VmRuleSet(VmRuleSets parent) : base(Icons.SettingsGlobal)
        {
            Parent = parent;
            Id = Guid.NewGuid();
            Name = string.Empty;
            Conditions = new ObservableCollection<VmCondition>()
            {
                new VmCondition(this)
                {
                    Name = UIStringsAlias.Condition + "_1",
                    Template = parent.Parent.Templates.FirstOrDefault(),
                    Order = 0,
                    Expression = "True"
                }
            };
        }

        public VmRuleSet(VmRuleSets parent, SettingsRuleSet mRuleSet) : base(Icons.SettingsGlobal)
        {
            Parent = parent;
            Name = mRuleSet.Name;
            // Each loaded condition gets this rule set as its parent, so it can reach the
            // evaluator and the templates.
            Conditions = new ObservableCollection<VmCondition>(mRuleSet.Conditions.Select(x => new VmCondition(this, x)));
            Id = mRuleSet.Id;
        }
        #endregion

        #region Public Properties
        public VmRuleSets Parent { get; set; }
        public Guid Id { get; set; }
        public ObservableCollection<VmCondition> Conditions { get; set; }

        /// <summary>
        /// The selected condition. Null means no selection, which makes delete and move do nothing
        /// and makes add insert near the top.
        /// </summary>
        private VmCondition _condition;
        public VmCondition Condition
        {
            get { return _condition; }
            set
            {
                SetProperty(ref _condition, value);
            }
        }
        #endregion

        #region Public Methods
        #region AddCondition
        public ICommand _addCondition;
        public ICommand AddCondition
        {
            get { return _addCondition ?? new RelayCommand(x => OnAddCondition()); }
        }

        /// <summary>
        /// Inserts after the selection, or before it when the selection is last. With three
        /// conditions, selecting index 1 inserts at 2. Selecting the last (index 2) lowers index to
        /// 1 and also inserts at 2. No selection inserts at 1, and an empty list gives index -1 and
        /// inserts at 0.
        /// </summary>
        public void OnAddCondition()
        {
            var index = Condition == null ? 0 : Conditions.IndexOf(Condition);
            if (index >= Conditions.Count - 1)
                index--;

            // The name counts the list before insertion. The Order set here is temporary, since
            // UpdateOrder renumbers all entries right after.
            var newCondition = new VmCondition(this)
            {
                Name = UIStringsAlias.Condition + "_" + (Conditions.Count() + 1),
                Order = index,
                Template = Parent.Parent.Templates.FirstOrDefault()
            };

            Conditions.Insert(index + 1, newCondition);
            UpdateOrder();
            Condition = Conditions[index + 1];
        }
        #endregion

        #region DeleteCondition
        public ICommand _deleteCondition;
        public ICommand DeleteCondition
        {
            get { return _deleteCondition ?? (_deleteCondition = new RelayCommand(x => OnDeleteCondition())); }
        }

        public void OnDeleteCondition()
        {
            if (Condition == null)
                return;

            Conditions.Remove(Condition);
            // The selection falls back to the first remaining condition, or to null once the list
            // is empty.
            Condition = Conditions.FirstOrDefault();
            UpdateOrder();
        }
        #endregion

        #region MoveUp
        public ICommand _moveUp;
        public ICommand MoveUp
        {
            get { return _moveUp ?? (_moveUp = new RelayCommand(x => OnMoveUp())); }
        }
        public void OnMoveUp()
        {
            if (Condition == null)
                return;
            int index = Conditions.IndexOf(Condition);
            if (index == 0)
                return;

            SwapConditions(index, index - 1);
            Condition = Conditions[index - 1];
        }
        #endregion

        #region MoveDown
        public ICommand _moveDown;
        public ICommand MoveDown
        {
            get { return _moveDown ?? (_moveDown = new RelayCommand(x => OnMoveDown())); }
        }
        public void OnMoveDown()
        {
            if (Condition == null)
                return;
            int index = Conditions.IndexOf(Condition);
            if (index == Conditions.Count - 1)
                return;

            SwapConditions(index, index + 1);
            Condition = Conditions[index + 1];
        }

        /// <summary>
        /// Each swapped condition's Order is set to its new position plus one, and other entries
        /// keep theirs. For example, swapping positions 1 and 2 gives Orders 2 and 3.
        /// </summary>
        private void SwapConditions(int index1, int index2)
        {
            var first = Conditions[index1];
            var second = Conditions[index2];
            Conditions[index2] = first;
            Conditions[index1] = second;
            Conditions[index1].Order = index1 + 1;
            Conditions[index2].Order = index2 + 1;
        }

        private void UpdateOrder()
        {
            for (int i = 0; i < Conditions.Count; i++)
            {
                // Orders become zero-based positions, so after an add or delete each Order equals
                // the list index.
                Conditions[i].Order = i;
            }
        }

        #endregion

        public override SettingsSCBase ToModel()
        {
            return new SettingsRuleSet()
            {
                Id = this.Id,
                Name = this.Name,
                Conditions = this.Conditions.Select(c=> c.ToModel() as SettingsCondition).ToList()
            };
        }

        #endregion
    }
}
