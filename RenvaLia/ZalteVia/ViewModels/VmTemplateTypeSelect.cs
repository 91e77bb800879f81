/*
 * Backs a dialog for adding a template. The user picks a service connection type from
 * TemplateTypes and optionally a template, and OK or Cancel hands the outcome to the parent
 * setting's FinishAddTemplate.
 */
using MELMEVEX_AppCoreResources.Core;
using ZalteVia.ViewModels.Settings;
using ZalteVia.ViewModels.Settings.Templates;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using PipeNetworkTools.Graphics;

namespace ZalteVia.ViewModels
{
    public class VmTemplateTypeSelect : BaseViewModel
    {
        #region Fields
        private VmTemplateBase _template;
        #endregion
        #region Properties
        public VmServiceConnectionsSetting Parent { get; set; }
        public List<VmEnumListItem<SCSettings.Enums.ServiceConnectionType>> TemplateTypes { get; set; }
        public ObservableCollection<VmTemplateBase> Templates { get; set; }
        public VmTemplateBase Template
        {
            get { return _template; }
            set { SetProperty(ref _template, value); }
        }
        #endregion
        public VmTemplateTypeSelect(VmServiceConnectionsSetting parent) : base(Icons.Name)
        {
            Templates = new ObservableCollection<VmTemplateBase>();
            TemplateTypes = VmEnumListItem<SCSettings.Enums.ServiceConnectionType>.GetList();
            Parent = parent;
            // Preselects the second entry of the list; FirstOrDefault returns null when the list
            // has fewer than two items, so at least two are needed here.
            TemplateTypes.Skip(1).FirstOrDefault().IsSelected = true;
        }
        public ICommand _okCommand;
        public ICommand OkCommand
        {
            get
            {
                // Created once and then cached; the command sends the first selected type, or null
                // if none is selected, together with the current Template.
                if (_okCommand == null) _okCommand = new RelayCommand(x => Parent.FinishAddTemplate(this.TemplateTypes?.Where(y=>y.IsSelected).FirstOrDefault(), this.Template));
                return _okCommand;
            }
        }
        public ICommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                // Cancel reports null for both the type and the template, so FinishAddTemplate
                // receives no choice.
                if (_cancelCommand == null) _cancelCommand = new RelayCommand(x => Parent.FinishAddTemplate(null,null));
                return _cancelCommand;
            }
        }

        public override SCSettings.SettingsSCBase ToModel()
        {
            throw new System.NotImplementedException();
        }
    }
}
