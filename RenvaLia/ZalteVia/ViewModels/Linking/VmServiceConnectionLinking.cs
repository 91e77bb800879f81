namespace ZalteVia.ViewModels.Linking
{
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Input;

    using SCSettings;
    using SCSettings.Enums;

    using PipeNetworkTools.Graphics;
    using PipeNetworkTools.UI.ViewModels;

    using MELMEVEX_AppCoreResources.Core;

    using ZalteVia.Services;
    using ZalteVia.ViewModels.Settings;
    using ZalteVia.ViewModels.Settings.RuleSets;

    /// <summary>
    /// Defines the <see cref="VmServiceConnectionLinking" />.
    /// </summary>
    public class VmServiceConnectionLinking : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Defines the ServiceConnectionsLinkingService.
        /// </summary>
        public readonly IServiceConnectionsLinkingService ServiceConnectionsLinkingService;

        /// <summary>
        /// Defines the _mainlineNetwork.
        /// </summary>
        private ACADListItem _mainlineNetwork;

        /// <summary>
        /// Defines the _serviceConnectionNetwork.
        /// </summary>
        private ACADListItem _serviceConnectionNetwork;

        /// <summary>
        /// Defines the _setting.
        /// </summary>
        private VmServiceConnectionsSetting _setting;

        /// <summary>
        /// Defines the _ruleSet.
        /// </summary>
        private VmRuleSet _ruleSet;

        /// <summary>
        /// Defines the _layer.
        /// </summary>
        private ListItem _layer;

        /// <summary>
        /// Defines the _selectionType.
        /// </summary>
        private ServiceConnectionSelectionType _selectionType;

        /// <summary>
        /// Defines the _serviceConnectionSurface.
        /// </summary>
        private ACADListItem _serviceConnectionSurface;

        /// <summary>
        /// Defines the _showLateralNetworkAndSurface.
        /// </summary>
        private int _showLateralNetworkAndSurface;

        /// <summary>
        /// Defines the _links.
        /// </summary>
        private VmServiceConnectionsLinks _links;

        /// <summary>
        /// Defines the _networkNameVisibility.
        /// </summary>
        private int _networkNameVisibility;

        /// <summary>
        /// Defines the _networkAddName.
        /// </summary>
        private VmName _networkAddName;

        /// <summary>
        /// Set command _addNetwork.
        /// </summary>
        public ICommand _addNetwork;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the Parent.
        /// </summary>
        public VmServiceConnections Parent { get; set; }

        /// <summary>
        /// Gets or sets the Networks.
        /// </summary>
        public ObservableCollection<ACADListItem> Networks { get; set; }

        /// <summary>
        /// Gets or sets the NetworkNoDataReferences.
        /// </summary>
        public ObservableCollection<ACADListItem> NetworkNoDataReferences { get; set; }

        /// <summary>
        /// Gets or sets the MainlineNetwork.
        /// </summary>
        public ACADListItem MainlineNetwork
        {
            get => _mainlineNetwork;
            set => SetProperty(ref _mainlineNetwork, value);
        }

        /// <summary>
        /// Gets or sets the ServiceConnectionNetwork.
        /// </summary>
        public ACADListItem ServiceConnectionNetwork
        {
            get => _serviceConnectionNetwork;
            set => SetProperty(ref _serviceConnectionNetwork, value);
        }

        /// <summary>
        /// Gets or sets the Setting.
        /// </summary>
        public VmServiceConnectionsSetting Setting
        {
            get => _setting;
            set => SetProperty(ref _setting, value);
        }

        /// <summary>
        /// Gets or sets the RuleSet.
        /// </summary>
        public VmRuleSet RuleSet
        {
            get => _ruleSet;
            set => SetProperty(ref _ruleSet, value);
        }

        /// <summary>
        /// Gets or sets the Layers.
        /// </summary>
        public ObservableCollection<ListItem> Layers { get; set; }

        /// <summary>
        /// Gets or sets the Layer.
        /// </summary>
        public ListItem Layer
        {
            get => _layer;
            set => SetProperty(ref _layer, value);
        }

        /// <summary>
        /// Gets or sets the SelectionType.
        /// </summary>
        public ServiceConnectionSelectionType SelectionType
        {
            get => _selectionType;
            set
            {
                SetProperty(ref _selectionType, value);
                // Branches on the field after SetProperty, so visibility follows the stored value
                // even when it did not change.
                switch (_selectionType)
                {
                    case ServiceConnectionSelectionType.Selection:
                        // Direct selection does not need the lateral network and surface pickers.
                        ShowLateralNetworkAndSurface = Visibility.Collapsed;
                        break;
                    case ServiceConnectionSelectionType.SelectiveAreaFill:
                        // Area fill needs a lateral network and a surface, so the pickers are
                        // shown.
                        ShowLateralNetworkAndSurface = Visibility.Visible;
                        break;
                    case ServiceConnectionSelectionType.ExternalReference:
                        ShowLateralNetworkAndSurface = Visibility.Visible;
                        break;
                    case ServiceConnectionSelectionType.Unreferenced:
                        ShowLateralNetworkAndSurface = Visibility.Collapsed;
                        break;
                    // Any other value leaves the visibility as it was.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Surfaces.
        /// </summary>
        public ObservableCollection<ACADListItem> Surfaces { get; set; }

        /// <summary>
        /// Gets or sets the ServiceConnectionSurface.
        /// </summary>
        public ACADListItem ServiceConnectionSurface
        {
            get => _serviceConnectionSurface;
            set => SetProperty(ref _serviceConnectionSurface, value);
        }

        /// <summary>
        /// Gets or sets the ShowLateralNetworkAndSurface.
        /// </summary>
        public Visibility ShowLateralNetworkAndSurface
        {
            get => (Visibility)_showLateralNetworkAndSurface;
            set => SetProperty(ref _showLateralNetworkAndSurface, (int)value);
        }

        /// <summary>
        /// Gets or sets the Links.
        /// </summary>
        public VmServiceConnectionsLinks Links
        {
            get => _links;
            set => SetProperty(ref _links, value);
        }

        /// <summary>
        /// Gets or sets the NetworkNameVisibility.
        /// </summary>
        public Visibility NetworkNameVisibility
        {
            get => (Visibility)_networkNameVisibility;
            set => SetProperty(ref _networkNameVisibility, (int)value);
        }

        /// <summary>
        /// Gets or sets the NetworkAddName.
        /// </summary>
        public VmName NetworkAddName
        {
            get => _networkAddName;
            set => SetProperty(ref _networkAddName, value);
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="VmServiceConnectionLinking"/> class.
        /// </summary>
        public VmServiceConnectionLinking(VmServiceConnections parent, IServiceConnectionsLinkingService service) : base(Icons.Name)
        {
            ServiceConnectionsLinkingService = service;
            // The new-network name editor starts hidden until AddNetwork is run.
            NetworkNameVisibility = Visibility.Collapsed;
            // Links is set through its field, so no change notice is raised during construction.
            _links = new VmServiceConnectionsLinks(this, service);
            Parent = parent;
            // Networks is built with GetPipeNetworks(false) and the second list with
            // GetPipeNetworks(true); the lateral network is chosen from the second list.
            Networks = new ObservableCollection<ACADListItem>(service.GetPipeNetworks(false));
            NetworkNoDataReferences = new ObservableCollection<ACADListItem>(service.GetPipeNetworks(true));
            // Defaults go to the fields directly, so no setter runs and no change notice is raised
            // while the model is built.
            _mainlineNetwork = Networks.FirstOrDefault();

            // Default Paraemter Settings
            _serviceConnectionNetwork = NetworkNoDataReferences.FirstOrDefault(x => x.Text != MainlineNetwork?.Text);
            // Parent must be assigned before this line, because the default setting is read from
            // it.
            _setting = Parent.Settings.Settings.FirstOrDefault();
            // Null-conditional access gives a null rule set when there is no setting or it has no
            // rule sets.
            _ruleSet = Setting?.RuleSets?.RuleSets?.FirstOrDefault();
            Layers = VmItemSources.Layers;
            // Prefers the layer named "1"; otherwise the first layer, or null when the list is
            // empty.
            _layer = Layers
                .Where(x => x.Text == "1")
                .DefaultIfEmpty(Layers.FirstOrDefault())
                .FirstOrDefault();
            Surfaces = new ObservableCollection<ACADListItem>(service.GetTinSurfaces());
            _serviceConnectionSurface = Surfaces.FirstOrDefault();
            // Set through the property, not the field, so the switch also sets
            // ShowLateralNetworkAndSurface, collapsed for Selection.
            SelectionType = ServiceConnectionSelectionType.Selection;
        }

        /// <summary>
        /// Gets the AddNetwork.
        /// </summary>
        public ICommand AddNetwork
        {
            get
            {
                // Built once and reused, so the bound command instance never changes.
                return _addNetwork ??= new RelayCommand(
                x => OnAddNetwork());
            }
        }

        /// <summary>
        /// The OnAddNetwork.
        /// </summary>
        public void OnAddNetwork()
        {
            NetworkNameVisibility = Visibility.Visible;
            // Each call replaces any editor already open with a new one that starts with an empty
            // name.
            NetworkAddName = new VmName(string.Empty, (NameEditResult result) =>
            {
                if (!result.WasCancelled)
                {
                    // A network added this way exists only in the lists here; the name is not
                    // checked and can be empty or a duplicate.
                    ACADListItem newNetwork = new ACADListItem(result.Name, Icons.PipeNetwork, null, "");
                    Networks.Add(newNetwork);
                    // Added to both lists so it can be chosen as mainline or lateral, and it
                    // becomes the lateral selection.
                    NetworkNoDataReferences.Add(newNetwork);
                    ServiceConnectionNetwork = newNetwork;
                }
                // Runs on both OK and Cancel, so the editor always closes.
                NetworkAddName = null;
                NetworkNameVisibility = Visibility.Collapsed;
            });
        }
    }
}
