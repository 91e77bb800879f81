/*
 * Finds, removes and caches AutoCAD ribbon tabs by scanning ComponentManager.Ribbon.Tabs for the
 * first matching Id. The Add-ins tab is kept in a static field. If the ribbon does not exist yet,
 * GetAddInsRibbonTab subscribes to ItemInitialized and the field is filled later, so that first
 * call returns whatever was cached before, null at startup.
 */
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;
using System;
using System.Windows.Forms;

namespace LanvoNo.RibbonHelpers
{
    public class Tabs
    {
        private static RibbonTab AddIns;

        public static void RemoveRibbonTab(string TabName)
        {
            RibbonControl Ribbon = ComponentManager.Ribbon;
            // If the ribbon is null, GetRibbonTab catches the failure and returns null, so nothing
            // is removed.
            RibbonTab tab = GetRibbonTab(TabName);

            if (tab != null)
            {
                Ribbon.Tabs.Remove(tab);
            }
        }

        public static RibbonTab GetRibbonTab(string TabName)
        {
            try
            {
                RibbonControl ribbon = ComponentManager.Ribbon;
                RibbonTab newRibTab = null;
                foreach (RibbonTab tab in ribbon.Tabs)
                {
                    // Spaces are stripped from the name before comparing, so "Pipe Tools" matches
                    // the Id "PipeTools"; a null name throws and is caught, returning null.
                    if (tab.Id == TabName.Replace(" ", ""))
                    {
                        newRibTab = tab;
                        break;
                    }
                }
                return newRibTab;
            }
            catch (Exception)
            {
                return null;
            }
            
        }

        public static RibbonTab GetAddInsRibbonTab()
        {
            if (ComponentManager.Ribbon == null)
            {
                ComponentManager.ItemInitialized += ComponentManager_ItemInitialized;
            }
            else
            {
                AddIns = GetAddInsTab();
            }
            return AddIns;
        }

        public static RibbonTab GetRibbonTabById(string TabId)
        {
            try
            {
                RibbonControl ribbon = ComponentManager.Ribbon;
                RibbonTab newRibTab = null;
                foreach (RibbonTab tab in ribbon.Tabs)
                {
                    if (tab.Id == TabId )
                    {
                        newRibTab = tab;
                        break;
                    }
                }
                return newRibTab;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static void ComponentManager_ItemInitialized(object sender, RibbonItemEventArgs e)
        {
            // ItemInitialized may fire before the ribbon exists, so the lookup waits for a
            // non-null ribbon and then unsubscribes so it runs only once.
            if (ComponentManager.Ribbon != null)
            {
                AddIns = GetAddInsTab();
                ComponentManager.ItemInitialized -= ComponentManager_ItemInitialized;
            }
        }

        private static RibbonTab GetAddInsTab()
        {
            try
            {
                RibbonControl ribbon = ComponentManager.Ribbon;
                RibbonTab newRibTab = null;
                foreach (RibbonTab tab in ribbon.Tabs)
                {
                    // Matches the standard Add-ins alias or the ID_Civil3DAddins Id, whichever tab
                    // comes first.
                    if (tab.HasAlias("ID_ADDINSTAB") || tab.Id == "ID_Civil3DAddins")
                    {
                        newRibTab = tab;
                        break;
                    }
                }
                return newRibTab;
            }
            catch (Exception ex)
            {
                // Shows the error and stack trace to the user and returns null instead of
                // rethrowing.
                MessageBox.Show("Unable to locate ribbon Add-ins Ribbon tab to display the tool set: " + ex.Message.ToString() + Environment.NewLine + Environment.NewLine + ex.StackTrace);
                return null;
            }
          
        }
    }
}
