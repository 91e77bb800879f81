/*
 * Implements AutoCAD Civil 3D commands on the shared partial command class: moving a pipe end to
 * where its line meets a surface, adding selected parts or alignments to a profile view, and
 * exporting crossing label and table styles to XML. Each command lazily creates the shared static
 * appDataObject, checks the license before anything else, and most then read a settings collection
 * and write it back after a successful run. The daylight command depends on a point monitor that
 * records the cursor position while the pipe is picked; that position decides which end of the
 * pipe is moved. It then marches a ray along the pipe direction to collect every surface crossing
 * and asks the user to choose when there are several.
 */
#region Imports 

using System;
using System.Security;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Settings;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using static RaldaTia.Modules.Globals;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Pipe = Autodesk.Civil.DatabaseServices.Pipe;
using Structure = Autodesk.Civil.DatabaseServices.Structure;
using TinSurface = Autodesk.Civil.DatabaseServices.TinSurface;
using GridSurface = Autodesk.Civil.DatabaseServices.GridSurface;
using MELMEVEX_AppCoreResources.Localization;
using CysaVia;
using static PipeNetworkToolsCore.Classes.AutoCAD;
using PipeNetworkTools.UI;
using PipeNetworkToolsCore;

#endregion

namespace PipeNetworkTools
{
	/// <summary>
	/// File: PipeNetworkToolsCommands.cs
	/// </summary>

	public partial class PipeNetworkToolsCommands : IExtensionApplication
	{
		#region Command Methods 
        
