/*
 * Adds an AutoCAD command that labels the elevation of a Civil 3D pipe at a point the user picks
 * along it, optionally preceded by a surface elevation line and an alignment station and offset
 * line. The command reads the label settings, fills in values from the global settings where
 * asked, then caches the pipe's end points, inner height, wall thickness and slope in static
 * fields. It draws a temporary flat copy of the pipe as a line or arc and hooks a point monitor
 * that snaps the cursor to that copy, showing a live elevation marker. CalculatePipeElevation and
 * ConvertPipeElevation turn the snapped point into an elevation and its text, for the live marker
 * and for the final label. The temporary curve and the monitor are removed before the surface and
 * alignment prompts, and the label is written as MText or a multileader before the transaction
 * commits and the settings are saved.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using RaldaTia.Modules;
using Settings;
using System;
using System.Windows;
using static RaldaTia.Modules.Globals;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using cKeywords = RaldaTia.Localization.Keywords;
using cMessages = RaldaTia.Localization.MessageStrings;
using cPrompts = RaldaTia.Localization.PromptStrings;
using cStrings = RaldaTia.Localization.StringResources;
using Path = System.IO.Path;
using _Window = System.Windows.Window;
using AppCore = MELMEVEX_AppCoreResources.Localization;
using PipeNetworkTools.UI;
using PipeNetworkToolsCore;

namespace PipeNetworkTools
{
    /// <summary> Contains a collection of AutoCAD Commands
    /// for the Pipe Network Tools Plugin.
    /// </summary>
    ///
    /// <remarks>
    /// <para> Create a project that references the following:
    /// <list type="number">
    /// <item> <description> AcCoreMgd.dll </description> </item>
    /// <item> <description> AcDbMgd.dll </description> </item>
    /// <item> <description> AcMgd.dll </description> </item>
    /// <item> <description> AecBaseMgd.dll </description> </item>
    /// <item> <description> AeccDbMgd.dll </description> </item>
    /// <item> <description> MELMEVEX_AppCoreResources.dll </description> </item>
    /// <item> <description> MELMEVEX_PipeNetworkSettings.dll </description> </item>
    /// <item> <description> WelvaRenCore.dll </description> </item>
    /// <item> <description> TorraTra.dll </description> </item>
    /// <item> <description> RaldaTia.dll </description> </item>
    /// </list>
    ///</para>
    /// </remarks>
    ///

    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
        /// <summary>
        /// AutoCAD-centric method to label the elevation
        /// of a pipe at a picked location along it.
        /// </summary>
        /// <remarks>
        /// Command is registered with CommandMethodAttribute
        /// within AutoCAD as "MELMEVEX_LabelPipeElevation".
        /// </remarks>
        [CommandMethod("MELMEVEX_LabelPipeElevation")]
        public static void LabelPipeElevationCommand()
        {
            // The shared application object is created on first use, so any command can run first
            // in a session.
            if (PipeNetworkToolsCommands.appDataObject == null)
            {
                PipeNetworkToolsCommands.appDataObject = new PipeNetworkToolsApp();
            }

            // Without a valid license the command ends here, before any settings are read or
            // prompts shown.
            if (!FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                return;
            }

            // This collection goes to the pipe prompt; it is read again after that prompt, and the
            // second read is the one used for the label.
            SettingsCollection col = PipeNetworkToolsCommands.appDataObject.ReadSettings(false);
            Document docCur = Application.DocumentManager.MdiActiveDocument;
            Editor edCur = Application.DocumentManager.MdiActiveDocument.Editor;
            Database dbCur = Application.DocumentManager.MdiActiveDocument.Database;


            // Nothing in this transaction is committed unless a label is created, so every early
            // return inside it drops the temporary entities.
            using (Transaction trans = docCur.TransactionManager.StartTransaction())
            {

                Autodesk.AutoCAD.DatabaseServices.ObjectId pipe =
                GenSelectionPrompts.PromptPipeElev(new PromptHelperData
                {
                    doc = docCur,
                    prmptStrg = System.Environment.NewLine + cPrompts.PromptSelectPipe + ": ",
                    profPartBool = false,
                    settings = true,
                    SettingsType = typeof(SettingsPipeLabel),
                    settingsCollection = col,
                });

                // A null collection at this point ends the command with an error that names the
                // settings file, and the settings are not saved.
                col = PipeNetworkToolsCommands.appDataObject.ReadSettings(false);

                if (col == null)
                {
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName,
                            AppCore.Translation.Error_ReadingSettings,
                            string.Format(AppCore.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                    return;
                }

                // The pipe label settings are fetched twice, once as comSettings for the label
                // options and once as configSettings, which takes the global overrides below and
                // drives the elevation text.
                SettingsPipeLabel comSettings = (SettingsPipeLabel)col.GetSettingsByType(typeof(SettingsPipeLabel));

                SettingsGlobals globSettings = (SettingsGlobals)col.GetSettingsByType(typeof(SettingsGlobals));

                SettingsPipeLabel configSettings = (SettingsPipeLabel)col.GetSettingsByType(typeof(SettingsPipeLabel));

                // With no stored pipe label settings, a default object is created, put into the
                // collection and used for both references, so the two stay in step.
                if (configSettings == null)
                {
                    configSettings = new SettingsPipeLabel();
                    col.ReplaceSettings(configSettings);
                    comSettings = configSettings;
                }

                // Each UseGlobals flag copies one group of values from the global settings over
                // the command's own values before any text is built.
                if (configSettings.SlopeModeUseGlobals)
                {
                    configSettings.SlopeMode = globSettings.SlopeMode;
                }

                if (configSettings.AlignModeUseGlobals)
                {
                    configSettings.ElevationMode = globSettings.AlignPipesMode;
                }

                if (configSettings.AbbrevUseGlobals)
                {
                    configSettings.AbbreviationCenterline = globSettings.AbbreviationCenterline;
                    configSettings.AbbreviationCrown = globSettings.AbbreviationCrown;
                    configSettings.AbbreviationCrownWithWall = globSettings.AbbreviationCrownWithWall;
                    configSettings.AbbreviationInvert = globSettings.AbbreviationInvert;
                    configSettings.AbbreviationInvertWithWall = globSettings.AbbreviationInvertWithWall;
                }

                // The point monitor handler has no parameters for settings, so it reads them from
                // this static field; it must be set before the monitor starts.
                _settings = configSettings;


                // A null id means the pipe prompt returned no pipe; that case falls to the cancel
                // message at the end.
                if (pipe != Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                {
                    string labelText = null;
                    // The pipe geometry is cached in static fields because both the point monitor
                    // handler and the final label read it through CalculatePipeElevation and
                    // ConvertPipeElevation.
                    Autodesk.Civil.DatabaseServices.Pipe pip = (pipe.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Pipe);
                    pipeStrt = pip.StartPoint;
                    pipeEnd = pip.EndPoint;
                    pipeInnerDia = pip.InnerHeight;
                    pipeWallThk = pip.WallThickness;
                    // Only the slope's magnitude is kept; CalculatePipeElevation takes the
                    // direction of rise from comparing the start and end Z values.
                    pipeSlope = Math.Abs(pip.Slope);
                    // Both end points are flattened to Z 0, so the cursor snapping and the
                    // distance along the pipe are plan measurements.
                    Point3d flatStart = new Point3d(pip.StartPoint.X, pip.StartPoint.Y, 0);
                    Point3d flatEnd = new Point3d(pip.EndPoint.X, pip.EndPoint.Y, 0);
                    pipeStrtFlat = flatStart;


                    // This temporary entity is what the cursor snaps to while the user picks a
                    // location; it is erased before the label is made.
                    Autodesk.AutoCAD.DatabaseServices.ObjectId constructLine = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;

                    if (pip.SubEntityType == SubEntityType.Line)
                    {
                        // A straight pipe becomes a flat line between its flattened end points,
                        // and distance from the start is then a straight-line distance.
                        constructLine = GenACADFunctions.AddLine(flatStart, flatEnd);
                        isArc = false;
                    }
                    else if (pip.SubEntityType == SubEntityType.Arc)
                    {
                        //replicates the arc and the inscribed triangle as the pipe, so that feature-wise it's identical
                        var sample = pip.Curve2d;
                        // The pipe's 2D curve is evaluated at parameter 0.5 to get a third point
                        // for a first arc through the flattened start and end.
                        Point3d mid = new Point3d(sample.EvaluatePoint(0.5).X, sample.EvaluatePoint(0.5).Y, 0);
                        constructLine = GenACADFunctions.AddArcBy3Pts(flatStart, mid, flatEnd);

                        Autodesk.AutoCAD.DatabaseServices.Arc arc = constructLine.GetObject(OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Arc;

                        double lineLength = Math.Sqrt(Math.Pow(flatStart.X - flatEnd.X, 2) + Math.Pow(flatStart.Y - flatEnd.Y, 2));
                        // x and y are the midpoint of the chord between the flattened end points.
                        double x = flatStart.X / 2 + flatEnd.X / 2, y = flatStart.Y / 2 + flatEnd.Y / 2;

                        // A temporary line from the arc centre to the chord midpoint gives the
                        // direction that crosses the arc at its middle.
                        Autodesk.AutoCAD.DatabaseServices.ObjectId temp = GenACADFunctions.AddLine(arc.Center, new Point3d(x, y, 0));
                        Autodesk.AutoCAD.DatabaseServices.Line templ = temp.GetObject(OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Line;
                        // Stepping from the chord midpoint along that direction by radius minus
                        // the centre-to-chord distance lands on the arc; for example radius 10 and
                        // a distance of 6 put the point 4 units beyond the chord midpoint.
                        Point3d next = GenACADFunctions.PolarPoints3D(new Point3d(x, y, 0), templ.Angle, arc.Radius - templ.Length);
                        // The arc is rebuilt through the flattened start, that middle point and
                        // the flattened end, so its start matches the pipe start for arc-length
                        // measurement.
                        constructLine = GenACADFunctions.AddArcBy3Pts(flatStart, next, flatEnd);

                        // The first arc and the helper line were only needed for the construction
                        // and are erased once the final arc exists.
                        arc.Erase();
                        templ.Erase();

                        isArc = true;
                    }
                    else
                    {
                        // Pipes that are neither a line nor an arc get a warning, and the command
                        // ends before anything is committed or saved.
                        edCur.WriteMessage(System.Environment.NewLine + cStrings.WarningNotImplementedForFlexSegPipe + " ");
                        return;
                    }
                    // The construction curve is kept in a static field because the monitor handler
                    // and CalculatePipeElevation both work from it.
                    _curve = constructLine.GetObject(OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.Curve;

                    // The monitor has to start after _curve, _settings and the pipe fields are
                    // set, since its handler uses all of them on the first cursor move.
                    StartPointMonitor_LabelElevation(edCur);

                    PromptPointOptions prPtOpt = new PromptPointOptions(
                                                                        System.Environment.NewLine +
                                                                        cPrompts.PromptSelectLocationOnPipe + ": ");

                    // With AllowNone, pressing Enter returns PromptStatus.None, which the check
                    // below treats the same as Escape.
                    prPtOpt.AllowNone = true;

                    // On cancel the markers, the temporary curve and the monitor are all cleaned
                    // up, and the transaction is disposed without commit before returning.
                    if (edCur.GetPoint(prPtOpt).Status != PromptStatus.OK)
                    {
                        docCur.Editor.WriteMessage(System.Environment.NewLine + cStrings.CommandCancelled);
                        GraphicUtils.ClearCrossMarks();
                        _curve.Erase();
                        StopPointMonitor_LabelElevation(edCur);
                        trans.Dispose();
                        return;
                    }

                    // The label point is finalPt, the last point the monitor handler snapped onto
                    // the curve, not the raw point returned by GetPoint; it is flattened to Z 0.
                    Point3d pPtIntPnt = new Point3d(finalPt.X, finalPt.Y, 0);

                    GraphicUtils.ClearCrossMarks();

                    // The curve is erased and the handler detached before the surface and
                    // alignment prompts, so cursor moves during those prompts no longer rewrite
                    // finalPt.
                    _curve.Erase();
                    StopPointMonitor_LabelElevation(edCur);




                    Autodesk.AutoCAD.DatabaseServices.ObjectId surfaceId = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
                    double surfaceElev = 0d;
                    // The surface is optional: choosing none writes a message and continues, and
                    // surfaceElev keeps its starting value of 0.
                    if (comSettings.LabelSurfaceElevation == true)
                    {
                        //attempt surface acquisition
                        //Watch for null in surface since allownone is true

                        surfaceId = GenSelectionPrompts.PromptSurface(new PromptHelperData
                        {
                            doc = docCur,
                            prmptStrg = cPrompts.PromptSelectReferenceSurface + ": ",
                            allowNone = true,
                            allowProfileSelection = false,
                            settingsCollection = col
                        });

                        // The surface elevation is sampled at finalPt, the snapped plan point on
                        // the pipe.
                        if (surfaceId != Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                        {
                            //Surface got
                            //Now to determine the elevation of the surface at the point.
                            surfaceElev = GenSurfaceFunctions.GetSurfaceElevationAtPoint(surfaceId, finalPt);
                        }
                        else
                        {
                            edCur.WriteMessage(System.Environment.NewLine + cMessages.MessageSurfaceNotSelectedNoReport + " ");
                        }
                    }

                    //Alignment
                    Autodesk.AutoCAD.DatabaseServices.ObjectId alignmentId = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
                    // The station line starts with the localized keyword, so when the station
                    // comes back NaN the line holds only that prefix.
                    string alignmentString = cKeywords.KeywordStation + ": ";

                    // Unlike the surface, choosing no alignment cancels the whole command, with no
                    // label and no settings saved.
                    if (comSettings.LabelAlignmentStation == true)
                    {
                        alignmentId = GenSelectionPrompts.PromptAlignment(new PromptHelperData
                        {
                            doc = docCur,
                            prmptStrg = cPrompts.PromptSelectReferenceAlignment + ": ",
                            allowNone = true,
                            settingsCollection = col
                        });


                        if (alignmentId == Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                        {
                            docCur.Editor.WriteMessage(System.Environment.NewLine + cStrings.CommandCancelled);
                            trans.Dispose();
                            return;
                        }

                        //Alignment got
                        //Now to determine the station and offset of the alignment at the point.
                        double station = 0d;
                        double offset = 0d;
                        string direction = "";
                        // Station and offset come back through the ref parameters; NaN is treated
                        // as a point the alignment cannot place.
                        GenAlignmentFunctions.GetAlignmentStationAtPoint(alignmentId, finalPt, ref station, ref offset);

                        if (!double.IsNaN(station))
                        {
                            if (comSettings.LabelStationOffset == true)
                            {
                                if (comSettings.LabelAlignmentSide == true)
                                {
                                    // A positive offset is labelled R and zero or negative L; a
                                    // NaN offset clears the side so no letter is printed.
                                    if (offset > 0)
                                    {
                                        direction = " R";
                                    }
                                    else
                                    {
                                        direction = " L";
                                    }

                                    if (double.IsNaN(offset))
                                    {
                                        direction = "";
                                    }

                                    // For precision 2, an offset of -3.456 prints as 3.46 followed
                                    // by the drawing unit text and " L"; precision values other
                                    // than 1 to 4 add nothing to the line.
                                    switch (comSettings.Precision)
                                    {
                                        case 1:
                                            alignmentString += Formatting.ConvertToStation(station, comSettings.Precision) + " " +
                                                                   (!double.IsNaN(offset) ?
                                                                   Math.Round(Math.Abs(offset), comSettings.Precision).ToString("0.0") :
                                                                   "") +
                                                                   GenC3DFunctions.GetDwgUnitsLength() +
                                                                   direction;
                                            break;
                                        case 2:
                                            alignmentString += Formatting.ConvertToStation(station, comSettings.Precision) + " " +
                                                                   (!double.IsNaN(offset) ?
                                                                   Math.Round(Math.Abs(offset), comSettings.Precision).ToString("0.00") :
                                                                   "") +
                                                                   GenC3DFunctions.GetDwgUnitsLength() +
                                                                   direction;
                                            break;
                                        case 3:
                                            alignmentString += Formatting.ConvertToStation(station, comSettings.Precision) + " " +
                                                                   (!double.IsNaN(offset) ?
                                                                   Math.Round(Math.Abs(offset), comSettings.Precision).ToString("0.000") :
                                                                   "") +
                                                                   GenC3DFunctions.GetDwgUnitsLength() +
                                                                   direction;
                                            break;
                                        case 4:
                                            alignmentString += Formatting.ConvertToStation(station, comSettings.Precision) + " " +
                                                                   (!double.IsNaN(offset) ?
                                                                   Math.Round(Math.Abs(offset), comSettings.Precision).ToString("0.0000") :
                                                                   "") +
                                                                   GenC3DFunctions.GetDwgUnitsLength() +
                                                                   direction;
                                            break;
                                    }
                                }
                                else
                                {
                                    // The same formats as above, without the side letter, because
                                    // side labelling is switched off.
                                    switch (comSettings.Precision)
                                    {
                                        case 1:
                                            alignmentString += Formatting.ConvertToStation(station, comSettings.Precision) + " " +
                                                                   (!double.IsNaN(offset) ? Math.Round(Math.Abs(offset), comSettings.Precision).ToString("0.0") : "") +
                                                                   GenC3DFunctions.GetDwgUnitsLength();
                                            break;
                                        case 2:
                                            alignmentString += Formatting.ConvertToStation(station, comSettings.Precision) + " " +
                                                                   (!double.IsNaN(offset) ? Math.Round(Math.Abs(offset), comSettings.Precision).ToString("0.00") : "") +
                                                                   GenC3DFunctions.GetDwgUnitsLength();
                                            break;
                                        case 3:
                                            alignmentString += Formatting.ConvertToStation(station, comSettings.Precision) + " " +
                                                                   (!double.IsNaN(offset) ? Math.Round(Math.Abs(offset), comSettings.Precision).ToString("0.000") : "") +
                                                                   GenC3DFunctions.GetDwgUnitsLength();
                                            break;
                                        case 4:
                                            alignmentString += Formatting.ConvertToStation(station, comSettings.Precision) + " " +
                                                                   (!double.IsNaN(offset) ? Math.Round(Math.Abs(offset), comSettings.Precision).ToString("0.0000") : "") +
                                                                   GenC3DFunctions.GetDwgUnitsLength();
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // With offsets switched off only the station is added; all four
                                // precision cases produce the same call, and other values add
                                // nothing.
                                switch (comSettings.Precision)
                                {
                                    case 1:
                                        alignmentString += Formatting.ConvertToStation(station, comSettings.Precision);
                                        break;
                                    case 2:
                                        alignmentString += Formatting.ConvertToStation(station, comSettings.Precision);
                                        break;
                                    case 3:
                                        alignmentString += Formatting.ConvertToStation(station, comSettings.Precision);
                                        break;
                                    case 4:
                                        alignmentString += Formatting.ConvertToStation(station, comSettings.Precision);
                                        break;
                                }
                            }

                        }



                    }


                    // finalElev is recomputed from the final finalPt and the cached pipe fields
                    // before the label text is built.
                    CalculatePipeElevation();


                    int prec = comSettings.Precision;
                    string numberFormat = null;

                    // Precision picks a fixed-decimal format string; for any value outside 1 to 4
                    // the format stays null and double.ToString falls back to the general format.
                    switch (prec)
                    {
                        case 1:
                            numberFormat = "0.0";
                            break;
                        case 2:
                            numberFormat = "0.00";
                            break;
                        case 3:
                            numberFormat = "0.000";
                            break;
                        case 4:
                            numberFormat = "0.0000";
                            break;
                    }

                    // The label lines go in this order: surface elevation, alignment station, then
                    // pipe elevation, with a NaN surface elevation leaving the value blank.
                    if (comSettings.LabelSurfaceElevation == true)
                    {
                        labelText = cKeywords.KeywordSurface + " " +
                            cKeywords.KeywordElevation + ": " +
                            (!double.IsNaN(surfaceElev) ? Math.Round(surfaceElev, prec).ToString(numberFormat) : "") +
                            System.Environment.NewLine;
                    }

                    if (comSettings.LabelAlignmentStation == true)
                    {
                        // Appending to a null string works in C#, so the station line is correct
                        // even when no surface line came first.
                        labelText += alignmentString + System.Environment.NewLine;
                    }

                    // The pipe elevation text uses configSettings, which carries the global
                    // overrides for elevation mode and abbreviations.
                    labelText += ConvertPipeElevation(configSettings);

                    Autodesk.AutoCAD.Geometry.Point3dCollection orig = new Autodesk.AutoCAD.Geometry.Point3dCollection();

                    orig.Add(pPtIntPnt);
                    // The label is placed on the drawing's current layer.
                    Autodesk.AutoCAD.DatabaseServices.LayerTableRecord layerForText = dbCur.Clayer.GetObject(OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTableRecord;

                    // AllCaps uppercases the whole label, including the abbreviations and the unit
                    // text.
                    if (comSettings.AllCaps == true)
                    {
                        labelText = labelText.ToUpper();
                    }

                    Autodesk.AutoCAD.DatabaseServices.ObjectId text;

                    if (comSettings.UseMLeader == true)
                    {
                        Autodesk.AutoCAD.DatabaseServices.MLeaderStyle mleaderStyle = dbCur.MLeaderstyle.GetObject(OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.MLeaderStyle;
                        Autodesk.AutoCAD.Geometry.Point3dCollection pointArray = new Autodesk.AutoCAD.Geometry.Point3dCollection();
                        double ArrowLengthEst = 1d;
                        // For a non-annotative leader style the leader length is the inverse of
                        // the current annotation scale value, for example 0.02 gives 50 drawing
                        // units; an annotative style uses five times its text height.
                        if (GenACADFunctions.GetMlAnnotative(dbCur.MLeaderstyle) == Autodesk.AutoCAD.DatabaseServices.AnnotativeStates.False)
                        {
                            ArrowLengthEst = 1d / dbCur.Cannoscale.Scale;
                        }
                        else
                        {
                            ArrowLengthEst = 5d * Convert.ToDouble(GenACADFunctions.GetMlStyleTextHeight(dbCur.MLeaderstyle));
                        }

                        // The second leader point is set at 45 degrees (in radians) from the label
                        // point, at the estimated distance.
                        pointArray.Add(GenACADFunctions.PolarPoints3D(pPtIntPnt, Math.PI / 4, ArrowLengthEst));


                        // The leader runs from the snapped label point to the offset point, with
                        // the label text in the style's content.
                        text = GenACADFunctions.CreateMultileader(orig, pointArray, mleaderStyle.Name, labelText, layerForText.Name);
                    }
                    else
                    {
                        // Without a multileader, plain MText is placed at the snapped point.
                        text = GenACADFunctions.CreateMTEXT(pPtIntPnt, labelText, Autodesk.AutoCAD.DatabaseServices.ObjectId.Null, null, 0);
                    }

                    // The temporary curve was already erased, so committing keeps only the new
                    // label.
                    trans.Commit();
                }
                else
                {
                    docCur.Editor.WriteMessage(System.Environment.NewLine + cStrings.CommandCancelled);
                    trans.Dispose();
                }

                // The command's own settings go back into the collection, which is saved right
                // after the transaction ends; the early returns above skip this save.
                col.ReplaceSettings(comSettings);
            }

            //Save settings per command
            GenSettingsFunctions.SaveSettings(appDataObject.appData, col);
        }

        /// <summary>
        /// Turns finalPt into finalElev: the plan distance from the pipe start, times the absolute
        /// slope, is added when the start is the low end and subtracted otherwise. For example a
        /// start at Z 100, an end at Z 98, slope 0.02 and a distance of 25 give a rise of 0.5 and
        /// an elevation of 99.5. Straight pipes use the direct distance from the flattened start;
        /// arcs use the arc length along _curve, which begins at the flattened start. It reads
        /// isArc, pipeStrtFlat, _curve, pipeSlope and pipeStrt, so these must be set first.
        /// </summary>
        private static void CalculatePipeElevation()
        {
            double fromStart = 0d;
            if (!isArc)
            {
                fromStart = pipeStrtFlat.DistanceTo(finalPt);
            }
            else
            {
                fromStart = _curve.GetDistAtPoint(finalPt);
            }
            double rise = fromStart * pipeSlope;
            if (pipeStrt.Z < pipeEnd.Z)
            {
                finalElev = pipeStrt.Z + rise;
            }
            else
            {
                finalElev = pipeStrt.Z - rise;
            }
        }

        /// <summary>
        /// Builds the pipe elevation text from finalElev, the settings' precision and the elevation
        /// mode. Crown and Invert shift the centre elevation by half the inner height, and Top and
        /// Bottom also add or take away the wall thickness, each with its own abbreviation in
        /// front. A mode matching none of the five checks returns null. A precision outside 1 to 4
        /// leaves the format null, so double.ToString falls back to the general format.
        /// </summary>
        private static string ConvertPipeElevation(SettingsPipeLabel settings)
        {
            string elevationText = null;

            int prec = settings.Precision;

            string numberFormat = null;

            switch (prec)
            {
                case 1:
                    numberFormat = "0.0";
                    break;
                case 2:
                    numberFormat = "0.00";
                    break;
                case 3:
                    numberFormat = "0.000";
                    break;
                case 4:
                    numberFormat = "0.0000";
                    break;
            }


            if (settings.ElevationMode == Settings.Enums.AlignMode.Centerline)
            {
                elevationText = settings.AbbreviationCenterline + Math.Round(finalElev, prec).ToString(numberFormat);
            }
            if (settings.ElevationMode == Settings.Enums.AlignMode.Top)
            {
                // For example, a centre of 100 with inner height 0.6 and wall 0.05 gives 100.35
                // for the Top mode, 100.3 for Crown, 99.7 for Invert and 99.65 for Bottom.
                elevationText = settings.AbbreviationCrownWithWall + Math.Round(finalElev + pipeInnerDia / 2.0F + pipeWallThk, prec).ToString(numberFormat);
            }
            if (settings.ElevationMode == Settings.Enums.AlignMode.Crown)
            {
                elevationText = settings.AbbreviationCrown + Math.Round(finalElev + pipeInnerDia / 2.0F, prec).ToString(numberFormat);
            }
            if (settings.ElevationMode == Settings.Enums.AlignMode.Invert)
            {
                elevationText = settings.AbbreviationInvert + Math.Round(finalElev - pipeInnerDia / 2.0F, prec).ToString(numberFormat);
            }
            if (settings.ElevationMode == Settings.Enums.AlignMode.Bottom)
            {
                elevationText = settings.AbbreviationInvertWithWall + Math.Round(finalElev - pipeInnerDia / 2.0F - pipeWallThk, prec).ToString(numberFormat);
            }
            return elevationText;
        }

        /// <summary>
        /// Subscribes the snapping handler to the editor's point monitor; it must run only after
        /// _curve and _settings are assigned.
        /// </summary>
        private static void StartPointMonitor_LabelElevation(Editor ed)
        {
            ed.PointMonitor +=
              new PointMonitorEventHandler(
                PointMonitor_LabelElevation
              );
        }

        /// <summary>
        /// Removing a new delegate instance works because .NET delegate equality compares the
        /// target and the method, so this detaches the handler added by
        /// StartPointMonitor_LabelElevation.
        /// </summary>
        private static void StopPointMonitor_LabelElevation(Editor ed)
        {
            ed.PointMonitor -=
              new PointMonitorEventHandler(
                PointMonitor_LabelElevation
              );
        }

        /// <summary>
        /// Runs on each cursor move while the location prompt is active. It records the computed
        /// cursor point, projects it onto _curve with no extension so the result stays between the
        /// pipe ends, updates finalPt and finalElev, and draws a cross marker with the elevation
        /// text. The finalPt left here is the point the command later labels.
        /// </summary>
        private static void PointMonitor_LabelElevation(object sender, PointMonitorEventArgs e)
        {
            PipeNetworkToolsGlobals.m_cursorPos = e.Context.ComputedPoint;

            finalPt = _curve.GetClosestPointTo(PipeNetworkToolsGlobals.m_cursorPos, false);

            Document doc = Application.DocumentManager.MdiActiveDocument;
            CalculatePipeElevation();

            GraphicUtils.DrawNewCrossMarker(doc, finalPt, ConvertPipeElevation(_settings), 0);
        }
    }
}
