/*
 * Marks buttons on an Autodesk ribbon tab to tell users about a newer product release and about
 * commands that are new or changed in the installed build. The two entry points take a saved
 * version string, a first-seen date and a show flag by ref, and decide from them whether
 * highlights should be shown. ToggleCommandUpdates then reads a VersionUpdates.xml command list
 * from the parent of the assembly folder, highlights or clears each matching button, and writes
 * back whether anything was highlighted. The ref settings are changed in place, so the caller must
 * store them afterwards to keep this state between sessions.
 */
using Autodesk.Internal.Windows;
using Autodesk.Windows;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using MELMEVEX_AppCoreResources.PackageData;
using System;
using System.IO;
using System.Windows.Controls;

namespace PelriFen
{
    /// <summary>
    /// Holds no state of its own; every member is static and works only on the tab and settings
    /// passed in.
    /// </summary>
    public class Notifications
    {
        /// <summary>
        /// Highlights the notify command button and sets its description
        /// when a product update is available
        /// </summary>
        public static void NotifyOfProductUpdate(RibbonTab ribTab, bool UpdateAvailable, string NewVersion, string UpdateMessage, string NotifyCommandName)
        {
            // When no update is available nothing is touched, so a highlight set earlier in the
            // session is not cleared here.
            if (UpdateAvailable)
            {
                try
                {
                    if (ribTab != null)
                    {
                        // NotifyCommandName is matched as the ribbon item id; a null tab or a
                        // missing item leaves the ribbon unchanged.
                        RibbonItem ri = ribTab.FindItem(NotifyCommandName, true);
                        if (ri != null)
                        {
                            // The exact-type test skips subclasses of RibbonButton, such as split
                            // buttons.
                            if (ri.GetType() == typeof(RibbonButton))
                            {
                                RibbonButton rb = (RibbonButton)ri;

                                ri.Highlight = HighlightMode.Command;
                                rb.Highlight = HighlightMode.Command;

                                // UpdateMessage is a composite format string: with "Version {0} is
                                // available" and NewVersion "3.2" the description becomes "Version
                                // 3.2 is available". A malformed format throws FormatException,
                                // which the empty catch below swallows along with any ribbon
                                // error.
                                rb.Description = string.Format(UpdateMessage, NewVersion);
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Used at startup to determine if the ribbon panel showing command updates should be expanded
        /// and the command button highlighted
        /// </summary>
        public static void NotifyOfCommandUpdateStartup(string AssemblyDirectory
                    , Version AssemblyVersion
                    , string ProductName
                    , RibbonTab RibTabId
                    , ref string SettingRibbonSavedVersion
                    , ref DateTime SettingNewUpdatesFirstSeen
                    , ref bool SettingShowCommandUpdates)
        {
            Version lastSaved = null;
            // TryParse leaves lastSaved null when the saved string is null, empty or not a
            // version, so a first run or a corrupt setting takes the first branch.
            Version.TryParse(SettingRibbonSavedVersion, out lastSaved);

            if (lastSaved == null)
            {
                // With no usable saved version the current flag is applied as it is, and neither
                // the version nor the date is written, so this path runs again on every startup
                // until a version is stored elsewhere.
                ToggleCommandUpdates(AssemblyDirectory, ProductName, RibTabId, ref SettingShowCommandUpdates);
            }
            else
            {
                // Any difference between the saved and current versions, older or newer, goes to
                // the else branch and counts as a new version.
                if (lastSaved == AssemblyVersion)
                {
                    // Both dates are whole days when SettingNewUpdatesFirstSeen came from
                    // DateTime.Today: first seen on the 1st and checked on the 15th gives 14 days,
                    // so highlights still show; on the 16th it gives 15, the call is skipped, and
                    // the ribbon and flag are left as they are.
                    TimeSpan timeSinceLastChanged = DateTime.Today - SettingNewUpdatesFirstSeen;
                    // Only within two weeks of first seeing the new version are indicators about new commands shown
                    if (SettingShowCommandUpdates && timeSinceLastChanged.TotalDays <= 14)
                    {
                        ToggleCommandUpdates(AssemblyDirectory, ProductName, RibTabId, ref SettingShowCommandUpdates);
                    }
                }
                else
                {
                    // This is a new version of assembly than was saved in the ribbon settings, so
                    // 1) show notifications for new commands
                    // 2) update saved settings with new version and date of first notification
                    SettingShowCommandUpdates = true;
                    // Storing the version and today's date starts the 14-day window checked above
                    // on later startups.
                    SettingRibbonSavedVersion = AssemblyVersion.ToString();
                    SettingNewUpdatesFirstSeen = DateTime.Today;

                    // Runs after the flag is forced true so that new and updated commands get
                    // highlighted; ToggleCommandUpdates sets the flag back to false if no listed
                    // button was highlighted.
                    ToggleCommandUpdates(AssemblyDirectory, ProductName, RibTabId, ref SettingShowCommandUpdates);
                }
            }
        }

        /// <summary>
        /// Toggles whether ribbon panel showing command updates is expanded and the command button highlighted
        /// Suitable for triggering from user command to toggle updates
        /// </summary>
        public static void NotifyOfCommandUpdateCommand(string AssemblyDirectory
                    , Version AssemblyVersion
                    , string ProductName
                    , RibbonTab RibTabId
                    , ref string SettingRibbonSavedVersion
                    , ref DateTime SettingNewUpdatesFirstSeen
                    , ref bool SettingShowCommandUpdates)
        {
            // ToggleCommandUpdates applies the flag it is given rather than inverting it, so the
            // value of SettingShowCommandUpdates on entry decides whether highlights are shown or
            // cleared.
            ToggleCommandUpdates(AssemblyDirectory, ProductName, RibTabId, ref SettingShowCommandUpdates);
        }

        /// <summary>
        /// Applies ShowCommandUpdates to every listed command button and then overwrites it with
        /// the outcome. It becomes true only when at least one button was highlighted as new or
        /// updated. It becomes false when the list file is missing, when highlights are being
        /// cleared, or when no listed button was found. An unreadable file or a null tab shows a
        /// message and returns with the flag unchanged.
        /// </summary>
        private static void ToggleCommandUpdates(string AssemblyDirectory
                    , string ProductName
                    , RibbonTab ribTabId
                    , ref bool ShowCommandUpdates)
        {
            string frmt = "VersionUpdates.xml";
            DirectoryInfo parentDir = Directory.GetParent(AssemblyDirectory);
            // Directory.GetParent drops the last path segment, so "C:\App\bin" gives
            // "C:\App\VersionUpdates.xml"; with a trailing separator, "C:\App\bin\" yields the bin
            // folder itself.
            string SettingsPathName = Path.Combine(parentDir.FullName, frmt);

            if (File.Exists(SettingsPathName))
            {
                Commands commands = Utilities.ReadFromFile(SettingsPathName);
                if (commands == null)
                {
                    // A null result from ReadFromFile is treated as an unreadable file; returning
                    // here skips the final assignment, so the caller's flag keeps its value.
                    MelmevexMessageBox.Show(ProductName, Translation.Error_ReadingVersionUpdates);
                    return;
                }

                if (ribTabId == null)
                {
                    MelmevexMessageBox.Show(ProductName, Translation.Error_CannotFindRibbonTab);
                    return;
                }
                // Counts highlighted buttons; a command flagged both new and updated adds two.
                int updateCount = 0;
                foreach (Command c in commands.CommandList)
                {
                    // Panels[0] only seeds the ref argument and needs the tab to have at least one
                    // panel; the ref overload of FindItem lets the search hand back the panel
                    // holding the match, which both helpers below compare by source name.
                    RibbonPanel panelHosting = ribTabId.Panels[0];
                    RibbonItem ri = ribTabId.FindItem(c.Global, ref panelHosting, true);
                    if (ri != null)
                    {
                        if (ri.GetType() == typeof(RibbonButton))
                        {
                            RibbonButton rb = (RibbonButton)ri;

                            // If panel hosting button is a 'more panel', then we will need to highlight the title bar as well
                            // to tell the user which more panel to look to for click.
                            RibbonPanel moreClickPanelHosting = null;
                            bool foundInSpPanelDropDown = false;
                            // Only finds buttons placed directly in a row panel of the hosting
                            // panel's source; see FindHostingSpPanelDropDown.
                            foundInSpPanelDropDown = FindHostingSpPanelDropDown(ribTabId, panelHosting, c.Global, out moreClickPanelHosting);

                            // If the command button is in a split button, we need to highlight the drop down button arrow as well
                            RibbonSplitButton rsb = null;
                            bool foundInSplitButton = false;
                            foundInSplitButton = FindHostingSplitButton(ribTabId, panelHosting, c.Global, out rsb);

                            if (ShowCommandUpdates)
                            {
                                // IsNew and IsUpdated are checked in turn, so a command flagged as
                                // both ends with the blue Income highlight and the updates
                                // description, because the second block overwrites the first.
                                if (c.IsNew)
                                {
                                    ri.Highlight = HighlightMode.Command;  // Color is orange
                                    rb.Description = c.Description;

                                    if (foundInSpPanelDropDown)
                                    {
                                        moreClickPanelHosting.HighlightPanelTitleBar = true;
                                    }
                                    if (foundInSplitButton)
                                    {
                                        rsb.HighlightDropDown = HighlightMode.Command;  // Color is orange
                                    }
                                    updateCount++;
                                }

                                if (c.IsUpdated)
                                {
                                    ri.Highlight = HighlightMode.Income;  // Color is blue
                                    rb.Description = c.UpdatesDescription;

                                    if (foundInSpPanelDropDown)
                                    {
                                        moreClickPanelHosting.HighlightPanelTitleBar = true;
                                    }
                                    if (foundInSplitButton)
                                    {
                                        rsb.HighlightDropDown = HighlightMode.Income;  // Color is blue
                                    }
                                    updateCount++;
                                }
                            }
                            else
                            {
                                if (c.IsNew)
                                {
                                    ri.Highlight = HighlightMode.None;
                                    rb.Description = rb.Description;

                                    if (foundInSpPanelDropDown)
                                    {
                                        moreClickPanelHosting.HighlightPanelTitleBar = false;
                                    }
                                    if (foundInSplitButton)
                                    {
                                        rsb.HighlightDropDown = HighlightMode.None;
                                    }
                                    // In the clearing branch the count is reset instead of raised,
                                    // so it stays zero and the flag ends false after the loop.
                                    updateCount = 0;
                                }

                                if (c.IsUpdated)
                                {
                                    ri.Highlight = HighlightMode.None;
                                    rb.Description = rb.Description;

                                    if (foundInSpPanelDropDown)
                                    {
                                        moreClickPanelHosting.HighlightPanelTitleBar = false;
                                    }
                                    if (foundInSplitButton)
                                    {
                                        rsb.HighlightDropDown = HighlightMode.None;
                                    }
                                    updateCount = 0;
                                }
                            }
                        }
                    }
                }
                // A count above zero can only come from the show branch; returning early skips the
                // false assignment below.
                if (updateCount > 0)
                {
                    ShowCommandUpdates = true;
                    return;
                }
            }
            // Reached when the list file is missing, or when the loop highlighted no button.
            ShowCommandUpdates = false;
        }

        /// <summary>
        /// Determines if command updates are currently provided to user
        /// </summary>
        public static bool AreCommandUpdatesOn(string AssemblyDirectory
            , string ProductName
            , RibbonTab ribTabId)
        {
            // Reads the live ribbon state rather than a saved setting: returns true as soon as one
            // listed RibbonButton carries a Command or Income highlight. A missing or unreadable
            // file, or a null tab, returns false without a message, unlike ToggleCommandUpdates.
            string frmt = "VersionUpdates.xml";
            DirectoryInfo parentDir = Directory.GetParent(AssemblyDirectory);
            string SettingsPathName = Path.Combine(parentDir.FullName, frmt);
            bool ret = false;

            if (File.Exists(SettingsPathName))
            {
                Commands commands = Utilities.ReadFromFile(SettingsPathName);
                if (commands == null)
                {
                    return false;
                }

                if (ribTabId == null)
                {
                    return false;
                }

                // If any command is shown as new or updated then CommandUpdates are on
                foreach (Command c in commands.CommandList)
                {
                    // Same seeding as in ToggleCommandUpdates; the tab needs at least one panel.
                    RibbonPanel panelHosting = ribTabId.Panels[0];
                    RibbonItem ri = ribTabId.FindItem(c.Global, ref panelHosting, true);
                    if (ri != null)
                    {
                        if (ri.GetType() == typeof(RibbonButton))
                        {
                            RibbonButton rb = (RibbonButton)ri;
                            if (rb != null)
                            {
                                // Any Command or Income highlight counts, including one set by
                                // NotifyOfProductUpdate, if that button also appears in the list.
                                if (rb.Highlight == HighlightMode.Command || rb.Highlight == HighlightMode.Income)
                                {
                                    ret = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (ret)
                    {
                        break;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Scans the panels whose source name matches parentPanel's. Inside each row panel it looks
        /// for split buttons and returns the first one that has a child RibbonButton whose
        /// CommandParameter contains Id. Buttons placed directly in the panel source, outside a row
        /// panel, are not examined.
        /// </summary>
        private static bool FindHostingSplitButton(RibbonTab ribTabId, RibbonPanel parentPanel, string Id, out RibbonSplitButton rsb)
        {
            foreach (RibbonPanel rp1 in ribTabId.Panels)
            {

                // Panels are matched by source name, so every panel sharing that name is scanned.
                if (rp1.Source.Name != parentPanel.Source.Name)
                {
                    continue;
                }

                foreach (RibbonItem rp1i in rp1.Source.Items)
                {
                    if (rp1i.GetType() == typeof(RibbonRowPanel))
                    {
                        RibbonRowPanel rpr = (RibbonRowPanel)rp1i;
                        foreach (RibbonItem rpri in rpr.Items)
                        {
                            if (rpri.GetType() == typeof(RibbonSplitButton))
                            {
                                // Found the split button
                                // Look through its items to see if one of them is the button we're looking for
                                RibbonSplitButton rsbPortal = (RibbonSplitButton)rpri;
                                foreach (RibbonItem rsbPatalItem in rsbPortal.Items)
                                {
                                    if (rsbPatalItem.GetType() == typeof(RibbonButton))  // will be type Autodesk.Windows.RibbonButton
                                    {
                                        RibbonButton rsbTheButton = (RibbonButton)rsbPatalItem;  // will be type Autodesk.Windows.RibbonButton
                                        // Contains is a substring test, so an Id "ABC" also
                                        // matches a parameter "ABC_2". Each scanned button needs a
                                        // non-null CommandParameter, because ToString is called on
                                        // it.
                                        if (rsbTheButton.CommandParameter.ToString().Contains(Id))
                                        {
                                            rsb = rsbPortal;
                                            return true;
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
        /// Returns the tab's panel when the button with Id sits directly in one of its source's row
        /// panels, so the caller can light that panel's title bar. A button nested inside a split
        /// button is not seen here; only FindHostingSplitButton reports it.
        /// </summary>
        private static bool FindHostingSpPanelDropDown(RibbonTab ribTabId, RibbonPanel parentPanel, string Id, out RibbonPanel rsp)
        {
            foreach (RibbonPanel rp1 in ribTabId.Panels)
            {

                if (rp1.Source.Name != parentPanel.Source.Name)
                {
                    continue;
                }

                foreach (RibbonItem rp1i in rp1.Source.Items)
                {
                    if (rp1i.GetType() == typeof(RibbonRowPanel))
                    {
                        RibbonRowPanel rpr = (RibbonRowPanel)rp1i;
                        foreach (RibbonItem rpri in rpr.Items)
                        {
                            if (rpri.GetType() == typeof(RibbonButton))
                            {
                                // Check whether this button in the row panel is the one we're looking for
                                RibbonButton rbPortal = (RibbonButton)rpri;
                                // Same substring match and non-null CommandParameter requirement
                                // as in FindHostingSplitButton.
                                if (rbPortal.CommandParameter.ToString().Contains(Id))
                                {
                                    // rsp is the tab's RibbonPanel rather than its source, because
                                    // HighlightPanelTitleBar is set on the panel.
                                    rsp = rp1;
                                    return true;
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
