/*
 * Puts New and Updated highlight shields on AutoCAD ribbon buttons and clears them again.
 * NotifyOfProductUpdate marks a single button for a product update. The per-command shields come
 * from VersionUpdates.xml, found in the parent folder of the assembly directory.
 * ToggleCommandUpdates either applies or clears those shields, depending on a ref show flag, and
 * writes back whether any were applied. NotifyOfCommandUpdateStartup decides from the saved
 * version and a first-seen date whether the shields are shown, and changes those settings through
 * ref parameters. The caller is left to store them. AreCommandUpdatesOn only reads which listed
 * buttons are highlighted.
 */
using System;
using System.IO;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.PackageData;
using Autodesk.Windows;
using Autodesk.Internal.Windows;

namespace LanvoNo.RibbonHelpers
{
    public class Notifications
    {
        /// <summary>
        /// Does nothing unless UpdateAvailable is true, the tab exists, and the item found is
        /// exactly a RibbonButton; subclasses fail the type check. UpdateMessage is a format string
        /// whose {0} receives NewVersion, so "Version {0} is available" with "2.1" gives "Version
        /// 2.1 is available". Any exception, including a FormatException from a malformed message,
        /// is caught and ignored. In that case the button may keep the highlight set just before.
        /// </summary>
        public static void NotifyOfProductUpdate(RibbonTab ribTab, bool UpdateAvailable, string NewVersion, string UpdateMessage, string NotifyCommandName)
        {
            if (UpdateAvailable)
            {
                try
                {
                    if (ribTab != null)
                    {
                        RibbonItem ri = ribTab.FindItem(NotifyCommandName, true);
                        if (ri != null)
                        {
                            Type type = ri.GetType();
                            if (type == typeof(RibbonButton))
                            {
                                RibbonButton rbutton = (RibbonButton)ri;
                                ri.Highlight = HighlightMode.New;
                                rbutton.Highlight = HighlightMode.New;
                                rbutton.Description = String.Format(UpdateMessage, NewVersion);
                            }
                        }
                    }

                }
                catch (Exception)
                {

                }

            }
        }

        /// <summary>
        /// The flow depends on the saved version string. If it does not parse (for example an empty
        /// setting), the current show flag is applied unchanged. If it equals AssemblyVersion,
        /// shields are reapplied only while they are still on and at most 14 days old. If it
        /// differs in either direction, the settings are reset and the shields are shown. Each
        /// toggle call writes the show flag back.
        /// </summary>
        public static void NotifyOfCommandUpdateStartup(string AssemblyDirectory, Version AssemblyVersion, string ProductName, RibbonTab RibTabId, 
                    ref string SettingRibbonSavedVersion, ref DateTime SettingNewUpdatesFirstSeen, ref bool SettingShowCommandUpdates)
        {

            // We will only show the New and Updated shields on each command that has that
            // defined in the VersionUpdates.xml file
            if (Version.TryParse(SettingRibbonSavedVersion, out Version tempVersion))
            {
                if (tempVersion == AssemblyVersion) // No update
                {
                    // Subtracts the stored date from today. For example, a date stored 14 days ago
                    // gives 14.0 and still shows the shields, while 15 days ago leaves them
                    // untouched and the flag keeps its value.
                    TimeSpan daysFirstSeen = DateTime.Today - SettingNewUpdatesFirstSeen;
                    if (SettingShowCommandUpdates && daysFirstSeen.TotalDays <= 14) //Keep showing two weeks
                    {
                        // Keep showing!
                        ToggleCommandUpdates(AssemblyDirectory, ProductName, RibTabId, ref SettingShowCommandUpdates);
                    }
                    else
                    {
                        // Do nothing, keep hidden!
                    }
                        

                }
                else // Updated!
                {
                    
                        // The flag is set to true before the toggle so that the highlights get
                        // applied. The toggle can then set it back to false if no listed button
                        // was highlighted. Any version mismatch counts as an update.
                        SettingShowCommandUpdates = true;
                        SettingRibbonSavedVersion = AssemblyVersion.ToString();
                        SettingNewUpdatesFirstSeen = DateTime.Today;
                        ToggleCommandUpdates(AssemblyDirectory, ProductName, RibTabId, ref SettingShowCommandUpdates);
                    
                }


            }
            else
            {
                // With an unparsable saved version, the version and date settings stay as they are
                // and only the toggle runs.
                ToggleCommandUpdates(AssemblyDirectory, ProductName, RibTabId, ref SettingShowCommandUpdates);
            }


        }

        /// <summary>
        /// Ignores the version and date arguments and reapplies the current show flag. It reaches
        /// the same state as startup, minus the version bookkeeping.
        /// </summary>
        public static void NotifyOfCommandUpdateCommand(string AssemblyDirectory, Version AssemblyVersion, string ProductName, RibbonTab RibTabId, ref string SettingRibbonSavedVersion, ref DateTime SettingNewUpdatesFirstSeen, ref bool SettingShowCommandUpdates)
        {
            ToggleCommandUpdates(AssemblyDirectory, ProductName, RibTabId, ref SettingShowCommandUpdates);
        }

