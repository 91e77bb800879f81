/*
 * Sets a run of pipes to one slope, walking the part ids in order. The first pipe has its held end
 * placed at the start invert. Each later pipe is placed from the elevation and plan point left by
 * the previous pipe, shifted by a drop. GetStructureDrop reads that drop from stored data or falls
 * back to the shared jumpValue, which SlopeAcrossPipesBySlope must set first. Objects are opened
 * without a transaction here, so callers need one active.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using RenvaLia.Extensions.AutoCAD;
using System;
using System.Windows;
using System.Windows.Controls;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace RenvaLia.Alias
{
	/// <summary>
	/// SlopeAcrossPipes from PipeNetworkTools used in PipeNetworkTools.PipeNetworkToolsServiceConnectionsCore
	/// </summary>
	public static class SlopeAcrossPipesAlias
	{
		/// <summary>
		/// Fallback drop, set by SlopeAcrossPipesBySlope and returned by GetStructureDrop when a
		/// part has no stored drop.
		/// </summary>
		static double jumpValue;
		
		public static bool SlopeAcrossPipesBySlope(
						bool holdStart, ObjectIdCollection partIDColl,
						FlexLicense.FlexAppData appData, double jumpValuePassed, double firstPipeElevation, double startInvertElev, double slope,
						Settings.Enums.AlignMode elevationMode, bool nullJump
						)
		{
			Point2d prevPt = Point2d.Origin;
			double startElev = startInvertElev;
			// A start elevation of -10000 or -20000 makes the call return false before any pipe
			// changes.
			bool validAccepted = !((startElev == -10000) || (startElev == -20000));
			if (!validAccepted)
			{
				return false;
			}

			// The slope is also written to the static field on PipeNetworkTools.SlopeAcrossPipes.
			PipeNetworkTools.SlopeAcrossPipes.slopeValue = slope;
			jumpValue = jumpValuePassed;

			// A jump of -999999999 sets promptCancel on PipeNetworkTools.SlopeAcrossPipes and
			// returns false with no pipe changed.
			if (jumpValue == -999999999)
			{
				PipeNetworkTools.SlopeAcrossPipes.promptCancel = true;
				return false;
			}

			bool firstPipeFound = true;
			double prevElevation = 0;
			double elev = 0;

			foreach (ObjectId id in partIDColl)
			{
				// Every id is opened for write, but only pipes are changed.
				Entity ent = id.GetObject(OpenMode.ForWrite) as Entity;
				// The drop is computed for every id and applied to the pipes after the first.
				elev = GetStructureDrop(appData, nullJump, id);

				if (ent is Pipe pipe)
				{
					// The first pipe in the collection fixes the held end at startElev and slopes
					// it, and later pipes continue from the previous pipe.
					if (firstPipeFound)
					{
						if (holdStart)
						{
							// The start is set to startElev, and the end's elevation and plan
							// point carry forward to the next pipe.
							pipe.StartPoint = pipe.StartPoint.ToElev(startElev);
							pipe.SetSlopeHoldStart(slope);
							prevElevation = PipeNetworkTools.UI.GenPipeNetworkFunctions.GetPipeEndElevation(
								pipe, elevationMode);
							prevPt = pipe.EndPoint.ToPoint2d();
						}
						else
						{
							// Otherwise the end is set to startElev, and the start's elevation and
							// plan point carry forward.
							pipe.EndPoint = pipe.EndPoint.ToElev(startElev);
							pipe.SetSlopeHoldEnd(slope);
							prevElevation = PipeNetworkTools.UI.GenPipeNetworkFunctions.GetPipeStartElevation(
								pipe, elevationMode);
							prevPt = pipe.StartPoint.ToPoint2d();
						}
						firstPipeFound = false;
					}
					else
					{
						// prevElevation is the elevation carried from the previous pipe, and elev
						// is the drop computed for this pipe's own id.
						SetPipeSlope(pipe, prevPt, slope, elevationMode, prevElevation, elev, out double endElev);
						// This repeats the HoldStart test made inside SetPipeSlope to pick which
						// end of this pipe becomes the reference for the next one.
						bool heldStart = PipeNetworkTools.UI.GenPipeNetworkFunctions.HoldStart(prevPt,
							pipe.StartPoint.ToPoint2d(), pipe.EndPoint.ToPoint2d());
						if (heldStart)
						{
							prevElevation = PipeNetworkTools.UI.GenPipeNetworkFunctions.GetPipeEndElevation(
								pipe, elevationMode);
							prevPt = pipe.EndPoint.ToPoint2d();
						}
						else
						{
							prevElevation = PipeNetworkTools.UI.GenPipeNetworkFunctions.GetPipeStartElevation(
								pipe, elevationMode);
							prevPt = pipe.StartPoint.ToPoint2d();
						}
					}
				}
			}

			return validAccepted;
		}

		/// <summary>
		/// This method sets the slope of a pipe as well as the elevation of the end that needs to be adjusted. The slopping pipe meets another pipe with
		/// a different elevation the difference in elevation is taken up by the jump height specified by the user.
		/// </summary>
		public static void SetPipeSlope(
			Pipe pipe, Point2d prevPt,
			double slope, Settings.Enums.AlignMode elevationMode,
			double startElev,
			double structureElevationDifference, out double endElev)
		{
			// HoldStart is given prevPt and both pipe ends. When it returns true the start is
			// placed and held; otherwise the end is.
			bool holdStart = PipeNetworkTools.UI.GenPipeNetworkFunctions.HoldStart(prevPt,
				pipe.StartPoint.ToPoint2d(), pipe.EndPoint.ToPoint2d());

			if (holdStart)
			{
				double startElevation = 0;
				// The drop is added for a zero or rising slope and subtracted for a falling one.
				// For example, an input elevation of 100.0 with a drop of 0.5 gives 100.5 at slope
				// 0.02 and 99.5 at slope -0.02.
				if (slope >= 0)
				{
					startElevation = PipeNetworkTools.UI.GenPipeNetworkFunctions.CalculatePipeInputElevation(
							pipe, startElev, elevationMode) + structureElevationDifference;
				}
				else
				{
					startElevation = PipeNetworkTools.UI.GenPipeNetworkFunctions.CalculatePipeInputElevation(
						pipe, startElev, elevationMode) - structureElevationDifference;
				}
				pipe.StartPoint = pipe.StartPoint.ToElev(startElevation);
				pipe.SetSlopeHoldStart(slope);
				// endElev reports the Z of the far end after sloping.
				endElev = pipe.EndPoint.Z;
			}
			else
			{
				double startElevation = 0;
				if (slope >= 0)
				{
					startElevation = PipeNetworkTools.UI.GenPipeNetworkFunctions.CalculatePipeInputElevation(
							pipe, startElev, elevationMode) + structureElevationDifference;
				}
				else
				{
					startElevation = PipeNetworkTools.UI.GenPipeNetworkFunctions.CalculatePipeInputElevation(
						pipe, startElev, elevationMode) - structureElevationDifference;
				}
				pipe.EndPoint = pipe.EndPoint.ToElev(startElevation);
				pipe.SetSlopeHoldEnd(slope);
				endElev = pipe.StartPoint.Z;
			}
		}

		public static double GetStructureDrop(FlexLicense.FlexAppData appData, bool nullJump, ObjectId objectId)
		{
			// A null id has no drop.
			if (objectId.IsNull)
			{
				return 0;
			}

			Entity ent = objectId.GetObject(OpenMode.ForRead) as Entity;

			// nullJump only decides whether a dWye structure gets zero. Every other case reads the
			// stored drop and falls back to jumpValue when it is zero.
			if (!nullJump)
			{
				if (ent is Structure structure)
				{
					if (structure.PartType == PartType.dWye)
					{
						return 0;
					}
					else
					{
						double structDrop = Convert.ToDouble(PipeNetworkTools.UI.GenPipeNetworkFunctions.XDATAGetStructureDrop(objectId, appData));
						return structDrop == 0 ? jumpValue : structDrop;
					}
				}
				else
				{
					double drop = Convert.ToDouble(PipeNetworkTools.UI.GenPipeNetworkFunctions.XDATAGetStructureDrop(objectId, appData));
					return drop == 0 ? jumpValue : drop;
				}
			}
			else
			{
				double drop = Convert.ToDouble(PipeNetworkTools.UI.GenPipeNetworkFunctions.XDATAGetStructureDrop(objectId, appData));
				return drop == 0 ? jumpValue : drop;
			}
		}
	}
}
