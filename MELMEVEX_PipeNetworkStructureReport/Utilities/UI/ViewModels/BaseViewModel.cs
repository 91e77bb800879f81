using System.Windows.Input;
using System.Xml.Serialization;
using MELMEVEX_AppCoreResources.Core;

namespace PipeNetworkStructureReport.Utilities.UI.ViewModels
{
    /// <summary>
    /// Base for view models that copy themselves to and from a settings object of type TSetting.
    /// </summary>
    public abstract class BaseViewModel<TSetting> : BaseViewModel
    {
        #region Public Fields

        [XmlIgnore]
        public const string HelpTopicDlg = "HelpTopic_DLG";

        #endregion Public Fields

        #region Private Fields

        /// <summary>
        /// Instance field for the <see cref="RunHelp" /> command.
        /// </summary>
        private RelayCommand _runHelp;

		private bool _isSelected;
        #endregion Private Fields

        #region Public Constructors

        public BaseViewModel(BaseViewModel parent) : base(parent)
        {
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets the value of the Help Command
        /// </summary>
        [XmlIgnore]
        public virtual string HelpName => "";

        /// <summary>
        /// Gets the value of the RunHelp command.
        /// </summary>
        public ICommand RunHelp
        {
            get
            {
                // Created on first read; later reads return the same command instance.
                if (_runHelp == null) _runHelp = new RelayCommand(param => OnRunHelp());
                return _runHelp;
            }
        }


        /// <summary>
        /// ToSetting and ApplySettings are a pair: applying the result of ToSetting should restore
        /// the same values.
        /// </summary>
        public abstract TSetting ToSetting();
        public abstract void ApplySettings(TSetting setting);

		/// <summary>
		/// Gets a value indicating whether this instance is selected.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
		/// </value>
		[XmlIgnore]
		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}

			set
			{
				// Goes through SetProperty, as the other view models do, instead of assigning the
				// field directly.
				SetProperty(ref _isSelected, value);
			}
		}
		#endregion Public Properties

		#region Private Methods

		private void OnRunHelp()
        {
		}

        #endregion Private Methods
    }
}
