/*
 * A view model for a dialog that asks for a distance. It exposes a title, a message and the
 * distance, each of which raises change notification through SetProperty. ToSetting and
 * ApplySettings copy the same three values to and from a SettingsSRDistance, so a saved setting
 * can rebuild the view model.
 */
using Pipe_Network_Structure_Report_Settings;

namespace PipeNetworkStructureReport.Utilities.UI.ViewModels
{
    public class VmDistance : BaseViewModel<SettingsSRDistance>
    {
        #region Private Fields

        private string _title;
        private double _distance;
        private string _message;

        #endregion Private Fields

        #region Public Constructors

        public VmDistance(string title, string message) : base(null)
        {
            _title = title;
            _message = message;
        }

        /// <summary>
        /// The title and message start as empty strings. A null setting leaves them that way, with
        /// the distance at zero.
        /// </summary>
        public VmDistance(SettingsSRDistance settings) : base(null)
        {
            _title = string.Empty;
            _message = string.Empty;
            ApplySettings(settings);
        }

        #endregion Public Constructors

        #region Public Properties

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }
        public double Distance
        {
            get { return _distance; }
            set { SetProperty(ref _distance, value); }
        }
        public string Message
        {
            get { return _message; }
            set { SetProperty(ref _message, value); }
        }

        #endregion Public Properties

        #region Public Methods

        public override SettingsSRDistance ToSetting()
        {
            return new SettingsSRDistance()
            {
                Title = Title,
                Distance = Distance,
                Message = Message,
            };
        }

        /// <summary>
        /// The values are assigned through the properties rather than the fields, so a bound view
        /// receives change notifications.
        /// </summary>
        public override void ApplySettings(SettingsSRDistance setting)
        {
            if (setting == null)
                return;

            Title = setting.Title;
            Distance = setting.Distance;
            Message = setting.Message;
        }

        #endregion Public Methods
    }
}
