using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts;
using RenvaLia.ServiceConnections.Models;
using ZalteVia.ViewModels.Linking;
using System;

namespace PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Models
{
	/// <summary>
	/// Conflict Model
	/// </summary>
	public class MConflict
	{
		/// <summary>
		/// Structure or Pipe Part Id
		/// </summary>
		public Guid PartId { get; set; }

		/// <summary>
		/// Horizontal distance between Service Connection and DrainageFeature
		/// </summary>
		public double HorizontalDistance { get; set; }

		/// <summary>
		/// Vertical distance between Service Connection and DrainageFeature
		/// </summary>
		public double VerticalDistance { get; set; }

		/// <summary>
		/// Three-dimensional distance between Service Connection and DrainageFeature
		/// </summary>
		public double Distance { get; set; }

		/// <summary>
		/// The conflicting DETYPD handle
		/// </summary>
		public string ConflictHandle { get; set; }

		/// <summary>
		/// Checking status message for evaluation
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// The location (MPoint3d) on the part in conflcit
		/// </summary>
		public MPoint3d OnPartPoint { get; set; }

		/// <summary>
		/// The location (MPoint3d) on the DETYPD in conflict
		/// </summary>
		public MPoint3d OnConflictPoint { get; set; }

		/// <summary>
		/// Storage for the status of the conflict
		/// </summary>
		public SCSettings.Enums.ServiceConnectionConflictStatus Status { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public MConflict() { }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="conflict">(Conflict) Conflict instance</param>
		public MConflict(Conflict conflict)
		{
			// Copies a Conflict into a form without ObjectId or Point3d. The object id is kept as
			// its handle string.
			PartId = conflict.PartId;
			HorizontalDistance = conflict.HorizontalDistance;
			VerticalDistance = conflict.VerticalDistance;
			Distance = conflict.Distance;
			// A handle stays the same across sessions, unlike an ObjectId, so the handle is what
			// gets stored.
			ConflictHandle = conflict.ConflictObjId.Handle.ToString();
			Message = conflict.Message;
			OnPartPoint = new MPoint3d(conflict.OnPartPoint);
			OnConflictPoint = new MPoint3d(conflict.OnConflictPoint);
			Status = conflict.Status;
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="conflict">VmConflict instance</param>
		public MConflict(VmConflict conflict)
		{
			// Copies field by field. The view model's handle and message are taken as they stand,
			// without checks.
			PartId = conflict.PartId;
			HorizontalDistance = conflict.HorizontalDistance;
			VerticalDistance = conflict.VerticalDistance;
			Distance = conflict.Distance;
			ConflictHandle = conflict.ConflictHandle;
			Message = conflict.Message;
			OnPartPoint = new MPoint3d(conflict.OnPartPoint);
			OnConflictPoint = new MPoint3d(conflict.OnConflictPoint);
			Status = conflict.Status;
		}

		/// <summary>
		/// MConflict To VmConflict
		/// </summary>
		/// <returns>VmConflict instance</returns>
		public VmConflict ToVmConflict()
		{
			// The point conversions assume OnPartPoint and OnConflictPoint are not null. An
			// instance built with the empty constructor would throw here.
			var result = new VmConflict
			{
				PartId = PartId,
				HorizontalDistance = HorizontalDistance,
				VerticalDistance = VerticalDistance,
				Distance = Distance,
				ConflictHandle = ConflictHandle,
				Message = Message,
				OnPartPoint = OnPartPoint.ToVmPoint3d(),
				OnConflictPoint = OnConflictPoint.ToVmPoint3d(),
				Status = Status
			};

			return result;
		}
	}
}
