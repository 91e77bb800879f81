/*
 * Reports whether a ribbon tab has a panel whose source title equals the given name, returning
 * false on no match or on any exception, such as a null tab or a panel without a source.
 */
using System;
using Autodesk.Windows;

namespace LanvoNo.RibbonHelpers
{
    public class Panels
    {
        public static bool DoesTabContainPanelName(RibbonTab ribTab, string panelName)
        {
            try
            {
                foreach (RibbonPanel p in ribTab.Panels)
                {
                    if (p.Source.Title == panelName)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;

            }
            return false;
        }

    }
}
