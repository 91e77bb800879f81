/*
 * Reads and clears per-application XData on Civil 3D pipe network entities, finds pipes and
 * profile views by handle string, and looks up parts list names, parts list ids and rule set style
 * names. Each XData key is appData.AppName plus a suffix such as "-Casing" or "-StructureDrop",
 * and every reader or remover repeats the same steps: open the entity, fetch that application's
 * ResultBuffer, then parse it or replace it. Readers and lookups never commit, so their
 * transactions are discarded. Removers commit so the emptied XData is saved. Several methods call
 * ResolveLegacyAppName before they first read appData.AppName.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.EditorInput; // for document Editor
using Autodesk.AutoCAD.Colors;

using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

using Settings;
using FlexLicense;

using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace PipeNetworkTools.UI
{
	public partial class GenPipeNetworkFunctions
	{
		/// <summary>
		/// Returns the text after the first '|' in a string entry that contains "Length", or null
		/// if there is no such entry. For "Length|12.5" the result is "12.5". If several entries
		/// match, the last one wins. A matching entry with no '|' makes Split return one element,
		/// so index 1 throws.
		/// </summary>
		public static string XDATAGetAssociatedCasingLength(ObjectId objId, FlexAppData appData)
		{
			// Get document
			Autodesk.AutoCAD.ApplicationServices.Document curDoc = AcApp.DocumentManager.MdiActiveDocument;
			Editor ed = curDoc.Editor;
			// Start a transaction
			using (Transaction tr = curDoc.TransactionManager.StartTransaction())
			{
				// Stays null when the entity has no "-Casing" XData or no matching entry.
				string associatedCasingLength = null;
				// Read the object's XData for our app
				using (ResultBuffer rb = (objId.GetObject(OpenMode.ForRead) as Entity).GetXDataForApplication(appData.AppName + "-Casing"))
				{
					if (rb != null)
					{
						foreach (var item in rb)
						{
							// Strings have type code 1000
							if (item.TypeCode == (short)DxfCode.ExtendedDataAsciiString && item.Value.ToString().Contains("Length"))
							{
								// Split('|')[1] keeps only the second field, so "Length|12|ft"
								// yields "12".
								associatedCasingLength = item.Value.ToString().Split('|')[1];
							}
						}
					}
				}
				// Returning inside the using disposes the uncommitted transaction, which discards
				// it. Nothing was changed, so nothing is lost.
				return associatedCasingLength;
			}
		}

		/// <summary>
		/// Returns the first 1010 point in the "-Casing" XData, which is taken as the casing start.
		/// It returns the sentinel (-MaxValue, -MaxValue, -MaxValue) when there is no such point,
		/// so callers test for that value rather than for null.
		/// </summary>
		public static Point3d XDATAGetAssociatedCasingStart(ObjectId objId, FlexAppData appData)
		{
			// Get document
			Autodesk.AutoCAD.ApplicationServices.Document curDoc = AcApp.DocumentManager.MdiActiveDocument;
			Editor ed = curDoc.Editor;
			// The sentinel marks "not found" because Point3d is a struct and cannot be null.
			Point3d associatedCasingStart = new Point3d(-double.MaxValue, -double.MaxValue, -double.MaxValue);
			Point3d associatedCasingEnd = new Point3d(-double.MaxValue, -double.MaxValue, -double.MaxValue);
			// Start a transaction
			using (Transaction tr = curDoc.TransactionManager.StartTransaction())
			{
				// Separates the first point (start) from any later ones (end). With three points,
				// the end ends up as the third.
				bool foundFirstPoint = false;
				// Read the object's XData for our app
				using (ResultBuffer rb = (objId.GetObject(OpenMode.ForRead) as Entity).GetXDataForApplication(appData.AppName + "-Casing"))
				{
					if (rb != null)
					{
						foreach (var item in rb)
						{
							// Points have type code 1010
							if (item.TypeCode == (short)DxfCode.ExtendedDataXCoordinate)
							{
								if (!foundFirstPoint)
								{
									associatedCasingStart = (Point3d)item.Value;
									foundFirstPoint = true;
								}
								else
								{
									associatedCasingEnd = (Point3d)item.Value;
								}
							}
						}
					}
				}
				// Only the start is returned. The end is collected by the same loop, but
				// XDATAGetAssociatedCasingEnd is where it is returned.
				return associatedCasingStart;
			}
		}

		/// <summary>
		/// Walks the same "-Casing" XData and returns the last 1010 point after the first one. If
		/// there is exactly one point, that point counts as the start and the end stays at the
		/// -MaxValue sentinel.
		/// </summary>
		public static Point3d XDATAGetAssociatedCasingEnd(ObjectId objId, FlexAppData appData)
		{
			// Get document
			Autodesk.AutoCAD.ApplicationServices.Document curDoc = AcApp.DocumentManager.MdiActiveDocument;
			Editor ed = curDoc.Editor;
			Point3d associatedCasingStart = new Point3d(-double.MaxValue, -double.MaxValue, -double.MaxValue);
			Point3d associatedCasingEnd = new Point3d(-double.MaxValue, -double.MaxValue, -double.MaxValue);
			// Start a transaction
			using (Transaction tr = curDoc.TransactionManager.StartTransaction())
			{
				// The first point is always the start, so a single stored point never becomes the
				// end.
				bool foundFirstPoint = false;
				// Read the object's XData for our app
				using (ResultBuffer rb = (objId.GetObject(OpenMode.ForRead) as Entity).GetXDataForApplication(appData.AppName + "-Casing"))
				{
					if (rb != null)
					{
						foreach (var item in rb)
						{
							// Points have type code 1010
							if (item.TypeCode == (short)DxfCode.ExtendedDataXCoordinate)
							{
								if (!foundFirstPoint)
								{
									associatedCasingStart = (Point3d)item.Value;
									foundFirstPoint = true;
								}
								else
								{
									associatedCasingEnd = (Point3d)item.Value;
								}
							}
						}
					}
				}
				// With points A, B and C, the start is A and this returns C.
				return associatedCasingEnd;
			}
		}

		/// <summary>
		/// Reads the value after '|' from the last string entry containing "Drop" in the
		/// "-StructureDrop" XData. It returns null if none exists and throws if a match has no '|'.
		/// </summary>
		public static string XDATAGetStructureDrop(ObjectId objId, FlexAppData appData)
		{
			// Get document
			Autodesk.AutoCAD.ApplicationServices.Document curDoc = AcApp.DocumentManager.MdiActiveDocument;
			Editor ed = curDoc.Editor;
			//handle new naming convention
			ResolveLegacyAppName(objId, appData);
			// Start a transaction
			using (Transaction tr = curDoc.TransactionManager.StartTransaction())
			{
				// The key is built after ResolveLegacyAppName has run, so any change it makes to
				// appData.AppName takes effect here.
				string structureDrop = null;
				// Read the object's XData for our app
				using (ResultBuffer rb = (objId.GetObject(OpenMode.ForRead) as Entity).GetXDataForApplication(appData.AppName + "-StructureDrop"))
				{
					if (rb != null)
					{
						foreach (var item in rb)
						{
							// Strings have type code 1000
							if (item.TypeCode == (short)DxfCode.ExtendedDataAsciiString && item.Value.ToString().Contains("Drop"))
							{
								structureDrop = item.Value.ToString().Split('|')[1];
							}
						}
					}
				}
				return structureDrop;
			}
		}

		/// <summary>
		/// Scans every pipe in every pipe network and matches the pipe's handle, as text, against
		/// hndlStrg. It returns ObjectId.Null if nothing matches. fnd is only ever set to true, so
		/// the caller must set it to false before the call.
		/// </summary>
		public static ObjectId GetPipeIdByHandle(string hndlStrg, ref bool fnd)
		{
			Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;
			CivilDocument ciDoc = CivilApplication.ActiveDocument;
			ObjectId ret = ObjectId.Null;
			using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
			{
				// The loop keeps going after a match, so if two pipes matched, the later one would
				// be returned.
				foreach (ObjectId netId in ciDoc.GetPipeNetworkIds())
				{
					Network netRef = netId.GetObject(OpenMode.ForRead) as Network;
					foreach (ObjectId pipeId in netRef.GetPipeIds())
					{
						Pipe pipeRef = pipeId.GetObject(OpenMode.ForRead) as Pipe;
						if (pipeRef.Handle.ToString() == hndlStrg)
						{
							ret = pipeId;
							fnd = true;
						}
					}
				}
				// The transaction only reads, so it is aborted rather than committed.
				tr.Abort();
			}
			return ret;
		}

		/// <summary>
		/// Finds a profile view by its handle string, searching the profile views returned by each
		/// alignment. As with pipes, fnd is only set to true and the caller initialises it.
		/// ObjectId.Null means no match.
		/// </summary>
		public static ObjectId GetPVIEWIdByHandle(string hndlStrg, ref bool fnd)
		{
			Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;
			CivilDocument ciDoc = CivilApplication.ActiveDocument;
			ObjectId ret = ObjectId.Null;
			using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
			{
				foreach (ObjectId alignmentId in ciDoc.GetAlignmentIds())
				{
					Alignment alRef = alignmentId.GetObject(OpenMode.ForRead) as Alignment;
					foreach (ObjectId pviewId in alRef.GetProfileViewIds())
					{
						ProfileView pviewRef = pviewId.GetObject(OpenMode.ForRead) as ProfileView;
						if (pviewRef.Handle.ToString() == hndlStrg)
						{
							ret = pviewId;
							// The search does not stop here. Every remaining alignment and profile
							// view is still opened.
							fnd = true;
						}
					}
				}
				tr.Abort();
			}
			return ret;
		}

		// Remove the Part generated XDATA for a Pipe or Structure
		public static void RemoveLegacyXDATA(ObjectId objId)
		{
			Autodesk.AutoCAD.ApplicationServices.Document acDoc = AcApp.DocumentManager.MdiActiveDocument;
			Database db = acDoc.Database;
			Editor ed = acDoc.Editor;
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				// The entity is already open for write, so the UpgradeOpen call below does not
				// change its open state.
				Entity myObj = objId.GetObject(OpenMode.ForWrite) as Entity;
				ResultBuffer RB = myObj.GetXDataForApplication("Pipe Network Tools");
				if (RB != null)
				{
					myObj.UpgradeOpen();
					// Setting XData to a buffer that holds only the registered application name
					// removes that application's data.
					myObj.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, "Pipe Network Tools"));
					RB.Dispose();     // Dispose of the resultbuffer
				}
				// The commit is needed for the removal to be saved. It also runs when there was
				// nothing to remove.
				tr.Commit();
			};
		}

		//this one goes after the PART XDATA.  Use the appData to instantiate the name and the attributes.
		public static void RemoveXDATA(ObjectId objId, FlexAppData appData)
		{
			Autodesk.AutoCAD.ApplicationServices.Document acDoc = AcApp.DocumentManager.MdiActiveDocument;
			Database db = acDoc.Database;
			Editor ed = acDoc.Editor;
			using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
			{
				// The object is opened through tr.GetObject because an open/close transaction does
				// not act as the top transaction that ObjectId.GetObject relies on.
				Entity myObj = tr.GetObject(objId, OpenMode.ForWrite) as Entity;
				ResultBuffer RB = myObj.GetXDataForApplication(appData.AppName);
				if (RB != null)
				{
					// Clear the Xdata by setting it to a new buffer that just has the app name
					try
					{
						myObj.UpgradeOpen();
						myObj.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appData.AppName));
						RB.Dispose();     // Dispose of the resultbuffer
					}
					catch (System.Exception)
					{ }
				};
				tr.Commit();
			};
		}

		/// <summary>
		/// Removes only the "-StructureDrop" XData after ResolveLegacyAppName has run. The buffer
		/// written back must carry the same suffixed name, or it would address a different
		/// application.
		/// </summary>
		public static void RemoveStructureDropXDATA(ObjectId objId, FlexAppData appData)
		{
			Autodesk.AutoCAD.ApplicationServices.Document acDoc = AcApp.DocumentManager.MdiActiveDocument;
			Database db = acDoc.Database;
			Editor ed = acDoc.Editor;
			ResolveLegacyAppName(objId, appData);
			using (Transaction tr = (acDoc.Database.TransactionManager).StartTransaction())
			{
				Entity myObj = objId.GetObject(OpenMode.ForWrite) as Entity;
				ResultBuffer RB = myObj.GetXDataForApplication(appData.AppName + "-StructureDrop");
				if (RB != null)
				{
					// Clear the Xdata by setting it to a new buffer that just has the app name
					myObj.UpgradeOpen();
					myObj.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appData.AppName + "-StructureDrop"));
					RB.Dispose();     // Dispose of the resultbuffer
				};
				tr.Commit();
			};
		}

		/// <summary>
		/// Same pattern for the "-StructureSkip" key. The name in the replacement buffer must match
		/// the name that was read.
		/// </summary>
		public static void RemoveStructureSkipXDATA(ObjectId objId, FlexAppData appData)
		{
			Autodesk.AutoCAD.ApplicationServices.Document acDoc = AcApp.DocumentManager.MdiActiveDocument;
			Database db = acDoc.Database;
			Editor ed = acDoc.Editor;
			ResolveLegacyAppName(objId, appData);
			using (Transaction tr = (acDoc.Database.TransactionManager).StartTransaction())
			{
				Entity myObj = objId.GetObject(OpenMode.ForWrite) as Entity;
				ResultBuffer RB = myObj.GetXDataForApplication(appData.AppName + "-StructureSkip");
				if (RB != null)
				{
					// Clear the Xdata by setting it to a new buffer that just has the app name
					myObj.UpgradeOpen();
					myObj.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appData.AppName + "-StructureSkip"));
					RB.Dispose();     // Dispose of the resultbuffer
				};
				tr.Commit();
			};
		}

		/// <summary>
		/// Clears the "-WyePipe" XData. Despite the method's name, this is the key it targets.
		/// </summary>
		public static void RemovePipeServiceXDATA(ObjectId objId, FlexAppData appData)
		{
			Autodesk.AutoCAD.ApplicationServices.Document acDoc = AcApp.DocumentManager.MdiActiveDocument;
			Database db = acDoc.Database;
			Editor ed = acDoc.Editor;
			ResolveLegacyAppName(objId, appData);
			using (Transaction tr = (acDoc.Database.TransactionManager).StartTransaction())
			{
				Entity myObj = objId.GetObject(OpenMode.ForWrite) as Entity;
				ResultBuffer RB = myObj.GetXDataForApplication(appData.AppName + "-WyePipe");
				if (RB != null)
				{
					// Clear the Xdata by setting it to a new buffer that just has the app name
					myObj.UpgradeOpen();
					myObj.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appData.AppName + "-WyePipe"));
					RB.Dispose();     // Dispose of the resultbuffer
				};
				tr.Commit();
			};
		}

		/// <summary>
		/// Clears the "-PipeSlope" XData using the same read, replace and commit steps as the other
		/// removers.
		/// </summary>
		public static void RemovePipeSlopeXDATA(ObjectId objId, FlexAppData appData)
		{
			Autodesk.AutoCAD.ApplicationServices.Document acDoc = AcApp.DocumentManager.MdiActiveDocument;
			Database db = acDoc.Database;
			Editor ed = acDoc.Editor;
			ResolveLegacyAppName(objId, appData);
			using (Transaction tr = (acDoc.Database.TransactionManager).StartTransaction())
			{
				Entity myObj = objId.GetObject(OpenMode.ForWrite) as Entity;
				ResultBuffer RB = myObj.GetXDataForApplication(appData.AppName + "-PipeSlope");
				if (RB != null)
				{
					// Clear the Xdata by setting it to a new buffer that just has the app name
					myObj.UpgradeOpen();
					myObj.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appData.AppName + "-PipeSlope"));
					RB.Dispose();     // Dispose of the resultbuffer
				}
				tr.Commit();
			};
		}

		public static void CheckAndWarnOnSlopeCatalog(SettingsCollection settingsCollection)
		{
			Editor ed = AcApp.DocumentManager.MdiActiveDocument.Editor;
			SettingsBase cSettings = settingsCollection.CommandSettings[0]; // use the first one
		}

		// Return the name of the parts list from the network, use a part from the collection
		public static string GetPartsListName(ObjectId networkId)
		{
			// Get document
			var curDoc = AcApp.DocumentManager.MdiActiveDocument;
			var db = curDoc.Database;

			string pName = "";

			// Start a transaction
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				try
				{
					var net = networkId.GetObject(OpenMode.ForRead) as Entity;
					// GetType() is an exact comparison, so a type derived from Network, Pipe or
					// Structure matches neither branch and the result stays "".
					if (net.GetType() == typeof(Network))
					{
						Network pn = networkId.GetObject(OpenMode.ForRead) as Network;
						if (pn != null)
							pName = pn.PartsListName;
					}
					if (net.GetType() == typeof(Pipe) || net.GetType() == typeof(Structure))
					{
						Part prt = networkId.GetObject(OpenMode.ForRead) as Part;
						if (prt != null)
						{
							var theNetId = prt.NetworkId;
							Network pn = theNetId.GetObject(OpenMode.ForRead) as Network;
							if (pn != null)
								pName = pn.PartsListName;
						}
					}
				}
				catch (System.Exception)
				{
					// Reached when any step above throws, for example GetType on a null net when
					// the object is not an Entity. This fallback treats the id as a Part, and its
					// own failures are ignored.
					try
					{
						var prt = networkId.GetObject(OpenMode.ForRead) as Part;
						if (prt != null)
						{
							var theNetId = prt.NetworkId;
							Network pn = theNetId.GetObject(OpenMode.ForRead) as Network;
							if (pn != null)
								pName = pn.PartsListName;
						}
					}
					catch (System.Exception)
					{ }
				}

				// The transaction is aborted because only reads were done.
				tr.Abort();
			};
			return pName;
		}

		// overload, pick the first entry from a list
		public static string GetPartsListName(ObjectIdCollection partCollection)
		{
			if (partCollection.Count > 0)
				return GetPartsListName((partCollection[0].GetObject(OpenMode.ForRead) as Part).NetworkId);
			else
				return "";
		}

		// Return the ObjectId of the parts list from the network, use a part from the collection
		public static ObjectId GetPartsListId(ObjectId networkId)
		{
			// Get document
			var curDoc = AcApp.DocumentManager.MdiActiveDocument;
			var db = curDoc.Database;

			ObjectId partsListId = ObjectId.Null;

			// Start a transaction
			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				try
				{
					var net = networkId.GetObject(OpenMode.ForRead) as Entity;
					if (net.GetType() == typeof(Network))
					{
						Network pn = networkId.GetObject(OpenMode.ForRead) as Network;
						if (pn != null)
							partsListId = pn.PartsListId;
					}
					if (net.GetType() == typeof(Pipe) || net.GetType() == typeof(Structure))
					{
						Part prt = networkId.GetObject(OpenMode.ForRead) as Part;
						if (prt != null)
						{
							var theNetId = prt.NetworkId;
							Network pn = theNetId.GetObject(OpenMode.ForRead) as Network;
							if (pn != null)
								partsListId = pn.PartsListId;
						}
					}
				}
				catch (System.Exception)
				{
					try
					{
						// Second attempt, treating the id as a Part, after the typed checks have
						// thrown.
						var prt = networkId.GetObject(OpenMode.ForRead) as Part;
						if (prt != null)
						{
							var theNetId = prt.NetworkId;
							Network pn = theNetId.GetObject(OpenMode.ForRead) as Network;
							if (pn != null)
								partsListId = pn.PartsListId;
						}
					}
					catch (System.Exception)
					{ }
				}

				tr.Abort();
			};
			return partsListId;
		}

		/// <summary>
		/// Collects the names of every pipe rule set style or every structure rule set style in the
		/// drawing, depending on partType. Any other part type gets an empty list.
		/// </summary>
		public static List<string> GetObjectRules(PartType partType)
		{
			Autodesk.AutoCAD.ApplicationServices.Document doc = AcApp.DocumentManager.MdiActiveDocument;
			Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
			CivilDocument ciDoc = CivilApplication.ActiveDocument;
			List<string> retList = new List<string>();

			using (Transaction tr = db.TransactionManager.StartTransaction())
			{
				if (partType == PartType.Pipe)
				{
					foreach (ObjectId id in ciDoc.Styles.PipeRuleSetStyles)
					{
						// A style that fails to open, or opens as the wrong type, is skipped and
						// not listed, so the list can be shorter than the style collection.
						try
						{
							PipeRuleSetStyle pipeRuleSetStl = id.GetObject(OpenMode.ForRead) as PipeRuleSetStyle;
							retList.Add(pipeRuleSetStl.Name);
						}
						catch (System.Exception)
						{ }
					}
				}
				else if (partType == PartType.Structure)
				{
					foreach (ObjectId id in ciDoc.Styles.StructureRuleSetStyles)
					{
						try
						{
							StructureRuleSetStyle structStl = id.GetObject(OpenMode.ForRead) as StructureRuleSetStyle;
							retList.Add(structStl.Name);
						}
						catch (System.Exception)
						{ }
					}
				}
				// The transaction is aborted because reading style names changes nothing.
				tr.Abort();
			};
			return retList;
		}
	}
}