		/// <summary>
		/// Daylights a pipe to a selected surface.
		/// </summary>
		[CommandMethod("MELMEVEX_DaylightPipeToSurface")]
		public static void DaylightPipeToSurfaceCommand()
		{
			Document doc = Application.DocumentManager.MdiActiveDocument;
			Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
			Database db = Application.DocumentManager.MdiActiveDocument.Database;

			// appDataObject is a shared static that every command creates on first use, so
			// whichever command runs first initialises it and later commands reuse it.
			if (appDataObject == null)
			{
				appDataObject = new PipeNetworkToolsApp();
			}

			// The app data is passed by reference so the license check can update it; when the
			// check fails, the command ends without a message from this code.
			if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			SettingsCollection settings = appDataObject.ReadSettings();
            // Without a settings collection the command cannot continue, so an error box naming
            // the settings file is shown and the command returns.
            if (settings == null)
            {
                UiUtility.ShowMessageBoxError(appDataObject.appData.AppName
                    , Translation.Error_ReadingSettings
                    , string.Format(Translation.Error_ReadingSettings_Resolution
                    , appDataObject.settingsFileName));

                return;
            }

			SettingsDaylightPipeToSurface settingsDaylight = (SettingsDaylightPipeToSurface)settings.GetSettingsByType(typeof(SettingsDaylightPipeToSurface));
			SettingsGlobals settingsGlobals = (SettingsGlobals)settings.GetSettingsByType(typeof(SettingsGlobals));
			// When the collection has no daylight settings, defaults are inserted so that the save
			// at the end also writes them.
			if (settingsDaylight == null)
			{
				settingsDaylight = new SettingsDaylightPipeToSurface();
				settings.ReplaceSettings(settingsDaylight);
			}

			// The cursor position is reset so that a value left from an earlier run cannot decide
			// which pipe end is moved.
			PipeNetworkToolsGlobals.m_cursorPos = Point3d.Origin;

			bool daylightDone = false;

			// Start a transaction.
			using (Transaction AcadTrans = doc.TransactionManager.StartTransaction())
			{
				// While the monitor runs, m_cursorPos follows the cursor, so its value when the
				// pipe is picked marks the end the user clicked near.
				PipeNetworkToolsGlobals.StartPointMonitor(doc.Editor);

				// The outer loop re-prompts until a pipe is daylighted or the pipe prompt returns
				// a null id, which ends the loop as a cancel.
				while (true)
				{
					ObjectId id = ObjectId.Null;
					PromptHelperData promptData = new PromptHelperData();
					promptData.doc = doc;
					promptData.prmptStrg = Environment.NewLine + PromptStrings.PromptSelectPipeByEndToExtend + ": ";
					promptData.profPartBool = false;
					promptData.settings = true;
					promptData.SettingsType = typeof(SettingsDaylightPipeToSurface);
					promptData.settingsCollection = settings;
					id = GenSelectionPrompts.PromptPipe(promptData);
					if (id == ObjectId.Null)
					{
						break;
					}

					// The monitor is stopped right after the pick so that cursor movement during
					// the surface prompt cannot change which end is chosen.
					PipeNetworkToolsGlobals.StopPointMonitor(doc.Editor);

					Point2d cursorPos2d = new Point2d(PipeNetworkToolsGlobals.m_cursorPos.X, PipeNetworkToolsGlobals.m_cursorPos.Y);

					Pipe pipe = null;
					Autodesk.Civil.DatabaseServices.Surface surf = null;
					Entity AcadObj = id.GetObject(OpenMode.ForRead) as Entity;
					// The exact-type test accepts only Pipe objects; any other entity prints a
					// message and the pipe prompt repeats.
					if (AcadObj.GetType() == typeof(Pipe))
					{
						bool stopTheForLoop = false;
						while (!stopTheForLoop)
						{
							ObjectId surfaceId = ObjectId.Null;
							promptData = new PromptHelperData();
							promptData.doc = doc;
							promptData.prmptStrg = Environment.NewLine + PromptStrings.PromptSelectSurfaceToTargetExtend
								+ ": ";
							promptData.allowNone = true;
							promptData.allowProfileSelection = false;
							promptData.settingsCollection = settings;
							surfaceId = GenSelectionPrompts.PromptSurface(promptData);
							// A null surface id ends the whole command; returning inside the using
							// block disposes the transaction without a commit.
							if (surfaceId == ObjectId.Null)
							{
								doc.Editor.WriteMessage(Environment.NewLine +
								    MessageStrings.MessageNoSurfaceSelectedExitCommand);
								return;
							}

							Entity surfObj = surfaceId.GetObject(OpenMode.ForRead) as Entity;
							// Only objects whose exact type is TinSurface or GridSurface are used;
							// anything else prints a message and the surface prompt repeats.
							if (surfObj.GetType() == typeof(TinSurface) || surfObj.GetType() == typeof(GridSurface))
							{
								pipe = (Pipe)AcadObj;
								surf = (Autodesk.Civil.DatabaseServices.Surface)surfObj;
								Point2d ptStart = new Point2d(pipe.StartPoint.X, pipe.StartPoint.Y);
								Point2d ptEnd = new Point2d(pipe.EndPoint.X, pipe.EndPoint.Y);
								Point3d deltaLength = Point3d.Origin;

								// Each pipe end's Z is converted by the elevation mode, which is
								// the global align mode when AlignModeUseGlobals is set and the
								// command's own ElevationMode otherwise.
								double adjStartZ = GenPipeNetworkFunctions.CalculatePipeOutputElevation(pipe, pipe.StartPoint.Z, settingsDaylight.AlignModeUseGlobals ? settingsGlobals.AlignPipesMode : settingsDaylight.ElevationMode);
								double adjEndZ = GenPipeNetworkFunctions.CalculatePipeOutputElevation(pipe, pipe.EndPoint.Z, settingsDaylight.AlignModeUseGlobals ? settingsGlobals.AlignPipesMode : settingsDaylight.ElevationMode);

								Point3d ptStart3d = new Autodesk.AutoCAD.Geometry.Point3d(pipe.StartPoint.X,
								    pipe.StartPoint.Y, adjStartZ);
								Point3d ptEnd3d = new Autodesk.AutoCAD.Geometry.Point3d(pipe.EndPoint.X,
								    pipe.EndPoint.Y, adjEndZ);
								ObjectId upSlopeTempLineId = ObjectId.Null;
								Vector3d tempLineDirection;
								ObjectId deltaDirectionTempLineId = ObjectId.Null;
								Vector3d tempLineDir;
								Point3dCollection intersectPts = new Point3dCollection();

								// Plan distances from the cursor to each end pick the end to move;
								// for example, a cursor 2 units from the start and 10 from the end
								// moves the start.
								if (cursorPos2d.GetDistanceTo(ptStart) < cursorPos2d.GetDistanceTo(ptEnd))
								{
									ObjectId tempPipeObj = GenACADFunctions.AddLine(ptStart3d, ptEnd3d);
									tempLineDirection = GenACADFunctions.GetVector3d(tempPipeObj);
									// The pipe line is extended by extLength at both ends, and its
									// new start point is used as a target past the pipe's start,
									// so the ray runs from the end through the start and beyond.
									ObjectId extTempPipeObj = GenACADFunctions.ExtendBothEndsOfLine(tempPipeObj,
									    tempLineDirection * extLength);
									Point3d extPoint = GenACADFunctions.GetLinestartPoint(extTempPipeObj);
									deltaDirectionTempLineId = GenACADFunctions.AddLine(ptEnd3d, extPoint);
									tempLineDir = GenACADFunctions.GetVector3d(deltaDirectionTempLineId);
									GenACADFunctions.EraseObject(extTempPipeObj);
									Point3d tempStPt = ptEnd3d;
									// Each pass records one surface crossing and then restarts the
									// search just past it, so crossings are gathered in order
									// along the ray until none is found or the 100-pass cap is
									// reached.
									int loopCount = 0;
									while (loopCount !=
									       100) // This while statement will end the loop if no intersections are found
									{
										try
										{
											Point3d surfIntPt = surf.GetIntersectionPoint(tempStPt, tempLineDir);
											intersectPts.Add(surfIntPt);
											GenACADFunctions.EraseObject(deltaDirectionTempLineId);
											ObjectId tempPipeObj2 = GenACADFunctions.AddLine(surfIntPt, extPoint);
											// The next search starts checkFreq along a line from
											// the found crossing toward extPoint, so the same
											// crossing is not returned again.
											tempStPt = GenACADFunctions.GetPointAtDistanceOnLine(tempPipeObj2,
											    checkFreq);
											deltaDirectionTempLineId = GenACADFunctions.AddLine(tempStPt, extPoint);
											tempLineDir =
												GenACADFunctions.GetVector3d(deltaDirectionTempLineId);
											GenACADFunctions.EraseObject(tempPipeObj2);
											loopCount++;
										}
										catch (System.ArgumentException ex)
										{
											string exceptionMsg = ex.Message;
											loopCount = 100;
											GenACADFunctions.EraseObject(deltaDirectionTempLineId);
										}
									}
								}
								else
								{
									ObjectId tempPipeObj = GenACADFunctions.AddLine(ptStart3d, ptEnd3d);
									tempLineDirection = GenACADFunctions.GetVector3d(tempPipeObj);
									ObjectId extTempPipeObj = GenACADFunctions.ExtendBothEndsOfLine(tempPipeObj,
									    tempLineDirection * extLength);
									// Mirror of the start-end branch: the extended line's end
									// point is the target past the pipe's end, and marching begins
									// at the adjusted start point.
									Point3d extPoint = GenACADFunctions.GetLineEndPoint(extTempPipeObj);
									deltaDirectionTempLineId = GenACADFunctions.AddLine(ptStart3d, extPoint);
									tempLineDir = GenACADFunctions.GetVector3d(deltaDirectionTempLineId);
									GenACADFunctions.EraseObject(extTempPipeObj);
									Point3d tempStPt = ptStart3d;
									int loopCount = 0;
									while (loopCount !=
									       100) // This while statement will end the loop if no intersections are found
									{
										try
										{
											Point3d surfIntPt = surf.GetIntersectionPoint(tempStPt, tempLineDir);
											intersectPts.Add(surfIntPt);
											GenACADFunctions.EraseObject(deltaDirectionTempLineId);
											ObjectId tempPipeObj2 = GenACADFunctions.AddLine(surfIntPt, extPoint);
											tempStPt = GenACADFunctions.GetPointAtDistanceOnLine(tempPipeObj2,
											    checkFreq);
											deltaDirectionTempLineId = GenACADFunctions.AddLine(tempStPt, extPoint);
											tempLineDir =
												GenACADFunctions.GetVector3d(deltaDirectionTempLineId);
											GenACADFunctions.EraseObject(tempPipeObj2);
											loopCount++;
											// When the cap is reached, the direction line created
											// in the last pass is erased here.
											if (loopCount == 100)
											{
												GenACADFunctions.EraseObject(deltaDirectionTempLineId);
											}
										}
										catch (System.ArgumentException ex)
										{
											string exceptionMsg = ex.Message;
											loopCount = 100;
											GenACADFunctions.EraseObject(deltaDirectionTempLineId);
										}
									}
								}

								Point3d pt2BAdded = Point3d.Origin;
								// With no crossing found, the transaction is disposed without a
								// commit, which discards its changes, and the command ends.
								if (intersectPts.Count == 0)
								{
									doc.Editor.WriteMessage(Environment.NewLine +
									                        MessageStrings.MessageDaylightNoIntersectionTryAgain);
									AcadTrans.Dispose();
									return;
								}
								else if (intersectPts.Count > 1)
								{
									// Several crossings are marked with circles and the user picks
									// a point; the prompt text includes the count of solutions.
									GraphicUtils.DrawNewMultiCircleMarker(doc, intersectPts);

									Point3d userSpot = GenSelectionPrompts.PromptPoint(doc, Environment.NewLine +
										string.Format(PromptStrings.PromptDaylightMultipleSolutionsSelectOne
										    , intersectPts.Count) + ": ");
									double dist = 0.0;
									foreach (Point3d intPt in intersectPts)
									{
										Point2d intPt2d = new Point2d(intPt.X, intPt.Y);
										Point2d userPt = new Point2d(userSpot.X, userSpot.Y);
										double tmpDist = intPt2d.GetDistanceTo(userPt);
										// The crossing nearest the picked point in plan is kept,
										// with a distance of 0.0 meaning none kept yet; for
										// example, plan distances 3, 1 and 5 keep the second
										// crossing.
										if (dist == 0.0)
										{
											dist = tmpDist;
											pt2BAdded = intPt;
										}
										else if (tmpDist < dist)
										{
											dist = tmpDist;
											pt2BAdded = intPt;
										}
									}

									GraphicUtils.ClearCircleMarks();
								}
								else
								{
									doc.Editor.WriteMessage(Environment.NewLine +
									                        MessageStrings.MessageDaylightSolutionFound);
									pt2BAdded = intersectPts[0];
								}

								// The chosen surface point is converted back by the same elevation
								// mode before it is assigned to the pipe, so X and Y follow the
								// surface point while Z is adjusted.
								Point3d pt2BUpdated = new Point3d(pt2BAdded.X, pt2BAdded.Y,
									GenPipeNetworkFunctions.CalculatePipeInputElevation(pipe, pt2BAdded.Z, settingsDaylight.AlignModeUseGlobals ? settingsGlobals.AlignPipesMode : settingsDaylight.ElevationMode));

								if (cursorPos2d.GetDistanceTo(ptStart) < cursorPos2d.GetDistanceTo(ptEnd))
								{
									// When the moved end has a structure, the structure is moved
									// first, then the pipe end is set, and then the structure is
									// updated to match the new connection.
									if (pipe.StartStructureId != ObjectId.Null)
									{
										AdjustStructureToSurfaceDaylightLocation(pipe.StartStructureId,
										    ptStart, pt2BUpdated);
										// The pipe was opened for read, so it must be upgraded
										// before its end point can be written.
										pipe.UpgradeOpen();
										pipe.StartPoint = pt2BUpdated;
										GenPipeNetworkFunctions.UpdateStructures(
											new ObjectIdCollection() { pipe.StartStructureId });
									}
									else
									{
										pipe.UpgradeOpen();
										pipe.StartPoint = pt2BUpdated;
									}
								}
								else
								{
									if (pipe.EndStructureId != ObjectId.Null)
									{
										AdjustStructureToSurfaceDaylightLocation(pipe.EndStructureId, ptEnd,
										    pt2BUpdated);
										pipe.UpgradeOpen();
										pipe.EndPoint = pt2BUpdated;
										GenPipeNetworkFunctions.UpdateStructures(new ObjectIdCollection() { pipe.EndStructureId }
										    );
									}
									else
									{
										pipe.UpgradeOpen();
										pipe.EndPoint = pt2BUpdated;
									}
								}

								// A temporary line along the original adjusted pipe tests whether
								// the chosen point lies on it: on the line means the pipe was
								// trimmed, off it means extended.
								ObjectId origPipeObj = GenACADFunctions.AddLine(ptStart3d, ptEnd3d);
								Autodesk.AutoCAD.DatabaseServices.Curve origPipeCurve =
									origPipeObj.GetObject(OpenMode.ForRead) as Curve;
								string wasAlteredDescr = null;
								if (GenACADFunctions.IsPointOnCurveGDAP(origPipeCurve, pt2BAdded))
								{
									wasAlteredDescr = Keywords.KeywordTrimmed.ToLower();
								}
								else
								{
									wasAlteredDescr = Keywords.KeywordExtended.ToLower();
								}

								if (cursorPos2d.GetDistanceTo(ptStart) < cursorPos2d.GetDistanceTo(ptEnd))
								{
									// The reported change is the 3D distance from the original
									// adjusted start to the surface point, rounded to four places;
									// for example, 12.345678 is reported as 12.3457.
									doc.Editor.WriteMessage(Environment.NewLine +
									                        string.Format(MessageStrings.MessageDaylightResults
									                            , wasAlteredDescr
									                            , Math.Round(ptStart3d.DistanceTo(pt2BAdded), 4)));
								}
								else
								{
									doc.Editor.WriteMessage(Environment.NewLine +
									                        string.Format(MessageStrings.MessageDaylightResults
									                            , wasAlteredDescr
									                            , Math.Round(ptEnd3d.DistanceTo(pt2BAdded), 4)));
								}

								// The temporary line is erased before the commit, and the flag
								// then lets the outer loop and the settings save know the command
								// succeeded.
								GenACADFunctions.EraseObject(origPipeObj);
								AcadTrans.Commit();
								daylightDone = true;
								break;
							}
							else
							{
								doc.Editor.WriteMessage(Environment.NewLine +
								    MessageStrings.MessageDaylightSelectSurface);
							}
						}

						if (daylightDone)
						{
							break;
						}
					}
					else
					{
						doc.Editor.WriteMessage(Environment.NewLine + MessageStrings.MessageDaylightSelectPipe);
					}
				}

				// This path covers a null pipe id: the monitor is stopped, a cancel message is
				// printed, and the transaction is disposed without a commit.
				if (!daylightDone)
				{
					PipeNetworkToolsGlobals.StopPointMonitor(doc.Editor);
					doc.Editor.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
					AcadTrans.Dispose();
				}
			}

			if (!daylightDone) return;

			// Settings are written back only after a successful daylight run.
			settings.ReplaceSettings(settingsDaylight);
			GenSettingsFunctions.SaveSettings(appDataObject.appData, settings);
		}

