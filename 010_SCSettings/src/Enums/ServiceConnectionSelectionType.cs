namespace SCSettings.Enums
{
    public enum ServiceConnectionSelectionType
    {
        ByNetwork,

        ByPolylineLayer,

        ByPolylineSelection,

        ByPipeSelection
    }
}
