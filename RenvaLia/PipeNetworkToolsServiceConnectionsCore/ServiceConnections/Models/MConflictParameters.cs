using ZalteVia.ViewModels;

namespace PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Models
{
	/// <summary>
	/// MConflictParameters
	/// </summary>
	public class MConflictParameters
	{
		/// <summary>
		/// Clear distance
		/// </summary>
		public double TestDistance { get; set; }

		/// <summary>
		/// Whether to check against gravity networks
		/// </summary>
		public bool UseGravityNetworks { get; set; }

		/// <summary>
		/// Whether to check against pressure networks
		/// </summary>
		public bool UsePressureNetworks { get; set; }

		/// <summary>
		/// Whether to check against FeatureLines
		/// </summary>
		public bool UseFeatureLines { get; set; }

		/// <summary>
		/// Whether to check against Polyline3ds
		/// </summary>
		public bool UsePolyline3d { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public MConflictParameters() 
		{
			// By default the distance is zero and every target type is off, so a check built from
			// defaults tests nothing.
			TestDistance = 0;
			UseGravityNetworks = false;
			UsePressureNetworks = false;
			UseFeatureLines = false;
			UsePolyline3d = false;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="vmConflictParams">VmConflictParameters instance</param>
		public MConflictParameters(VmConflictParameters vmConflictParams) 
		{
			// Copies the dialog values unchanged. No range check is made on TestDistance.
			TestDistance = vmConflictParams.TestDistance;
			UseGravityNetworks = vmConflictParams.UseGravityNetworks;
			UsePressureNetworks = vmConflictParams.UsePressureNetworks;
			UseFeatureLines = vmConflictParams.UseFeatureLines;
			UsePolyline3d = vmConflictParams.UsePolyline3d;
		}

		/// <summary>
		/// MConflictParameters To VmConflictParameters
		/// </summary>
		/// <returns>VmConflictParameters instance</returns>
		public VmConflictParameters ToVmConflictParameters()
		{
			// A round trip through this type keeps all five settings unchanged.
			var result = new VmConflictParameters
			{
				TestDistance = TestDistance,
				UseGravityNetworks = UseGravityNetworks,
				UsePressureNetworks = UsePressureNetworks,
				UseFeatureLines = UseFeatureLines,
				UsePolyline3d = UsePolyline3d
			};

			return result;
		}
	}
}
