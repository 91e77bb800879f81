namespace SelleNor.Enums;

/// <summary>
/// Four part kinds: start, intermediate and end structures first, then Pipe as 3.
/// </summary>
public enum ServiceConnectionPartType
{
    StructureStart,
    StructureIntermediate,
    StructureEnd,
    Pipe
}
