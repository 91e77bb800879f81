/*
 * Runs an AutoCAD command that lets the user pick pipe network parts and then either export their
 * hydraulic properties to a CSV file or import them from one. It first checks the licence and
 * makes sure the drawing has at least one pipe network. It then reads the stored settings and
 * fills in default selection keywords. Selection and the CSV work happen inside one transaction,
 * which is committed after all highlights are cleared. The keyword and filter the user chose are
 * written back into the settings collection and saved, so the next run starts from them.
 */
using System;
using Autodesk.AutoCAD.Runtime;
using static RaldaTia.Modules.Globals;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Forms;
using System.Linq;
using Settings.Enums;
using PipeNetworkTools.UI;

namespace PipeNetworkTools
{
    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
        /// <summary>
        /// Command to view and edit pipe hydraulic properties
        /// </summary>
        #region CommandModifyPipeHydraulicProperties

        [CommandMethod("MELMEVEX_ModifyPipeHydraulicProperties")]
        public static void ModifyPipeHydraulicPropertiesCommand()
        {
            // appDataObject is shared static state, created on first use, so whichever command
            // runs first in the session builds it.
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }

            // GetLicense takes appData by ref. When it returns false, the whole command body is
            // skipped and nothing is read or saved.
            if (RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                //User had a license for this product
                if (PipeNetworkToolsCore.Classes.Civil3D.PipeNetworks().Count == 0)
                {
                    // Exits before the settings are read, so a drawing without networks leaves the
                    // saved settings untouched.
                    PipeNetworkToolsCore.Classes.AutoCAD.Active.WriteMessage(Environment.NewLine + RaldaTia.Localization.StringResources.NoPipeNetworksInDrawing);
                    return;
                }

                Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

                //Load drawing settings
                Settings.SettingsCollection sc = appDataObject.ReadSettings();
                // A null collection means the settings file could not be read. The error message
                // names appDataObject.settingsFileName, and the command stops without saving
                // anything.
                if (sc == null)
                {
                    MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings,
                        string.Format(MELMEVEX_AppCoreResources.Localization.Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                    return;
                }
                // The three sections are looked up by type. The code that follows expects the
                // general and global sections to be present and only supplies a default for this
                // command's own section.
                Settings.SettingsGeneral spRef = (Settings.SettingsGeneral)sc.GetSettingsByType(typeof(Settings.SettingsGeneral));
                Settings.SettingsModifyPipeHydraulicProperties mpp = (Settings.SettingsModifyPipeHydraulicProperties)sc.GetSettingsByType(typeof(Settings.SettingsModifyPipeHydraulicProperties));
                Settings.SettingsGlobals sg = (Settings.SettingsGlobals)sc.GetSettingsByType(typeof(Settings.SettingsGlobals));

                //Check to make sure settings exists
                if (mpp == null)
                {
                    // The fresh default section is registered in the collection, so the later
                    // ReplaceSettings and save write it out.
                    mpp = new Settings.SettingsModifyPipeHydraulicProperties();
                    sc.ReplaceSettings(mpp);
                }

                //Check to see if version is lower than 2014, since not all API are available
                string acadVersion = GenACADFunctions.GetAcadVersion();
                string acadVer = "19.0"; // ACAD2013+
                // This is a substring test, so any version string that contains the text in
                // acadVer is rejected. It runs before the transaction starts.
                if (acadVersion.Contains(acadVer))
                {
                    // This is below min version so display error and exit.
                    MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxWarning(appDataObject.appData.AppName, RaldaTia.Localization.StringResources.WarningAPILimitation2013);
                    return;
                }

                //Copy only keyword values that need to be selected
                spRef.Keyword = mpp.Keyword;
                // The selection helper reads its keyword and filter from spRef, so this command's
                // remembered values are copied into the shared general section.
                spRef.FilterKey = mpp.FilterKey;

                //Get Defaults
                if (spRef.Keyword == "" || spRef.FilterKey == "")
                {
                    // An empty keyword falls back to the global selection mode when prompting for
                    // it is enabled; otherwise it uses the network keyword.
                    if (spRef.Keyword == "")
                    {
                        if (sg.PromptForSelectionMode)
                        {
                            spRef.Keyword = sg.PromptSelectionMode.ToString();
                        }
                        else
                        {
                            spRef.Keyword = RaldaTia.Localization.Keywords.KeywordNetwork;
                        }
                    }

                    // The filter defaults to Yes only when prompting for filtering is on and
                    // SelectionFiltering is Yes. Both other combinations give No.
                    if (spRef.FilterKey == "")
                    {
                        if (sg.PromptForSelectionFiltering)
                        {
                            if (sg.SelectionFiltering == YesNo.Yes)
                            {
                                spRef.FilterKey = RaldaTia.Localization.Keywords.KeywordYes;
                            }
                            else
                            {
                                spRef.FilterKey = RaldaTia.Localization.Keywords.KeywordNo;
                            }
                        }
                        else
                        {
                            spRef.FilterKey = RaldaTia.Localization.Keywords.KeywordNo;
                        }
                    }
                }

                //Start transaction to edit the drawing
                using (Transaction tr = curDoc.TransactionManager.StartTransaction())
                {

                    //Version check comes before the transaction, just in case it fails, messageboxes cannot be displayed
                    SelectionHelperData shd = new SelectionHelperData
                    {
                        myDwg = curDoc,
                        myEd = ed,
                        kwordname = spRef.Keyword,
                        fwordname = spRef.FilterKey,
                        // single network selection, options.
                        pipeOnly = false,
                        structureOnly = false,
                        pipeOrStructure = true,
                        inclSettings = false,
                        settingsTab = 0,
                        inclNetworkKeyword = true,
                        singleNetworkSelection = false,
                        inclAlignments = true,

                        // multiple network, options
                        inclMultiple = true,
                        SettingsType = typeof(Settings.SettingsModifyPipeHydraulicProperties),
                        settingsCollection = sc,
                        inclFilter = sg.PromptForSelectionFiltering
                    };

                    // always use pipe or structure
                    var objIdColl = SelectionHelper.PrimarySelectionHelper(ref shd);

                    // The helper can return its result through shd.retProfObjIdColl instead of its
                    // return value; in that case that collection becomes the selection.
                    if (objIdColl == null && shd.retProfObjIdColl != null)
                    {
                        objIdColl = shd.retProfObjIdColl;
                    }

                    // shd is passed by ref, so the keyword and filter the user picked during
                    // selection are read back here, even when nothing was selected.
                    spRef.Keyword = shd.kwordname;
                    spRef.FilterKey = shd.fwordname;

                    // With no selection, the import/export prompt is skipped, but the transaction
                    // still commits and the settings are still saved.
                    if (objIdColl != null)
                    {
                        PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("");
                        pKeyOpts.Message = Environment.NewLine +
                            RaldaTia.Localization.PromptStrings.PromptChooseHydraulicProperty + ": ";
                        pKeyOpts.Keywords.Add(RaldaTia.Localization.Keywords.KeywordImport);
                        pKeyOpts.Keywords.Add(RaldaTia.Localization.Keywords.KeywordExport);

                        //auto select
                        if (GenSelectionPrompts.CheckKeyWordListForValue(pKeyOpts.Keywords, mpp.TypeKeyword))
                        {
                            // The remembered type keyword becomes the default only if it matches
                            // one of the two keywords just added. Otherwise the first one, Import,
                            // is the default.
                            pKeyOpts.Keywords.Default = mpp.TypeKeyword;
                        }
                        else
                        {
                            pKeyOpts.Keywords.Default = pKeyOpts.Keywords[0].DisplayName;
                        }
                        pKeyOpts.AllowNone = false;
                        // AllowNone is false, so an empty reply is not accepted as a result.
                        PromptResult pKeyRes = curDoc.Editor.GetKeywords(pKeyOpts);

                        // A cancelled prompt gives a StringResult that matches neither keyword, so
                        // neither the export branch nor the import branch runs.
                        if (pKeyRes.StringResult == RaldaTia.Localization.Keywords.KeywordExport)
                        {
                            // Export suggests the report keyword as the file name and starts in
                            // the process's current directory. Cancelling the dialog writes no
                            // file.
                            SaveFileDialog sfd = new SaveFileDialog();
                            sfd.Filter = RaldaTia.Localization.UIStrings.FileDialogFilterTextFiles + " (*.csv)|*.csv";
                            sfd.FileName = RaldaTia.Localization.Keywords.KeywordReport;
                            sfd.Title = appDataObject.appData.AppName + " | " + RaldaTia.Localization.UIStrings.WindowTitleSaveFileAs;
                            sfd.InitialDirectory = Environment.CurrentDirectory;

                            if (sfd.ShowDialog() == DialogResult.OK)
                            {
                                GenPipeNetworkFunctions.WritePipeHydraulicPropertiesCsv(objIdColl, sfd.FileName);
                            }
                        }

                        if (pKeyRes.StringResult == RaldaTia.Localization.Keywords.KeywordImport)
                        {
                            // Import reads the chosen CSV and applies its values to the selected
                            // parts. Cancelling the dialog leaves the drawing unchanged.
                            OpenFileDialog ofd = new OpenFileDialog();
                            ofd.Filter = RaldaTia.Localization.UIStrings.FileDialogFilterTextFiles + " (*.csv)|*.csv";
                            ofd.FileName = RaldaTia.Localization.Keywords.KeywordReport;
                            ofd.Title = appDataObject.appData.AppName + " | " + RaldaTia.Localization.UIStrings.WindowTitleSaveFileAs;
                            ofd.InitialDirectory = Environment.CurrentDirectory;

                            if (ofd.ShowDialog() == DialogResult.OK)
                            {
                                GenPipeNetworkFunctions.ReadCsvPipeHydraulicPropertiesToPipe(objIdColl, ofd.FileName);
                            }
                        }
                    }

                    // Clears the highlighting left by selection before the commit, on every path
                    // that reaches this point.
                    GenACADFunctions.UnhighlightAllEntities(tr);

                    tr.Commit();
                }

                //Save keyword and filter parameters to the Settings
                mpp.Keyword = spRef.Keyword;
                mpp.FilterKey = spRef.FilterKey;
                // Stores both the command section and the general section, which now holds the
                // same keyword and filter.
                sc.ReplaceSettings(mpp, spRef);

                // Persists the whole collection, including any default section created above.
                Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, sc);
            }
        }

        #endregion
    }
}
