using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using RenvaLia.Extensions;
using RenvaLia.Extensions.AutoCAD;
using ZalteVia.ViewModels.Linking;
using System;
using System.Globalization;

namespace PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts
{
	/// <summary>
	/// Conflict Model
	/// </summary>
	public class Conflict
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
		public ObjectId ConflictObjId { get; set; }

		/// <summary>
		/// The location (Point3d) on the part in conflcit
		/// </summary>
		public Point3d OnPartPoint { get; set; }

		/// <summary>
		/// The location (Point3d) on the DETYPD in conflict
		/// </summary>
		public Point3d OnConflictPoint { get; set; }

		/// <summary>
		/// Storage for the status of the conflict
		/// </summary>
		public SCSettings.Enums.ServiceConnectionConflictStatus Status { get; set; }

		/// <summary>
		/// Checking status message for evaluation
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="partId">Part Id</param>
		/// <param name="onPartName">Name of the part</param>
		/// <param name="onConflictName">Name of the conflicting DETYPD</param>
		/// <param name="conflictObjId">Handle of the conflicting DETYPD</param>
		/// <param name="onPartPoint">Point3d location of conflict on the part</param>
		/// <param name="onConflictPoint">Point3d location of conflict on the DETYPD</param>
		/// <param name="status">Status of conflict</param>
		public Conflict(
			Guid partId, string onPartName, string onConflictName, ObjectId conflictObjId,
			Point3d onPartPoint, Point3d onConflictPoint, SCSettings.Enums.ServiceConnectionConflictStatus status)
		{
			PartId = partId;
			// HorizontalDistance ignores Z. VerticalDistance is signed and is positive when the
			// part point is higher. For example, part Z 10.2 and conflict Z 10.0 give 0.2.
			HorizontalDistance = onPartPoint.DistanceToHorizontal(onConflictPoint);
			VerticalDistance = onPartPoint.Z - onConflictPoint.Z;
			Distance = onPartPoint.DistanceTo(onConflictPoint);
			OnPartPoint = onPartPoint;
			OnConflictPoint = onConflictPoint;
			ConflictObjId = conflictObjId;
			Status = status;
			// The message lines use invariant culture with three decimals so the text does not
			// depend on the locale. The vertical line shows the absolute value, unlike the signed
			// VerticalDistance.
			Message = string.Join("\n", new string[] {
				onPartName,
				"conflicts with",
				onConflictName,
				"Distance 3d: " + Distance.ToString("F3", CultureInfo.InvariantCulture),
				"Distance 2d: " + onPartPoint.DistanceToHorizontal(onConflictPoint).ToString("F3", CultureInfo.InvariantCulture),
				"Vert Dist: " + Math.Abs(onPartPoint.Z - onConflictPoint.Z).ToString("F3", CultureInfo.InvariantCulture),
				"Point: " + OnPartPoint.ToString("F3", CultureInfo.InvariantCulture),
				"Point: " + OnConflictPoint.ToString("F3", CultureInfo.InvariantCulture)
			});
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="vmConflict">VmConflict instance</param>
		public Conflict(VmConflict vmConflict)
		{
			PartId = vmConflict.PartId;
			HorizontalDistance = vmConflict.HorizontalDistance;
			VerticalDistance = vmConflict.VerticalDistance;
			Distance = vmConflict.Distance;
			// The handle is resolved back to an id. This is only meaningful in the drawing the
			// handle came from.
			ConflictObjId = vmConflict.ConflictHandle.ToObjectId();
			OnPartPoint = new Point3d(vmConflict.OnPartPoint.X, vmConflict.OnPartPoint.Y, vmConflict.OnPartPoint.Z);
			OnConflictPoint = new Point3d(vmConflict.OnConflictPoint.X, vmConflict.OnConflictPoint.Y, vmConflict.OnConflictPoint.Z);
			Status = vmConflict.Status;
			Message = vmConflict.Message;
		}

		/// <summary>
		/// Conflict To VmConflict
		/// </summary>
		/// <returns>VmConflict instance</returns>
		public VmConflict ToVmConflict()
		{
			// This mirrors Conflict(VmConflict), so a round trip keeps the values unchanged.
			var result = new VmConflict
			{
				PartId = PartId,
				HorizontalDistance = HorizontalDistance,
				VerticalDistance = VerticalDistance,
				Distance = Distance,
				ConflictHandle = ConflictObjId.Handle.ToString(),
				Message = Message,
				OnPartPoint = new VmPoint3d(OnPartPoint.X, OnPartPoint.Y, OnPartPoint.Z),
				OnConflictPoint = new VmPoint3d(OnConflictPoint.X, OnConflictPoint.Y, OnConflictPoint.Z),
				Status = Status
			};

			return result;
		}
	}
}
