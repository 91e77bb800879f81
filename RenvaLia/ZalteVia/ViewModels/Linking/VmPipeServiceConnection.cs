namespace ZalteVia.ViewModels.Linking
{
    /// <summary>
    /// Definition of the <see cref="VmPipeServiceConnection" />
    /// </summary>
    public class VmPipeServiceConnection : VmPartServiceConnection
    {
        /// <summary>
        /// Defines the _startPoint3d
        /// </summary>
        private VmPoint3d _startPoint3d;

        /// <summary>
        /// Defines the _endPoint3d
        /// </summary>
        private VmPoint3d _endPoint3d;

        /// <summary>
        /// Defines the _length
        /// </summary>
        private double _length;

        /// <summary>
        /// Defines the _slope
        /// </summary>
        private double _slope;

        /// <summary>
        /// Gets or sets the StartPoint3d
        /// </summary>
        public VmPoint3d StartPoint3d
        {
            get => _startPoint3d;
            // The point object is replaced as a whole; changing X, Y or Z on the shared instance
            // notifies only the point.
            set => SetProperty(ref _startPoint3d, value);
        }

        /// <summary>
        /// Gets or sets the EndPoint3d
        /// </summary>
        public VmPoint3d EndPoint3d
        {
            get => _endPoint3d;
            set => SetProperty(ref _endPoint3d, value);
        }

        /// <summary>
        /// Gets or sets the Length
        /// </summary>
        public double Length
        {
            get => _length;
            // Stored as given; the setter does not recompute it from the start and end points.
            set => SetProperty(ref _length, value);
        }

        /// <summary>
        /// Gets or sets the Slope
        /// </summary>
        public double Slope
        {
            get => _slope;
            // Stored as given; it is not derived from the Z values of the end points.
            set => SetProperty(ref _slope, value);
        }

        /// <summary>
        /// Gets or sets the DiameterOrHeight
        /// </summary>
        public double DiameterOrHeight { get; set; }

        /// <summary>
        /// Gets or sets the Width
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Gets or sets the WallThickness
        /// </summary>
        public double WallThickness { get; set; }
    }
}
