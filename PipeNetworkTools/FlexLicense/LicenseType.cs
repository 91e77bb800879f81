namespace FlexLicense
{
    /// <summary>
    /// The license type enumeration
    /// </summary>
    public enum LicenseType
    {
        /// <summary>
        /// The license type could not be determined
        /// </summary>
        UnableToDetermine = 0,

        /// <summary>
        /// The standalone license type
        /// </summary>
        Standalone = 1,

        /// <summary>
        /// The network license type
        /// </summary>
        Network = 2,

        /// <summary>
        /// The trial license type
        /// </summary>
        Trial = 3,

        /// <summary>
        /// The standalone and network license type
        /// </summary>
        StandaloneAndNetwork = 4,

        /// <summary>
        /// The multiple network license type
        /// </summary>
        MultiNetwork = 5,

        /// <summary>
        /// The multiple standalone license type
        /// </summary>
        MultiStandalone = 6,

        /// <summary>
        /// The multiple trial license type
        /// </summary>
        MultiTrial = 7,
    }
}
