/*
 * Lists ribbon states and declares the handler signature for ribbon state change events.
 */
namespace Autodesk.AutoCAD.Ribbon.Extensions
{
    public enum RibbonState
    {
        Active,
        Initalizing,
        WorkspaceLoaded,
        RefreshContent
    }

    public delegate void RibbonStateEventHandler(object sender, RibbonStateEventArgs e);
}
