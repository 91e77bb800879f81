/*
 * Holds the choice made in the swap-template window: the setting, rule set and template. Picking
 * another setting resets rule set and template to that setting's first entries, and the OK command
 * closes the window with a true dialog result.
 */
namespace ZalteVia.ViewModels.Linking
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using PipeNetworkTools.Graphics;
    using MELMEVEX_AppCoreResources.Core;
    using ZalteVia.ViewModels.Settings;
    using ZalteVia.ViewModels.Settings.RuleSets;
    using ZalteVia.ViewModels.Settings.Templates;

    /// <summary>
    /// The setting, rule set and template chosen in the swap-template window.
    /// </summary>
    public class VmServiceConnectionsSwapTemplate : BaseViewModel
    {
        private VmServiceConnectionsSetting _setting;
        private VmRuleSet _ruleSet;
        private VmTemplateBase _template;
        public ICommand _okCommand;

        /// <summary>
        /// The initial selection goes into the fields directly, so no change notification fires and
        /// the Setting setter does not replace the given rule set and template.
        /// </summary>
        public VmServiceConnectionsSwapTemplate(VmServiceConnectionsSettings settings, VmServiceConnectionsSetting setting, VmRuleSet ruleSet, VmTemplateBase template) : base(Icons.Name)
        {
            Settings = settings;
            _setting = setting;
            _ruleSet = ruleSet;
            _template = template;
        }

        public VmServiceConnectionsSettings Settings { get; }

        /// <summary>
        /// Choosing another setting takes its first rule set and template.
        /// </summary>
        public VmServiceConnectionsSetting Setting
        {
            get => _setting;
            set
            {
                // SetProperty reports no change for the same value, so reselecting the current
                // setting keeps the chosen rule set and template.
                if (!SetProperty(ref _setting, value)) return;
                RuleSet = _setting?.RuleSets?.RuleSets?.FirstOrDefault();
                Template = _setting?.Templates?.FirstOrDefault();
            }
        }

        public VmRuleSet RuleSet
        {
            get => _ruleSet;
            set => SetProperty(ref _ruleSet, value);
        }

        public VmTemplateBase Template
        {
            get => _template;
            set => SetProperty(ref _template, value);
        }

        /// <summary>
        /// Receives the window, confirms it and closes it.
        /// </summary>
        public ICommand OkCommand => _okCommand ??= new RelayCommand(x =>
        {
            // The command parameter has to be the window itself; any other parameter does nothing.
            if (!(x is Window window)) return;
            // WPF accepts DialogResult only on a window opened with ShowDialog, else it throws
            // InvalidOperationException; true becomes ShowDialog's return value.
            window.DialogResult = true;
            window.Close();
        });
    }
}
