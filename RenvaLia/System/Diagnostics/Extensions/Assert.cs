namespace System.Diagnostics.Extensions
{
    /// <summary>
    /// Argument checks.
    /// </summary>
    public static class Assert
    {
        /// <summary>
        /// Throws an <see cref="ArgumentNullException"/> naming the parameter when the value is null.
        /// </summary>
        public static void IsNotNull(object value, string paramName)
        {
            if (value == null) throw new ArgumentNullException(paramName);
        }
    }
}
