namespace ZalteVia.ViewModels.Linking
{
    using PipeNetworkTools.Graphics;
    using SCSettings;
    
    /// <summary>
    /// Defines the <see cref="VmLinkingInformation" />.
    /// </summary>
    public class VmLinkingInformation : BaseViewModel
    {
        
        /// <summary>
        /// Initializes a new instance of the <see cref="VmLinkingInformation"/> class.
        /// </summary>
        public VmLinkingInformation() : base(Icons.Name)
        {
        }
    }
}
