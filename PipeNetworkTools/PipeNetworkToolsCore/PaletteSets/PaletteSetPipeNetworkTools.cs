/*
 * Hosts the add-in's tool panels as tabs of one shared AutoCAD palette set, each tab a WPF user
 * control placed in an ElementHost and bound to a view model. The set and its document event
 * handlers are built once by ShowPNTPalette. The other methods add, remove, activate or refresh
 * tabs by name, and most of them use the static set without a null check, so ShowPNTPalette must
 * run first. The controls list follows the tabs so that view models can be found by their
 * PaletteName and refreshed. The crossing-label tab highlights its crossings when it is activated
 * and removes the highlight when it is deactivated or the set is hidden.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Windows;
using PipeNetworkTools;
using PipeNetworkTools.Objects;
using PipeNetworkTools.UI.ViewModels;
using PipeNetworkTools.UI.Views;
using PipeNetworkToolsCore.Objects;
using LanvoNo.RibbonHelpers;
using CysaVia;
using RaldaTia.Localization;
using RaldaTia.Modules;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using Settings;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace PipeNetworkToolsCore.PaletteSets
{
    public class PaletteSetPipeNetworkTools
    {

        /// <summary>
        /// The one shared palette set. It stays null until ShowPNTPalette creates it, and it is
        /// never set back to null in this class.
        /// </summary>
        public static PaletteSet PipeNetworkToolsPaletteSet = null;
        /// <summary>
        /// A fixed Guid lets AutoCAD save and restore the set's size and docking between sessions,
        /// so it must not change.
        /// </summary>
        private static Guid guid = new Guid("63FEE599-FB74-46D5-ACF3-96427E0006E3");
        private static AppCommon appCommon = new AppCommon(Globals.AppData);
        /// <summary>
        /// The tab controls in the order they were added. Entries are matched on their view model's
        /// PaletteName, not on the tab, so this list and the set's tabs have to be kept in step by
        /// hand.
        /// </summary>
        private static List<UserControl> controls = new List<UserControl>();
        /// <summary>
        /// The tab last reported as activated, or null after that tab is removed.
        /// </summary>
        private static Palette activePalette = null;
        /// <summary>
        /// Records whether the set was visible just before a document was deactivated or destroyed.
        /// The set's visibility is restored from it when another document becomes current.
        /// </summary>
        private static bool wasVisible;
        public static event EventHandler PaletteSetClosed;

        /// <summary>
        /// Keeps its earlier value when ShowPNTPalette gets an empty path, so the slope catalog tab
        /// can be rebuilt later with the same root.
        /// </summary>
        public static string RootCatalogPath;
        /// <summary>
        /// The first call builds the set and attaches every event handler. Later calls skip the
        /// whole block and only update the path and show the set, so handlers are never attached
        /// twice.
        /// </summary>
        public static void ShowPNTPalette(string rootCatalogPath = "")
        {
            if (!string.IsNullOrEmpty(rootCatalogPath))
            {
                RootCatalogPath = rootCatalogPath;
            }
            if (PipeNetworkToolsPaletteSet == null)
            {
                PipeNetworkToolsPaletteSet = new PaletteSet(UIStrings.PaletteSetNameManage + " - " + appCommon.software.LongTitle, guid)
                {
                    Size = new System.Drawing.Size(1100, 500),
                    MinimumSize = new System.Drawing.Size(100, 100),
                    DockEnabled = DockSides.Left | DockSides.Right,
                    Dock = DockSides.None,
                    Style = PaletteSetStyles.NameEditable | PaletteSetStyles.ShowPropertiesMenu | PaletteSetStyles.ShowCloseButton | PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowTabForSingle
                };
                // The image provider must be initialized with the resource context before GetIcon
                // can return the set's icon.
                RibbonImageProvider.Initialize(PipeNetworkToolsCommands.appResourceContext);
                PipeNetworkToolsPaletteSet.Icon = RibbonImageProvider.GetIcon("VelsaBex_16x16");


                // Runs after the set is created so its starting size is checked against
                // MinimumSize.
                FixPaletteSize();
                PipeNetworkToolsPaletteSet.KeepFocus = true;

                PipeNetworkToolsPaletteSet.PaletteActivated += PipeNetworkToolsPaletteSet_PaletteActivated;

                // Only the Hide state is handled. PaletteSetClosed is raised only if the set still
                // reports itself visible when the event arrives.
                PipeNetworkToolsPaletteSet.StateChanged += (s, e) =>
                {
                    if (e.NewState == StateEventIndex.Hide)
                    {
                        if (PipeNetworkToolsPaletteSet != null && PipeNetworkToolsPaletteSet.Visible)
                        {
                            PaletteSetClosed(PipeNetworkToolsPaletteSet, new EventArgs());
                        }
                        return;
                    }
                };
                // The cleanup handler is attached here, in the same one-time block, so
                // PaletteSetClosed has a subscriber before any hide can raise it.
                PaletteSetClosed += PaletteSetPipeNetworkTools_PaletteSetClosed;
                var docs = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
                // Shows the set only when a real document becomes current and the set was visible
                // before the previous document was deactivated. In every other case, including a
                // null document, it hides the set.
                docs.DocumentBecameCurrent += (s, e) =>
                {
                    if (e.Document != null && wasVisible)
                    {
                        PipeNetworkToolsPaletteSet.Visible = true;
                        return;
                    }
                    PipeNetworkToolsPaletteSet.Visible = false;
                };

                // If the set was not visible, it stays hidden and wasVisible is re-read as false,
                // so the next document switch also keeps it hidden.
                docs.DocumentCreated += (s, e) =>
                {
                    if (wasVisible)
                    {
                        PipeNetworkToolsPaletteSet.Visible = true;
                    }
                    else
                    {
                        PipeNetworkToolsPaletteSet.Visible = false;
                        wasVisible = PipeNetworkToolsPaletteSet.Visible;

                    }
                };
                // Takes the snapshot before the switch, so DocumentBecameCurrent can restore the
                // visibility the user had.
                docs.DocumentToBeDeactivated += (s, e) =>
                {
                    wasVisible = PipeNetworkToolsPaletteSet.Visible;
                };
                // A count of 1 means the document being destroyed is the last one open, so the set
                // is hidden because no drawing is left.
                docs.DocumentToBeDestroyed += (s, e) =>
                {

                    wasVisible = PipeNetworkToolsPaletteSet.Visible;
                    if (docs.Count == 1)
                    {

                        PipeNetworkToolsPaletteSet.Visible = false;
                    }
                };


            }
            // Runs on every call, including after the first-time setup, so calling this always
            // shows the set.
            PipeNetworkToolsPaletteSet.Visible = true;
        }

        /// <summary>
        /// Removes the crossing highlight from the first crossing-label control when the set is
        /// hidden. A control whose DataContext is null or has no PaletteName throws on the dynamic
        /// lookup. The outer catch takes that exception and ends the loop early.
        /// </summary>
        private static void PaletteSetPipeNetworkTools_PaletteSetClosed(object sender, EventArgs e)
        {

            try
            {
                foreach (var control in controls)
                {
                    dynamic vm = control.DataContext;
                    if (vm.PaletteName == UIStrings.PaletteNameCrossingLabels)
                    {
                        try
                        {
                            (control as UcPaletteCrossingLabels).UnhighlightEntities();
                            break;
                        }
                        catch (Exception ex) { }
                    }

                }
            }
            catch (Exception ex) { }
        }
        
        /// <summary>
        /// Briefly enlarges the set by 10 in each direction, then sets a final size. Example:
        /// 1100x500 becomes 1110x510 and then returns to 1100x500. With 80x500 and a minimum of
        /// 100x100, the width is too small, so both sides become the minimum of 100x100.
        /// </summary>
        public static void FixPaletteSize()
        {
            if (PipeNetworkToolsPaletteSet != null)
            {
                var size = PipeNetworkToolsPaletteSet.Size;
                PipeNetworkToolsPaletteSet.Size = new System.Drawing.Size(size.Width + 10, size.Height + 10);
                if (size.Width < PipeNetworkToolsPaletteSet.MinimumSize.Width ||
                    size.Height < PipeNetworkToolsPaletteSet.MinimumSize.Height)
                {
                    PipeNetworkToolsPaletteSet.Size = PipeNetworkToolsPaletteSet.MinimumSize;
                }
                else
                {
                    PipeNetworkToolsPaletteSet.Size = size;
                }
            }
        }
       
        /// <summary>
        /// Puts back the default size and docking. The style set here drops NameEditable and
        /// ShowPropertiesMenu, which the constructor turned on.
        /// </summary>
        public static void ResetPalette()
        {
            PipeNetworkToolsPaletteSet.Size = new System.Drawing.Size(1100, 500);

            PipeNetworkToolsPaletteSet.DockEnabled = DockSides.Left | DockSides.Right;
            PipeNetworkToolsPaletteSet.Dock = DockSides.None;
            PipeNetworkToolsPaletteSet.Style = PaletteSetStyles.ShowCloseButton | PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowTabForSingle;
        }
        /// <summary>
        /// When the name is already a tab, the existing view model is refreshed and no new tab is
        /// made. The view model type needs a constructor that takes one string and must derive from
        /// VmPaletteBase. The control type needs a parameterless constructor and must be a
        /// UserControl. If either check fails, nothing is added and no error is raised.
        /// </summary>
        internal static void AddPalette(string paletteName, Type paletteControlType, Type paletteVmType)
        {
            if (!HasPalette(paletteName))
            {
                var vm = Activator.CreateInstance(paletteVmType, new object[] { paletteName }) as VmPaletteBase;
                if (vm != null)
                {
                    vm.PaletteName = paletteName;
                    try
                    {
                        // Any exception from setting AppData is swallowed, and the tab is still
                        // created.
                        vm.AppData = Globals.AppData;
                    }
                    catch (Exception ex) { }
                    var control = Activator.CreateInstance(paletteControlType) as UserControl;
                    if (control != null)
                    {
                        control.DataContext = vm;
                        // The palette set hosts WinForms content, so the WPF control is placed in
                        // an ElementHost that fills the tab.
                        ElementHost host = new ElementHost()
                        {
                            AutoSize = true,
                            Dock = System.Windows.Forms.DockStyle.Fill,
                            Child = control
                        };

                        // The tab is added before the control is tracked. RemovePalette later
                        // finds the control only through this view model's PaletteName.
                        PipeNetworkToolsPaletteSet.Add(paletteName, host);
                        if (!controls.Contains(control))
                        {
                            controls.Add(control);
                        }
                    }
                }


            }
            else
            {
                NotifyControlUpdate(paletteName);
            }
        }

        private static void PipeNetworkToolsPaletteSet_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private static void PipeNetworkToolsPaletteSet_Focused(object sender, PaletteSetFocusedEventArgs e)
        {
        }

        /// <summary>
        /// When the crossing-label tab is left, its highlight is removed. When it is entered, the
        /// crossings in its PipeCrossingsList are highlighted again. Only the first control with
        /// that palette name is handled. Any failure, including a failed dynamic PaletteName
        /// lookup, is swallowed for the whole handler.
        /// </summary>
        private static void PipeNetworkToolsPaletteSet_PaletteActivated(object sender, PaletteActivatedEventArgs e)
        {
            try
            {
                if (e.Deactivated != null )
                {

                    if (e.Deactivated.Name == UIStrings.PaletteNameCrossingLabels)
                    {
                        foreach (var control in controls)
                        {
                            dynamic vm = control.DataContext;
                            if (vm.PaletteName == UIStrings.PaletteNameCrossingLabels)
                            {
                                try
                                {
                                    (control as UcPaletteCrossingLabels).UnhighlightEntities();
                                    break;
                                }
                                catch (Exception ex) { }
                            }
                           
                        }
                    }
                }
                // activePalette is updated before the highlight is drawn, so it is set even if
                // highlighting throws.
                activePalette = e.Activated;
                if (activePalette != null)
                {
                    if (activePalette.Name == UIStrings.PaletteNameCrossingLabels)
                    {
                        foreach (var control in controls)
                        {
                            dynamic vm = control.DataContext;
                            if (vm.PaletteName == UIStrings.PaletteNameCrossingLabels)
                            {
                                try
                                {
                                    (control as UcPaletteCrossingLabels).HighlightSelectedCrossings(
                                            (control as UcPaletteCrossingLabels).PipeCrossingsList);
                                    break;
                                }
                                catch (Exception ex) { }
                            }
                        }
                    }

                }
            }
            catch (Exception ex) { }

        }

        /// <summary>
        /// Like AddPalette, but the view model constructor must take (name, root path) and the
        /// result must be a VmPaletteStandardMinimumPipeSlopes. The parameter hides the static
        /// RootCatalogPath field, so the path passed in is the one used. Unlike AddPalette, the
        /// control is added to the list with no Contains check.
        /// </summary>
        internal static void AddSlopeCatalogPalette(string paletteName, Type paletteControlType, Type paletteVmType, string RootCatalogPath)
        {
            if (!HasPalette(paletteName))
            {
                var vm = Activator.CreateInstance(paletteVmType, new object[] { paletteName, RootCatalogPath }) as VmPaletteStandardMinimumPipeSlopes;
                if (vm != null)
                {
                    vm.PaletteName = paletteName;
                    vm.RootCatalogPath = RootCatalogPath;
                    try
                    {
                        vm.AppData = Globals.AppData;
                    }
                    catch (Exception ex) { }
                    var control = Activator.CreateInstance(paletteControlType) as UserControl;
                    if (control != null)
                    {
                        control.DataContext = vm;
                        ElementHost host = new ElementHost()
                        {
                            AutoSize = true,
                            Dock = System.Windows.Forms.DockStyle.Fill,
                            Child = control
                        };
                        PipeNetworkToolsPaletteSet.Add(paletteName, host);
                        controls.Add(control);
                    }
                }
            }
            else
            {
                NotifyControlUpdate(paletteName);
            }
        }
        /// <summary>
        /// Removes at most one tab and one tracked control, the last of each whose name matches.
        /// Tracked controls are matched on the view model's PaletteName.
        /// </summary>
        internal static void RemovePalette(string paletteName)
        {
            if (PipeNetworkToolsPaletteSet.Count > 0)
            {
                for (int i = PipeNetworkToolsPaletteSet.Count - 1; i >= 0; i--)
                {
                    if (PipeNetworkToolsPaletteSet[i].Name == paletteName)
                    {
                        // Clearing activePalette here keeps it from pointing at a tab that no
                        // longer exists.
                        if (activePalette == PipeNetworkToolsPaletteSet[i])
                        {
                            activePalette = null;
                        }
                        PipeNetworkToolsPaletteSet.Remove(i);

                        break;
                    }

                }
            }
            if (controls.Count > 0)
            {
                for (int i = controls.Count - 1; i >= 0; i--)
                {
                    // Controls with a null DataContext are skipped. A view model with no
                    // PaletteName throws here, and nothing in this method catches it.
                    if (controls[i].DataContext != null && ((dynamic)controls[i].DataContext).PaletteName == paletteName)
                    {
                        controls.RemoveAt(i);
                        break;
                    }


                }
            }
        }
        /// <summary>
        /// Uses the last tab with a matching name. It activates the tab, records it, and refreshes
        /// its view model. An unknown name does nothing.
        /// </summary>
        internal static void ActivatePalette(string paletteName)
        {
            if (PipeNetworkToolsPaletteSet.Count > 0)
            {
                for (int i = PipeNetworkToolsPaletteSet.Count - 1; i >= 0; i--)
                {
                    if (PipeNetworkToolsPaletteSet[i].Name == paletteName)
                    {
                        PipeNetworkToolsPaletteSet.Activate(i);
                        activePalette = PipeNetworkToolsPaletteSet[i];
                        NotifyControlUpdate(paletteName);
                        break;
                    }

                }
            }
        }
        /// <summary>
        /// When showing, the three slope tabs are added in a fixed order and the standard-slopes
        /// tab is brought to the front. It is built from the static RootCatalogPath, so
        /// ShowPNTPalette should have set a path before this runs. When hiding, the same three
        /// names are removed.
        /// </summary>
        public static void ChangeSlopeAssignmentVisibility(bool vis)
        {
            if (vis)
            {
                AddPalette(UIStrings.PaletteNameAssignePipeSlopes, typeof(UcPaletteAssignedPipeSlopes), typeof(VmPaletteAssignedPipeSlopes));
                AddPalette(UIStrings.PaletteNameAssignedStructureDepths, typeof(UcPaletteAssignedStructureDepths), typeof(VmPaletteAssignedStructureDepths));
                AddSlopeCatalogPalette(UIStrings.PaletteNameStandardMinPipeSlopes, typeof(UcPaletteStandardMinimumPipeSlopes), typeof(VmPaletteStandardMinimumPipeSlopes), RootCatalogPath);
                ActivatePalette(UIStrings.PaletteNameStandardMinPipeSlopes);
            }
            else
            {
                RemovePalette(UIStrings.PaletteNameAssignePipeSlopes);
                RemovePalette(UIStrings.PaletteNameAssignedStructureDepths);
                RemovePalette(UIStrings.PaletteNameStandardMinPipeSlopes);
            }

        }
        /// <summary>
        /// The tab is added and activated before the list is loaded.
        /// UpdateServiceConnectionsPalette needs the tracked control and the set to be visible, or
        /// the list is ignored.
        /// </summary>
        public static void ChangeConnectionManagerVisibility(bool vis, List<ServiceConnection> serviceConnections)
        {
            if (vis)
            {
                AddPalette(UIStrings.PaletteNameServiceConnectionManager, typeof(UcPaletteServiceConnectionManager), typeof(VmPaletteServiceConnectionManager));
                ActivatePalette(UIStrings.PaletteNameServiceConnectionManager);
                UpdateServiceConnectionsPalette(serviceConnections);
            }
            else
            {
                RemovePalette(UIStrings.PaletteNameServiceConnectionManager);
            }
        }
        /// <summary>
        /// The first time, it builds the crossing-label tab directly. This tab is not created by
        /// reflection, because its view model needs a snapshot of the current crossings and the
        /// drawing's global and crossing-label settings. Later calls only activate the existing
        /// tab. Globals.Drawing is cast directly to Drawing, so any other type throws.
        /// </summary>
        internal static void ChangeCrossingLabelPaletteVisibility(bool vis)
        {
            if (vis)
            {
                if (!HasPalette(UIStrings.PaletteNameCrossingLabels))
                {
                    List<IPipeCrossing> pipeCrossings = new List<IPipeCrossing>();
                    // Copies the crossings into a new list, so later changes to
                    // CrossingsCollection reach the tab only through RefreshData.
                    foreach (IPipeCrossing item in CysaVia.CysaVia.CrossingsCollection)
                    {
                        pipeCrossings.Add(item);
                    }
                    Drawing drw = (Drawing)Globals.Drawing;
                    SettingsCollection allSettings = drw.SettingsCollection;
                    var settingsCrossingLabel = allSettings.GetSettingsByType(typeof(SettingsCrossingPipeLabel)) as SettingsCrossingPipeLabel;
                    var settingsGlobals = allSettings.GetSettingsByType(typeof(SettingsGlobals)) as SettingsGlobals;
                    var allSpecSettings = new SettingsBase[] { settingsGlobals, settingsCrossingLabel };
                    var vm = new VmPalettePipeCrossings(UIStrings.PaletteNameCrossingLabels, pipeCrossings, allSpecSettings);
                    var control = new UcPaletteCrossingLabels();
                    control.DataContext = vm;
                    ElementHost host = new ElementHost()
                    {
                        AutoSize = true,
                        Dock = System.Windows.Forms.DockStyle.Fill,
                        Child = control
                    };
                    PipeNetworkToolsPaletteSet.Add(UIStrings.PaletteNameCrossingLabels, host);
                    if (!controls.Contains(control))
                    {
                        controls.Add(control);
                    }
                    ActivatePalette(UIStrings.PaletteNameCrossingLabels);
                }
                else
                {
                    ActivatePalette(UIStrings.PaletteNameCrossingLabels);
                }
            }
            else
            {
                RemovePalette(UIStrings.PaletteNameCrossingLabels);
            }
        }
        /// <summary>
        /// Does nothing while the set is hidden. Every tracked crossing-label view model is
        /// refreshed, not only the first. A refresh that throws is skipped.
        /// </summary>
        internal static void UpdateCrossingPalette()
        {
            if (PipeNetworkToolsPaletteSet != null && PipeNetworkToolsPaletteSet.Visible)
            {
                foreach (var control in controls)
                {
                    var vm = control.DataContext as VmPalettePipeCrossings;
                    if (vm != null && vm.PaletteName == UIStrings.PaletteNameCrossingLabels)
                    {

                        try { vm.RefreshData(); }
                        catch (Exception ex) { }
                    }
                }

            }

        }
        /// <summary>
        /// Rebuilds the view model's connection list by wrapping each ServiceConnection in a
        /// VmServiceConnection, then refreshes. A null list leaves the current entries and only
        /// refreshes. If adding fails partway, the partial list stays and the refresh still runs.
        /// </summary>
        internal static void UpdateServiceConnectionsPalette(List<ServiceConnection> connectionsList)
        {
            if (PipeNetworkToolsPaletteSet != null && PipeNetworkToolsPaletteSet.Visible)
            {
                foreach (var control in controls)
                {
                    var vm = control.DataContext as VmPaletteServiceConnectionManager;
                    if (vm != null && vm.PaletteName == UIStrings.PaletteNameServiceConnectionManager)
                    {
                        if (connectionsList != null)
                        {

                            try
                            {

                                vm.ServiceConnections.Clear();
                                foreach (ServiceConnection connection in connectionsList)
                                {
                                    vm.ServiceConnections.Add(new VmServiceConnection(connection));
                                }
                            }

                            catch (Exception ex) { }
                        }
                        try { vm.RefreshData(); }
                        catch (Exception ex) { }
                    }
                }
            }
        }
        /// <summary>
        /// Refreshes the first view model whose PaletteName matches and whose RefreshData succeeds.
        /// A refresh that throws lets the search move on to later matches. The dynamic PaletteName
        /// lookup is outside the try, so a failure there reaches the caller. Nothing happens while
        /// the set is hidden.
        /// </summary>
        public static void NotifyControlUpdate(string notifyingPaletteName)
        {
            if (PipeNetworkToolsPaletteSet != null && PipeNetworkToolsPaletteSet.Visible)
            {
                foreach (var control in controls)
                {
                    dynamic vm = control.DataContext;
                    if (vm.PaletteName == notifyingPaletteName)
                    {
                        try
                        {
                            vm.RefreshData();
                            return;
                        }
                        catch (Exception ex) { }
                    }
                }
            }
        }


        /// <summary>
        /// An exact, case-sensitive match on tab names. It reads the static set directly, so it
        /// throws if called before ShowPNTPalette.
        /// </summary>
        public static bool HasPalette(string name)
        {
            bool result = false;
            for (int i = 0; i < PipeNetworkToolsPaletteSet.Count; i++)
            {
                if (PipeNetworkToolsPaletteSet[i].Name == name)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

    }
}
