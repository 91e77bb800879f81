namespace SCSettings.Enums
{
    public enum ServiceConnectionSelectionType
    {
        ByNetwork,

        ByPolylineLayer,

        ByPolylineSelection,

        ByPipeSelection,

        Network, NetworkBranches, LateralNetwork, AllPlines, AllDwg, Selection, SelectiveAreaFill,
        ExternalReference, Unreferenced, Deep, Shallow
    }
}
