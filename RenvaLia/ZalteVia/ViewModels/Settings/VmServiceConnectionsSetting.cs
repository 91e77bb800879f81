/*
 * View model for one service-connection setting. It holds the setting's templates, rule sets,
 * three name formats (services, structures, pipes) and tolerances. It is built either empty or
 * from a stored SCSettings.SettingsServiceConnectionSetting, and ToModel converts it back into
 * one. Choosing a template also sets or clears the parent's current canvas. Adding a template
 * takes two steps: OnAddTemplate fills and shows the type selector, then FinishAddTemplate hides
 * it and adds either a copy of an existing template or a new template of the chosen type.
 */
using MELMEVEX_AppCoreResources.Core;
using UIStrings = RaldaTia.Localization.UIStrings;
using ObroTia.Alias;
using SCSettings.Enums;
using ZalteVia.Extensions;
using ZalteVia.theme;
using ZalteVia.ViewModels.Settings.RuleSets;
using ZalteVia.ViewModels.Settings.Templates;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ZalteVia.ViewModels.Settings
{
    /// <summary>
    /// Both constructors and the Template setter dereference the parent, so an instance needs a
    /// non-null parent from the moment it is created.
    /// </summary>
    public class VmServiceConnectionsSetting : BaseViewModel
    {
        /// <summary>
        /// A new Guid for a fresh setting, or the stored Id when loaded; ToModel writes it back
        /// unchanged.
        /// </summary>
        public Guid Id { get; set; }
        public VmServiceConnectionsSettings Parent { get; set; }
        public ObservableCollection<VmTemplateBase> Templates { get; set; }

        private VmTemplateBase _template;
        /// <summary>
        /// The canvas update runs on every set, even when SetProperty sees no change.
        /// </summary>
        public VmTemplateBase Template
        {
            get { return _template; }
            set 
            { 
                SetProperty(ref _template, value);

                // A custom template's canvas becomes the parent's current canvas and is zoomed to
                // extents. Slope, elevation or null clears the current canvas.
                if (_template is VmTemplateCustom vmTemplateCustom)
                {
                    Parent.CanvasDisplaySettings.CurrentCanvas = vmTemplateCustom.VmCanvas;
                    vmTemplateCustom.VmCanvas.OnZoomToExtents();
                }
                else
                {
                    Parent.CanvasDisplaySettings.CurrentCanvas = null;
                }
            }
        }

        public VmRuleSets RuleSets { get;set; }
        public VmNameFormat NameFormatServices { get; set; }
        public VmNameFormat NameFormatPipes { get; set; }
        public VmNameFormat NameFormatStructures { get; set; }

        /// <summary>
        /// The visibility is kept as an int and cast to and from Visibility in the accessors, so
        /// SetProperty works on the int field.
        /// </summary>
        private int _typeSelectorVisibility;
        public Visibility TypeSelectorVisibility
        {
            get
            {
                return (Visibility)_typeSelectorVisibility;
            }
            set
            {
                SetProperty(ref _typeSelectorVisibility, (int)value);
            }
        }
        public VmTemplateTypeSelect TemplateTypeSelect { get; set; }
        public VmRuleSetTesting RuleSetTesting { get; set; }

        public VmServiceConnectionsTolerances Tolerances { get; set; }

        /// <summary>
        /// Fresh setting. The name counts the existing settings, so a parent that already holds two
        /// settings gives the prefix followed by "_3". Templates start empty and Template stays
        /// null.
        /// </summary>
        public VmServiceConnectionsSetting(VmServiceConnectionsSettings parent) : base(PipeNetworkTools.Graphics.Icons.Name)
        {
            this.Id = Guid.NewGuid();
            this.Parent = parent;            
            this.Name = UIStringsAlias.SettingNamePrefix + "_" + (parent.Settings.Count + 1).ToString();
            this.ImageSource = PipeNetworkTools.Graphics.Icons.SettingsGlobal;           
            this.Templates = new ObservableCollection<VmTemplateBase>();
            this.RuleSets = new VmRuleSets(this);

            this.TypeSelectorVisibility = Visibility.Collapsed;
            this.TemplateTypeSelect = new VmTemplateTypeSelect(this);

            this.RuleSetTesting = new VmRuleSetTesting(this);

            // Gives the new setting one rule set from the start.
            this.RuleSets.OnAddRuleSet();

            // The name formats are read from a newly constructed settings object, so they start
            // with whatever defaults that object carries.
            this.NameFormatServices = GetNameTemplateService(new SCSettings.SettingsServiceConnectionSetting());
            this.NameFormatStructures = GetNameTemplateStructure(new SCSettings.SettingsServiceConnectionSetting());
            this.NameFormatPipes = GetNameTemplatePipe(new SCSettings.SettingsServiceConnectionSetting());

            // Tolerances combine the parent's tolerance service with a default tolerances object.
            this.Tolerances = new VmServiceConnectionsTolerances(
                    this.Parent.ServiceConnectionService.GetTolerancesService(),
                    new SCSettings.SettingsServiceConnectionTolerances());
        }

        /// <summary>
        /// Rebuilds the view model from a stored setting, keeping its Id and Name and mirroring the
        /// name into Text.
        /// </summary>
        public VmServiceConnectionsSetting(VmServiceConnectionsSettings parent, SCSettings.SettingsServiceConnectionSetting setting)
            : base(PipeNetworkTools.Graphics.Icons.Name)
        {
            this.Id = setting.Id;
            this.Parent = parent;
            this.Name = setting.Name;
            this.Text = this.Name;
            this.Templates = new ObservableCollection<VmTemplateBase>(); ;
            this.RuleSets = new VmRuleSets(this);            
            this.ImageSource = PipeNetworkTools.Graphics.Icons.SettingsGlobal;
            this.RuleSetTesting = new VmRuleSetTesting(this);
            // Each stored template is wrapped by the view model of its runtime type. Any other
            // template type is skipped and is lost on the next ToModel.
            foreach (SCSettings.Templates.SettingsTemplateBase item in setting.Templates)
            {
                if (item is SCSettings.Templates.SettingsTemplateSlope slope)
                {
                   this.Templates.Add(new VmTemplateSlope(this, slope));
                }
                else if (item is SCSettings.Templates.SettingsTemplateElevation elevation)
                {
                    this.Templates.Add(new VmTemplateElevation(this, elevation));
                }
                else if (item is SCSettings.Templates.SettingsTemplateCustom custom)
                {
                    this.Templates.Add(new VmTemplateCustom(this, custom));
                }
            }

            // Rule sets are wrapped in stored order, with the VmRuleSets container as their owner.
            foreach (SCSettings.RuleSets.SettingsRuleSet item in setting.RuleSets)
            {
                this.RuleSets.RuleSets.Add(new VmRuleSet(RuleSets, item));
            }

            this.TypeSelectorVisibility = Visibility.Collapsed;
            // Runs after Templates is filled, so the setter can wire the canvas when the first
            // template is custom. With no templates it gets null, which clears the canvas.
            this.Template = Templates.FirstOrDefault();
            this.TemplateTypeSelect = new VmTemplateTypeSelect(this);
            // Selects the first rule set, or null when none were stored.
            this.RuleSets.RuleSet = RuleSets.RuleSets.FirstOrDefault();

            // These read NameFormat, NumberFormat, StartingNumber and Increment from the stored
            // setting's format objects.
            this.NameFormatServices = GetNameTemplateService(setting);
            this.NameFormatStructures = GetNameTemplateStructure(setting);
            this.NameFormatPipes = GetNameTemplatePipe(setting);

            // Unlike the fresh constructor, the stored tolerances are passed in place of defaults.
            this.Tolerances = new VmServiceConnectionsTolerances(
                    this.Parent.ServiceConnectionService.GetTolerancesService(),
                    setting.Tolerances);
        }    
        
        /// <summary>
        /// Builds the service name format. Each tuple pairs a localized label with the literal
        /// token text that appears in a format string. Header, tokens and stored values go to
        /// VmNameFormat together.
        /// </summary>
        private VmNameFormat GetNameTemplateService(SCSettings.SettingsServiceConnectionSetting setting)
        {
            return new VmNameFormat(
            this,
            UIStringsAlias.VmServiceConnectionsSettingNameServiceFormatHeader,
                [Tuple.Create<string, string>(UIStrings.ComboRenameNextCounter, "<[Next Counter]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingStartStructure, "<[Start Structure]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingEndStructure, "<[End Structure]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingMainPipe, "<[Main Pipe]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingSetting, "<[Setting]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingRuleSet, "<[Rule Set]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingTemplate, "<[Template]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingSlope, "<[Slope]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingElevation, "<[Elevation]>")],
            setting.NameFormatServices.NameFormat,
            setting.NameFormatServices.NumberFormat,
            setting.NameFormatServices.StartingNumber,
            setting.NameFormatServices.Increment
            );
        }

        /// <summary>
        /// Same shape as the service format, with structure-specific tokens. The stored format is
        /// first passed through Replace so that "&lt;[Next]&gt;" becomes "&lt;[Next Counter]&gt;",
        /// the token this list offers. For example "MH-&lt;[Next]&gt;" loads as "MH-&lt;[Next
        /// Counter]&gt;".
        /// </summary>
        private VmNameFormat GetNameTemplateStructure(SCSettings.SettingsServiceConnectionSetting setting)
        {
            return new VmNameFormat(
            this,
            UIStringsAlias.VmServiceConnectionsSettingNameStructuresFormatHeader,
                [Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingNetworkName, "<[Network Name]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingRefSurfaceName, "<[Ref Surface Name]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingRefAlignmentName, "<[Ref Alignment Name]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingPartSizeName, "<[Part Size Name]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingNextCounter, "<[Next Counter]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingSetting, "<[Setting]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingRuleSet, "<[Rule Set]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingTemplate, "<[Template]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingSlope, "<[Slope]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingElevation, "<[Elevation]>")],
            setting.NameFormatStructures.NameFormat.Replace("<[Next]>", "<[Next Counter]>"),
            setting.NameFormatStructures.NumberFormat,
            setting.NameFormatStructures.StartingNumber,
            setting.NameFormatStructures.Increment
            );
        }

        /// <summary>
        /// Pipe format. It has the structure tokens plus upstream and downstream structure name
        /// tokens, and the stored format is used without rewriting.
        /// </summary>
        private VmNameFormat GetNameTemplatePipe(SCSettings.SettingsServiceConnectionSetting setting)
        {
            return new VmNameFormat(
            this,
            UIStringsAlias.VmServiceConnectionsSettingNamePipesFormatHeader,
                [Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingNetworkName, "<[Network Name]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingRefSurfaceName, "<[Ref Surface Name]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingRefAlignmentName, "<[Ref Alignment Name]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingPartSizeName, "<[Part Size Name]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingNextCounter, "<[Next Counter]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingUpstreamStructureDownName, "<[Upsteam Structure Name]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingDownstreamStructureName, "<[Downstream Structure Name]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingSetting, "<[Setting]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingRuleSet, "<[Rule Set]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingTemplate, "<[Template]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingSlope, "<[Slope]>"),
                Tuple.Create<string, string>(UIStringsAlias.ServiceConnectionsSettingElevation, "<[Elevation]>")],
            setting.NameFormatPipes.NameFormat,
            setting.NameFormatPipes.NumberFormat,
            setting.NameFormatPipes.StartingNumber,
            setting.NameFormatPipes.Increment
            );
        }

        #region Commands

        /// <summary>
        /// The RelayCommand is created on first access and cached in _addTemplate, so every later
        /// get returns the same instance.
        /// </summary>
        public ICommand AddTemplate
        {
            get
            {
                if (_addTemplate == null) _addTemplate = new RelayCommand(x => this.OnAddTemplate());
                return _addTemplate;
            }
        }        
        public ICommand _addTemplate;

        /// <summary>
        /// First step of adding a template. It refills the selector with this setting's templates
        /// sorted by name, as candidates to copy.
        /// </summary>
        public void OnAddTemplate()
        {
            this.TemplateTypeSelect.Templates.Clear();
            
            this.TemplateTypeSelect.Templates.AddRange(Templates.OrderBy(x => x.Name));

            // Preselects the current Template if it is in the list. Otherwise it falls back to the
            // first entry, which is null when there are no templates.
            this.TemplateTypeSelect.Template = this.TemplateTypeSelect.Templates.Where(x => x == Template).FirstOrDefault();

            if (this.TemplateTypeSelect.Template == null)
            {
                this.TemplateTypeSelect.Template = this.TemplateTypeSelect.Templates.FirstOrDefault();
            }

            // Showing the selector is what lets the user pick a type. FinishAddTemplate hides it
            // again.
            this.TypeSelectorVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Second step. Visibility is collapsed before the null check, so a cancelled choice (null
        /// templateType) still closes the selector without adding anything.
        /// </summary>
        public void FinishAddTemplate(VmEnumListItem<ServiceConnectionType> templateType, VmTemplateBase startWithTemplate)
        {
            this.TypeSelectorVisibility = Visibility.Collapsed;
            if (templateType is null) return;

            switch (templateType.Value)
            {
                // None means copy startWithTemplate. It returns with nothing added when there is
                // no template or when ToModel does not give a SettingsTemplateBase.
                case ServiceConnectionType.None:
                    if (startWithTemplate == null) return;

                    if (startWithTemplate.ToModel() is not SCSettings.Templates.SettingsTemplateBase settingTemplateClone) return;

                    // The copy gets a new Guid and a suffixed name, so a template named "Std"
                    // produces "Std_copy" beside it.
                    settingTemplateClone.Name = startWithTemplate.Name + "_copy";
                    settingTemplateClone.Id = Guid.NewGuid();

                    // The slope branch converts with as, while the elevation and custom branches
                    // require both the view model and the cloned model to match. A copy whose
                    // model type does not match adds nothing.
                    if (startWithTemplate is VmTemplateSlope)
                    {
                        VmTemplateSlope copyExisting = new VmTemplateSlope(this, settingTemplateClone as SCSettings.Templates.SettingsTemplateSlope);
                        this.Templates.Add(copyExisting);
                    }
                    else if (startWithTemplate is VmTemplateElevation && settingTemplateClone is SCSettings.Templates.SettingsTemplateElevation settingTemplateElevation)
                    {
                        VmTemplateElevation copyExisting = new VmTemplateElevation(this, settingTemplateElevation);
                        this.Templates.Add(copyExisting);
                    }
                    else if (startWithTemplate is VmTemplateCustom && settingTemplateClone is SCSettings.Templates.SettingsTemplateCustom settingTemplateCustom)
                    {
                        VmTemplateCustom copyExisting = new VmTemplateCustom(this, settingTemplateCustom);
                        this.Templates.Add(copyExisting);
                    }

                    break;
                // Slope, Elevation and Custom each add a new template built only from this
                // setting.
                case ServiceConnectionType.Slope:
                    this.Templates.Add(new VmTemplateSlope(this));
                    break;
                case ServiceConnectionType.Elevation:
                    this.Templates.Add(new VmTemplateElevation(this));
                    break;
                case ServiceConnectionType.Custom:
                    this.Templates.Add(new VmTemplateCustom(this));
                    break;
            }

            // Selects the template just added, which drives the Template setter's canvas logic. If
            // the None branch added nothing, the existing last template is selected.
            this.Template = this.Templates.Last();
        }

        /// <summary>
        /// Lazily created like AddTemplate. It does nothing when no template is selected.
        /// </summary>
        public ICommand DeleteTemplate
        {
            get
            {
                if (_deleteTemplate == null) _deleteTemplate = new RelayCommand(x =>
                {
                    if (Template == null) return;

                    // The template is dropped from CachingContentControl's cache before it leaves
                    // the collection.
                    CachingContentControl.RemoveFromCache(Template);

                    this.Templates.Remove(Template);

                    // Selects the first remaining template, or null when the list is now empty,
                    // which clears the parent's canvas through the setter.
                    Template = Templates.FirstOrDefault();
               });
                return _deleteTemplate;
            }
        }
        public ICommand _deleteTemplate;
        #endregion

        /// <summary>
        /// Builds a new settings object from the current state, keeping the order of the template
        /// and rule-set collections.
        /// </summary>
        public override SCSettings.SettingsSCBase ToModel()
        {
            SCSettings.SettingsServiceConnectionSetting setting = new SCSettings.SettingsServiceConnectionSetting();
            
            setting.Id = this.Id;
            setting.Name = this.Name;

            // Each child's ToModel result is cast with as, so a child that returns another type
            // leaves a null entry in the list.
            setting.Templates =
                this.Templates.Select(
                    (t) =>
                    {
                        return t.ToModel() as SCSettings.Templates.SettingsTemplateBase;
                    }).ToList();

            setting.RuleSets =
                this.RuleSets.RuleSets.Select(
                    (r) =>
                    {
                        return r.ToModel() as SCSettings.RuleSets.SettingsRuleSet;
                    }).ToList();


            // The name formats and the tolerances are converted the same way and become null if
            // their ToModel returns a different type.
            setting.NameFormatServices = this.NameFormatServices.ToModel() as SCSettings.SettingsServiceConnectionNameFormat;
            setting.NameFormatStructures = this.NameFormatStructures.ToModel() as SCSettings.SettingsServiceConnectionNameFormat;
            setting.NameFormatPipes = this.NameFormatPipes.ToModel() as SCSettings.SettingsServiceConnectionNameFormat;

            setting.Tolerances = this.Tolerances.ToModel() as SCSettings.SettingsServiceConnectionTolerances;

            return setting;
        }
    }
}
