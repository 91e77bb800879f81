/*
 * AutoCAD commands for pipe networks: they build feature lines from pipes and structures, find and
 * replace text in part names and descriptions, open the help file, import crossing label and table
 * styles from XML, and remove, tabulate, edit and auto-create pipe crossing labels. Most commands
 * create the shared appDataObject when it is missing, and each one does its work only after the
 * license check passes. The settings-driven commands follow one cycle: read a settings collection,
 * fill blank selection keywords from the global settings, run the shared selection helper inside a
 * transaction, then write the possibly changed keywords back and save the collection. The crossing
 * commands share the CysaVia crossing, table and style collections, and they also read settings
 * from the active drawing's own settings collection.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using PipeNetworkTools.UI.ViewModels;
using PipeNetworkTools.UI.Views;
using PipeNetworkTools.UI;
using PipeNetworkToolsCore.Classes;
using PipeNetworkToolsCore.Objects;
using PipeNetworkToolsCore.PaletteSets;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using MELMEVEX_AppCoreResources.UI;
using RaldaTia.Localization;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Labels;
using Settings;
using Settings.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace PipeNetworkTools
{
    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
        /// <summary>
        /// Builds feature lines from the selected pipes or structures, can join them, and can also
        /// copy each result as a 3D polyline. The selection keywords the user ends up with are
        /// remembered for the next run.
        /// </summary>
        [CommandMethod("MELMEVEX_FeatureLineFromPipes")]
        public static void FeatureLineFromPipesCommand()
        {
            // appDataObject is static and shared by every command here, so whichever command runs
            // first creates it.
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }

            if (RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
                Database acCurDb = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;

                // A null collection means the settings file could not be read, so the command
                // stops after showing the file name.
                SettingsCollection settings = appDataObject.ReadSettings();
                if (settings == null)
                {
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, Translation.Error_ReadingSettings,
                        string.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                    return;
                }

                SettingsGeneral settingsGen = (SettingsGeneral)settings.GetSettingsByType(typeof(SettingsGeneral));
                SettingsFeatureLineFromPipes settingsFLFP = (SettingsFeatureLineFromPipes)settings.GetSettingsByType(typeof(SettingsFeatureLineFromPipes));
                SettingsGlobals settingsGlobals = (SettingsGlobals)settings.GetSettingsByType(typeof(SettingsGlobals));

                // When the collection has no entry for this command, a default one is created and
                // put into the collection, so the code below always has a settings object to read
                // and write.
                if (settingsFLFP == null)
                {
                    settingsFLFP = new SettingsFeatureLineFromPipes();
                    settings.ReplaceSettings(settingsFLFP);
                }

                using (Transaction tr = (Transaction)acDoc.TransactionManager.StartTransaction())
                {
                    _ = settingsGlobals.PromptForSelectionMode;
                    _ = settingsGlobals.PromptSelectionMode;
                    _ = settingsGlobals.PromptForSelectionFiltering;
                    _ = settingsGlobals.SelectionFiltering;

                    // The command's stored keywords are copied into the general settings first,
                    // and only blanks are filled from the globals. For example, a blank Keyword
                    // with PromptForSelectionMode off becomes the Network keyword. A blank
                    // FilterKey becomes Yes only when PromptForSelectionFiltering is on and
                    // SelectionFiltering is Yes; in every other case it becomes No.
                    settingsGen.Keyword = settingsFLFP.Keyword;
                    settingsGen.FilterKey = settingsFLFP.FilterKey;
                    if (settingsGen.Keyword == "" || settingsGen.FilterKey == "")
                    {
                        if (settingsGen.Keyword == "")
                        {
                            if (settingsGlobals.PromptForSelectionMode)
                            {
                                settingsGen.Keyword = settingsGlobals.PromptSelectionMode.ToString();
                            }
                            else
                            {
                                settingsGen.Keyword = RaldaTia.Localization.Keywords.KeywordNetwork;
                            }
                        }

                        if (settingsGen.FilterKey == "")
                        {
                            if (settingsGlobals.PromptForSelectionFiltering)
                            {
                                if (settingsGlobals.SelectionFiltering == YesNo.Yes)
                                {
                                    settingsGen.FilterKey = RaldaTia.Localization.Keywords.KeywordYes;
                                }
                                else
                                {
                                    settingsGen.FilterKey = RaldaTia.Localization.Keywords.KeywordNo;
                                }
                            }
                            else
                            {
                                settingsGen.FilterKey = RaldaTia.Localization.Keywords.KeywordNo;
                            }
                        }
                    }

                    // The selection accepts pipes or structures from one network, offers the
                    // network and alignment keywords, and points the helper's settings option at
                    // this command's tab and settings type.
                    SelectionHelperData selData = new SelectionHelperData();
                    selData.myDwg = acDoc;
                    selData.myEd = acDocEd;
                    selData.kwordname = settingsGen.Keyword;
                    selData.fwordname = settingsGen.FilterKey;
                    selData.pipeOnly = false;
                    selData.structureOnly = false;
                    selData.pipeOrStructure = true;
                    selData.inclSettings = true;
                    selData.settingsTab = (int)SettingsTabType.FeatureLineFromPipes;
                    selData.inclNetworkKeyword = true;
                    selData.singleNetworkSelection = true;
                    selData.inclMultiple = false;
                    selData.inclFilter = settingsGlobals.PromptForSelectionFiltering;
                    selData.inclAlignments = true;
                    selData.SettingsType = settingsFLFP.GetType();
                    selData.settingsCollection = settings;

                    // selData is passed by ref, and the helper can change kwordname and fwordname
                    // while it prompts, so the keywords are read back from it right after the
                    // call.
                    ObjectIdCollection acObjIdColl = SelectionHelper.PrimarySelectionHelper(ref selData);

                    settingsGen.Keyword = selData.kwordname;
                    settingsGen.FilterKey = selData.fwordname;
                    settingsFLFP.Keyword = settingsGen.Keyword;
                    settingsFLFP.FilterKey = settingsGen.FilterKey;

                    // A null collection means the selection was cancelled. The command returns
                    // before the save at the end, so keywords changed during the prompt are not
                    // stored.
                    if (acObjIdColl == null)
                    {
                        tr.Abort();
                        return;
                    }

                    bool createASolids = true;
                    bool joinFL = true;
                    // When the selection is by network, the separate join step below is skipped
                    // and the user is asked about trimming inside structures. Any other keyword
                    // keeps both flags true with no prompt.
                    if (settingsGen.Keyword == RaldaTia.Localization.Keywords.KeywordNetwork)
                    {
                        createASolids = false;
                        string promptString = Environment.NewLine + RaldaTia.Localization.PromptStrings.PromptTrimFeatureLineInsideStructure;
                        // The message is set on the options object rather than passed to the
                        // constructor, so the prompt line starts with a line break.
                        PromptKeywordOptions keywordOptions = new PromptKeywordOptions("")
                        {
                            Message = promptString
                        };
                        keywordOptions.Keywords.Add(RaldaTia.Localization.Keywords.KeywordYes);
                        keywordOptions.Keywords.Add(RaldaTia.Localization.Keywords.KeywordNo);

                        // Check and set default value
                        if (GenSelectionPrompts.CheckKeyWordListForValue(keywordOptions.Keywords, RaldaTia.Localization.Keywords.KeywordYes))
                        {
                            keywordOptions.Keywords.Default = RaldaTia.Localization.Keywords.KeywordYes;
                        }
                        else
                        {
                            keywordOptions.Keywords.Default = keywordOptions.Keywords[0].DisplayName;
                        }
                        keywordOptions.AllowNone = false;

                        PromptResult getTrimFLkeyword = acDoc.Editor.GetKeywords(keywordOptions);

                        // Only an explicit No turns joinFL off. Yes, or any status other than OK
                        // such as a cancel, leaves it true.
                        if (getTrimFLkeyword.Status == PromptStatus.OK && getTrimFLkeyword.StringResult == RaldaTia.Localization.Keywords.KeywordNo)
                        {
                            joinFL = false;
                        }
                    }

                    SettingsFeatureLineFromPipes settingsFLPP = (SettingsFeatureLineFromPipes)settings.GetSettingsByType(typeof(SettingsFeatureLineFromPipes));
                    // With AlignModeUseGlobals set, the global AlignPipesMode overrides this
                    // command's ElevationMode before the feature lines are created.
                    if (settingsFLPP.AlignModeUseGlobals)
                    {
                        settingsFLPP.ElevationMode = settingsGlobals.AlignPipesMode;
                    }
                    // joinFL goes to the creator, and the returned ids are the feature lines that
                    // the steps below work on.
                    ObjectIdCollection acObjIdCollFL = GenFeatureLines.CreateFeatureLinesOfParts(acObjIdColl, settingsFLPP, joinFL);

                    if (createASolids)
                    {
                        // When the join gives a real id, that one joined feature line takes the
                        // place of the whole list. A Null result keeps the separate lines.
                        ObjectId acObjIdJoinedFL = ExcavationSurfaceRevision.joinFeatureLines(acObjIdCollFL, appDataObject.appData);

                        if (acObjIdJoinedFL != ObjectId.Null)
                        {
                            acObjIdCollFL.Clear();
                            acObjIdCollFL.Add(acObjIdJoinedFL);
                        }
                    }

                    // Each feature line left in the list, whether joined or not, is copied to a 3D
                    // polyline on the layer from Poly3DLayer.
                    if (settingsFLFP.CreateAs3DPoly)
                    {
                        foreach (ObjectId acObjId in acObjIdCollFL)
                        {
                            GenFeatureLines.Create3DPolyFromFeatureLine(acObjId, settingsFLFP.Poly3DLayer, true);
                        }
                    }

                    // Close transaction.
                    GenACADFunctions.UnhighlightAllEntities(tr);
                    tr.Commit();
                }

                // Settings are replaced and saved after the transaction commits. Both the
                // command's entry and the general entry hold the final keywords.
                settingsFLFP.Keyword = settingsGen.Keyword;
                settingsFLFP.FilterKey = settingsGen.FilterKey;
                settings.ReplaceSettings(new SettingsBase[] { settingsFLFP, settingsGen });

                GenSettingsFunctions.SaveSettings(appDataObject.appData, settings);
            }
        }

        /// <summary>
        /// Its settings flow mirrors FeatureLineFromPipesCommand.
        /// </summary>
        [CommandMethod("MELMEVEX_FindReplacePartNameDescriptions")]
        public static void FindReplacePartNameDescriptionsCommand()
        {
            // appDataObject is created here when no other command has created it yet.
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }

            if (RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                Editor acDocEd = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
                Database acCurDb = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;

                // A settings file that cannot be read ends the command with the same error message
                // the feature line command shows.
                SettingsCollection settings = appDataObject.ReadSettings();
                if (settings == null)
                {
                    UiUtility.ShowMessageBoxError(appDataObject.appData.AppName, Translation.Error_ReadingSettings,
                        string.Format(Translation.Error_ReadingSettings_Resolution, appDataObject.settingsFileName));
                    return;
                }

                SettingsGeneral settingsGen = (SettingsGeneral)settings.GetSettingsByType(typeof(SettingsGeneral));
                SettingsFindReplaceNameDesc settingsFRND = (SettingsFindReplaceNameDesc)settings.GetSettingsByType(typeof(SettingsFindReplaceNameDesc));
                SettingsGlobals settingsGlobals = (SettingsGlobals)settings.GetSettingsByType(typeof(SettingsGlobals));

                // A missing find/replace entry is replaced with defaults, so settingsFRND is never
                // null below.
                if (settingsFRND == null)
                {
                    settingsFRND = new SettingsFindReplaceNameDesc();
                    settings.ReplaceSettings(settingsFRND);
                }

                // Blank keywords are filled from the globals with the same rules as the feature
                // line command. Here this happens before the transaction is opened.
                settingsGen.Keyword = settingsFRND.Keyword;
                settingsGen.FilterKey = settingsFRND.FilterKey;
                if (settingsGen.Keyword == "" || settingsGen.FilterKey == "")
                {
                    if (settingsGen.Keyword == "")
                    {
                        if (settingsGlobals.PromptForSelectionMode)
                        {
                            settingsGen.Keyword = settingsGlobals.PromptSelectionMode.ToString();
                        }
                        else
                        {
                            settingsGen.Keyword = RaldaTia.Localization.Keywords.KeywordNetwork;
                        }
                    }

                    if (settingsGen.FilterKey == "")
                    {
                        if (settingsGlobals.PromptForSelectionFiltering)
                        {
                            if (settingsGlobals.SelectionFiltering == YesNo.Yes)
                            {
                                settingsGen.FilterKey = RaldaTia.Localization.Keywords.KeywordYes;
                            }
                            else
                            {
                                settingsGen.FilterKey = RaldaTia.Localization.Keywords.KeywordNo;
                            }
                        }
                        else
                        {
                            settingsGen.FilterKey = RaldaTia.Localization.Keywords.KeywordNo;
                        }
                    }
                }

                using (Transaction tr = (Transaction)acDoc.TransactionManager.StartTransaction())
                {
                    // Only these helper options are set. All other SelectionHelperData fields keep
                    // the values the object is created with.
                    SelectionHelperData selData = new SelectionHelperData();
                    selData.myDwg = acDoc;
                    selData.myEd = acDocEd;
                    selData.kwordname = settingsGen.Keyword;
                    selData.fwordname = settingsGen.FilterKey;
                    selData.inclFilter = settingsGlobals.PromptForSelectionFiltering;
                    selData.inclAlignments = true;
                    selData.SettingsType = settingsFRND.GetType();
                    selData.settingsCollection = settings;

                    ObjectIdCollection acObjIdColl = SelectionHelper.PrimarySelectionHelper(ref selData);
                    settingsGen.Keyword = selData.kwordname;
                    settingsGen.FilterKey = selData.fwordname;
                    // A null selection aborts and returns without saving the settings.
                    if (acObjIdColl == null)
                    {
                        tr.Abort();
                        return;
                    }

                    // The view model gets the settings collection by ref, so the dialog edits the
                    // find and replace options that the call below reads through settingsFRND.
                    VmFindReplacePartNameDescription vm = new VmFindReplacePartNameDescription(appDataObject.appData, ref settings);
                    // The dialog's menu is hidden for this use.
                    vm.MenuVisibility = false;
                    // The parts change only when the dialog is applied.
                    if (FindReplacePartNameDescriptionsInDialog(vm) == true)
                    {
                        // The part objects are opened through the transaction started above, and
                        // their changes are kept by its Commit.
                        FindReplacePartNameDescriptions(acObjIdColl, settingsFRND);
                    }
                    // Close transaction.
                    GenACADFunctions.UnhighlightAllEntities(tr);
                    tr.Commit();
                }
                settingsFRND.Keyword = settingsGen.Keyword;
                settingsFRND.FilterKey = settingsGen.FilterKey;
                settings.ReplaceSettings(new SettingsBase[] { settingsFRND, settingsGen });

                GenSettingsFunctions.SaveSettings(appDataObject.appData, settings);
            }
        }

        /// <summary>
        /// Shows the find/replace view in a modal container that has the AutoCAD main window as its
        /// owner. The window's DialogResult is returned, which is null or false when the dialog is
        /// not applied.
        /// </summary>
        private static bool? FindReplacePartNameDescriptionsInDialog(VmFindReplacePartNameDescription vm)
        {
            Dlg_Container window = new Dlg_Container(new UcFindReplacePartNameDescription(vm), vm);
#pragma warning disable CS0618 // Type or member is obsolete
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Application.MainWindow.Handle, window, true);
#pragma warning restore CS0618 // Type or member is obsolete
            return window.DialogResult;
        }

        /// <summary>
        /// Replaces the find text with the replace text in the names and/or descriptions of the
        /// pipes and/or structures among the parts, as the settings choose, and reports how many
        /// parts changed.
        /// </summary>
        private static int FindReplacePartNameDescriptions(ObjectIdCollection partIds, SettingsFindReplaceNameDesc settingsFRND)
        {
            int count = 0;
            foreach (ObjectId id in partIds)
            {
                // The cast with as gives null for anything that is not a Civil Part. Such an id
                // fails both type tests below and is skipped.
                Autodesk.Civil.DatabaseServices.Part part = id.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Part;
                // A pipe is skipped unless FindInPipes is set. Anything that is not a pipe is
                // skipped unless it is a structure and FindInStructures is set.
                if (part is Autodesk.Civil.DatabaseServices.Pipe ? !settingsFRND.FindInPipes : !(part is Autodesk.Civil.DatabaseServices.Structure && settingsFRND.FindInStructures))
                {
                    continue;
                }
                // string.Replace replaces every case-sensitive match. For example, find "MH" with
                // replace "SMH" turns the name "MH-1" into "SMH-1". A field that is not searched
                // keeps its current value, so the comparison below only sees real changes.
                string name = settingsFRND.FindInName ? part.Name.Replace(settingsFRND.FindString, settingsFRND.ReplaceString) : part.Name;
                string description = settingsFRND.FindInDesc ? part.Description.Replace(settingsFRND.FindString, settingsFRND.ReplaceString) : part.Description;
                // The part is opened for write only when the name or the description would change,
                // so parts with no match stay read-only.
                if (name != part.Name || description != part.Description)
                {
                    part.UpgradeOpen();
                    try
                    {
                        // The name is set before the description, so if setting the name throws,
                        // the description is not touched and the part is not counted.
                        part.Name = name;
                    }
                    catch (System.Exception)
                    {
                        // A name already in use is reported and the part is left as it was.
                        AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(part is Autodesk.Civil.DatabaseServices.Pipe ? ErrorMessages.ErrorRenamePipeDuplicateName : ErrorMessages.ErrorRenameStructureDuplicateName, name));
                        continue;
                    }
                    part.Description = description;
                    count++;
                }
            }
            // The count includes only parts whose new values were both written, so parts whose
            // rename threw are not in it.
            AutoCAD.Active.WriteMessage($"{Environment.NewLine}{count} part(s) changed.");
            return count;
        }



        /// <summary>
        /// Opens the help file. NoUndoMarker keeps the command out of the undo history.
        /// </summary>
        [CommandMethod("MELMEVEX_PnptHelp", CommandFlags.NoUndoMarker)]
        public static void AppCodeHelp()
        {

            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }

            if (RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                Uri helpFileUri = GetHelpFileLocation();
                string helpFileLoc = helpFileUri.LocalPath;
                // The path is checked before opening it, and the error message shows the path that
                // was looked for.
                if (!File.Exists(helpFileLoc))
                {
                    UiUtility.ShowMessageBoxError("Error", "Unable to locate the help file", helpFileLoc);
                    return;
                }

                Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(helpFileLoc, string.Empty);
            }
        }

        /// <summary>
        /// The help file sits two folder levels above the folder of the running assembly. For
        /// example, an assembly in X\A\B gives the path X\Resources\WelvaRen.html. The result is a
        /// file Uri; callers use its LocalPath to get the plain path back.
        /// </summary>
        public static Uri GetHelpFileLocation()
        {
            var location = Assembly.GetExecutingAssembly().Location;
            var directory = Path.GetDirectoryName(location);

            var openDir = Directory.GetParent(directory);
            var commandDir = Directory.GetParent(openDir.FullName);

            var helpFile = Path.Combine(commandDir.FullName, "Resources", "WelvaRen.html");
            return new Uri(helpFile);
        }

        /// <summary>
        /// Loads crossing label styles from an XML file the user picks. The file's contents replace
        /// the whole style collection.
        /// </summary>
        [CommandMethod("MELMEVEX_ImportCrossingLabelStyles")]
        public static void ImportCrossingLabelStylesCommand()
        {
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }

            if (!RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.Title = UIStrings.WindowTitleImportCrossingLabels;
            // The file dialog starts in the folder of the active drawing, and RestoreDirectory
            // puts the process's current folder back after the dialog closes.
            openFileDialog1.InitialDirectory = Path.GetDirectoryName(AutoCAD.Active.Document.Name);
            openFileDialog1.Filter = UIStrings.FileSelectionFilterXMLFiles;
            // FilterIndex is 1-based, so the dialog starts on the second filter pair in
            // FileSelectionFilterXMLFiles.
            openFileDialog1.FilterIndex = 2;
            openFileDialog1.RestoreDirectory = true;
            // When the default export file name exists in the drawing folder, it is preselected.
            if (File.Exists(Path.Combine(openFileDialog1.InitialDirectory, "ExportCrossingLabelStyles.xml")))
            {
                openFileDialog1.FileName = Path.Combine(openFileDialog1.InitialDirectory, "ExportCrossingLabelStyles.xml");
            }
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                using (StreamReader sr = new StreamReader(openFileDialog1.FileName))
                {
                    AutoCAD.Active.WriteMessage($"{Environment.NewLine}Importing Crossing Label Styles.");
                    try
                    {
                        // The count is taken before the collection is replaced, and the message
                        // reports the difference. For example, 5 styles before and 8 in the file
                        // gives "Imported 3 styles". A file with 5 or fewer styles gives the
                        // no-new-styles message, even though its styles still replace the current
                        // ones.
                        int existingStyles = CysaVia.StylesCollections.CrossingLabelStylesCollection.Count;
                        System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(CysaVia.CrossingLabelStylesCollection));
                        CysaVia.StylesCollections.CrossingLabelStylesCollection = x.Deserialize(sr) as CysaVia.CrossingLabelStylesCollection;
                        int newStyles = CysaVia.StylesCollections.CrossingLabelStylesCollection.Count;
                        if (newStyles > existingStyles)
                        {
                            AutoCAD.Active.WriteMessage($"{Environment.NewLine}Imported {newStyles - existingStyles} styles.");
                        }
                        else
                        {
                            AutoCAD.Active.WriteMessage($"{Environment.NewLine}No new styles were imported.");
                        }
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine(e.Message);
                        Console.WriteLine(e.InnerException);
                    }
                }
            }
        }

        /// <summary>
        /// Loads crossing table styles from XML with the same steps as the label style import. Only
        /// the title, the default file name and the target collection differ.
        /// </summary>
        [CommandMethod("MELMEVEX_ImportCrossingTableStyles")]
        public static void ImportCrossingTableStylesCommand()
        {
            if (appDataObject == null)
            {
                appDataObject = new PipeNetworkToolsApp();
            }

            if (!RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData)) return;

            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.Title = UIStrings.WindowTitleImportTableLabels;
            openFileDialog1.InitialDirectory = Path.GetDirectoryName(AutoCAD.Active.Document.Name);
            openFileDialog1.Filter = UIStrings.FileSelectionFilterXMLFiles;
            openFileDialog1.FilterIndex = 2;
            openFileDialog1.RestoreDirectory = true;
            if (File.Exists(Path.Combine(openFileDialog1.InitialDirectory, "ExportTableStyles.xml")))
            {
                openFileDialog1.FileName = Path.Combine(openFileDialog1.InitialDirectory, "ExportTableStyles.xml");
            }
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                using (StreamReader sr = new StreamReader(openFileDialog1.FileName))
                {
                    AutoCAD.Active.WriteMessage($"{Environment.NewLine}Importing Crossing Table Styles.");
                    try
                    {
                        // The counts compare the old and the new collection, so a file with fewer
                        // table styles still replaces the collection but reports that none were
                        // imported.
                        int existingStyles = CysaVia.StylesCollections.CrossingTableStylesCollection.Count;
                        System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(CysaVia.CrossingTableStylesCollection));
                        CysaVia.StylesCollections.CrossingTableStylesCollection = x.Deserialize(sr) as CysaVia.CrossingTableStylesCollection;
                        int newStyles = CysaVia.StylesCollections.CrossingTableStylesCollection.Count;
                        if (newStyles > existingStyles)
                        {
                            AutoCAD.Active.WriteMessage($"{Environment.NewLine}Imported {newStyles - existingStyles} table styles.");
                        }
                        else
                        {
                            AutoCAD.Active.WriteMessage($"{Environment.NewLine}No new table styles were imported.");
                        }
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine(e.Message);
                        Console.WriteLine(e.InnerException);
                    }
                }
            }
        }

        /// <summary>
        /// Erases every crossing label in the drawing after the user confirms. Each label is first
        /// recorded in the drawing's RemovedCrossingLabels, keyed by its ObjectId.
        /// </summary>
        [CommandMethod("MELMEVEX_RemovePipeCrossingLabels")]
        public void RemovePipeCrossingLabelsCommand()
        {
            if (RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                var crossings = CysaVia.CysaVia.CrossingsCollection;

                int cnt = 0;
                // There are three outcomes. With no crossings or no labels, a message is shown and
                // nothing changes. A Yes answer erases all labels. Any other answer reports that
                // the command was cancelled.
                if (crossings.Count > 0)
                {
                    // The labels are counted first so the confirmation can show the number. For
                    // example, crossings with 2, 0 and 3 labels give 5.
                    int totalLabelCount = 0;
                    foreach (PipeCrossing crossing in crossings)
                    {
                        totalLabelCount += crossing.CrossingLabels.Count;
                    }

                    if (totalLabelCount > 0)
                    {
                        var dialogResult = UiUtility.ShowMessageBoxQuestion(appDataObject.appData.AppName,
                            string.Format(RaldaTia.Localization.PromptStrings.PromptRemovingAllCrossingLabelsConfirm, totalLabelCount));
                        if (dialogResult == MelmevexMessageBox.MelmevexMessageBoxResults.Yes)
                        {
                            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                            {
                                foreach (PipeCrossing crossing in crossings)
                                {
                                    // The loop runs from the last label to the first, so removing
                                    // a label from CrossingLabels does not shift the index of
                                    // labels not yet visited.
                                    for (int i = crossing.CrossingLabels.Count; i > 0; i--)
                                    {
                                        var drawing = RaldaTia.Modules.Globals.Drawing as PipeNetworkToolsCore.Objects.Drawing;
                                        var lblCrossing = crossing.CrossingLabels[i - 1];
                                        // The label is stored before Erase, under the ObjectId of
                                        // its CrossingLabel object.
                                        drawing.UserData.RemovedCrossingLabels.Add(((PipeNetworkToolsCore.Objects.Labels.CrossingLabel)lblCrossing).ObjectId, lblCrossing);
                                        lblCrossing.Erase();
                                        crossing.CrossingLabels.Remove(lblCrossing);
                                        cnt++;
                                    }
                                }
                            });

                            if (cnt > 0)
                            {
                                // The singular or plural message is chosen from cnt, so one erased
                                // label gets the singular message.
                                AutoCAD.Active.WriteMessage($"{Environment.NewLine}" + string.Format(cnt == 1 ? RaldaTia.Localization.MessageStrings.MessageCrossingLabelsErasedSingle :
                                    RaldaTia.Localization.MessageStrings.MessageCrossingLabelsErasedMultiple, cnt));
                            }

                            // The collection is assigned back and its cache is invalidated, so
                            // later reads see the labels removed above, and the palette is
                            // refreshed to match.
                            CysaVia.CysaVia.CrossingsCollection = crossings;
                            CysaVia.CysaVia.CrossingsCollection.InvalidateCache();
                            PaletteSetPipeNetworkTools.UpdateCrossingPalette();
                        }
                        else
                        {
                            AutoCAD.Active.WriteMessage($"{Environment.NewLine}" + RaldaTia.Localization.StringResources.CommandCancelled);
                        }
                    }
                    else
                    {
                        AutoCAD.Active.WriteMessage($"{Environment.NewLine}" + RaldaTia.Localization.MessageStrings.MessageCrossingNoLabelsInDrawing);
                    }
                }
                else
                {
                    AutoCAD.Active.WriteMessage($"{Environment.NewLine}" + RaldaTia.Localization.MessageStrings.MessageCrossingNoneDefined);
                }
            }
        }

        /// <summary>
        /// Assigns multileader styles to crossing labels that have none, then places a crossing
        /// table at a picked point and saves the label and table settings. UsePickSet lets the
        /// command run with an existing pickfirst selection.
        /// </summary>
        [CommandMethod("MELMEVEX_CrossingLabelsTable", CommandFlags.UsePickSet)]
        public void CrossingsLabelTableCommand()
        {
            if (RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                // Both settings objects come from the active drawing's settings collection first.
                SettingsCrossingPipeLabel settings = ((PipeNetworkToolsCore.Objects.Drawing)RaldaTia.Modules.Globals.Drawing).SettingsCollection.GetSettingsByType(typeof(SettingsCrossingPipeLabel)) as SettingsCrossingPipeLabel;
                SettingsCrossingPipeTable tsSettings = ((PipeNetworkToolsCore.Objects.Drawing)RaldaTia.Modules.Globals.Drawing).SettingsCollection.GetSettingsByType(typeof(SettingsCrossingPipeTable)) as SettingsCrossingPipeTable;
                SettingsCollection settingsCollection = ((PipeNetworkToolsCore.Objects.Drawing)RaldaTia.Modules.Globals.Drawing).SettingsCollection;

                // If either settings object is missing from the drawing, both are read again from
                // the application settings file. The collection that is saved at the end is then
                // that file collection.
                if (settings == null || tsSettings == null)
                {
                    if (appDataObject == null)
                    {
                        appDataObject = new PipeNetworkToolsApp();
                    }

                    settingsCollection = appDataObject.ReadSettings();
                    settings = (SettingsCrossingPipeLabel)settingsCollection.GetSettingsByType(typeof(SettingsCrossingPipeLabel));
                    tsSettings = (SettingsCrossingPipeTable)settingsCollection.GetSettingsByType(typeof(SettingsCrossingPipeTable));
                }

                // The main application XDATA is upgraded before any label in the drawing is read.
                GenPipeNetworkFunctions.UpgradeXDATAMainApp(appDataObject.appData);


                AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
                {
                    var crossingCollection = CysaVia.CysaVia.CrossingsCollection;
                    // The multileader style dictionary is opened read-only because it is only
                    // searched for style names.
                    var leaderStyles = (DBDictionary)tr.GetObject(AutoCAD.Active.Database.MLeaderStyleDictionaryId, OpenMode.ForRead);
                    foreach (PipeCrossing crossing in crossingCollection)
                    {
                        foreach (PipeNetworkToolsCore.Objects.Labels.CrossingLabel label in crossing.CrossingLabels)
                        {
                            // A label with no multileader style gets the one named by its crossing
                            // label style, which comes from the crossing label settings.
                            if (label.LabelStyleId == ObjectId.Null && label.Style != null && leaderStyles.Contains(label.Style.AcadObjectStyleName))
                            {
                                label.LabelStyleId = leaderStyles.GetAt(label.Style.AcadObjectStyleName);
                            }
                        }
                    }
                });
                // The table lists the labels as the table settings say, in their table style, at
                // the point the user picks; it is kept with the drawing's crossing tables.
                Autodesk.AutoCAD.Geometry.Point3d at = GenSelectionPrompts.PromptPoint(AutoCAD.Active.Document, Environment.NewLine + PromptStrings.PromptPickTableInsertionPoint + ": ");
                // A table is built only when the point's Z is not -11111. Otherwise nothing is
                // created, but the settings are still saved below.
                if (at.Z != -11111)
                {
                    var table = (PipeNetworkToolsCore.Objects.Labels.PipeCrossingTable)CysaVia.CysaVia.CrossingTableCollection.NewCollectible();
                    // The table style is the first one whose name matches SelectedTableStyleName,
                    // or null when none matches.
                    table.TableStyle = CysaVia.StylesCollections.CrossingTableStylesCollection.OfType<LorroRen.Interfaces.Styles.ITableStyle>().FirstOrDefault(s => s.Name == tsSettings.SelectedTableStyleName);
                    // Every label of every crossing is listed, unless ShowNonCrossingLabelsInTable
                    // is off. In that case only labels whose crossing has PipesCross set are
                    // listed.
                    table.CrossingLabels = CysaVia.CysaVia.CrossingsCollection.OfType<IPipeCrossing>().SelectMany(c => c.CrossingLabels).Where(l => tsSettings.ShowNonCrossingLabelsInTable || l.PipeCrossing.PipesCross).ToList();
                    // Only X and Y of the pick are used, and the table is placed at elevation 0.
                    table.InsertionPoint = new PointLocation(at.X, at.Y, 0, false);
                    // The table is named after its handle in hex and added to the collection only
                    // when CreateTable succeeds. For example, handle 0x2A3F gives the name "2A3F".
                    if (table.CreateTable())
                    {
                        table.Name = table.TableHandle.ToString("X");
                        CysaVia.CysaVia.CrossingTableCollection.Add(table);
                    }
                }

                // The two settings go back into their collection and are saved after the
                // transaction that assigns default label styles.
                settingsCollection.ReplaceSettings(new SettingsBase[] { tsSettings, settings });
                GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
            }
        }

        /// <summary>
        /// Shows the tools palette and makes the crossing label part of it visible.
        /// </summary>
        [CommandMethod("MELMEVEX_CrossingLabelsPalette", CommandFlags.NoUndoMarker | CommandFlags.NoActionRecording)]
        public void ShowCrossingLabelsPalette()
        {
            // Undo recording is turned off around the palette calls and turned back on after them,
            // whether or not the license check passes, so opening the palette adds nothing to the
            // drawing's undo history.
            AutoCAD.Active.Database.DisableUndoRecording(true);
            if (RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                PaletteSetPipeNetworkTools.ShowPNTPalette(appDataObject.SlopeCatalogPath);
                PaletteSetPipeNetworkTools.ChangeCrossingLabelPaletteVisibility(true);
            }
            AutoCAD.Active.Database.DisableUndoRecording(false);
        }

        [CommandMethod("MELMEVEX_CrossingLabelsEditor")]
        public void CrossingLabelsEditorCommand()
        {
            // Opens the crossing label editor for every crossing that has at least one label.
            if (RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                var settingsCollection = ((PipeNetworkToolsCore.Objects.Drawing)RaldaTia.Modules.Globals.Drawing).SettingsCollection;
                // The editor gets the global settings and the crossing label settings from the
                // drawing's collection, in that order.
                var settings = new Settings.SettingsBase[]
                {
                    settingsCollection.GetSettingsByType(typeof(Settings.SettingsGlobals)),
                    settingsCollection.GetSettingsByType(typeof(Settings.SettingsCrossingPipeLabel)),
                };

                var crossingList = new List<IPipeCrossing>();
                // Crossings with no labels are left out, so they are never shown or updated by the
                // editor.
                foreach (ICollectible item in CysaVia.CysaVia.CrossingsCollection)
                {
                    var crossing = (IPipeCrossing)item;
                    if (crossing.CrossingLabels.Count > 0)
                    {
                        crossingList.Add(crossing);
                    }
                }

                var view = new Dlg_Container(new UcPipeCrossingLabels(new VmPipeCrossings(crossingList, settings)));

                // Changes are written back only when the dialog returns true.
                bool? dialogResult = view.ShowDialog();
                if (dialogResult == true)
                {
                    foreach (PipeCrossing crossing in crossingList)
                    {
                        // A crossing is written back through Update only when it or at least one
                        // of its labels reports IsModified, so unchanged crossings are not
                        // rewritten.
                        if (crossing.IsModified || crossing.CrossingLabels.Any(x => x.IsModified))
                        {
                            CysaVia.CysaVia.CrossingsCollection.Update(crossing);
                        }
                    }
                }
            }
        }

        [CommandMethod("MELMEVEX_LabelPipeCrossings")]
        public void LabelPipeCrossingsCommand()
        {
            // Asks for the reference surface and alignment, lets the user choose networks and
            // pairing options, then creates labels for the new crossings and saves the settings.
            if (RaldaTia.Modules.Globals.FlexAppProgram.GetLicense(ref appDataObject.appData))
            {
                var settingsCollection = ((PipeNetworkToolsCore.Objects.Drawing)RaldaTia.Modules.Globals.Drawing).SettingsCollection;
                var settings = settingsCollection.GetSettingsByType(typeof(SettingsCrossingPipeLabel)) as SettingsCrossingPipeLabel;

                // The reference surface and alignment of the new labels, the ones chosen last as defaults.
                OptionLabelSurface(AutoCAD.Active.Document, LabelCrossingDrawingSettings.TryGetValue("surface", out ObjectId surfaceId) ? surfaceId : ObjectId.Null, settingsCollection);
                OptionLabelAlignment(AutoCAD.Active.Document, LabelCrossingDrawingSettings.TryGetValue("align", out ObjectId alignId) ? alignId : ObjectId.Null, settingsCollection);

                var vm = new VmSelectNetworkForCrossings(appDataObject.appData, ref settingsCollection);
                // The dialog lists every pipe network name in the drawing for the user to choose
                // from.
                foreach (string networkName in GenPipeNetworkFunctions.GetPipeNetworkNamesInDwg(false))
                {
                    vm.Networks.Add(new ListItem(networkName));
                }

                // Crossings are made only when the dialog returns true. Otherwise no labels are
                // created and the settings are not saved.
                if (SelectNetworkForCrossingsInDialog(vm) == true)
                {
                    int made = LabelPipeCrossings(vm.SelectedNetworks.Select(n => n.Text).ToList(), vm.SelectFromSameNetwork, vm.SelectFromDifferentNetwork, settings);
                    // The singular message is used only when exactly one crossing is made.
                    AutoCAD.Active.WriteMessage(Environment.NewLine + string.Format(made == 1 ? MessageStrings.MessageCrossingsAutoCreatedSingle : MessageStrings.MessageCrossingsAutoCreatedMultiple, made));

                    // The label counter moved on by the new labels is kept for the next run.
                    settingsCollection.ReplaceSettings(settings);
                    GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
                }
            }
        }

        /// <summary>
        /// Shows the network selection view in a modal container and returns its result. Only true
        /// counts as confirmed.
        /// </summary>
        private static bool? SelectNetworkForCrossingsInDialog(VmSelectNetworkForCrossings vm)
        {
            return new Dlg_Container(new ucSelectNetworkForCrossings(vm), vm).ShowDialog();
        }

        /// <summary>
        /// Makes a crossing for every two pipes of the named networks that cross in plan away from
        /// their ends (closer than the end point tolerance is a joint, not a crossing) and have no
        /// crossing yet, pairs of one network and pairs of two networks as the options say; each
        /// gets a label with the settings' style, the next crossing number and the reference surface and
        /// alignment last chosen. Returns how many.
        /// </summary>
        private int LabelPipeCrossings(List<string> networkNames, bool sameNetwork, bool differentNetwork, SettingsCrossingPipeLabel settings)
        {
            int made = 0;
            AutoCAD.UsingTransactionCommit(AutoCAD.Active.Database, tr =>
            {
                // The pipes of all named networks go into one list, so a pair can join two
                // networks. All pipes are opened read-only.
                var pipes = networkNames.SelectMany(n => ((Autodesk.Civil.DatabaseServices.Network)tr.GetObject(GenPipeNetworkFunctions.GetPipeNetworkIdByName(n), OpenMode.ForRead)).GetPipeIds().Cast<ObjectId>())
                    .Select(id => (Autodesk.Civil.DatabaseServices.Pipe)tr.GetObject(id, OpenMode.ForRead)).ToList();
                var crossings = CysaVia.CysaVia.CrossingsCollection;
                // New crossing IDs continue after the largest existing ID, starting from 0 when
                // there is none. For example, existing IDs 3 and 7 make the next two new crossings
                // 8 and 9.
                long lastId = crossings.Select(c => c.ID).DefaultIfEmpty(0).Max();
                // j starts at i + 1, so each unordered pair is tested once. For example, 4 pipes
                // give 6 pairs.
                for (int i = 0; i < pipes.Count; i++)
                {
                    for (int j = i + 1; j < pipes.Count; j++)
                    {
                        long handle1 = pipes[i].Handle.Value, handle2 = pipes[j].Handle.Value;
                        // A pair is skipped when its network relation is not enabled, that is,
                        // same network without sameNetwork or different networks without
                        // differentNetwork. It is also skipped when a crossing already exists for
                        // these two handles in either order.
                        if (!(pipes[i].NetworkId == pipes[j].NetworkId ? sameNetwork : differentNetwork) ||
                            crossings.OfType<PipeCrossing>().Any(c => (c.Pipe1Handle == handle1 && c.Pipe2Handle == handle2) || (c.Pipe1Handle == handle2 && c.Pipe2Handle == handle1)))
                        {
                            continue;
                        }

                        // The crossing's key is the two handles in hex joined by a dash. For
                        // example, handles 0x1A and 0x2F give "1A-2F".
                        var crossing = (PipeCrossing)crossings.NewCollectible(handle1.ToString("X") + "-" + handle2.ToString("X"));
                        crossing.Pipe1Handle = handle1;
                        crossing.Pipe2Handle = handle2;
                        // The crossing location and the pipe end points are compared in plan, so
                        // their Z values are ignored.
                        var at = new Autodesk.AutoCAD.Geometry.Point2d(crossing.Location.X, crossing.Location.Y);
                        // A pair is skipped when PipesCross is false, or when the crossing point
                        // lies within EndPointTolerance of any of the four pipe ends. For example,
                        // with tolerance 0.5, a crossing 0.3 from a pipe end is skipped.
                        if (!crossing.PipesCross || new[] { pipes[i].StartPoint, pipes[i].EndPoint, pipes[j].StartPoint, pipes[j].EndPoint }
                            .Any(p => at.GetDistanceTo(new Autodesk.AutoCAD.Geometry.Point2d(p.X, p.Y)) <= settings.EndPointTolerance))
                        {
                            continue;
                        }

                        // The ID is given only after the checks pass, so skipped pairs do not use
                        // up numbers.
                        crossing.ID = ++lastId;
                        var label = crossing.CreateLabel(settings);
                        // The surface and the alignment are each left null when no id is stored
                        // under their key.
                        label.Surface = LabelCrossingDrawingSettings.TryGetValue("surface", out ObjectId surfaceId) ? new DrawingSurface(surfaceId) : null;
                        label.Alignment = LabelCrossingDrawingSettings.TryGetValue("align", out ObjectId alignId) ? new DrawingAlignment(alignId) : null;
                        // GetCrossingNumber is given the settings, which the command saves
                        // afterwards, so the counter it moves on is kept.
                        label.CrossingNumber = GetCrossingNumber(settings);
                        // The label is updated before its crossing is stored back into the
                        // collection.
                        label.Update();
                        crossings.Update(crossing);
                        made++;
                    }
                }
            });
            return made;
        }
    }
}