        /// <summary>
        /// The XML path is the parent of AssemblyDirectory plus VersionUpdates.xml, so a directory
        /// Bundle\Contents\Win64 gives Bundle\Contents\VersionUpdates.xml. If the file is missing,
        /// nothing happens and ShowCommandUpdates keeps its value. If the file cannot be read or
        /// the tab is null, a message box is shown and the method returns with the flag unchanged.
        /// </summary>
        private static void ToggleCommandUpdates(string AssemblyDirectory, string ProductName, RibbonTab ribTab, ref bool ShowCommandUpdates)
        {
            string xmlFile = "VersionUpdates.xml";
            string xmlFolder = Directory.GetParent(AssemblyDirectory).FullName;
            string commandUpdatesPath = Path.Combine(xmlFolder, xmlFile);
            RibbonPanel rpanel = null;

            if (File.Exists(commandUpdatesPath))
            {
                MELMEVEX_AppCoreResources.PackageData.Commands CommandUpdates = Utilities.ReadFromFile(commandUpdatesPath);
                if (CommandUpdates == null)
                {
                    MelmevexMessageBox.Show(ProductName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingVersionUpdates);
                    return;
                }
                if (ribTab == null)
                {
                    MelmevexMessageBox.Show(ProductName, MELMEVEX_AppCoreResources.Localization.Translation.Error_CannotFindRibbonTab);
                    return;
                }

                // Counts shields applied in show mode. An entry that is both new and updated adds
                // 2. In hide mode, any matching flagged entry resets the count to 0. So the flag
                // ends true only in show mode with at least one shield applied.
                int customHighlight = 0;
                foreach (Command cu in CommandUpdates.CommandList)
                {
                    // rpanel is passed by ref to FindItem and is then used as the panel to search
                    // in the two helper lookups below.
                    RibbonItem foundItem = ribTab.FindItem(cu.Global, ref rpanel, true);

                    if (foundItem != null)
                    {
                        Type type = foundItem.GetType();
                        if (type == typeof(RibbonButton))
                        {
                            RibbonButton rbutton = (RibbonButton)foundItem;

                            //See if it is in panel drop down...
                            RibbonPanel rpDrop;
                            bool dropFound = false;
                            // Both helpers search only buttons nested inside a RibbonRowPanel of
                            // the panel whose source Name matches. Buttons placed directly in a
                            // panel never set dropFound or splitFound.
                            dropFound = FindHostingSpPanelDropDown(ribTab, rpanel, cu.Global, out rpDrop);

                            //See if it is in a split button...
                            RibbonSplitButton rSplit;
                            bool splitFound = false;
                            splitFound = FindHostingSplitButton(ribTab, rpanel, cu.Global, out rSplit);

                            if (ShowCommandUpdates)
                            {
                                // When an entry is both IsNew and IsUpdated, this block runs first
                                // and the IsUpdated block then overwrites it. The final shield and
                                // description are therefore Updated.
                                if (cu.IsNew)
                                {
                                    rbutton.Highlight = HighlightMode.New;
                                    rbutton.Description = cu.Description;

                                    if (dropFound)
                                    {
                                        rpDrop.HighlightPanelTitleBar = true;
                                    }
                                    if (splitFound)
                                    {
                                        rSplit.HighlightDropDown = HighlightMode.New;
                                    }
                                    customHighlight += 1;
                                }
                                if (cu.IsUpdated)
                                {
                                    rbutton.Highlight = HighlightMode.Updated;
                                    rbutton.Description = cu.UpdatesDescription;
                                    if (dropFound)
                                    {
                                        rpDrop.HighlightPanelTitleBar = true;
                                    }
                                    if (splitFound)
                                    {
                                        rSplit.HighlightDropDown = HighlightMode.Updated;
                                    }
                                    customHighlight += 1;
                                }
                            }
                            else
                            {
                                // Only entries flagged new or updated are cleared. The description
                                // keeps whatever text it currently has, including any update text
                                // set by an earlier show pass.
                                if (cu.IsNew)
                                {
                                    rbutton.Highlight = HighlightMode.None;
                                    rbutton.Description = rbutton.Description;

                                    if (dropFound)
                                    {
                                        rpDrop.HighlightPanelTitleBar = false;
                                    }
                                    if (splitFound)
                                    {
                                        rSplit.HighlightDropDown = HighlightMode.None;
                                    }
                                    customHighlight = 0;
                                }
                                if (cu.IsUpdated)
                                {
                                    rbutton.Highlight = HighlightMode.None;
                                    rbutton.Description = rbutton.Description;
                                    if (dropFound)
                                    {
                                        rpDrop.HighlightPanelTitleBar = false;
                                    }
                                    if (splitFound)
                                    {
                                        rSplit.HighlightDropDown = HighlightMode.None;
                                    }
                                    customHighlight = 0;
                                }

                            }
                        }
                    }
                }

                // The count decides the flag written back through the ref parameter. The callers
                // get it as their new setting value.
                if (customHighlight > 0)
                {
                    ShowCommandUpdates = true;
                }
                else
                {
                    ShowCommandUpdates = false;
                }
            }
        }

