/*
 * Lets a user try rule-set conditions against sample values. Each of the eight value setters
 * stores its value and pushes it into Evaluator under a variable named like the property. It then
 * re-evaluates every condition of every rule set in the parent setting and writes each result to
 * that condition's Status. The values round-trip with the settings model through the second
 * constructor and ToModel.
 */
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ZalteVia.Services;

namespace ZalteVia.ViewModels.Settings.RuleSets
{
    public class VmRuleSetTesting : BaseViewModel
    {
        public VmServiceConnectionsSetting Parent { get; set; }
        /// <summary>
        /// The string passed to UpdateVariable is the name that condition expressions refer to. The
        /// other setters follow the same pattern, so each single change re-evaluates all
        /// conditions.
        /// </summary>
        public double L { get { return _length; } 
            set
            {
                SetProperty(ref _length, value);
                Evaluator.UpdateVariable("L", value);
                UpdateConditions();
            }
        }
        public double D { get { return _depth; }
            set
            {
                SetProperty(ref _depth, value);
                Evaluator.UpdateVariable("D", value);
                UpdateConditions();
            }
        }
        public double SurfElev { get { return _surfaceElevation; } 
            set
            {
                SetProperty(ref _surfaceElevation, value);
                Evaluator.UpdateVariable("SurfElev", value);
                UpdateConditions();
            }
        }
        public double MainElev { get { return _mainElevation; } 
            set
            {
                SetProperty(ref _mainElevation, value);
                Evaluator.UpdateVariable("MainElev", value);
                UpdateConditions();
            }
        }
        public double MinCover { get { return _minCover; } 
            set
            {
                SetProperty(ref _minCover, value);
                Evaluator.UpdateVariable("MinCover", value);
                UpdateConditions();
            }
        }
        public double MaxCover { get { return _maxCover; } 
            set
            {
                SetProperty(ref _maxCover, value);
                Evaluator.UpdateVariable("MaxCover", value);
                UpdateConditions();
            }
        }
        public double ConflictAbove { get { return _conflictAbove; } 
            set
            {
                SetProperty(ref _conflictAbove, value);
                Evaluator.UpdateVariable("ConflictAbove", value);
                UpdateConditions();
            }
        }
        public double ConflictBelow { get { return _conflictBelow; } 
            set
            {
                SetProperty(ref _conflictBelow, value);
                Evaluator.UpdateVariable("ConflictBelow", value);
                UpdateConditions();
            }
        }

        public ExpressionEvaluator Evaluator { get; set; }

        private double _length;
        private double _depth;
        private double _surfaceElevation;
        private double _mainElevation;
        private double _minCover;
        private double _maxCover;
        private double _conflictAbove;
        private double _conflictBelow;
        /// <summary>
        /// Fields are set directly, bypassing the setters, so no evaluation or notification runs
        /// before Evaluator exists. The evaluator is then seeded in the order D, L, MinCover,
        /// MaxCover, SurfElev, MainElev, ConflictAbove, ConflictBelow, which differs from the order
        /// of the properties.
        /// </summary>
        public VmRuleSetTesting(VmServiceConnectionsSetting parent) : base(Icons.Name)
        {
            Parent = parent;
            _length = 10.0;
            _depth = 5.0;
            _surfaceElevation = 115.0;
            _mainElevation = 100.0;
            _minCover = 5.0;
            _maxCover = 6.0;
            _conflictAbove = 3.0;
            _conflictBelow = 3.0;
            Evaluator = new ExpressionEvaluator(D, L, MinCover, MaxCover, SurfElev, MainElev, ConflictAbove, ConflictBelow);
        }

        /// <summary>
        /// Loads the saved values into the fields without evaluating anything. This constructor
        /// does not create Evaluator, so it stays null until assigned.
        /// </summary>
        public VmRuleSetTesting(VmServiceConnectionsSetting parent, SCSettings.RuleSets.SettingsRuleSetTesting mRuleSetTesting) : base(Icons.Name)
        {
            Parent = parent;
            _length = mRuleSetTesting.Length;
            _depth = mRuleSetTesting.Depth;
            _surfaceElevation = mRuleSetTesting.SurfaceElevation;
            _mainElevation = mRuleSetTesting.MainElevation;
            _minCover = mRuleSetTesting.MinCover;
            _maxCover = mRuleSetTesting.MaxCover;
            _conflictAbove = mRuleSetTesting.ConflictAbove;
            _conflictBelow = mRuleSetTesting.ConflictBelow;
        }

        /// <summary>
        /// Stops quietly when there is no parent or no rule sets. Otherwise every condition's
        /// Status is overwritten with the evaluator's result for its Expression, using the current
        /// values.
        /// </summary>
        private void UpdateConditions()
        {
            if (Parent == null)
                return;
            if (Parent.RuleSets == null)
                return;
            foreach(var ruleSet in Parent.RuleSets.RuleSets)
            {
                foreach(var condition in ruleSet.Conditions)
                {
                    condition.Status = Evaluator.Evaluate(condition.Expression);
                }
            }
        }
        /// <summary>
        /// Reads back through the properties into a new settings model with the same fields the
        /// second constructor loads from.
        /// </summary>
        public override SCSettings.SettingsSCBase ToModel()
        {
            return new SCSettings.RuleSets.SettingsRuleSetTesting()
            {
                Length = L,
                Depth = D,
                SurfaceElevation = SurfElev,
                MainElevation = MainElev,
                MinCover = MinCover,
                MaxCover = MaxCover,
                ConflictAbove = ConflictAbove,
                ConflictBelow = ConflictBelow
            };
        }
    }
}
