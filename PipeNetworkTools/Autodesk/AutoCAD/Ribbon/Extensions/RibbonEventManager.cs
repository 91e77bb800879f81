using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon.Extensions
{
    /// <summary>
    /// Raises InitializeRibbon once the host's ribbon exists: at once for a handler added after the
    /// ribbon is built, otherwise when ComponentManager reports the ribbon initialized.
    /// </summary>
    public static class RibbonEventManager
    {
        private static RibbonStateEventHandler initializeRibbon;

        public static event RibbonStateEventHandler InitializeRibbon
        {
            add
            {
                initializeRibbon += value;
                if (ComponentManager.Ribbon != null)
                {
                    value(null, new RibbonStateEventArgs(ComponentManager.Ribbon, RibbonState.Active));
                }
                else
                {
                    ComponentManager.ItemInitialized -= ComponentManager_ItemInitialized;
                    ComponentManager.ItemInitialized += ComponentManager_ItemInitialized;
                }
            }
            remove { initializeRibbon -= value; }
        }

        private static void ComponentManager_ItemInitialized(object sender, RibbonItemEventArgs e)
        {
            if (ComponentManager.Ribbon == null)
                return;
            ComponentManager.ItemInitialized -= ComponentManager_ItemInitialized;
            initializeRibbon?.Invoke(null, new RibbonStateEventArgs(ComponentManager.Ribbon, RibbonState.Initalizing));
        }
    }
}
