/*
 * Top-level view model for the service connection window. It combines a settings view model and a
 * linking view model with the window's visibility. Stored settings are read once, through the
 * service, during construction.
 */
using System.Collections.Generic;

using PipeNetworkTools.Graphics;

using ZalteVia.ViewModels.Linking;
using ZalteVia.ViewModels.Settings;
using ZalteVia.Services;

using SCSettings;
using System;
using System.Windows;

namespace ZalteVia.ViewModels
{
    public class VmServiceConnections : BaseViewModelWindow
    {
        public IServiceConnectionService ServiceConnService { get; set; }

        public VmServiceConnectionLinking Linking { get; set; }

        public VmServiceConnectionsSettings Settings { get; set; }

        // Held as int so that the view model loads where WPF cannot (the console host under Mono).
        private int _windowVisibility;

        /// <summary>
        /// Because the value is held as an int, SetProperty compares ints, and setting the same
        /// visibility again raises nothing.
        /// </summary>
        public Visibility WindowVisibility
        {
            get => (Visibility)this._windowVisibility;
            set => this.SetProperty(ref this._windowVisibility, (int)value);
        }

        public VmServiceConnections(IServiceConnectionService serviceConnService, IServiceConnectionsLinkingService service, List<VmPartsList> partsLists) : base(Icons.Name)
        {
            this._windowVisibility = (int)Visibility.Visible;

            this.ServiceConnService = serviceConnService;

            SettingsServiceConnectionSettings sett = ServiceConnService.ReadSettings();

            // When ReadSettings returns null, the settings view model is built with the
            // constructor that takes no settings object.
            this.Settings = sett == null ? new VmServiceConnectionsSettings(this, serviceConnService, partsLists) : new VmServiceConnectionsSettings(this, serviceConnService, sett, partsLists);

            // Created after Settings; both child view models receive this instance as their
            // parent.
            this.Linking = new VmServiceConnectionLinking(this, service);

        }

        public override SettingsSCBase ToModel()
        {
            throw new NotSupportedException();
        }
    }
}
