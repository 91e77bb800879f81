/*
 * Lists selection choices. Ten names take 0 to 9 in order, and five more alias the first four.
 */
namespace SCSettings.Enums
{
    public enum ServiceConnectionSelectionType
    {
        ByNetwork,

        ByPolylineLayer,

        ByPolylineSelection,

        ByPipeSelection,

        NetworkBranches, SelectiveAreaFill, ExternalReference, Unreferenced, Deep, Shallow,

        /// <summary>
        /// LateralNetwork and Selection both equal ByPipeSelection (3), so ToString on 3 may return
        /// any of those three names.
        /// </summary>
        Network = ByNetwork, AllPlines = ByPolylineLayer, AllDwg = ByPolylineSelection, LateralNetwork = ByPipeSelection,
        Selection = ByPipeSelection
    }
}