        /// <summary>
        /// Returns true at the first listed button that is exactly a RibbonButton with a New or
        /// Updated highlight. It returns false if the file is missing or unreadable, if the tab is
        /// null, or if no such button is found. Unlike ToggleCommandUpdates, it shows no message
        /// box.
        /// </summary>
        public static bool AreCommandUpdatesOn(string AssemblyDirectory, string ProductName, RibbonTab ribTab)
        {
            string xmlFile = "VersionUpdates.xml";
            string xmlFolder = Directory.GetParent(AssemblyDirectory).FullName;
            string commandUpdatesPath = Path.Combine(xmlFolder, xmlFile);
            bool set = false;
            RibbonPanel rpanel = null;

            if (File.Exists(commandUpdatesPath))
            {
                MELMEVEX_AppCoreResources.PackageData.Commands CommandUpdates = Utilities.ReadFromFile(commandUpdatesPath);
                if (CommandUpdates == null)
                {
                    return false;
                }
                if (ribTab == null)
                {
                    return false;
                }


                foreach (Command cu in CommandUpdates.CommandList)
                {

                    var foundItem = ribTab.FindItem(cu.Global, ref rpanel, true);
                    if (foundItem != null)
                    {
                        Type type = foundItem.GetType();
                        if (type == typeof(RibbonButton))
                        {
                            RibbonButton rbutton = (RibbonButton)foundItem;
                            if (rbutton != null)
                            {
                                if (rbutton.Highlight == HighlightMode.New || rbutton.Highlight == HighlightMode.Updated)
                                {
                                    set = true;
                                    break;
                                }
                            }
                         }
                    }
                    // The break inside the if only leaves that block; this check ends the foreach
                    // loop.
                    if (set) { break; }
                }
            }
            return set;
        }


        /// <summary>
        /// Looks only in panels whose source Name equals parentPanel's. Within them it checks
        /// RibbonRowPanel items, then split buttons inside those rows, then plain buttons inside
        /// each split button. The match is a substring test on CommandParameter, so an Id of "LINE"
        /// also matches "PLINE". The first hit is returned; with no hit the out value is null.
        /// </summary>
        private static bool FindHostingSplitButton(RibbonTab ribTab, RibbonPanel parentPanel, string Id, out RibbonSplitButton rsb)
        {
            foreach (RibbonPanel rp in ribTab.Panels)
            {
                if (rp.Source.Name == parentPanel.Source.Name)
                {
                    foreach (RibbonItem ri in rp.Source.Items)
                    {
                        Type type = ri.GetType();
                        if (type == typeof(RibbonRowPanel))
                        {
                            foreach (RibbonItem rii in ((RibbonRowPanel)ri).Items)
                            {
                                Type crt = rii.GetType();
                                if (crt == typeof(RibbonSplitButton))
                                {
                                    RibbonSplitButton rb = (RibbonSplitButton)rii;
                                    foreach (RibbonItem rri in rb.Items)
                                    {
                                        Type rrit = rri.GetType();
                                        if (rrit == typeof(RibbonButton))
                                        {
                                            if (((RibbonButton)rri).CommandParameter.ToString().Contains(Id))
                                            {
                                                rsb = rb;
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            rsb = null;
            return false;
        }

        /// <summary>
        /// Uses the same panel-name and row-panel walk as FindHostingSplitButton, but matches plain
        /// buttons placed directly in a row. On a substring match of CommandParameter it returns
        /// the whole panel, whose title bar the caller then highlights. The out value is null when
        /// nothing matches.
        /// </summary>
        private static bool FindHostingSpPanelDropDown(RibbonTab ribTab, RibbonPanel parentPanel, string Id, out RibbonPanel rsp)
        {
  
            foreach (RibbonPanel rp in ribTab.Panels)
            {
                if (rp.Source.Name == parentPanel.Source.Name)
                {
                    foreach (RibbonItem ri in rp.Source.Items)
                    {
                        Type type = ri.GetType();
                        if (type == typeof(RibbonRowPanel))
                        {
                            foreach (RibbonItem rii in ((RibbonRowPanel)ri).Items)
                            {
                                Type crt = rii.GetType();
                                if (crt == typeof(RibbonButton))
                                {
                                    if (((RibbonButton)rii).CommandParameter.ToString().Contains(Id))
                                    {
                                        rsp = rp;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            rsp = null;
            return false;
        }
    }
}
