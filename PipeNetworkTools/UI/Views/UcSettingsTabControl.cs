/*
 * Builds a WPF tab control of settings pages from the command settings held by a VmSettings,
 * creating each page's view and view model by reflection from type names stored in the settings.
 * Each tab wraps its view in a content section with a header, a description and active and
 * inactive icons. Each view model is appended to vm.VmSettingsCollection in the same order its tab
 * is added, and the selection methods rely on that order to turn a view model's position into a
 * tab index. The constructors build the tabs first and only then select one, and every selection
 * change scrolls the tab strip toward the selected tab.
 */
using PipeNetworkTools.UI.ViewModels;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using RaldaTia.Modules;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PipeNetworkTools.UI.Views
{
    public partial class UcSettingsTabControl : UserControl
    {
        public UcSettingsTabControl()
        {
            // Builds no tabs, so the tab control holds only what the XAML declares.
            this.InitializeComponent();
        }

        /// <summary>
        /// Builds the tabs, then selects the tab whose settings object is exactly of settingsType;
        /// a null type keeps the default selection.
        /// </summary>
        public UcSettingsTabControl(VmSettings vm, Type settingsType)
        {
            this.InitializeComponent();

            this.BuildSettingsTabs(vm);
            if (settingsType != null)
            {
                this.SetActiveSettingsTab(settingsType);
            }
        }

        /// <summary>
        /// In the BRALARIO feature mode the multiple pipe slope tab is selected first.
        /// </summary>
        public UcSettingsTabControl(VmSettings vm)
        {
            this.InitializeComponent();

            // Tabs must be built first, since SetBralarioSettingsTab searches
            // VmSettingsCollection, which BuildSettingsTabs fills.
            this.BuildSettingsTabs(vm);
            if (Globals.AppData.FeatureName == "BRALARIO")
            {
                this.SetBralarioSettingsTab();
            }
        }



        /// <summary>
        /// Does nothing beyond setting DataContext when SettingsCollection is null; otherwise it
        /// builds one tab for each command flagged DisplayOnSettings whose view and view model
        /// types both resolve and instantiate.
        /// </summary>
        private void BuildSettingsTabs(VmSettings vm)
        {
            this.DataContext = vm;

            if (vm.SettingsCollection != null)
            {
                if (vm.AppCommon != null)
                {
                    if (vm.AppCommon.software != null)
                    {
                        vm.SoftwareDefinition = vm.AppCommon.software;
                    }
                }

                foreach (var item in vm.SettingsCollection.CommandSettings)
                {
                    if (item.DisplayOnSettings)
                    {
                        // With throwOnError false and ignoreCase true, an unknown name gives null
                        // instead of an exception; a name without an assembly part resolves only
                        // from the calling assembly or the core library.
                        var viewType = Type.GetType(item.ViewPath, false, true);
                        var vmType = Type.GetType(item.ViewModelPath, false, true);

                        UserControl view = null;
                        if (viewType != null)
                        {
                            // The "as" cast gives null when the created type is not a UserControl,
                            // and the check below then skips this command.
                            view = Activator.CreateInstance(viewType) as UserControl;
                        }

                        VmPNPTContainerBase specificVm = null;
                        if (vmType != null)
                        {
                            specificVm = Activator.CreateInstance(vmType) as VmPNPTContainerBase;
                        }

                        // Continue skips only this command, so later commands still get tabs.
                        if (specificVm == null || view == null)
                        {
                            continue;
                        }

                        // SetActiveSettingsTab later matches on the runtime type of this settings
                        // object.
                        specificVm.Settings = item;

                        // The child receives AppCommon and SoftwareDefinition only when the parent
                        // has software loaded; otherwise they keep the view model's defaults.
                        if (vm.AppCommon != null)
                        {
                            if (vm.AppCommon.software != null)
                            {
                                specificVm.AppCommon = vm.AppCommon;
                                specificVm.AppCommon.software = vm.AppCommon.software;
                                specificVm.SoftwareDefinition = vm.AppCommon.software;
                            }
                        }

                        // Each view binds to its own command view model, not to the parent
                        // VmSettings.
                        view.DataContext = specificVm;

                        var tab = new MelmevexTabItem();
                        // The style comes only from this control's own resources; a missing key
                        // gives null and leaves the default style.
                        tab.Style = this.Resources["StStandardMelmevexTabItem"] as Style;
                        tab.Name = item.GetType().Name;
                        // Both start visible, and only the BRALARIO checks below may collapse
                        // them.
                        specificVm.OverrideVisibilityForBralario = Visibility.Visible;
                        tab.Visibility = Visibility.Visible;

                        // In BRALARIO mode the multiple pipe slope tab stays visible and only its
                        // view model's override collapses, while the global settings and startup
                        // tabs are hidden entirely.
                        if (Globals.AppData.FeatureName == "BRALARIO")
                        {
                            if (item.CommandName == Commands.Btn_PipeSlopeMult_Text)
                            {
                                specificVm.OverrideVisibilityForBralario = Visibility.Collapsed;
                            }

                            if (item.CommandName == UIStrings.GlobalSettings ||
                                item.CommandName == UIStrings.GlobalStartup)
                            {
                                specificVm.OverrideVisibilityForBralario = Visibility.Collapsed;
                                tab.Visibility = Visibility.Collapsed;
                            }
                        }

                        // Any path that contains ".png" anywhere is left as it is; for example
                        // "Icons/Slope" becomes "Icons/Slope.png".
                        var path = item.CommandActiveIconPath;
                        if (!path.Contains(".png"))
                        {
                            path += ".png";
                        }

                        try
                        {
                            tab.IconActive = new BitmapImage(new Uri("pack://application:,,,/RaldaTia;component/" + path, UriKind.RelativeOrAbsolute));
                        }
                        catch (System.Exception)
                        {
                            try
                            {
                                tab.IconActive = new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
                            }
                            catch (System.Exception)
                            { }
                        }

                        // The inactive icon goes through the same extension and fallback steps as
                        // the active icon.
                        path = item.CommandInactiveIconPath;
                        if (!path.Contains(".png"))
                        {
                            path += ".png";
                        }

                        try
                        {
                            tab.IconInactive = new BitmapImage(new Uri("pack://application:,,,/RaldaTia;component/" + path, UriKind.RelativeOrAbsolute));
                        }
                        catch (System.Exception)
                        {
                            try
                            {
                                tab.IconInactive = new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
                            }
                            catch (System.Exception)
                            { }
                        }

                        var content = new MelmevexContentSection();
                        if (item.Description != null)
                        {
                            content.MainWindowDescription = item.Description;
                        }
                        content.MainWindowHeader = item.CommandName;
                        content.MainWindowDescription = item.Description;
                        // The created view sits inside the content section, which in turn becomes
                        // the tab's content.
                        content.Content = view;

                        tab.Header = item.CommandName;
                        tab.Content = content;
                        // The tab and its view model are appended together in the same order,
                        // which the index-based selection methods rely on.
                        this.TabControl.Items.Add(tab);
                        vm.VmSettingsCollection.Add(specificVm);
                    }
                }
            }
        }

        /// <summary>
        /// Removes only the tabs; the view models already in VmSettingsCollection stay there.
        /// </summary>
        public void ClearTabControl()
        {
            this.TabControl.Items.Clear();
        }

        /// <summary>
        /// Reads the VmSettings through the TabControl's DataContext, which BuildSettingsTabs set
        /// on this control. Types are compared exactly, so a subclass of settingsType does not
        /// match. The first match becomes SelectedIndex; if nothing matches, the selection is
        /// unchanged.
        /// </summary>
        public void SetActiveSettingsTab(Type settingsType)
        {
            if (settingsType != null)
            {
                var vm = this.TabControl.DataContext as VmSettings;
                for (int i = 0; i < vm.VmSettingsCollection.Count; i++)
                {
                    var commandName = vm.VmSettingsCollection[i].Settings.GetType();
                    if (commandName == settingsType)
                    {
                        this.TabControl.SelectedIndex = i;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Selects the first view model whose CommandName equals the multiple pipe slope command
        /// text; with no match the selection is unchanged.
        /// </summary>
        public void SetBralarioSettingsTab()
        {
            var vm = this.TabControl.DataContext as VmSettings;
            for (int i = 0; i < vm.VmSettingsCollection.Count; i++)
            {
                var commandName = vm.VmSettingsCollection[i].CommandName;
                if (commandName == Commands.Btn_PipeSlopeMult_Text)
                {
                    this.TabControl.SelectedIndex = i;
                    return;
                }
            }
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabControlContentArea= (TabControl)sender;

            // FindName looks up the named part in the applied template and gives null when the
            // template has no such part.
            var tabScrollViewer = (System.Windows.Controls.ScrollViewer)tabControlContentArea.Template.FindName("TabControlScroller",tabControlContentArea);
            if (tabScrollViewer != null && tabControlContentArea.Items.Count > 0)
            {
                // The offset is proportional to the selected index: with a ScrollableHeight of 300
                // and 6 tabs, each tab accounts for 50, so index 2 scrolls to 100.
                var heightPerItem = tabScrollViewer.ScrollableHeight / tabControlContentArea.Items.Count;
                var desiredScrollHeight = tabControlContentArea.SelectedIndex * heightPerItem;
                tabScrollViewer.ScrollToVerticalOffset(desiredScrollHeight);
            }
        }
    }
}
