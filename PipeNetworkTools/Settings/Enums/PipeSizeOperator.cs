namespace Settings.Enums
{
    /// <summary>
    /// Size comparison of the part filter, in the order of its operator list.
    /// </summary>
    public enum PipeSizeOperator
    {
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
        EqualTo
    }
}
