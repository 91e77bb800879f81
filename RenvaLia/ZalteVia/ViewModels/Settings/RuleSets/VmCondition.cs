/*
 * Holds one condition of a rule set for editing: its expression, name, place in the list, result
 * status and linked template. Setting Expression recomputes Status at once. It reaches the shared
 * evaluator through the chain of parent rule set, rule set list and settings object. ToModel
 * copies the fields back into a SettingsCondition and stores the template only by its Id.
 */
using System.Linq;
using System.Windows.Input;
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using ObroTia.Alias;
using SCSettings;
using SCSettings.Enums;
using SCSettings.Extensions;
using SCSettings.RuleSets;
using ZalteVia.ViewModels.Settings.Templates;

namespace ZalteVia.ViewModels.Settings.RuleSets
{
    public class VmCondition : BaseViewModel
    {
        public VmCondition(VmRuleSet parent) : base(Icons.Name)
        {
            Parent = parent;
            _expression = string.Empty;
        }

        public VmCondition(VmRuleSet parent, SettingsCondition condition) : base(Icons.Name)
        {
            this.Parent = parent;
            // The backing field is written directly, so loading keeps the saved Status instead of
            // evaluating again.
            this._expression = condition.Expression;
            this.Order = condition.Order;
            this.Name = condition.Name;
            this.Status = condition.Status;
            // Resolves the saved template Id against the settings' templates. No match leaves
            // Template null, which ToModel saves as a null Id.
            this.Template = parent.Parent.Parent.Templates.FirstOrDefault(x => x.Id == condition.TemplateId);
        }

        public VmRuleSet Parent { get; set; }
        public int Order { get; set; }

        private string _expression;
        public string Expression
        {
            get { return _expression; }
            set
            {
                SetProperty(ref _expression, value);
                // Runs after SetProperty so the status reflects the new text. The Parent chain
                // must already be set unless the text is empty or accepted by ToBool.
                UpdateStatus();                
            }
        }

        
        private EvaluatorStatus _status;
        public EvaluatorStatus Status
        {
            get { return _status; }
            set
            {
                SetProperty(ref _status, value);
            }
        }

        private VmTemplateBase _template;
        public VmTemplateBase Template
        {
            get { return _template; }
            set
            {
                SetProperty(ref _template, value);
            }
        }

        public void UpdateStatus()
        {
            // Empty text gives InvalidExpression, and text accepted by ToBool gives Success
            // without the evaluator. Only other text is evaluated against the current test values.
            if (string.IsNullOrEmpty(Expression))
            {
                Status = EvaluatorStatus.InvalidExpression;
            }
            else if (Expression.ToBool())
            {
                Status = EvaluatorStatus.Success;
            }
            else
                Status = Parent.Parent.Parent.RuleSetTesting.Evaluator.Evaluate(Expression);
        }

        #region Commands
        public ICommand _commandInsert;
        public ICommand CommandInsert
        {
            get
            {
                if (_commandInsert == null) _commandInsert = new RelayCommand(OnCommandInsert);
                return _commandInsert;
            }
        }
        public void OnCommandInsert(object x)
        {
        }
        #endregion

        public override SettingsSCBase ToModel()
        {
            return new SettingsCondition()
            {
                Name = Name,
                Expression = Expression,
                Order = Order,
                Status = Status,
                TemplateId = Template?.Id
            };
        }
    }
}
