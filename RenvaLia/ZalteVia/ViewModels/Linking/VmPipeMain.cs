namespace ZalteVia.ViewModels.Linking
{
    using ObroTia.Abstractions.AutoCAD.DatabaseServices;

    /// <summary>
    /// Defines the <see cref="VmPipeMain" /> class.
    /// </summary>
    public class VmPipeMain : VmPartServiceConnection
    {
        #region Fields

        /// <summary>
        /// Defines the _elevation.
        /// </summary>
        private double _elevation;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the ElevationCenterline.
        /// </summary>
        public double ElevationCenterline
        {
            // Centerline elevation of the main pipe.
            get => _elevation;
            set => SetProperty(ref _elevation, value);
        }

        /// <summary>
        /// Gets or sets the PipeObjectId.
        /// </summary>
        public IAcadObjectId PipeObjectId { get; set; }

        /// <summary>
        /// Gets or sets the DiameterOrHeight.
        /// </summary>
        public double DiameterOrHeight { get; set; }

        /// <summary>
        /// Gets or sets the Width.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Gets or sets the WallThickness.
        /// </summary>
        public double WallThickness { get; set; }

        /// <summary>
        /// Gets or sets the network object id.
        /// </summary>
        public IAcadObjectId NetworkObjectId { get; set; }
        #endregion
    }
}
