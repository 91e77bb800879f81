namespace ZalteVia.ViewModels.Linking
{
    using ObroTia.Abstractions.AutoCAD;
    using ObroTia.Abstractions.AutoCAD.DatabaseServices;

    using PipeNetworkTools.Graphics;

    /// <summary>
    /// Defines the <see cref="VmPartServiceConnection" />.
    /// </summary>
    public abstract class VmPartServiceConnection : BaseViewModel
    {
        /// <summary>
        /// Gets or sets the ObjectId.
        /// </summary>
        public IAcadObjectId ObjectId { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VmPartServiceConnection"/> class.
        /// </summary>
        public VmPartServiceConnection()
            : base(Icons.Name)
        {
        }
    }
}
