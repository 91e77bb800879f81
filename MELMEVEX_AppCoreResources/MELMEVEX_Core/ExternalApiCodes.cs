namespace MELMEVEX_Core.Modules
{
    /// <summary>
    /// The handshake of the plug-in's assemblies: a caller passes ExternalApiName encrypted with the
    /// key ExteralApiEncryption, and the called command decrypts and compares it.
    /// </summary>
    public static class ExternalApiCodes
    {
        public const string ExternalApiName = "PipeNetworkToolsExternalApi";

        public const string ExteralApiEncryption = "PipeNetworkTools.ExternalApi.Key";
    }
}
