/*
 * Command handlers on the shared partial command class that select pipe network parts, put plan or
 * profile parts into the editor's selection, raise or lower pipes by a distance, clear this
 * add-in's xdata from one picked entity, and reset or show palettes. Each handler first creates
 * the shared static appDataObject if it is missing, and runs its main work only when the license
 * check passes. The selection-based commands follow the same order: read the settings collection,
 * fetch the general, global and command-specific settings (creating the command-specific one if it
 * is absent), fill any empty selection or filter keyword from the global defaults, and run the
 * primary selection helper inside a transaction. They then copy back the keywords the helper
 * returned and save the collection. Where a command exits early on an empty selection or a
 * cancellation, it returns before the save, so the keywords are not persisted for that run.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using RaldaTia.Localization;
using static RaldaTia.Modules.Globals;
using Settings;
using System.Collections.Generic;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using PipeNetworkTools.UI;

namespace PipeNetworkTools
{
    public partial class PipeNetworkToolsCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        #region Public & Private Methods

        /// <summary>
        /// Runs the shared selection helper for pipes or structures on a single network with the
        /// profile-of-pipes settings, then clears highlighting and saves the keywords. Apart from
        /// driving the selection prompts, it makes no change to the drawing.
        /// </summary>
        public static void PartExcavationBreaklinesCommand()
        {
            // appDataObject is static state shared by every command in this class, so whichever
            // command runs first creates it and later commands reuse it.
            if (appDataObject == null)
            {
                appDataObject = new();
            }

            // GetLicense receives appData by reference and may update it. When it returns false,
            // the whole command body is skipped without a message from this method.
            if (FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Document myDwg = AcadApp.DocumentManager.MdiActiveDocument;
                Editor myEd = AcadApp.DocumentManager.MdiActiveDocument.Editor;
                Database db = AcadApp.DocumentManager.MdiActiveDocument.Database;

                // A null collection means the settings file could not be read. The error box names
                // the settings file, and the command stops before any prompt.
                SettingsCollection currSettingsCollection = appDataObject.ReadSettings();
                if (currSettingsCollection == null)
                {
                    UiUtility.ShowMessageBoxError
                        (appDataObject.appData.AppName, Translation.Error_ReadingSettings, string.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                    return;
                }
                // GetSettingsByType returns a base settings object that is cast to the concrete
                // type. settingsGeneral and settingsGlobals are dereferenced later without a null
                // check, so the collection must already contain both.
                SettingsGeneral settingsGeneral = (SettingsGeneral)currSettingsCollection.GetSettingsByType(typeof(SettingsGeneral));
                SettingsCreateProfileOfPipes settingsCreateProfileOfPipes = (SettingsCreateProfileOfPipes)currSettingsCollection.GetSettingsByType(typeof(SettingsCreateProfileOfPipes));
                SettingsGlobals settingsGlobals = (SettingsGlobals)currSettingsCollection.GetSettingsByType(typeof(SettingsGlobals));
                // When no profile-of-pipes settings are stored yet, a default instance is created
                // and placed in the collection, so the ReplaceSettings call at the end has an
                // object to save.
                if (settingsCreateProfileOfPipes == null)
                {
                    settingsCreateProfileOfPipes = new();
                    currSettingsCollection.ReplaceSettings(settingsCreateProfileOfPipes);
                }

                using (Transaction myTrans = myDwg.TransactionManager.StartTransaction())
                {
                    // The selection mode keyword starts from a fixed keyword constant here, while
                    // the filter keyword comes from the stored profile-of-pipes settings.
                    settingsGeneral.Keyword = Keywords.KeywordPath;
                    settingsGeneral.FilterKey = settingsCreateProfileOfPipes.FilterKey;
                    
                    // Each keyword that is empty gets a default. For the mode keyword, the global
                    // prompt mode is used when PromptForSelectionMode is true, and otherwise the
                    // network keyword. For the filter keyword, the result is Yes only when both
                    // PromptForSelectionFiltering is true and SelectionFiltering is Yes; every
                    // other combination gives No.
                    if (settingsGeneral.Keyword == "" || settingsGeneral.FilterKey == "")
                    {
                        if (settingsGeneral.Keyword == "")
                        {
                            if (settingsGlobals.PromptForSelectionMode == true)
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
                            if (settingsGlobals.PromptForSelectionFiltering == true)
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

                    // settingsTab and SettingsType tell the helper which settings page and
                    // settings type to use if the user opens settings from the prompt.
                    // singleNetworkSelection limits the pick to one network, and inclMultiple is
                    // off.
                    SelectionHelperData selectionHelperData = new()
                    {
                        myDwg = myDwg,
                        myEd = myEd,
                        kwordname = settingsGeneral.Keyword,
                        fwordname = settingsGeneral.FilterKey,
                        pipeOnly = false,
                        structureOnly = false,
                        pipeOrStructure = true,
                        inclSettings = true,
                        settingsTab = 9,
                        inclNetworkKeyword = false,
                        singleNetworkSelection = true,
                        inclMultiple = false,
                        inclFilter = settingsGlobals.PromptForSelectionFiltering,
                        SettingsType = typeof(SettingsCreateProfileOfPipes),
                        settingsCollection = currSettingsCollection
                    };
                    
                    // The helper takes the data by reference and may change kwordname and
                    // fwordname during prompting. The next two lines copy those values back so the
                    // user's last choices are the ones saved.
                    ObjectIdCollection selSet = SelectionHelper.PrimarySelectionHelper(ref selectionHelperData);
                    settingsGeneral.Keyword = selectionHelperData.kwordname;
                    settingsGeneral.FilterKey = selectionHelperData.fwordname;
                    
                    // A null result means nothing was selected. Highlighting is cleared only when
                    // a selection exists, and the transaction is committed in both cases.
                    if (selSet != null)
                    {
                        GenACADFunctions.UnhighlightAllEntities(myTrans);
                    }
                    myTrans.Commit();
                }
                // Only the general settings carry the updated keywords. The profile-of-pipes
                // object is written back unchanged, apart from being created at the start of the
                // command if it was missing.
                currSettingsCollection.ReplaceSettings(new SettingsBase[] { settingsCreateProfileOfPipes, settingsGeneral });
                GenSettingsFunctions.SaveSettings(appDataObject.appData, currSettingsCollection);
            }
        }

        /// <summary>
        /// Create selection set tool using MELMEVEX_PipeNetworkSettings command selector.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_PartSelectionHelper")]
        public static void PartSelectionHelperCommand()
        {
            if (appDataObject == null)
            {
                appDataObject = new();
            }

            if (FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Document myDwg = AcadApp.DocumentManager.MdiActiveDocument;
                Editor myEd = AcadApp.DocumentManager.MdiActiveDocument.Editor;
                Database db = AcadApp.DocumentManager.MdiActiveDocument.Database;

                // The command does nothing beyond a message when the drawing has no pipe networks.
                // This check runs before the settings are read.
                if (GenPipeNetworkFunctions.CheckForPipeNetworks())
                {

                    SettingsCollection currSettingsCollection = appDataObject.ReadSettings();
                    if (currSettingsCollection == null)
                    {
                        UiUtility.ShowMessageBoxError
                            (appDataObject.appData.AppName, Translation.Error_ReadingSettings, string.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                        return;
                    }
                    SettingsGeneral settingsGeneral = (SettingsGeneral)currSettingsCollection.GetSettingsByType(typeof(SettingsGeneral));
                    SettingsPartSelectionHelper settingsPartSelection = (SettingsPartSelectionHelper)currSettingsCollection.GetSettingsByType(typeof(SettingsPartSelectionHelper));
                    SettingsGlobals settingsGlobals = (SettingsGlobals)currSettingsCollection.GetSettingsByType(typeof(SettingsGlobals));
                    if (settingsPartSelection == null)
                    {
                        settingsPartSelection = new();
                        currSettingsCollection.ReplaceSettings(settingsPartSelection);
                    }

                    // The keywords stored for this command seed the general settings, and they are
                    // then filled from the global defaults in the same way as in the other
                    // commands.
                    if (settingsPartSelection != null)
                    {
                        settingsGeneral.Keyword = settingsPartSelection.Keyword;
                        settingsGeneral.FilterKey = settingsPartSelection.FilterKey;
                        if (settingsGeneral.Keyword == "" || settingsGeneral.FilterKey == "")
                        {
                            if (settingsGeneral.Keyword == "")
                            {
                                if (settingsGlobals.PromptForSelectionMode == true)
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
                                if (settingsGlobals.PromptForSelectionFiltering == true)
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
                    }

                    // This collects the plan and/or profile part ids that will become the editor
                    // selection after the user picks parts.
                    ObjectIdCollection idsToHighlight = [];

                    using (Transaction myTrans = myDwg.TransactionManager.StartTransaction())
                    {
                        // This first prompt chooses which view of the parts to select. Its default
                        // is the stored selection keyword if it matches Plan, Profile or Both, and
                        // otherwise the first keyword, Plan.
                        PromptKeywordOptions pKeyOpts = new("");
                        pKeyOpts.Message = string.Concat(System.Environment.NewLine, PromptStrings.PromptChooseTypeOfPartSelect, ": ");
                        pKeyOpts.Keywords.Add(Keywords.KeywordPlan);
                        pKeyOpts.Keywords.Add(Keywords.KeywordProfile);
                        pKeyOpts.Keywords.Add(Keywords.KeywordBoth);
                        if (GenSelectionPrompts.CheckKeyWordListForValue(pKeyOpts.Keywords, settingsGeneral.Keyword))
                        {
                            pKeyOpts.Keywords.Default = settingsGeneral.Keyword;
                        }
                        else
                        {
                            pKeyOpts.Keywords.Default = pKeyOpts.Keywords[0].DisplayName;
                        }
                        pKeyOpts.AllowNone = false;
                        // AllowNone is false, so an empty reply is not accepted as a separate
                        // result.
                        PromptResult resStrKW = AcadApp.DocumentManager.MdiActiveDocument.Editor.GetKeywords(pKeyOpts);
                        // The reply maps to 0 for plan, 1 for profile and 2 for both. A reply
                        // matching none of the three keywords, such as a cancelled prompt, leaves
                        // the value at 0, which is the plan case.
                        var partSelKW = 0;
                        if (resStrKW.StringResult == Keywords.KeywordPlan)
                        {
                            partSelKW = 0;
                        }
                        if (resStrKW.StringResult == Keywords.KeywordProfile)
                        {
                            partSelKW = 1;
                        }
                        if (resStrKW.StringResult == Keywords.KeywordBoth)
                        {
                            partSelKW = 2;
                        }

                        //Selects pipe parts
                        SelectionHelperData selectionHelperData = new()
                        {
                            myDwg = myDwg,
                            myEd = myEd,
                            kwordname = settingsGeneral != null ? settingsGeneral.Keyword : "",
                            fwordname = settingsGeneral != null ? settingsGeneral.FilterKey : "",
                            pipeOnly = false,
                            structureOnly = false,
                            pipeOrStructure = true,
                            inclSettings = false,
                            settingsTab = 0,
                            inclNetworkKeyword = true,
                            singleNetworkSelection = false,
                            inclMultiple = true,
                            inclFilter = settingsGeneral != null ? settingsGlobals.PromptForSelectionFiltering : false,
                            allNetworks = true,
                            inclAlignments = true,
                            SettingsType = typeof(SettingsPartSelectionHelper),
                            settingsCollection = currSettingsCollection
                        };

                        // kwordname and fwordname may be changed by the helper during prompting,
                        // so they are copied back before being stored in the part-selection
                        // settings below.
                        ObjectIdCollection selSet = SelectionHelper.PrimarySelectionHelper(ref selectionHelperData);
                        settingsGeneral.Keyword = selectionHelperData.kwordname;
                        settingsGeneral.FilterKey = selectionHelperData.fwordname;
                        if (selSet != null)
                        {
                            // The both case runs the plan and profile lookups one after the other
                            // on the same selection and adds their ids to one collection.
                            switch (partSelKW)
                            {
                                case 0:
                                    foreach (ObjectId id in GenPipeNetworkFunctions.GetPlanPartIDs(selSet))
                                    {
                                        idsToHighlight.Add(id);
                                    }
                                    break;
                                case 1:
                                    foreach (ObjectId id in GenPipeNetworkFunctions.GetProfilePartIDs(selSet))
                                    {
                                        idsToHighlight.Add(id);
                                    }
                                    break;
                                case 2:
                                    foreach (ObjectId id in GenPipeNetworkFunctions.GetPlanPartIDs(selSet))
                                    {
                                        idsToHighlight.Add(id);
                                    }
                                    foreach (ObjectId id in GenPipeNetworkFunctions.GetProfilePartIDs(selSet))
                                    {
                                        idsToHighlight.Add(id);
                                    }
                                    break;
                            }
                            // When the chosen view yields no parts, highlighting is cleared and
                            // the user is told the selection was cancelled. Disposing the
                            // uncommitted transaction ends it without saving any change, and the
                            // method returns before the settings save.
                            if (idsToHighlight.Count == 0)
                            {
                                GenACADFunctions.UnhighlightAllEntities(myTrans);
                                myEd.WriteMessage(string.Concat(System.Environment.NewLine, StringResources.NoSelectionCancel));
                                myTrans.Dispose();
                                return;
                            }
                            // SelectObjects takes an array, so the collection is copied into one
                            // sized to its count. For example, 3 plan ids plus 2 profile ids give
                            // an array of length 5, which becomes the editor's selection.
                            ObjectId[] arrIds = new ObjectId[idsToHighlight.Count];
                            idsToHighlight.CopyTo(arrIds, 0);
                            Autodesk.AutoCAD.Internal.Utils.SelectObjects(arrIds);
                        }
                        else
                        {
                            myEd.WriteMessage(string.Concat(System.Environment.NewLine, StringResources.NoSelectionCancel));
                            myTrans.Dispose();
                            return;
                        }
                        // The keywords returned by the helper are written into both the
                        // part-selection and the general settings, and then saved. This happens
                        // inside the transaction, which is never committed on this path.
                        settingsPartSelection.Keyword = settingsGeneral.Keyword;
                        settingsPartSelection.FilterKey = settingsGeneral.FilterKey;
                        currSettingsCollection.ReplaceSettings(new SettingsBase[] { settingsPartSelection, settingsGeneral });
                        GenSettingsFunctions.SaveSettings(appDataObject.appData, currSettingsCollection);
                    }
                }
                else
                {
                    myEd.WriteMessage(string.Concat(System.Environment.NewLine, StringResources.NoPipeNetworksInDrawing));
                }
            }
        }

        /// <summary>
        /// Rebuilds the main palette only when it already exists and the license check passes. The
        /// support palette is reset whenever it exists, whatever the license result.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_PnptResetPalette", Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor)]
        public static void PNTResetPaletteCommand()
        {
            if (appDataObject == null)
            {
                appDataObject = new();
            }

            if (FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                if (PipeNetworkToolsCore.PaletteSets.PaletteSetPipeNetworkTools.PipeNetworkToolsPaletteSet != null)
                {
                    PipeNetworkToolsCore.PaletteSets.PaletteSetPipeNetworkTools.ResetPalette();
                }
            }
            if (PipeNetworkToolsCore.PaletteSets.PaletteSetSupport.SupportPaletteSet != null)
            {
                PipeNetworkToolsCore.PaletteSets.PaletteSetSupport.ResetPalette();
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_PnptSupport", Autodesk.AutoCAD.Runtime.CommandFlags.NoBlockEditor)]
        public static void PNTSupportCommand()
        {
            if (appDataObject == null)
            {
                appDataObject = new();
            }

            if (FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                // Opens the support palette once the license check has passed.
                PipeNetworkToolsCore.PaletteSets.PaletteSetSupport.ShowSupportPalette();
            }
        }

        /// <summary>
        /// Prompts for pipes or structures and for a signed distance, moves each selected Pipe by
        /// that distance, reports how many were adjusted, and saves the keywords.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_RaiseLowerPipes")]
        public static void RaiseLowerPipesCommand()
        {
            if (appDataObject == null)
            {
                appDataObject = new();
            }

            if (FlexAppProgram.GetLicense(ref appDataObject.appData))
            {

                Document myDwg = AcadApp.DocumentManager.MdiActiveDocument;
                Editor myEd = AcadApp.DocumentManager.MdiActiveDocument.Editor;
                Database db = AcadApp.DocumentManager.MdiActiveDocument.Database;

                SettingsCollection currSettingsCollection = appDataObject.ReadSettings();
                if (currSettingsCollection == null)
                {
                    UiUtility.ShowMessageBoxError
                            (appDataObject.appData.AppName, Translation.Error_ReadingSettings, string.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                    return;
                }
                SettingsGeneral settingsGeneral = (SettingsGeneral)currSettingsCollection.GetSettingsByType(typeof(SettingsGeneral));
                SettingsRaiseLowerPipes settingsRaiseLowerPipes = (SettingsRaiseLowerPipes)currSettingsCollection.GetSettingsByType(typeof(SettingsRaiseLowerPipes));
                SettingsGlobals settingsGlobals = (SettingsGlobals)currSettingsCollection.GetSettingsByType(typeof(SettingsGlobals));

                if (settingsRaiseLowerPipes == null)
                {
                    settingsRaiseLowerPipes = new();
                    currSettingsCollection.ReplaceSettings(settingsRaiseLowerPipes);
                }

                // The keywords are defaulted before the transaction starts here, but the rules
                // match those in the other commands.
                settingsGeneral.Keyword = settingsRaiseLowerPipes.Keyword;
                settingsGeneral.FilterKey = settingsRaiseLowerPipes.FilterKey;

                if (settingsGeneral.Keyword == "" || settingsGeneral.FilterKey == "")
                {
                    if (settingsGeneral.Keyword == "")
                    {
                        if (settingsGlobals.PromptForSelectionMode == true)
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
                        if (settingsGlobals.PromptForSelectionFiltering == true)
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

                // settingsTab 4 and the raise/lower settings type tie any settings access from the
                // prompt to this command. Multiple networks and alignments are allowed.
                using (Transaction myTrans = myDwg.TransactionManager.StartTransaction())
                {
                    SelectionHelperData selectionHelperData = new()
                    {
                        myDwg = myDwg,
                        myEd = myEd,
                        kwordname = settingsGeneral.Keyword,
                        fwordname = settingsGeneral.FilterKey,
                        pipeOnly = false,
                        structureOnly = false,
                        pipeOrStructure = true,
                        inclSettings = true,
                        settingsTab = 4,
                        inclNetworkKeyword = true,
                        singleNetworkSelection = false,
                        inclAlignments = true,
                        inclMultiple = true,
                        SettingsType = typeof(SettingsRaiseLowerPipes),
                        settingsCollection = currSettingsCollection,
                        inclFilter = settingsGlobals.PromptForSelectionFiltering,
                    };

                    ObjectIdCollection selSet = SelectionHelper.PrimarySelectionHelper(ref selectionHelperData);
                    settingsGeneral.Keyword = selectionHelperData.kwordname;
                    settingsGeneral.FilterKey = selectionHelperData.fwordname;

                    // If nothing is selected, the transaction is aborted and the method returns
                    // before the settings save, so this run's keyword changes are not persisted.
                    if (selSet == null)
                    {
                        myTrans.Abort();
                        return;
                    }

                    //Get RaiserLowerDistance
                    double raiselowerDistance = GenSelectionPrompts.PromptForElevationAdjustment(myDwg, string.Concat(System.Environment.NewLine, PromptStrings.PromptEnterRaiseLowerDistance, ": "), 0);
                    // If the elevation prompt returns either of these two values, the command
                    // reports cancellation, clears highlighting and ends the transaction without
                    // committing.
                    if (raiselowerDistance == -888888888d | raiselowerDistance == -999999999d)
                    {
                        myEd.WriteMessage(string.Concat(System.Environment.NewLine, StringResources.CommandCancelled));
                        GenACADFunctions.UnhighlightAllEntities(myTrans);
                        myTrans.Dispose();
                        return;
                    }

                    //Raise or Lower all pipes
                    double pipesChanged = 0;
                    // Only objects whose exact runtime type is Pipe are moved. Structures and any
                    // type derived from Pipe are skipped, because the check compares types for
                    // equality.
                    foreach (ObjectId id in selSet)
                    {
                        DBObject ent = id.GetObject(OpenMode.ForRead);
                        if (ent.GetType() == typeof(Autodesk.Civil.DatabaseServices.Pipe))
                        {
                            int movement = GenPipeNetworkFunctions.RaiseLowerPipe(myDwg, id, raiselowerDistance);
                            // Each call's integer result is halved and added to the total. For
                            // example, a result of 2 adds 1 and a result of 0 adds nothing, so the
                            // reported count is half the sum of the results.
                            pipesChanged += (movement * 0.5);
                        }
                    }

                    string raisedOrLowered = null;
                    // A positive distance is reported as raised and a negative one as lowered. A
                    // zero distance gives null and takes the cancelled branch, but only after the
                    // loop above has already called RaiseLowerPipe for each pipe.
                    if (raiselowerDistance > 0)
                    {
                        raisedOrLowered = Keywords.KeywordRaised;
                    }
                    else if (raiselowerDistance < 0)
                    {
                        raisedOrLowered = Keywords.KeywordLowered;
                    }
                    else
                    {
                        raisedOrLowered = null;
                    }
                    if (raisedOrLowered != null)
                    {
                        if (pipesChanged > 0)
                        {
                            // The drawing is regenerated before reporting so the new elevations
                            // show. The singular message is used only when the count is exactly 1,
                            // and the format receives the count, the raised/lowered word and the
                            // distance.
                            myEd.Regen();
                            myEd.WriteMessage(string.Concat(System.Environment.NewLine, string.Format(pipesChanged == 1 ? MessageStrings.MessagePipesAdjustedSingle : MessageStrings.MessagePipesAdjustedMultiple, pipesChanged, raisedOrLowered, raiselowerDistance), " "));
                        }
                        else
                        {
                            myEd.WriteMessage(string.Concat(System.Environment.NewLine, MessageStrings.MessageNoPipesAdjusted, " "));
                        }
                    }
                    else
                    {
                        myEd.WriteMessage(string.Concat(System.Environment.NewLine, StringResources.CommandCancelled));
                        GenACADFunctions.UnhighlightAllEntities(myTrans);
                        myTrans.Dispose();
                        return;
                    }
                    // Highlighting is cleared and the transaction committed only on a non-zero
                    // distance. The zero-distance branch above returns before this point, without
                    // committing.
                    GenACADFunctions.UnhighlightAllEntities(myTrans);

                    myTrans.Commit();
                }
                // The keywords returned by the helper become this command's stored defaults for
                // its next run.
                settingsRaiseLowerPipes.Keyword = settingsGeneral.Keyword;
                settingsRaiseLowerPipes.FilterKey = settingsGeneral.FilterKey;
                currSettingsCollection.ReplaceSettings(new SettingsBase[] { settingsRaiseLowerPipes, settingsGeneral });
                GenSettingsFunctions.SaveSettings(appDataObject.appData, currSettingsCollection);
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_RemoveXData")]
        public static void RemoveXDataCommand()
        {
            if (appDataObject == null)
            {
                appDataObject = new();
            }

            if (FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Document myDwg = AcadApp.DocumentManager.MdiActiveDocument;
                Editor myEd = AcadApp.DocumentManager.MdiActiveDocument.Editor;
                Database db = AcadApp.DocumentManager.MdiActiveDocument.Database;

                // Any exception inside the try, including one from opening the prompt result, is
                // caught below. The catch aborts the transaction, so no xdata removal is kept and
                // the command ends silently.
                using (Transaction myTrans = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // Get the object id of the entity from the user...
                        PromptEntityResult myPers = myEd.GetEntity(string.Concat(System.Environment.NewLine, PromptStrings.PromptSelectEntity, ": "));
                        Entity ent = (Entity)myTrans.GetObject(myPers.ObjectId, OpenMode.ForRead);
                        // These are the registered application names whose xdata is removed: a
                        // fixed name, the app name itself, and the app name with four suffixes,
                        // each written once with a hyphen and once with a bar, for ten names in
                        // all.
                        List<string> xDataSubstrings =
                        [
                            "Pipe Network Tools",
                            appDataObject.appData.AppName,
                            string.Concat(appDataObject.appData.AppName, "-WyePipe"),
                            string.Concat(appDataObject.appData.AppName, "-StructureDrop"),
                            string.Concat(appDataObject.appData.AppName, "-StructureSkip"),
                            string.Concat(appDataObject.appData.AppName, "-PipeCasing"),
                            string.Concat(appDataObject.appData.AppName, "|WyePipe"),
                            string.Concat(appDataObject.appData.AppName, "|StructureDrop"),
                            string.Concat(appDataObject.appData.AppName, "|StructureSkip"),
                            string.Concat(appDataObject.appData.AppName, "|PipeCasing")
                        ];
                        // Each name is queried on its own, and each iteration writes exactly one
                        // message. A typical pick therefore prints ten lines, one for each name
                        // that had xdata to remove or did not.
                        foreach (string xDataSubstring in xDataSubstrings)
                        {
                            ResultBuffer rb = ent.GetXDataForApplication(xDataSubstring);
                            if (rb != null)
                            {
                                // The entity is opened for read and upgraded to write only when it
                                // first needs changing. After that it stays write-enabled for the
                                // rest of the names.
                                if (!ent.IsWriteEnabled)
                                {
                                    ent.UpgradeOpen();
                                }
                                // Assigning a buffer that holds only the registered application
                                // name removes that application's xdata from the entity, while
                                // xdata stored under other names is left alone.
                                ent.XData = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, xDataSubstring));
                                rb.Dispose();
                                myEd.WriteMessage(string.Concat(System.Environment.NewLine, MessageStrings.MessageXDataRemoved));
                                continue;
                            }
                            else
                            {
                                myEd.WriteMessage(string.Concat(System.Environment.NewLine, MessageStrings.MessageNoXDataToRemove));
                                continue;
                            }
                        }
                        // A single commit after the loop keeps all removals together. If an
                        // exception occurs first, none of them are kept.
                        myTrans.Commit();
                        return;
                    }
                    catch
                    {
                        myTrans.Abort();
                        return;
                    }
                }
            }
        }
        #endregion Public & Private Methods
    }
}
