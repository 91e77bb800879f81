namespace ZalteVia.ViewModels.Linking
{
    using System;

    using PipeNetworkTools.Graphics;

    using SCSettings.Enums;

    /// <summary>
    /// Defines the <see cref="VmConflict" />.
    /// </summary>
    public class VmConflict : BaseViewModel
    {
        /// <summary>
        /// Defines the _partId.
        /// </summary>
        private Guid _partId;

        /// <summary>
        /// Defines the _horzDistance.
        /// </summary>
        private double _horzDistance;

        /// <summary>
        /// Defines the _vertDistance.
        /// </summary>
        private double _vertDistance;

        /// <summary>
        /// Defines the _distance.
        /// </summary>
        private double _distance;

        /// <summary>
        /// Defines the _conflictHandle.
        /// </summary>
        private string _conflictHandle;

        /// <summary>
        /// Defines the _status.
        /// </summary>
        private ServiceConnectionConflictStatus _status;

        /// <summary>
        /// Defines the _message.
        /// </summary>
        private string _message;

        /// <summary>
        /// Defines the _onPartPoint.
        /// </summary>
        private VmPoint3d _onPartPoint;

        /// <summary>
        /// Defines the _onConflictPoint.
        /// </summary>
        private VmPoint3d _onConflictPoint;

        /// <summary>
        /// Gets or sets the PartId.
        /// </summary>
        public Guid PartId
        {
            // Id of the part this conflict was found on.
            get => _partId;
            set => SetProperty(ref _partId, value);
        }

        /// <summary>
        /// Gets or sets the Horz Distance.
        /// </summary>
        public double HorizontalDistance
        {
            get => _horzDistance;
            // Plan-view gap to the conflicting object.
            set => SetProperty(ref _horzDistance, value);
        }

        /// <summary>
        /// Gets or sets the Vert Distance.
        /// </summary>
        public double VerticalDistance
        {
            get => _vertDistance;
            // Height gap to the conflicting object.
            set => SetProperty(ref _vertDistance, value);
        }

        /// <summary>
        /// Gets or sets the Distance.
        /// </summary>
        public double Distance
        {
            get => _distance;
            // Stored as given; nothing here derives it from the horizontal and vertical gaps, so
            // all three must be set together.
            set => SetProperty(ref _distance, value);
        }

        /// <summary>
        /// Gets or sets the ConflictHandle.
        /// </summary>
        public string ConflictHandle
        {
            get => _conflictHandle;
            // Handle string of the drawing object that clashes with the part.
            set => SetProperty(ref _conflictHandle, value);
        }

        /// <summary>
        /// Gets or sets the Status.
        /// </summary>
        public ServiceConnectionConflictStatus Status
        {
            get => _status;
            // Conflict classification; the meaning of each value comes from
            // ServiceConnectionConflictStatus.
            set => SetProperty(ref _status, value);
        }

        /// <summary>
        /// Gets or sets the Message.
        /// </summary>
        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        /// <summary>
        /// Gets or sets the OnPartPoint.
        /// </summary>
        public VmPoint3d OnPartPoint
        {
            get => _onPartPoint;
            // Nearest point on the part; together with OnConflictPoint it marks the two ends of
            // the measured gap.
            set => SetProperty(ref _onPartPoint, value);
        }

        /// <summary>
        /// Gets or sets the OnConflictPoint.
        /// </summary>
        public VmPoint3d OnConflictPoint
        {
            get => _onConflictPoint;
            // Matching point on the conflicting object.
            set => SetProperty(ref _onConflictPoint, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VmConflict"/> class.
        /// </summary>
        public VmConflict()
            : base(Icons.ErrorComment)
        {
        }
    }
}
