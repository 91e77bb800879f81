/*
 * Builds the top-level service-connections window model from stored settings and the available
 * parts lists. The settings model is created first, from saved settings when ReadSettings returns
 * any and from defaults otherwise. The links model is then built from the connections that the
 * linking service reads using those settings.
 */
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ObroTia.Alias;
using ZalteVia.Services;
using ZalteVia.ViewModels.Linking;
using ZalteVia.ViewModels.Settings;
using ZalteVia.ViewModels.Settings.Templates;
using System;
using System.Collections.Generic;

namespace ZalteVia.ViewModels
{
    public class VmServiceConnectionsManager : BaseViewModelWindow
    {
        #region Fields
        private VmServiceConnectionsLinks _links;
        private VmServiceConnectionsSettings _settings;
        #endregion
        #region Properties
        public IServiceConnectionService ServiceConnService { get; set; }
        public VmServiceConnectionsLinks Links
        {
            get { return _links; }
            set { SetProperty(ref _links, value); }
        }
        public VmServiceConnectionsSettings Settings
        {
            get { return _settings; }
            set { SetProperty(ref _settings, value); }
        }
        #endregion
        public VmServiceConnectionsManager(IServiceConnectionService serviceConnService, IServiceConnectionsLinkingService service, List<VmPartsList> partsLists) : base(Icons.Name)
        {
            ServiceConnService = serviceConnService;
            var settings = ServiceConnService.ReadSettings();
            // Both forms pass this manager as the parent, together with the parts lists.
            Settings = (settings == null) ? new VmServiceConnectionsSettings(this, serviceConnService, partsLists) : new VmServiceConnectionsSettings(this, serviceConnService, settings, partsLists);
            // Must follow the Settings assignment, because the read takes the settings model as
            // its input.
            Links = new VmServiceConnectionsLinks(this, service, service.ReadServiceConnections(Settings));
        }

        public override SCSettings.SettingsSCBase ToModel()
        {
            throw new NotImplementedException();
        }
    }
}