		/// <summary>
		/// Moves a structure to the daylight point only when its plan location matches the pipe
		/// end's original plan point, using its own transaction inside the caller's.
		/// </summary>
		private static void AdjustStructureToSurfaceDaylightLocation( ObjectId structId, Point2d origPtLoc, Point3d daylightPtLoc )
		{
			using (Transaction AcadTrans =
				Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
			{
				Structure struc = structId.GetObject(OpenMode.ForWrite) as Structure;
				Point2d strucOrigPt = new Point2d(struc.Location.X, struc.Location.Y);
				// Point2d.IsEqualTo compares using the default tolerance, so a structure whose
				// location is offset from the pipe end is left where it is.
				if (strucOrigPt.IsEqualTo(origPtLoc))
				{
					try
					{
						struc.Location = daylightPtLoc;
					}
					catch (System.Exception ex)
					{
						// When setting the location throws, the message is shown as a warning and
						// the transaction is still committed.
						UiUtility.ShowMessageBoxWarning(appDataObject.appData.AppName, ex.Message);
					}
				}

				AcadTrans.Commit();
			}
		}

		/// <summary>
		/// Draws all pipe network or alignments (or all parts) within the current view window of the selected profile view in the drawing.
		/// </summary>
		[CommandMethod("MELMEVEX_DrawPartsInPView")]
		public static void DrawPartsInPVIEWCommand()
		{
			if (appDataObject == null)
			{
				appDataObject = new PipeNetworkToolsApp();
			}

			if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			Document doc = Application.DocumentManager.MdiActiveDocument;
			Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
			Database db = Application.DocumentManager.MdiActiveDocument.Database;

			SettingsCollection settings = appDataObject.ReadSettings();
            if (settings == null)
            {
                UiUtility.ShowMessageBoxError(appDataObject.appData.AppName
                    , Translation.Error_ReadingSettings
                    , string.Format(Translation.Error_ReadingSettings_Resolution
                    , appDataObject.settingsFileName));

                return;
            }

			SettingsGeneral settingsGeneral = (SettingsGeneral)settings.GetSettingsByType(typeof(SettingsGeneral));
			SettingsDrawPartsInPView localSettings = (SettingsDrawPartsInPView)settings.GetSettingsByType(typeof(SettingsDrawPartsInPView));
			SettingsGlobals settingsGlobals = (SettingsGlobals)settings.GetSettingsByType(typeof(SettingsGlobals));
			if (localSettings == null)
			{
				localSettings = new SettingsDrawPartsInPView();
				settings.ReplaceSettings(localSettings);
			}

			// The keyword and filter choices stored for this command replace those in the general
			// settings before selection starts.
			settingsGeneral.Keyword = localSettings.Keyword;
			settingsGeneral.FilterKey = localSettings.FilterKey;

			// Empty choices are filled from the global settings: the keyword comes from the prompt
			// selection mode or falls back to the network keyword, and the filter falls back to No
			// unless filtering prompts are enabled and set to Yes.
			if (settingsGeneral.Keyword == "" || settingsGeneral.FilterKey == "")
			{
				if (settingsGeneral.Keyword == "")
				{
					if (settingsGlobals.PromptForSelectionMode)
					{
						settingsGeneral.Keyword = settingsGlobals.PromptSelectionMode.ToString();
					}
					else
					{
						settingsGeneral.Keyword = Keywords.KeywordNetwork;
					}
				}

				if (settingsGeneral.FilterKey == "")
				{
					if (settingsGlobals.PromptForSelectionFiltering)
					{
						if (settingsGlobals.SelectionFiltering == Settings.Enums.YesNo.Yes)
						{
							settingsGeneral.FilterKey = Keywords.KeywordYes;
						}
						else
						{
							settingsGeneral.FilterKey = Keywords.KeywordNo;
						}
					}
					else
					{
						settingsGeneral.FilterKey = Keywords.KeywordNo;
					}
				}
			}

			// Start a transaction.
			using (Transaction acTrans = doc.TransactionManager.StartTransaction())
			{
				// The helper data asks for pipes or structures, allows alignments and multiple
				// objects, and limits the selection to a single network.
				var selHelperData = new SelectionHelperData
				{
					myDwg = doc,
					myEd = ed,
					kwordname = settingsGeneral.Keyword,
					fwordname = settingsGeneral.FilterKey,
					pipeOnly = false,
					structureOnly = false,
					pipeOrStructure = true,
					inclSettings = false,
					settingsTab = 0,
					inclNetworkKeyword = true,
					singleNetworkSelection = true,
					inclAlignments = true,
					inclMultiple = true,
					SettingsType = typeof(SettingsDrawPartsInPView),
					settingsCollection = settings,
					inclFilter = settingsGlobals.PromptForSelectionFiltering
				};


				// The helper takes its data by reference and may change the keyword and filter the
				// user chose, so both are copied back to be saved later.
				var acSSPrompt = SelectionHelper.PrimarySelectionHelper(ref selHelperData);
				settingsGeneral.Keyword = selHelperData.kwordname;
				settingsGeneral.FilterKey = selHelperData.fwordname;

				// A null result means the selection was cancelled, so the transaction is aborted
				// before returning.
				if (acSSPrompt == null)
				{
					ed.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
					acTrans.Abort();
					return;
				}


				// The array length is Count - 1 + 1, which equals Count; for example, 5 selected
				// ids give an array of 5.
				var objIds = new ObjectId[acSSPrompt.Count - 1 + 1];
				acSSPrompt.CopyTo(objIds, 0);

				var ss = SelectionSet.FromObjectIds(objIds);

				ObjectId ProfileView = GenSelectionPrompts.PromptProfileView(new PromptHelperData
				{
					doc = doc,
					prmptStrg = PromptStrings.PromptSelectProfileView,
					settingsCollection = settings
				});

				if (ProfileView == ObjectId.Null)
				{
					ed.WriteMessage(Environment.NewLine + StringResources.CommandCancelled);
					// On cancel at the profile view prompt, the highlighting left by the part
					// selection is cleared before the abort.
					GenACADFunctions.UnhighlightAllEntities(acTrans);
					acTrans.Abort();
					return;
				}

				var ss1 = SelectionSet.FromObjectIds(new[] { ProfileView });

				Entity El = ProfileView.GetObject(OpenMode.ForRead) as Entity;
				// The built-in command is given its input in sequence: the S option, the parts
				// selection set, an empty entry, the profile view selection set, and a final empty
				// entry.
				ed.Command("ADDNETWORKPARTSTOPROF", "S", ss,
				    "", ss1, "");

				GenACADFunctions.UnhighlightAllEntities(acTrans);
				acTrans.Commit();
			}

			// The keyword and filter the user ended with are stored in both settings objects and
			// saved for the next run.
			localSettings.Keyword = settingsGeneral.Keyword;
			localSettings.FilterKey = settingsGeneral.FilterKey;
			settings.ReplaceSettings(localSettings, settingsGeneral);
			GenSettingsFunctions.SaveSettings(appDataObject.appData, settings);
		}

		/// <summary>
		/// Performs the shared startup of app data, license check and settings read, then inserts a
		/// default SettingsCreateProfileOfPipes entry into the collection when none exists; it has
		/// no CommandMethod attribute, so AutoCAD does not register it as a command.
		/// </summary>
		public static void ExcavationSurfaceFromPipesCommand()
		{
			if (appDataObject == null)
			{
				appDataObject = new PipeNetworkToolsApp();
			}

			if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			Document doc = Application.DocumentManager.MdiActiveDocument;
			Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

			SettingsCollection settings = appDataObject.ReadSettings();
            if (settings == null)
            {
                UiUtility.ShowMessageBoxError(appDataObject.appData.AppName
                    , Translation.Error_ReadingSettings
                    , string.Format(Translation.Error_ReadingSettings_Resolution
                    , appDataObject.settingsFileName));

                return;
            }

			SettingsGeneral settingsGeneral = (SettingsGeneral)settings.GetSettingsByType(typeof(SettingsGeneral));
			SettingsCreateProfileOfPipes settingsProfile = (SettingsCreateProfileOfPipes)settings.GetSettingsByType(typeof(SettingsCreateProfileOfPipes));
			SettingsGlobals settingsGlobals = (SettingsGlobals)settings.GetSettingsByType(typeof(SettingsGlobals));
			if (settingsProfile == null)
			{
				settingsProfile = new SettingsCreateProfileOfPipes();
				settings.ReplaceSettings(settingsProfile);
			}
		}


		/// <summary>
		/// Selects all crossing label styles in the current drawing and exports them to an XML file in the directory selected.
		/// </summary>
		[CommandMethod("MELMEVEX_ExportCrossingLabelStyles")]
		public static void ExportCrossingLabelStylesCommand()
		{
			if (appDataObject == null)
			{
				appDataObject = new PipeNetworkToolsApp();
			}

			if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			{
				// The save dialog opens in the folder of the active drawing's file.
				var dir = Path.GetDirectoryName(Active.Document.Name);

				var FSFLG = new SaveFileDialog()
				{
					Title = UIStrings.WindowTitleExportCrossingLabelFile,
					InitialDirectory = dir,
					Filter = UIStrings.FileSelectionFilterXMLFiles,
					FilterIndex = 2,
					FileName = "ExportCrossingLabelStyles.xml"
				};

				if (FSFLG.ShowDialog() == DialogResult.OK)
				{
					var fileName = FSFLG.FileName;
					// An existing file is overwritten only on an explicit Yes; No is the default,
					// and any non-OK prompt status, such as Escape, also cancels.
					if (File.Exists(fileName))
					{
						var pkOpts = new PromptKeywordOptions(Environment.NewLine +
						                                      "File already exists. Do you want to overwrite it?");

						pkOpts.Keywords.Add("Yes");

						pkOpts.Keywords.Add("No");

						pkOpts.Keywords.Default = "No";

						var pkRes = Active.Editor.GetKeywords(pkOpts);

						if (pkRes.Status != PromptStatus.OK || pkRes.StringResult == "No")
						{
							Active.WriteMessage(Environment.NewLine + "Export cancelled.");
							return;
						}
					}

					Active.WriteMessage(Environment.NewLine + "Exporting Crossing Label Styles.");
					// The success message is printed only when the directory check passes and the
					// export reports success; if either fails, no further message comes from this
					// code.
					if (Utility.IsDirectoryWritable(fileName))
					{
						if (StylesCollections.CrossingLabelStylesCollection.ExportAsXML(fileName))
						{
							Active.WriteMessage(Environment.NewLine + "File exported.");
						}
					}
				}
			}
		}

		/// <summary>
		/// Selects all crossing table styles in the current drawing and exports them to an XML file in the directory selected.
		/// </summary>
		[CommandMethod("MELMEVEX_ExportCrossingTableStyles")]
		public static void ExportCrossingTableStylesCommand()
		{
			if (appDataObject == null)
			{
				appDataObject = new PipeNetworkToolsApp();
			}

			if (!FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

			{
				// Same flow as the crossing label export, but for the crossing table styles
				// collection with its own title and default file name.
				var dir = Path.GetDirectoryName(Active.Document.Name);

				var FSFLG = new SaveFileDialog()
				{
					Title = UIStrings.WindowTitleExportCrossingTableFile,
					InitialDirectory = dir,
					Filter = UIStrings.FileSelectionFilterXMLFiles,
					FilterIndex = 2,
					FileName = "ExportTableStyles.xml"
				};

				if (FSFLG.ShowDialog() == DialogResult.OK)
				{
					var fileName = FSFLG.FileName;
					if (File.Exists(fileName))
					{
						var pkOpts = new PromptKeywordOptions(Environment.NewLine +
						                                      "File already exists. Do you want to overwrite it?");

						pkOpts.Keywords.Add("Yes");

						pkOpts.Keywords.Add("No");

						pkOpts.Keywords.Default = "No";

						var pkRes = Active.Editor.GetKeywords(pkOpts);

						// Only an explicit Yes continues; any other prompt result cancels the
						// export before anything is written.
						if (pkRes.Status != PromptStatus.OK || pkRes.StringResult == "No")
						{
							Active.WriteMessage(Environment.NewLine + "Export cancelled.");
							return;
						}
					}

					Active.WriteMessage(Environment.NewLine + "Exporting Crossing Table Styles.");
					if (Utility.IsDirectoryWritable(fileName))
					{
						// The table styles collection writes the XML itself and returns whether it
						// succeeded, and only success prints the exported message.
						if (StylesCollections.CrossingTableStylesCollection.ExportAsXML(fileName))
						{
							Active.WriteMessage(Environment.NewLine + "File exported.");
						}
					}
				}
			}
		}

		#endregion
	}
}
