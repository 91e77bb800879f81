namespace ZalteVia.ViewModels.Linking
{
    using PipeNetworkTools.Graphics;
    using SCSettings;

    /// <summary>
    /// Defines the <see cref="VmPoint3d" />
    /// </summary>
    public class VmPoint3d : BaseViewModel
    {
        /// <summary>
        /// Defines the _x
        /// </summary>
        private double _x;

        /// <summary>
        /// Defines the _y
        /// </summary>
        private double _y;

        /// <summary>
        /// Defines the _z
        /// </summary>
        private double _z;

        /// <summary>
        /// Gets or sets the X
        /// </summary>
        public double X
        {
            get => _x;
            // Each coordinate raises its own notification, so views can bind to a single axis.
            set => SetProperty(ref _x, value);
        }

        /// <summary>
        /// Gets or sets the Y
        /// </summary>
        public double Y
        {
            get => _y;
            set => SetProperty(ref _y, value);
        }

        /// <summary>
        /// Gets or sets the Z
        /// </summary>
        public double Z
        {
            get => _z;
            set => SetProperty(ref _z, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VmPoint3d"/> class.
        /// </summary>
        /// <param name="x">The x<see cref="double"/></param>
        /// <param name="y">The y<see cref="double"/></param>
        /// <param name="z">The z<see cref="double"/></param>
        public VmPoint3d(double x, double y, double z) : base(Icons.FeatureLine)
        {
            // Goes through the setters, so the constructor raises change notices before anyone can
            // have subscribed.
            X = x;
            Y = y;
            Z = z;
        }
    }
}
