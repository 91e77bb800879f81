/*
 * A view model for one drawing layer. It takes the layer's name and object id from a
 * LayerTableRecord and saves them as a SettingsSRLayer with a text handle.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Pipe_Network_Structure_Report_Settings;

namespace PipeNetworkStructureReport.Utilities.UI.ViewModels
{
    public class VmLayer : BaseViewModel<SettingsSRLayer>
    {
        #region Public Constructors

        public VmLayer(LayerTableRecord lyrTblRec, SettingsSRLayer settings = null) : base(null)
        {
			Name = lyrTblRec.Name;
			ObjId = lyrTblRec.ObjectId;
			ApplySettings(settings);

		}

        #endregion Public Constructors

        #region Public Properties


        public string Name { get; set; }       
        public ObjectId ObjId { get; set; }

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// The handle is stored as text, which is a persistable form of the layer's ObjectId.
		/// </summary>
		public override SettingsSRLayer ToSetting()
		{
			return new SettingsSRLayer()
			{
				Name = Name,
				Handle = ObjId.Handle.ToString()
			};
		}

		/// <summary>
		/// No value from the setting is read, so Name and ObjId always keep the values taken from
		/// the layer record.
		/// </summary>
		public override void ApplySettings(SettingsSRLayer setting)
		{
			if (setting == null)
				return;
		}

		#endregion Public Methods
	}
}
