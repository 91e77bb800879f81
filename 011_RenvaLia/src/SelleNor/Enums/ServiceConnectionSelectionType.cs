namespace SelleNor.Enums;

/// <summary>
/// Three selection sources; ByNetwork is zero and so is the default value.
/// </summary>
public enum ServiceConnectionSelectionType
{
    ByNetwork,
    ByPolylineLayer,
    ByPolylineSelection
}
