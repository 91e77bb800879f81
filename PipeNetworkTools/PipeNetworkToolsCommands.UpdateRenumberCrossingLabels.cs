/*
 * Provides AutoCAD commands that refresh and renumber the multileader labels attached to pipe
 * crossings, plus four beta commands that hand off to an externally loaded command type. Each
 * command first passes a licence check. The label commands find labels in the shared CysaVia
 * crossings collection by matching a label ID to an MLeader handle value. They read and advance
 * numbering counters kept in a SettingsCrossingPipeLabel object, then save that object back
 * through the settings collection so the counters carry over between runs. A per-document
 * dictionary in Document.UserData holds the reference alignment and surface chosen for labels.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using System.Collections.Generic;
using System.Linq;
using CysaVia;
using RaldaTia.Localization;
using RaldaTia.Modules;
using PipeNetworkToolsCore.Objects;
using MELMEVEX_Core.ApiCaller;
using MELMEVEX_Core.Modules;
using System;
using PipeNetworkTools.Objects;
using PipeNetworkTools.UI;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using MLeader = Autodesk.AutoCAD.DatabaseServices.MLeader;
using LorroRen.Interfaces;
using MELMEVEX_AppCoreResources.Api;

using cad = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Runtime;
using Settings;
using LorroRen.Interfaces.Labels;
using FenviLia;
using PipeNetworkToolsCore;

namespace PipeNetworkTools
{
    public partial class PipeNetworkToolsCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {

        #region Pipe Command


        #region PipePipeCrossingUpdateLabels
        /// <summary>
        /// Lets the user refresh every crossing label, or only the picked ones, inside one
        /// transaction. On the picked path it also removes labels whose pipes no longer cross and
        /// numbers labels that have no number yet. It writes updated and deleted counts to the
        /// command line, then saves the settings after the transaction commits.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("MELMEVEX_Legacy_UpdatePipeCrossingLabels")]
        public void UpdatePipeCrossingsCommand()
        {

            Autodesk.AutoCAD.ApplicationServices.Document myDoc = cad.DocumentManager.MdiActiveDocument;
            Editor myEditor = cad.DocumentManager.MdiActiveDocument.Editor;
            Database myDatabase = cad.DocumentManager.MdiActiveDocument.Database;

            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {

                // If the settings collection has no crossing-label entry, a default one is created
                // and inserted, so every later read of settings can go ahead without a null check.
                settingsCollection = appDataObject.ReadSettings();
                SettingsCrossingPipeLabel settings = (SettingsCrossingPipeLabel)settingsCollection.GetSettingsByType(typeof(SettingsCrossingPipeLabel));
                if (settings == null)
                {
                    settings = new SettingsCrossingPipeLabel();
                    settingsCollection.ReplaceSettings(settings);
                }

                GenPipeNetworkFunctions.UpgradeXDATAMainApp(appDataObject.appData);

                GenPipeNetworkFunctions.UpgradeToCrossingLabels(appDataObject.appData);

                using (Transaction myT = myDoc.TransactionManager.StartTransaction())
                {



                    // user can select all crossings, or selected crossings.
                    bool doAll = false;
                    bool doIndividual = false;

                    // Clearing the shared selection set first makes the null check after PickFirst
                    // mean "nothing was picked this run", not a selection left over from an
                    // earlier command.
                    PipeNetworkToolsGlobals.acSSet = null;

                    while (true)
                    {
                        PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("");
                        pKeyOpts.Message = System.Environment.NewLine + PromptStrings.PromptChooseSelectionMode + ": ";
                        pKeyOpts.Keywords.Add(Keywords.KeywordAll);
                        pKeyOpts.Keywords.Add(Keywords.KeywordIndividual);
                        pKeyOpts.Keywords.Add(Keywords.KeywordSettings);

                        // The last mode the user chose becomes the default when it is still one of
                        // the offered keywords; otherwise the first keyword added (All) is the
                        // default.
                        if (GenSelectionPrompts.CheckKeyWordListForValue(pKeyOpts.Keywords, settings.UpdateKeyword))
                        {
                            pKeyOpts.Keywords.Default = settings.UpdateKeyword;
                        }
                        else
                        {
                            pKeyOpts.Keywords.Default = pKeyOpts.Keywords[0].DisplayName;
                        }

                        pKeyOpts.AllowNone = false;

                        PromptResult pKeyRes = myDoc.Editor.GetKeywords(pKeyOpts);
                        if (pKeyRes.StringResult == Keywords.KeywordAll)
                        {
                            settings.UpdateKeyword = pKeyRes.StringResult;
                            doAll = true;
                            doIndividual = false;
                        }

                        if (pKeyRes.StringResult == Keywords.KeywordIndividual)
                        {
                            settings.UpdateKeyword = pKeyRes.StringResult;
                            doAll = false;
                            doIndividual = true;
                        }


                        // Settings opens the dialog and saves at once, then loops back to the mode
                        // prompt. All, Individual and any other result, including a cancelled
                        // prompt, leave the loop.
                        if (pKeyRes.StringResult == Keywords.KeywordSettings)
                        {
                            DialogHelper.ShowSettings(settingsCollection, settings.GetType());

                            Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
                            continue;
                        }

                        break;

                    }
                    // In All mode every label on every crossing is updated and counted.
                    int updatedCrossings = 0, deletedCrossings = 0;
                    #region ConfigureTransaction
                    // Every label in every crossing calls Update, and only calls that return true
                    // are counted. If the prompt was cancelled, neither flag is set, so nothing is
                    // updated, but the zero count is still reported and the transaction commits.
                    if (doAll)
                    {
                        foreach (PipeCrossing crossing in CysaVia.CysaVia.CrossingsCollection)
                        {
                            foreach (IPipeCrossingLabel label in crossing.CrossingLabels)
                            {

                                if (label.Update())
                                {
                                    updatedCrossings++;
                                }

                            }
                            

                        }

                        
                        
                    }
                    
                    if (doIndividual)
                    {
                        PipeCrossingLabels.PickFirst();
                        // did user press escape key?

                        if (PipeNetworkToolsGlobals.acSSet == null)
                        {
                            // Disposing and returning here skips both the commit and the settings
                            // save at the end of the command.
                            myEditor.WriteMessage(System.Environment.NewLine + MessageStrings.MessageCrossingUpdateNoSelectionExit + " ");
                            myT.Dispose();
                            return;
                        }

                        // iterate through each selected object
                        ObjectId[] idArray = PipeNetworkToolsGlobals.acSSet.GetObjectIds();

                        for (int i = 0; i < idArray.Length; i++)
                        {
                            ObjectId acSelId = idArray[i];

                            // The exact-type comparison accepts only MLeader itself and skips any
                            // derived type, as well as any non-entity object in the selection.
                            if (acSelId.GetObject(OpenMode.ForRead) is Entity tmpEnt && tmpEnt.GetType() == typeof(MLeader))
                            {

                                // Finds the crossing holding a label whose ID is the selected
                                // MLeader's handle value, then that label. A
                                // null at either step leaves label null, and the MLeader is
                                // skipped.
                                var label = (CysaVia.CysaVia.CrossingsCollection.Where(c => ((PipeCrossing)c).CrossingLabels.Any(l => l.ID == acSelId.Handle.Value)).FirstOrDefault() as PipeCrossing)?.CrossingLabels.Where(l => l.ID == acSelId.Handle.Value).FirstOrDefault() as PipeNetworkToolsCore.Objects.Labels.CrossingLabel;


                                // no crossing for mleader
                                if (label == null)
                                {
                                    continue;
                                }
                                // Read-only labels are skipped without counting them as updated or
                                // deleted.
                                if (label.IsReadOnly)
                                {
                                    continue;
                                }

                                // the crossing no longer exists so remove the mleader.
                                if (!label.PipesCross)
                                {
                                    // Keep is set before the leader is deleted. The label numbers
                                    // are reported, and the label is counted under deleted instead
                                    // of updated.
                                    label.Keep = true;
                                    myEditor.WriteMessage(System.Environment.NewLine + string.Format(MessageStrings.MessageCrossingRemoved, label.Pipe1.Name, label.Pipe2.Name, label.CrossingNumber));
                                    label.DeleteMLeader();                                    
                                    deletedCrossings++;
                                    continue;
                                }

                                int thisNumber = label.CrossingNumber;

                                // The label gets a new number only when both flags are true and it
                                // has no number (zero or less). LabelCounter is first advanced
                                // past every number already held by any label. Example: counter 3
                                // while labels hold 3 and 4 gives thisNumber 5, and the counter is
                                // left at 6.
                                if (settings.CountCrossings.GetValueOrDefault() && settings.AddUncountedCrossings.GetValueOrDefault())
                                {
                                    if (thisNumber <= 0)
                                    {
                                        foreach (PipeCrossing crossing in CysaVia.CysaVia.CrossingsCollection)
                                        {
                                            while (CysaVia.CysaVia.CrossingsCollection.Any(c => ((PipeCrossing)c).CrossingLabels.Any(x => x.CrossingNumber == settings.LabelCounter)))
                                            {
                                                settings.LabelCounter++;
                                            }

                                        }

                                        thisNumber = settings.LabelCounter;
                                        settings.LabelCounter++;
                                    }
                                }
                                else if (settings.AddUncountedCrossings == false)
                                {
                                    thisNumber = -1;
                                }

                                // Only labels with no number take thisNumber, so labels already
                                // numbered keep their numbers in every case above.
                                if (label.CrossingNumber <= 0)
                                {
                                    label.CrossingNumber = thisNumber;
                                }

                                // The pipe checks come after numbering, so a label skipped here
                                // may already hold a new in-memory number. It is not counted and
                                // its XData and leader are not rewritten.
                                if (label.Pipe1 == null)
                                {
                                    myEditor.WriteMessage(System.Environment.NewLine + string.Format(MessageStrings.MessageCrossingUpdateCannotFindPipe, 1));
                                    continue;
                                }

                                if (label.Pipe2 == null)
                                {
                                    myEditor.WriteMessage(System.Environment.NewLine + string.Format(MessageStrings.MessageCrossingUpdateCannotFindPipe, 2));
                                    continue;
                                }
                                // The label is handed the current settings before XData is written
                                // and the leader is redrawn, so both reflect any counter or option
                                // changes made in this run.
                                label.CrossingPipeLabelSettings = settings;
                                label.UpdateXData();
                                label.UpdateMLeader();
                                updatedCrossings++;

                            }
                        }                        
                        
                    }
                    if (deletedCrossings > 0)
                    {
                        // The singular or plural message is chosen from the count, and it prints
                        // only when at least one label was deleted.
                        myEditor.WriteMessage(System.Environment.NewLine + string.Format(deletedCrossings == 1 ? MessageStrings.MessageCrossingDeletedLabelSingle : MessageStrings.MessageCrossingDeletedLabelMultiple, deletedCrossings)); 
                    }

                    myEditor.WriteMessage(System.Environment.NewLine + string.Format(updatedCrossings == 1 ? MessageStrings.MessageCrossingUpdatedLabelSingle : MessageStrings.MessageCrossingUpdatedLabelMultiple, updatedCrossings));
                        

                    
                    myT.Commit();
                }
                // Saving after the transaction keeps the advanced LabelCounter and the chosen
                // UpdateKeyword for the next run.
                settingsCollection.ReplaceSettings(settings);
                Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
            }
            #endregion
        }
        #endregion

        #region PipePipeCrossingUpdateLabels
        /// <summary>
        /// Per-document map, stored in Document.UserData under LabelCrossingDrawingSettingsKey,
        /// that holds the reference alignment ("align") and surface ("surface") IDs. Undo recording
        /// is switched off around each access so these reads and writes add nothing to the
        /// drawing's undo history. Once stored, the getter returns the same instance, so callers
        /// can add entries to it directly.
        /// </summary>
        internal Dictionary<string, ObjectId> LabelCrossingDrawingSettings
        {
            get
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.CurrentDocument;

                doc.Database.DisableUndoRecording(true);
                System.Collections.Hashtable ht = doc.UserData;

                // A fresh dictionary is stored only when the key is absent. If the key holds a
                // value of another type, the new dictionary is returned without being stored, so
                // entries added to it are lost.
                if (!(ht[LabelCrossingDrawingSettingsKey] is Dictionary<string, ObjectId> value))
                {
                    value = new Dictionary<string, ObjectId>();
                    if (!ht.ContainsKey(LabelCrossingDrawingSettingsKey))
                    {
                        ht.Add(LabelCrossingDrawingSettingsKey, value);
                    }
                }

                doc.Database.DisableUndoRecording(false);
                return value as Dictionary<string, ObjectId>;
            }
            set
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.CurrentDocument;

                doc.Database.DisableUndoRecording(true);
                System.Collections.Hashtable ht = doc.UserData;

                // A key with no entry reads as null from the Hashtable indexer, so Add is used; an
                // existing non-null entry is overwritten through the indexer.
                if (ht[LabelCrossingDrawingSettingsKey] == null)
                {
                    ht.Add(LabelCrossingDrawingSettingsKey, value);
                }
                else
                {
                    ht[LabelCrossingDrawingSettingsKey] = value;
                }

                doc.Database.DisableUndoRecording(false);
            }
        }

        /// <summary>
        /// prompts for the reference alignment of the crossing labels and stores the chosen alignment in the drawing's crossing label settings
        /// </summary>
        /// <param name="myDwg"></param>
        /// <param name="alignId"></param>
        /// <param name="settingsCollection"></param>
        /// <returns></returns>
        ObjectId OptionLabelAlignment(Autodesk.AutoCAD.ApplicationServices.Document myDwg, ObjectId alignId, SettingsCollection settingsCollection)
        {
            // The name of the alignment currently in use is passed to the prompt as its default.
            // It stays empty when no alignment ID was supplied.
            string alignName = string.Empty;

            if (alignId != ObjectId.Null)
            {
                alignName = GenAlignmentFunctions.GetAlignmentNameById(alignId);
            }

            alignId = GenSelectionPrompts.PromptAlignment(new PromptHelperData { doc = myDwg, prmptStrg = System.Environment.NewLine + PromptStrings.PromptSelectReferenceAlignment + ": ", allowNone = true, settingsCollection = settingsCollection }, alignName);

            // Declining the prompt returns a null ID and leaves any stored alignment unchanged.
            if (!alignId.IsNull)
            {
                if (LabelCrossingDrawingSettings.ContainsKey("align"))
                {
                    LabelCrossingDrawingSettings["align"] = alignId;
                }
                else
                {
                    LabelCrossingDrawingSettings.Add("align", alignId);
                }
            }
            return alignId;
        }

        /// <summary>
        /// prompts for the reference surface of the crossing labels and stores the chosen surface in the drawing's crossing label settings
        /// </summary>
        /// <param name="myDwg"></param>
        /// <param name="surfId"></param>
        /// <param name="settingsCollection"></param>
        /// <returns></returns>
        ObjectId OptionLabelSurface(Autodesk.AutoCAD.ApplicationServices.Document myDwg, ObjectId surfId, SettingsCollection settingsCollection)
        {
            // Uses the same pattern as the alignment option. The current surface name becomes the
            // prompt default, profile selection is turned off, and only a non-null pick replaces
            // the stored "surface" entry.
            string surfaceName = string.Empty;

            if (surfId != ObjectId.Null)
            {
                surfaceName = GenSurfaceFunctions.GetSurfaceNameById(surfId);
            }

            surfId = GenSelectionPrompts.PromptSurface(new PromptHelperData { doc = myDwg, prmptStrg = System.Environment.NewLine + PromptStrings.PromptSelectReferenceSurface + ": ", allowNone = true, allowProfileSelection = false, settingsCollection = settingsCollection }, surfaceName);

            if (!surfId.IsNull)
            {
                if (LabelCrossingDrawingSettings.ContainsKey("surface"))
                {
                    LabelCrossingDrawingSettings["surface"] = surfId;
                }
                else
                {
                    LabelCrossingDrawingSettings.Add("surface", surfId);
                }
            }


            return surfId;
        }

        /// <summary>
        /// Returns -1 when crossing counting is off. Otherwise it advances LabelCounter past every
        /// number any label already uses, returns that number and leaves the counter one higher.
        /// Example: counter 7 with labels at 7 and 8 returns 9 and leaves the counter at 10.
        /// </summary>
        private int GetCrossingNumber(SettingsCrossingPipeLabel settings)
        {
            int crossingCount = -1;
            if (settings.CountCrossings.GetValueOrDefault())
            {
                CrossingsCollection crossings = CysaVia.CysaVia.CrossingsCollection;
                while (crossings.Any(x => ((PipeCrossing)x).CrossingLabels.Any(y => y.CrossingNumber == settings.LabelCounter)))
                {
                    settings.LabelCounter++;
                }
                // change the crossing crossing number
                crossingCount =  settings.LabelCounter;
                settings.LabelCounter++;
            }
            return crossingCount;
        }
        #endregion

        #region PipeCrossingRenumberLabels 
        /// <summary>
        /// Gives the selected crossing label the next renumber value. Returns true if the label now holds the last assigned label number.
        /// </summary>
        /// <param name="selId"></param>
        /// <param name="settings"></param>
        /// <param name="prompting"></param>
        /// <param name="isEditingMultiple"></param>
        /// <returns></returns>
        bool RenumberCrossingLabel(ObjectId selId, ref SettingsCrossingPipeLabel settings, ref bool prompting, bool isEditingMultiple = false)
        {
            bool nextNumberInUse = false;
            // The lambdas below cannot capture the ref parameter, so they read this local copy,
            // which is assigned back to settings before returning.
            SettingsCrossingPipeLabel localSettings = settings;
            
            // The crossing and its label are found by comparing label IDs with the selected
            // object's handle value. The method returns false if either is missing.
            var crossing = CysaVia.CysaVia.CrossingsCollection.FirstOrDefault(c => ((PipeCrossing)c).CrossingLabels.Any(l => l.ID.Equals(selId.Handle.Value))) as IPipeCrossing;
            if (crossing is null) return false;
            var mleader = crossing.CrossingLabels.FirstOrDefault(l => l.ID.Equals(selId.Handle.Value));

            if(mleader is null) { return false; }




            // value exists and is being used by some other crossing
            if (CysaVia.CysaVia.CrossingsCollection.Any(c => ((PipeCrossing)c).CrossingLabels.Any(l => l.CrossingNumber == localSettings.NextRenumberLabelNumber)) && isEditingMultiple == false)
            {
                var numberConflict = new PromptKeywordOptions(System.Environment.NewLine + string.Format(PromptStrings.PromptNextPipeCrossingLabelNumberInUse, settings.NextRenumberLabelNumber) + ":");
                numberConflict.Keywords.Add(Keywords.KeywordCreateDuplicate);
                numberConflict.AllowArbitraryInput = false;
                numberConflict.AllowNone = true;

                PromptResult pKeyRes = PipeNetworkToolsCore.Classes.AutoCAD.Active.Editor.GetKeywords(numberConflict);
                // CreateDuplicate assigns the taken number anyway. The check is a substring test
                // on the keyword text.
                if (pKeyRes.Status == PromptStatus.OK && Keywords.KeywordCreateDuplicate.Contains(pKeyRes.StringResult))
                {
                    mleader.CrossingNumber = localSettings.NextRenumberLabelNumber;
                    localSettings.NextRenumberLabelNumber++;
                }
                else if(pKeyRes.Status == PromptStatus.None && pKeyRes.StringResult == "")
                {
                    // Pressing Enter searches upward for the first unused number. Example: next 10
                    // while labels hold 10 and 11 gives the label 12 and sets next to 13.
                    int nextNumber = localSettings.NextRenumberLabelNumber;
                    while (CysaVia.CysaVia.CrossingsCollection.Any(c => ((PipeCrossing)c).CrossingLabels.Any(l => l.CrossingNumber == nextNumber)))
                    {
                        nextNumber++;
                    }
                    mleader.CrossingNumber = nextNumber;
                    localSettings.NextRenumberLabelNumber = nextNumber + 1;

                }
                else if (pKeyRes.Status == PromptStatus.Error)
                {
                    // A prompt error clears prompting, so the caller's loop stops.
                    prompting = false;
                    nextNumberInUse = false;        
                }                
                // After any of the prompt outcomes, the label is refreshed and its crossing is
                // written back to the collection.
                mleader.Update();
                CysaVia.CysaVia.CrossingsCollection.Update(crossing);
            }

            // value is not in use - go ahead an change the Mleader crossing number.
            else
            {
                // No other label holds the number, so it is assigned and the counter is advanced.
                // Only the label is refreshed here; the crossing is not written back to the
                // collection.
                mleader.CrossingNumber = localSettings.NextRenumberLabelNumber;
                localSettings.NextRenumberLabelNumber++;
                mleader.Update();
            }
            // The result compares the label's new number with NextLabelNumber minus one.
            // NextLabelNumber is a different counter from NextRenumberLabelNumber, which is the
            // one advanced above.
            nextNumberInUse = mleader.CrossingNumber == localSettings.NextLabelNumber - 1 ;
            settings = localSettings;

            return nextNumberInUse;
        }

        /// <summary>
        /// Asks for a starting number, then loops over selections, numbering each picked label in
        /// turn from that value. Escape at the selection prompt returns to the number prompt, while
        /// the Exit keyword ends the command.
        /// </summary>
        [CommandMethod("MELMEVEX_RenumberPipeCrossingLabels")]
        public void RenumberPipeCrossingLabelsCommand()
        {
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                // Settings here come from the drawing's own settings collection, but the finally
                // block saves them through the settingsCollection field. A missing entry gets a
                // default object.
                SettingsCrossingPipeLabel settings = ((Drawing)Globals.Drawing).SettingsCollection.GetSettingsByType(typeof(SettingsCrossingPipeLabel)) as SettingsCrossingPipeLabel;
                if (settings == null)
                {
                    settings = new SettingsCrossingPipeLabel();
                }
                try
                {

                    // The current NextRenumberLabelNumber is offered as the default. After each
                    // selection round it is refreshed from the advanced counter.
                    var startNumber = new PromptHelperData { doc = PipeNetworkToolsCore.Classes.AutoCAD.Active.Document, prmptStrg = System.Environment.NewLine + PromptStrings.PromptCrossingRenumberNextValue, selKWord = settings.NextRenumberLabelNumber.ToString() };
                    bool prompting = true;
                    while (prompting)
                    {
                        var nextLabelNumber = GenSelectionPrompts.PromptForInteger(ref startNumber);

                        if (startNumber.escapeFromPrompt)
                        {
                            PipeNetworkToolsCore.Classes.AutoCAD.Active.WriteMessage(System.Environment.NewLine + StringResources.CommandCancelled);
                            prompting = false;
                            continue;
                        }

                        // The entered value overwrites the counter, so a smaller number can
                        // restart the sequence even if those numbers are already in use.
                        settings.NextRenumberLabelNumber = nextLabelNumber;

                        PromptHelperData s = new PromptHelperData { doc = PipeNetworkToolsCore.Classes.AutoCAD.Active.Document, prmptStrg = System.Environment.NewLine + PromptStrings.PromptSelectCrossingLabelsRenumber, PromptRemoveString = PromptStrings.PromptRemoveCrossingLabel };

                        bool promptMulti = true;
                        while (promptMulti)
                        {
                            ObjectIdCollection selIds = GenSelectionPrompts.PromptForObjectsByType(ref s);
                            if (s.escapeFromPrompt == true)
                            {
                                promptMulti = false;
                                continue;
                            }
                            #region CheckKeyword
                            else if (s.selKWord == Keywords.KeywordExit)
                            {
                                prompting = false;
                                promptMulti = false;
                                continue;
                            }
                            #endregion
                            if (selIds != null && selIds.Count > 0)
                            {
                                #region MultipleEditConfigure

                                // With isEditingMultiple true, labels are numbered in selection
                                // order without conflict prompts. Example: start 20 and three
                                // picks give 20, 21 and 22, leaving 23 as the next default.
                                foreach (ObjectId id in selIds)
                                {
                                    RenumberCrossingLabel(id, ref settings, ref promptMulti, true);
                                }

                                #endregion 
                            }
                            // The settings are put back into the collection after each selection
                            // round so the advanced counter is held there, even before the final
                            // save.
                            settingsCollection.ReplaceSettings(settings);

                        }
                        startNumber.selKWord = settings.NextRenumberLabelNumber.ToString();
                    }
                    #region ErrorHandling
                }
                catch (System.Exception ex)
                {
                    // Any exception ends the command with its message. The finally block still
                    // saves whatever counter state was reached.
                    PipeNetworkToolsCore.Classes.AutoCAD.Active.WriteMessage(System.Environment.NewLine + ex.Message);
                    #endregion
                }
                finally
                {
                    settingsCollection.ReplaceSettings(settings);
                    Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
                }
            }
        }
        #endregion
        #endregion

        #region BETA
         /// <summary>
         /// Encrypts the external API name and makes sure the app data object exists before the
         /// licence check reads it. It then passes the assembly, proxy, type and method names, with
         /// the encrypted value as the only argument, to ProxyApiCaller.Call.
         /// </summary>
         [CommandMethod("MELMEVEX_BetaServiceConnections")]
        public void CommandBetaServiceConnections()
        {
            string apiParameter = Encryption.Encrypt(ExternalApiCodes.ExternalApiName, true, ExternalApiCodes.ExteralApiEncryption);
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                string dll = "RenvaLia";
                string proxy = "RenvaLia";
                string typeName = "RenvaLia.Command.ServiceConnections";
                string method = "RunCommand";

                object[] apiparams = new object[] { apiParameter };

                ProxyApiCaller.Call(dll, proxy, typeName, method, apiparams);

            }
        }

        /// <summary>
        /// Same steps as the command above, but it calls RunManagerCommand on the same type.
        /// </summary>
        [CommandMethod("Melmevex_BetaServiceConnectionsManager")]
        public void CommandBetaServiceConnectionsManager()
        {
            string apiParameter = Encryption.Encrypt(ExternalApiCodes.ExternalApiName, true, ExternalApiCodes.ExteralApiEncryption);
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                string dll = "RenvaLia";
                string proxy = "RenvaLia";
                string typeName = "RenvaLia.Command.ServiceConnections";
                string method = "RunManagerCommand";

                object[] apiparams = new object[] { apiParameter };

                ProxyApiCaller.Call(dll, proxy, typeName, method, apiparams);
            }
        }
        /// <summary>
        /// Same steps as the other beta commands, but it calls RunUpdateCommand.
        /// </summary>
        [CommandMethod("Melmevex_BetaServiceConnectionsUpdate")]
        public void CommandBetaServiceConnectionsUpdate()
        {
            string apiParameter = Encryption.Encrypt(ExternalApiCodes.ExternalApiName, true, ExternalApiCodes.ExteralApiEncryption);
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                string dll = "RenvaLia";
                string proxy = "RenvaLia";
                string typeName = "RenvaLia.Command.ServiceConnections";
                string method = "RunUpdateCommand";

                object[] apiparams = new object[] { apiParameter };

                ProxyApiCaller.Call(dll, proxy, typeName, method, apiparams);
            }
        }
        /// <summary>
        /// Same steps as the other beta commands, but it calls RunToggleDeletePromptCommand.
        /// </summary>
        [CommandMethod("Melmevex_BetaServiceConnectionsToggleDeletePrompt")]
        public void CommandBetaServiceConnectionsToggleDeletePrompt()
        {
            string apiParameter = Encryption.Encrypt(ExternalApiCodes.ExternalApiName, true, ExternalApiCodes.ExteralApiEncryption);
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                string dll = "RenvaLia";
                string proxy = "RenvaLia";
                string typeName = "RenvaLia.Command.ServiceConnections";
                string method = "RunToggleDeletePromptCommand";

                object[] apiparams = new object[] { apiParameter };

                ProxyApiCaller.Call(dll, proxy, typeName, method, apiparams);
            }
        }
        #endregion
    }
}
