/*
 * Shared static item sources for lists and combo boxes. The align mode and elevation calculation
 * mode choices are built once, when the class is first used. The pipe network name lists are read
 * from the current drawing on first access. Every binding gets the same collection instances, so
 * all views share the same item objects.
 */
using MELMEVEX_AppCoreResources.Core;
using ObroTia.Alias;
using ZalteVia.ViewModels;

using PipeNetworkTools.Graphics;
using PipeNetworkTools.UI;

using RaldaTia.Localization;
using Settings.Enums;

using System.Collections.ObjectModel;
using System.Linq;

namespace ZalteVia.ViewModels
{
    public static class VmItemSourcesAlias
    {
        private static ObservableCollection<VmEnumListItem<AlignMode>> _alignModeList;

        private static ObservableCollection<VmEnumListItem<SCSettings.Enums.ElevationCalculationMode>> _elevationCalculationModes;

        private static ObservableCollection<ListItem> _pipeNetworks;

        private static ObservableCollection<ListItem> _pipeNetworksNoDataReferences;

        public static ObservableCollection<VmEnumListItem<AlignMode>> AlignModeList { get; }

        public static ObservableCollection<VmEnumListItem<SCSettings.Enums.ElevationCalculationMode>> ElevationCalculationModes { get; }

        /// <summary>
        /// Built on the first read from the names that GetPipeNetworkNamesInDwg returns with
        /// references included. Each name gets the pipe network icon, and the list is sorted by
        /// name. Later reads return the cached collection, so a network added to the drawing
        /// afterwards is not listed.
        /// </summary>
        public static ObservableCollection<ListItem> PipeNetworks => _pipeNetworks ??
                                                                    (_pipeNetworks = new ObservableCollection<ListItem>(
                                                                        GenPipeNetworkFunctions
                                                                        .GetPipeNetworkNamesInDwg(excludeReferences: false)
                                                                        .Select(x => new ListItem(x, Icons.PipeNetwork))
                                                                        .OrderBy(
                                                                            x => x.Text)
                                                                    ));

        /// <summary>
        /// Same as PipeNetworks but built with excludeReferences true, in a separate cache of its
        /// own.
        /// </summary>
        public static ObservableCollection<ListItem> PipeNetworksNoDataReferences =>
            _pipeNetworksNoDataReferences ??
            (_pipeNetworksNoDataReferences = new ObservableCollection<ListItem>(
                GenPipeNetworkFunctions
                .GetPipeNetworkNamesInDwg(excludeReferences: true)
                .Select(x => new ListItem(x, Icons.PipeNetwork))
                .OrderBy(
                    x => x.Text)
            ));

        static VmItemSourcesAlias()
        {
            // The backing fields are still null when the static constructor runs, so ??= always
            // builds here. Each item's enum-derived Text is replaced by a keyword string, and the
            // order written below is the display order.
            AlignModeList = _alignModeList ??= new ObservableCollection<VmEnumListItem<AlignMode>>
            {
                new(AlignMode.Top) { Text = Keywords.KeywordTop },

                new(AlignMode.Crown) { Text = Keywords.KeywordCrown },

                new(AlignMode.Centerline) { Text = Keywords.KeywordCenterline },

                new(AlignMode.Invert) { Text = Keywords.KeywordInvert },

                new(AlignMode.Bottom) { Text = Keywords.KeywordBottom }
            };

            // Holds every ElevationCalculationMode value, in the order Enum.GetValues returns
            // them, with text and icon looked up by each value's key.
            ElevationCalculationModes = _elevationCalculationModes ??=
                new ObservableCollection<VmEnumListItem<SCSettings.Enums.ElevationCalculationMode>>
                    (VmEnumListItem<SCSettings.Enums.ElevationCalculationMode>.GetList());
        }
    }
}
