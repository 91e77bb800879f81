/*
 * Builds the Autodesk ribbon panels for a set of pipe network tools, one public static factory
 * method per panel, each returning a new RibbonPanelSource that the caller adds to a ribbon tab.
 * Every method follows the same path: it initialises RibbonImageProvider with the caller's
 * ResourceManagerContext, makes each button through Buttons.CreateRibbonButton from localized
 * Commands strings plus four image lookups, groups some buttons under split buttons, lays them out
 * with row panels, row breaks, separators or a panel break, and returns the panel. Each call
 * builds fresh objects, so nothing is shared between panels apart from whatever
 * RibbonImageProvider keeps after Initialize. The methods do not depend on each other and can be
 * called in any order.
 */
using Autodesk.Windows;
using LanvoNo.Objects;
using LanvoNo.RibbonHelpers;
using System;
using System.Windows.Controls;
using RaldaTia.Localization;

namespace TelteVio.Panels
{
    /// <summary>
    /// Holds no fields or instance members, so every factory is called statically and each call
    /// returns a new panel tree with new button objects.
    /// </summary>
    public class PipeNetworkToolsPanels
    {
        /// <summary>
        /// Returns a panel with one large vertical button that runs the part selection command. The
        /// button sits straight in the panel's Items rather than inside a RibbonRowPanel, so the
        /// ribbon shows it full height with its label under the image.
        /// </summary>
        public static RibbonPanelSource CreateSelectionPanel(ResourceManagerContext context, Uri helpSource)
        {

            // Comes before every Get32 and Get16 lookup in this method, so the image provider is
            // set up with this caller's resources even when this is the first panel built. Each
            // factory below repeats the call for the same reason.
            RibbonImageProvider.Initialize(context);

            // The button takes the label, tooltip text and command string from Commands, then a
            // large and small normal image and a large and small hover image, then the help URI
            // and a flag. Vertical orientation with Large size puts the label beneath a large
            // icon.
            var SetSelection = Buttons.CreateRibbonButton(
                Commands.Btn_PartSelectionHelper_Text, Commands.Btn_PartSelectionHelper_Desc, Commands.Btn_PartSelectionHelper_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_Selections_256x256"),
                RibbonImageProvider.Get16("Cmd_Selections_256x256"),
                RibbonImageProvider.Get32("Cmd_Selections_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_Selections_Hover_256x256"),
                helpSource, true);

            // CREATE PANEL
            RibbonPanelSource panelSelection = new RibbonPanelSource()
            {
                Title = Commands.Panel_Selection
            };

            RibbonPanelBreak buttonBreak = new RibbonPanelBreak();

            // The single button is the only item. The panel's Title is set in the initializer
            // above, and the ribbon shows it under the button.
            panelSelection.Items.Add(SetSelection);

            return panelSelection;
        }

        /// <summary>
        /// Returns a panel with one standard-size quantities button. Its command string is
        /// formatted with productAcronym, so the caller's acronym decides which command name is
        /// sent.
        /// </summary>
        public static RibbonPanelSource CreateQuantitiesPanel(ResourceManagerContext context, string productAcronym, Uri helpSource)
        {
            // Set up the image provider before the four image lookups below.
            RibbonImageProvider.Initialize(context);

            // string.Format puts productAcronym into the {0} placeholder of the resource string.
            // For example, a format of "{0}QTY" with the acronym "AB" gives "ABQTY". A resource
            // string with no placeholder comes back unchanged, a null acronym turns {0} into an
            // empty string, and a stray brace in the resource makes string.Format throw a
            // FormatException.
            var Quantities_Label = Buttons.CreateRibbonButton(
                Commands.Btn_Quantities_Text, Commands.Btn_Quantities_Desc, string.Format(Commands.Btn_Quantities_Command, productAcronym),
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_NetworkQuantitiesLabel_256x256"),
                RibbonImageProvider.Get16("Cmd_NetworkQuantitiesLabel_256x256"),
                RibbonImageProvider.Get32("Cmd_NetworkQuantitiesLabel_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_NetworkQuantitiesLabel_Hover_256x256"),
                helpSource, true);

            // CREATE PANEL
            RibbonPanelSource panelQuantities = new RibbonPanelSource()
            {
                Title = Commands.Panel_Quantities
            };

            // A RibbonRowPanel is used so the horizontal, standard-size button is laid out as a
            // row item with a small icon and its label beside it, instead of as a large button
            // placed straight in the panel.
            RibbonRowPanel rowQuantities = new RibbonRowPanel();

            // The row panel holds only this button, so the panel shows a single row.
            rowQuantities.Items.Add(Quantities_Label);

            // The panel owns the row panel from here on, and the row panel owns the button.
            panelQuantities.Items.Add(rowQuantities);
            return panelQuantities;

        }

        /// <summary>
        /// Returns the part modification panel. It stacks two split buttons and one standard button
        /// in one column of three rows. The two bool arguments go unchanged as the second argument
        /// of the two CreateRibbonSplitButton calls, one flag for each split button. What each flag
        /// does is decided inside Buttons.
        /// </summary>
        public static RibbonPanelSource CreatePartsPanel(ResourceManagerContext context, bool RecallSwapMatchInsert, bool RecallModifyParts, Uri helpSource)
        {
            // Set up the image provider before any Get32 or Get16 call.
            RibbonImageProvider.Initialize(context);

            // The next eight buttons are built as large vertical buttons but are never added to
            // the panel directly. Each one reaches the ribbon only as a child of one of the two
            // split buttons below.
            var Control_Swap_Multiple = Buttons.CreateRibbonButton(
                Commands.Btn_SwapMultParts_Text, Commands.Btn_SwapMultParts_Desc, Commands.Btn_SwapMultParts_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_SwapMultipleParts_256x256"),
                RibbonImageProvider.Get16("Cmd_SwapMultipleParts_256x256"),
                RibbonImageProvider.Get32("Cmd_SwapMultipleParts_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_SwapMultipleParts_Hover_256x256"),
                helpSource, true);


            // This button is the first child of the second split button below.
            var Control_Single_Rename = Buttons.CreateRibbonButton(
                Commands.Btn_RenameParts_Text, Commands.Btn_RenameParts_Desc, Commands.Btn_RenameParts_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_RenameParts_256x256"),
                RibbonImageProvider.Get16("Cmd_RenameParts_256x256"),
                RibbonImageProvider.Get32("Cmd_RenameParts_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_RenameParts_Hover_256x256"),
                helpSource, true);

            // This button goes into the second split button, placed in its list between the rename
            // button and the match-description button.
            var Mod_Single_Description = Buttons.CreateRibbonButton(
                Commands.Btn_ModPartDesc_Text, Commands.Btn_ModPartDesc_Desc, Commands.Btn_ModPartDesc_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ModifyDescriptions_256x256"),
                RibbonImageProvider.Get16("Cmd_ModifyDescriptions_256x256"),
                RibbonImageProvider.Get32("Cmd_ModifyDescriptions_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ModifyDescriptions_Hover_256x256"),
                helpSource, true);



            // This button is a child of the second split button.
            var Mod_Single_Reference = Buttons.CreateRibbonButton(
                Commands.Btn_ModPartRef_Text, Commands.Btn_ModPartRef_Desc, Commands.Btn_ModPartRef_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ModifyPartReferences_256x256"),
                RibbonImageProvider.Get16("Cmd_ModifyPartReferences_256x256"),
                RibbonImageProvider.Get32("Cmd_ModifyPartReferences_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ModifyPartReferences_Hover_256x256"),
                helpSource, true);

            // This button's images are looked up again for the second split button's own icon, so
            // the split shows the same picture as this child.
            var Mod_Single_Styles = Buttons.CreateRibbonButton(
                Commands.Btn_ModPartStyles_Text, Commands.Btn_ModPartStyles_Desc, Commands.Btn_ModPartStyles_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ModifyPartStyles_256x256"),
                RibbonImageProvider.Get16("Cmd_ModifyPartStyles_256x256"),
                RibbonImageProvider.Get32("Cmd_ModifyPartStyles_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ModifyPartStyles_Hover_256x256"),
                helpSource, true);
            

            

            // This button goes into the first split button, between the swap and split-pipe
            // buttons.
            var Mod_Single_Match = Buttons.CreateRibbonButton(
                Commands.Btn_MatchParts_Text, Commands.Btn_MatchParts_Desc, Commands.Btn_MatchParts_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_MatchParts_256x256"),
                RibbonImageProvider.Get16("Cmd_MatchParts_256x256"),
                RibbonImageProvider.Get32("Cmd_MatchParts_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_MatchParts_Hover_256x256"),
                helpSource, true);

            // This button is the last child of the first split button.
            var Mod_Split_Pipe = Buttons.CreateRibbonButton(
                Commands.Btn_SplitPipe_Text, Commands.Btn_SplitPipe_Desc, Commands.Btn_SplitPipe_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_SplitPipe_256x256"),
                RibbonImageProvider.Get16("Cmd_SplitPipe_256x256"),
                RibbonImageProvider.Get32("Cmd_SplitPipe_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_SplitPipe_Hover_256x256"),
                helpSource, true);

            // This button is the last child of the second split button.
            var Mod_Switch_Coords = Buttons.CreateRibbonButton(
                Commands.Btn_SwitchCoord_Text, Commands.Btn_SwitchCoord_Desc, Commands.Btn_SwitchCoord_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_SwitchCoordinates_256x256"),
                RibbonImageProvider.Get16("Cmd_SwitchCoordinates_256x256"),
                RibbonImageProvider.Get32("Cmd_SwitchCoordinates_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_SwitchCoordinates_Hover_256x256"),
                helpSource, true);

            // This is a standard horizontal button, unlike the large ones above. It is the only
            // button in this panel that is not inside a split button, and it goes in the third row
            // of partsRow.
            var HydSett = Buttons.CreateRibbonButton(
                Commands.Btn_ModHyd_Text, Commands.Btn_ModHyd_Desc, Commands.Btn_ModHyd_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_ModifyHydraulic_256x256"),
                RibbonImageProvider.Get16("Cmd_ModifyHydraulic_256x256"),
                RibbonImageProvider.Get32("Cmd_ModifyHydraulic_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ModifyHydraulic_Hover_256x256"),
                helpSource, true);

            // This button is horizontal and standard-size, but the only place it appears is inside
            // the second split button, third in its list.
            var Mod_Single_Match_Desc = Buttons.CreateRibbonButton(
                Commands.Btn_MatchPartDesc_Text, Commands.Btn_MatchPartDesc_Desc, Commands.Btn_MatchPartDesc_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_MatchDescriptions_256x256"),
                RibbonImageProvider.Get16("Cmd_MatchDescriptions_256x256"),
                RibbonImageProvider.Get32("Cmd_MatchDescriptions_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_MatchDescriptions_Hover_256x256"),
                helpSource, true);

            // The first split button reuses the swap-multiple-parts image names for its own icon.
            // The collection fixes its drop-down order: swap, match, split pipe. The second
            // argument is the caller's RecallSwapMatchInsert flag, passed through unchanged.
            var Control_Multi_Swap_Match_Insert = Buttons.CreateRibbonSplitButton(Commands.SplitBtn_SwapMatchInsert_Text, RecallSwapMatchInsert,
                    Orientation.Horizontal, RibbonImageSize.Large,
                    RibbonImageProvider.Get32("Cmd_SwapMultipleParts_256x256"),
                    RibbonImageProvider.Get16("Cmd_SwapMultipleParts_256x256"),
                    RibbonImageProvider.Get32("Cmd_SwapMultipleParts_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_SwapMultipleParts_Hover_256x256"),
                    new System.Collections.ObjectModel.Collection<RibbonItem>()
                    {
                        Control_Swap_Multiple, Mod_Single_Match, Mod_Split_Pipe
                    },
                    helpSource);

            // The second split button takes its label from the panel title string
            // Commands.Panel_ModParts, the same string the panel title uses below. It gets the
            // caller's RecallModifyParts flag and six children, in the order the collection gives.
            var Mod_Multi_Parts = Buttons.CreateRibbonSplitButton(Commands.Panel_ModParts, RecallModifyParts,
                    Orientation.Horizontal, RibbonImageSize.Large,
                    RibbonImageProvider.Get32("Cmd_ModifyPartStyles_256x256"),
                    RibbonImageProvider.Get16("Cmd_ModifyPartStyles_256x256"),
                    RibbonImageProvider.Get32("Cmd_ModifyPartStyles_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_ModifyPartStyles_Hover_256x256"),
                    new System.Collections.ObjectModel.Collection<RibbonItem>()
                    {
                        Control_Single_Rename, Mod_Single_Description, Mod_Single_Match_Desc, Mod_Single_Reference, Mod_Single_Styles, Mod_Switch_Coords
                    },
                    helpSource);

            // CREATE PANEL
            RibbonPanelSource panelParts = new RibbonPanelSource()
            {
                Title = Commands.Panel_ModParts
            };
            // A row panel with two row breaks gives three stacked rows in one column.
            RibbonRowPanel partsRow = new RibbonRowPanel();
            // Two separate break objects are created, one for each boundary, so each break is
            // added as its own item in the row panel.
            RibbonRowBreak partRowBreak0 = new RibbonRowBreak();
            RibbonRowBreak partRowBreak1 = new RibbonRowBreak();

            // Row one holds the swap, match and insert split button.
            partsRow.Items.Add(Control_Multi_Swap_Match_Insert);
            // Anything added after this break starts a new row.
            partsRow.Items.Add(partRowBreak0);
            // Row two holds the part modification split button.
            partsRow.Items.Add(Mod_Multi_Parts);
            partsRow.Items.Add(partRowBreak1);
            // Row three holds the hydraulic settings button. The whole row panel is then added to
            // the panel as its only item.
            partsRow.Items.Add(HydSett);
            panelParts.Items.Add(partsRow);
            return panelParts;
        }

        /// <summary>
        /// Returns a panel with two large vertical buttons, one that creates feature lines from
        /// pipes and one for profile pipes. They are placed straight in the panel, side by side.
        /// </summary>
        public static RibbonPanelSource CreateNewElevationLineworkPanel(ResourceManagerContext context, Uri helpSource)
        {
            // Set up the image provider before the image lookups below.
            RibbonImageProvider.Initialize(context);
            // A large vertical button for the feature line from pipes command.
            var Ele_Create_FL = Buttons.CreateRibbonButton(
                Commands.Btn_FlPipes_Text, Commands.Btn_FlPipes_Desc, Commands.Btn_FlPipes_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_FeatureLineFromPipes_256x256"),
                RibbonImageProvider.Get16("Cmd_FeatureLineFromPipes_256x256"),
                RibbonImageProvider.Get32("Cmd_FeatureLineFromPipes_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_FeatureLineFromPipes_Hover_256x256"),
                helpSource, true);

            // A large vertical button for the profile pipes command.
            var Ele_Create_Polyline = Buttons.CreateRibbonButton(
                Commands.Btn_ProfPipes_Text, Commands.Btn_ProfPipes_Desc, Commands.Btn_ProfPipes_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_CreateProfilePipes_256x256"),
                RibbonImageProvider.Get16("Cmd_CreateProfilePipes_256x256"),
                RibbonImageProvider.Get32("Cmd_CreateProfilePipes_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_CreateProfilePipes_Hover_256x256"),
                helpSource, true);

            // CREATE PANEL
            RibbonPanelSource panelCreateNew = new RibbonPanelSource()
            {
                Title = Commands.Panel_CreateParts
            };

            RibbonPanelBreak buttonBreak = new RibbonPanelBreak();

             // The two buttons are added in this order, so the feature line button shows to the
             // left of the profile button.
             panelCreateNew.Items.Add(Ele_Create_FL);
             panelCreateNew.Items.Add(Ele_Create_Polyline);

            return panelCreateNew;
        }

        /// <summary>
        /// Returns the elevation and slope panel as two split buttons stacked in two rows. The
        /// slope commands and the extended settings command are formatted with productAcronym. The
        /// surface, raise and daylight commands are not formatted. Each Recall flag goes unchanged
        /// as the second argument of one split button.
        /// </summary>
        public static RibbonPanelSource CreatePipeElevPanel(ResourceManagerContext context, string productAcronym, bool RecallSlopeAcrossPipes, bool RecallSlopePipeStructures, Uri helpSource)
        {
            // Set up the image provider before any image lookup.
            RibbonImageProvider.Initialize(context);

            // The command for this and the next five buttons goes through string.Format with
            // productAcronym. A resource string with no {0} placeholder comes back unchanged.
            var Pipe_Slope_Single = Buttons.CreateRibbonButton(
                Commands.Btn_PipeSlopeSing_Text, Commands.Btn_PipeSlopeSing_Desc, string.Format(Commands.Btn_PipeSlopeSing_Command, productAcronym),
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_PipeSlopeSingle_256x256"),
                RibbonImageProvider.Get16("Cmd_PipeSlopeSingle_256x256"),
                RibbonImageProvider.Get32("Cmd_PipeSlopeSingle_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_PipeSlopeSingle_Hover_256x256"),
                helpSource, true);

            // This button's images are also the first split button's own icon.
            var Pipe_Slope_Multiple = Buttons.CreateRibbonButton(
                Commands.Btn_PipeSlopeMult_Text, Commands.Btn_PipeSlopeMult_Desc, string.Format(Commands.Btn_PipeSlopeMult_Command, productAcronym),
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_PipeSlopeMultiple_256x256"),
                RibbonImageProvider.Get16("Cmd_PipeSlopeMultiple_256x256"),
                RibbonImageProvider.Get32("Cmd_PipeSlopeMultiple_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_PipeSlopeMultiple_Hover_256x256"),
                helpSource, true);
            

            // This button and the next three are built Horizontal with Large size. All of them end
            // up only inside the first split button.
            var Pipe_Assign_Drops = Buttons.CreateRibbonButton(
                Commands.Btn_StructAssignDrop_Text, Commands.Btn_StructAssignDrop_Desc, string.Format(Commands.Btn_StructAssignDrop_Command, productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_AssignStrucutreDrops_256x256"),
                RibbonImageProvider.Get16("Cmd_AssignStrucutreDrops_256x256"),
                RibbonImageProvider.Get32("Cmd_AssignStrucutreDrops_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_AssignStrucutreDrops_Hover_256x256"),
                helpSource, true);

            // This button is a child of the first split button, and its command is formatted with
            // productAcronym.
            var Pipe_Assign_Rim_Skips = Buttons.CreateRibbonButton(
                Commands.Btn_StructureAssignSkip_Text, Commands.Btn_StructureAssignSkip_Desc, string.Format(Commands.Btn_StructureAssignSkip_Command, productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_AssignStructureSkips_256x256"),
                RibbonImageProvider.Get16("Cmd_AssignStructureSkips_256x256"),
                RibbonImageProvider.Get32("Cmd_AssignStructureSkips_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_AssignStructureSkips_Hover_256x256"),
                helpSource, true);

            // This button is a child of the first split button, and its command is formatted with
            // productAcronym.
            var Pipe_Assign_Slopes = Buttons.CreateRibbonButton(
                Commands.Btn_AssignPipeSlope_Text, Commands.Btn_AssignPipeSlope_Desc, string.Format(Commands.Btn_AssignPipeSlope_Command, productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_AssignPipeSlopes_256x256"),
                RibbonImageProvider.Get16("Cmd_AssignPipeSlopes_256x256"),
                RibbonImageProvider.Get32("Cmd_AssignPipeSlopes_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_AssignPipeSlopes_Hover_256x256"),
                helpSource, true);

            // This button is the last child of the first split button. Its command also gets
            // productAcronym put into it.
            var Toggle_ExtendedEditBtn = Buttons.CreateRibbonButton(
                Commands.Btn_ExtSettMgr_Text, Commands.Btn_ExtSettMgr_Desc, string.Format(Commands.Btn_ExtSettMgr_Command, productAcronym),
                Orientation.Horizontal, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ExtendedSettingsManager_256x256"),
                RibbonImageProvider.Get16("Cmd_ExtendedSettingsManager_256x256"),
                RibbonImageProvider.Get32("Cmd_ExtendedSettingsManager_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ExtendedSettingsManager_Hover_256x256"),
                helpSource, true);

            // From here the commands are used exactly as stored in Commands, with no
            // string.Format. This button's images are also the second split button's icon.
            var Pipe_Surface_Single = Buttons.CreateRibbonButton(
                Commands.Btn_PipeToSurf_Text, Commands.Btn_PipeToSurf_Desc, Commands.Btn_PipeToSurf_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_AdjustPipesSurface_256x256"),
                RibbonImageProvider.Get16("Cmd_AdjustPipesSurface_256x256"),
                RibbonImageProvider.Get32("Cmd_AdjustPipesSurface_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_AdjustPipesSurface_Hover_256x256"),
                helpSource, true);

            // This button is a child of the second split button, and its command is not formatted.
            var Pipe_Raise_Profile = Buttons.CreateRibbonButton(
                Commands.Btn_PipeRaise_Text, Commands.Btn_PipeRaise_Desc, Commands.Btn_PipeRaise_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_RaiseLowerPipes_256x256"),
                RibbonImageProvider.Get16("Cmd_RaiseLowerPipes_256x256"),
                RibbonImageProvider.Get32("Cmd_RaiseLowerPipes_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_RaiseLowerPipes_Hover_256x256"),
                helpSource, true);

            // This button is the last child of the second split button.
            var Pipe_Daylight = Buttons.CreateRibbonButton(
                Commands.Btn_DaylightPipe_Text, Commands.Btn_DaylightPipe_Desc, Commands.Btn_DaylightPipe_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_DaylightPipe_256x256"),
                RibbonImageProvider.Get16("Cmd_DaylightPipe_256x256"),
                RibbonImageProvider.Get32("Cmd_DaylightPipe_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_DaylightPipe_Hover_256x256"),
                helpSource, true);

            // The first split button groups six slope and assignment buttons, in the listed order,
            // under the pipe-slope-multiple icon. It takes the caller's RecallSlopeAcrossPipes
            // flag.
            var SlopeAcrossPipes = Buttons.CreateRibbonSplitButton(Commands.SplitBtn_SlopeAcrossPipes_Text, RecallSlopeAcrossPipes,
                    Orientation.Horizontal, RibbonImageSize.Large,
                    RibbonImageProvider.Get32("Cmd_PipeSlopeMultiple_256x256"),
                    RibbonImageProvider.Get16("Cmd_PipeSlopeMultiple_256x256"),
                    RibbonImageProvider.Get32("Cmd_PipeSlopeMultiple_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_PipeSlopeMultiple_Hover_256x256"),
                    new System.Collections.ObjectModel.Collection<RibbonItem>()
                    {
                        Pipe_Slope_Single, Pipe_Slope_Multiple, Pipe_Assign_Drops, Pipe_Assign_Rim_Skips, Pipe_Assign_Slopes, Toggle_ExtendedEditBtn
                    },
                    helpSource);

            // The second split button groups the surface, raise and daylight buttons and takes the
            // RecallSlopePipeStructures flag.
            var PipeSurf = Buttons.CreateRibbonSplitButton(Commands.SplitBtn_PipeSurface_Text, RecallSlopePipeStructures,
                    Orientation.Horizontal, RibbonImageSize.Large,
                    RibbonImageProvider.Get32("Cmd_AdjustPipesSurface_256x256"),
                    RibbonImageProvider.Get16("Cmd_AdjustPipesSurface_256x256"),
                    RibbonImageProvider.Get32("Cmd_AdjustPipesSurface_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_AdjustPipesSurface_Hover_256x256"),
                    new System.Collections.ObjectModel.Collection<RibbonItem>()
                    {
                        Pipe_Surface_Single, Pipe_Raise_Profile, Pipe_Daylight
                    },
                    helpSource);

            // CREATE PANEL
            RibbonPanelSource panelPipeElevs = new RibbonPanelSource()
            {
                Title = Commands.Panel_ElevSlope
            };
            // One row panel with one row break gives two stacked rows, one split button in each.
            RibbonRowPanel elevRow = new RibbonRowPanel();

            // A new RibbonRowBreak is created inline, so no break object is shared with other
            // panels.
            elevRow.Items.Add(SlopeAcrossPipes);
            elevRow.Items.Add(new Autodesk.Windows.RibbonRowBreak());
            elevRow.Items.Add(PipeSurf);

            // The row panel is the panel's only direct item.
            panelPipeElevs.Items.Add(elevRow);
            return panelPipeElevs;

        }

        /// <summary>
        /// Returns the structures panel as three stacked rows: the rim elevation button, a split
        /// button holding the two pipe depth and elevation buttons, and the sump depth button.
        /// RecallSlopeStructureSumps goes unchanged to the split button.
        /// </summary>
        public static RibbonPanelSource CreateStructurePanel(ResourceManagerContext context, bool RecallSlopeStructureSumps, Uri helpSource)
        {
            // Set up the image provider before any image lookup.
            RibbonImageProvider.Initialize(context);

            // This standard button goes in the third row of the panel. Its images are also used as
            // the split button's icon below.
            var Structure_Set_Depths = Buttons.CreateRibbonButton(
                Commands.Btn_SetSumpDepth_Text, Commands.Btn_SetSumpDepth_Desc, Commands.Btn_SetSumpDepth_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_SetSumpDepths_256x256"),
                RibbonImageProvider.Get16("Cmd_SetSumpDepths_256x256"),
                RibbonImageProvider.Get32("Cmd_SetSumpDepths_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_SetSumpDepths_Hover_256x256"),
                helpSource, true);

            // This standard button goes in the first row.
            var Set_RimElevs = Buttons.CreateRibbonButton(
                Commands.Btn_SetRimElev_Text, Commands.Btn_SetRimElev_Desc, Commands.Btn_SetRimElev_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_SetRimElev_256x256"),
                RibbonImageProvider.Get16("Cmd_SetRimElev_256x256"),
                RibbonImageProvider.Get32("Cmd_SetRimElev_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_SetRimElev_Hover_256x256"),
                helpSource, true);

            // This button is the first child of the split button.
            var Pipe_Depth_Rim = Buttons.CreateRibbonButton(
                Commands.Btn_DepthRim_Text, Commands.Btn_DepthRim_Desc, Commands.Btn_DepthRim_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_PipeDepthFromRim_256x256"),
                RibbonImageProvider.Get16("Cmd_PipeDepthFromRim_256x256"),
                RibbonImageProvider.Get32("Cmd_PipeDepthFromRim_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_PipeDepthFromRim_Hover_256x256"),
                helpSource, true);

            // This button is the second and last child of the split button.
            var Pipe_Adjust = Buttons.CreateRibbonButton(
                Commands.Btn_AdjustPipeElev_Text, Commands.Btn_AdjustPipeElev_Desc, Commands.Btn_AdjustPipeElev_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_AdjustPipeElevations_256x256"),
                RibbonImageProvider.Get16("Cmd_AdjustPipeElevations_256x256"),
                RibbonImageProvider.Get32("Cmd_AdjustPipeElevations_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_AdjustPipeElevations_Hover_256x256"),
                helpSource, true);

            // PANEL
            RibbonPanelSource new_Structure = new RibbonPanelSource()
            {
                Title = Commands.Panel_Structures
            };

            // The split button uses the set-sump-depths images for its own icon, though that
            // button sits in its own row outside the split. Its two children are listed in the
            // order the drop-down shows them.
            var StructSett = Buttons.CreateRibbonSplitButton(Commands.SplitBtn_StructPipes_Text, RecallSlopeStructureSumps,
                    Orientation.Horizontal, RibbonImageSize.Large,
                    RibbonImageProvider.Get32("Cmd_SetSumpDepths_256x256"),
                    RibbonImageProvider.Get16("Cmd_SetSumpDepths_256x256"),
                    RibbonImageProvider.Get32("Cmd_SetSumpDepths_Hover_256x256"),
                    RibbonImageProvider.Get16("Cmd_SetSumpDepths_Hover_256x256"),
                    new System.Collections.ObjectModel.Collection<RibbonItem>()
                    {
                        Pipe_Depth_Rim,
                        Pipe_Adjust
                    },
                    helpSource);

            // Two row breaks in this row panel make three rows.
            RibbonRowPanel structRow = new RibbonRowPanel();

            // Each RibbonRowBreak is created inline, and the item before a break ends that row.
            structRow.Items.Add(Set_RimElevs);
            structRow.Items.Add(new Autodesk.Windows.RibbonRowBreak());
            structRow.Items.Add(StructSett);
            structRow.Items.Add(new Autodesk.Windows.RibbonRowBreak());
            // The sump depth button fills the third row. The row panel is then the panel's only
            // item.
            structRow.Items.Add(Structure_Set_Depths);

            new_Structure.Items.Add(structRow);

            return new_Structure;


        }

        /// <summary>
        /// Returns the services panel. It has a large service manager button on the left and a row
        /// panel of three rows beside it. The third row holds two buttons, because no break comes
        /// between the update and remove buttons.
        /// </summary>
        public static RibbonPanelSource CreateServicesPanel(ResourceManagerContext context, Uri helpSource)
        {
            // Set up the image provider before any image lookup.
            RibbonImageProvider.Initialize(context);

            // This standard button fills row one of the row panel.
            var Service_Settings = Buttons.CreateRibbonButton(
                Commands.Btn_ServSet_Text, Commands.Btn_ServSet_Desc, Commands.Btn_ServSet_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_SetServiceConnections_256x256"),
                RibbonImageProvider.Get16("Cmd_SetServiceConnections_256x256"),
                RibbonImageProvider.Get32("Cmd_SetServiceConnections_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_SetServiceConnections_Hover_256x256"),
                helpSource, true);

            // This standard button fills row two of the row panel.
            var Service_Table = Buttons.CreateRibbonButton(
                Commands.Btn_ServTbl_Text, Commands.Btn_ServTbl_Desc, Commands.Btn_ServTbl_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_CreateServiceTable_256x256"),
                RibbonImageProvider.Get16("Cmd_CreateServiceTable_256x256"),
                RibbonImageProvider.Get32("Cmd_CreateServiceTable_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_CreateServiceTable_Hover_256x256"),
                helpSource, true);

            // This standard button starts row three of the row panel.
            var Service_Update = Buttons.CreateRibbonButton(
                Commands.Btn_UpdateService_Text, Commands.Btn_UpdateService_Desc, Commands.Btn_UpdateService_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_UpdateServiceConnections_256x256"),
                RibbonImageProvider.Get16("Cmd_UpdateServiceConnections_256x256"),
                RibbonImageProvider.Get32("Cmd_UpdateServiceConnections_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_UpdateServiceConnections_Hover_256x256"),
                helpSource, true);

            // This is the only button in this panel built with false as the last argument to
            // CreateRibbonButton. The others pass true. What the flag does is decided inside
            // Buttons.
            var Service_Remove = Buttons.CreateRibbonButton(
                Commands.Btn_RemoveX_Text, Commands.Btn_RemoveX_Desc, Commands.Btn_RemoveX_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_RemoveServiceLink_256x256"),
                RibbonImageProvider.Get16("Cmd_RemoveServiceLink_256x256"),
                RibbonImageProvider.Get32("Cmd_RemoveServiceLink_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_RemoveServiceLink_Hover_256x256"),
                helpSource, false);
            
            // PANEL
            RibbonPanelSource new_Services = new RibbonPanelSource()
            {
                Title = Commands.Panel_Services
            };

            // This large vertical button is built after the panel object, and the order of
            // Items.Add below still puts it first.
            var Service_Mgr = Buttons.CreateRibbonButton(
                Commands.Btn_ServMgr_Text, Commands.Btn_ServMgr_Desc, Commands.Btn_ServMgr_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_ServiceConnectionManager_256x256"),
                RibbonImageProvider.Get16("Cmd_ServiceConnectionManager_256x256"),
                RibbonImageProvider.Get32("Cmd_ServiceConnectionManager_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_ServiceConnectionManager_Hover_256x256"),
                helpSource, true);

            

            // Rows: settings, then table, then update and remove together.
            RibbonRowPanel serviceRow = new RibbonRowPanel();

            serviceRow.Items.Add(Service_Settings);
            serviceRow.Items.Add(new Autodesk.Windows.RibbonRowBreak());
            serviceRow.Items.Add(Service_Table);
            serviceRow.Items.Add(new Autodesk.Windows.RibbonRowBreak());
            serviceRow.Items.Add(Service_Update);
            // No break comes before this button, so it shares the third row with the update
            // button.
            serviceRow.Items.Add(Service_Remove);

            // The manager button is added before the row panel, so it shows at the left as a
            // full-height button.
            new_Services.Items.Add(Service_Mgr);
            new_Services.Items.Add(serviceRow);

            return new_Services;
        }

        /// <summary>
        /// Returns the beta services panel. It has three standard service connection buttons
        /// stacked in three rows of one row panel, and no large button and no split button.
        /// </summary>
        public static RibbonPanelSource CreateServicesPanelBeta(ResourceManagerContext context, Uri helpSource)
        {
            // Set up the image provider before any image lookup.
            RibbonImageProvider.Initialize(context);

            // This button uses the same set-service-connections images as the settings button in
            // CreateServicesPanel, but it has its own text and command.
            var Service_Connection_Settings = Buttons.CreateRibbonButton(
                Commands.Btn_ServConn_Text, Commands.Btn_ServConn_Desc, Commands.Btn_ServConn_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_SetServiceConnections_256x256"),
                RibbonImageProvider.Get16("Cmd_SetServiceConnections_256x256"),
                RibbonImageProvider.Get32("Cmd_SetServiceConnections_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_SetServiceConnections_Hover_256x256"),
                helpSource, true);


            // This manager button uses the create-service-table images.
            var Service_Connection_Mgr = Buttons.CreateRibbonButton(
                Commands.Btn_ServConnMgr_Text, Commands.Btn_ServConnMgr_Desc, Commands.Btn_ServConnMgr_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_CreateServiceTable_256x256"),
                RibbonImageProvider.Get16("Cmd_CreateServiceTable_256x256"),
                RibbonImageProvider.Get32("Cmd_CreateServiceTable_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_CreateServiceTable_Hover_256x256"),
                helpSource, true);

            // This button uses the same update images as CreateServicesPanel.
            var Service_Connection_Update = Buttons.CreateRibbonButton(
                Commands.Btn_ServConnUpdate_Text, Commands.Btn_ServConnUpdate_Desc, Commands.Btn_ServConnUpdate_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_UpdateServiceConnections_256x256"),
                RibbonImageProvider.Get16("Cmd_UpdateServiceConnections_256x256"),
                RibbonImageProvider.Get32("Cmd_UpdateServiceConnections_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_UpdateServiceConnections_Hover_256x256"),
                helpSource, true);

            // PANEL
            RibbonPanelSource new_Services_Beta = new RibbonPanelSource()
            {
                Title = Commands.Panel_ServicesBeta
            };

            // Two named breaks split this row panel into three rows, one button in each.
            RibbonRowPanel serviceRowBeta = new RibbonRowPanel();
            RibbonRowBreak serviceOptBreak = new RibbonRowBreak();
            RibbonRowBreak serviceDevBreak = new RibbonRowBreak();

            // Order: connection settings, break, manager, break, update.
            serviceRowBeta.Items.Add(Service_Connection_Settings);
            serviceRowBeta.Items.Add(serviceOptBreak);
            serviceRowBeta.Items.Add(Service_Connection_Mgr);
            serviceRowBeta.Items.Add(serviceDevBreak);
            serviceRowBeta.Items.Add(Service_Connection_Update);

            // The row panel is this panel's only item.
            new_Services_Beta.Items.Add(serviceRowBeta);
            return new_Services_Beta;
        }   


        /// <summary>
        /// Returns the labeling panel. The visible part has a large crossing manager button, a
        /// six-button crossing row panel, and two more large buttons set apart by separators. A
        /// RibbonPanelBreak then moves the import and export settings row into the panel's
        /// slide-out area. The two Recall flags are in the signature, but no code in this method
        /// reads them.
        /// </summary>
        public static RibbonPanelSource CreateLabelingPanel(ResourceManagerContext context, bool RecallLabelCrossings, bool RecallTableCrossings, Uri helpSource)
        {
            // Set up the image provider before any image lookup.
            RibbonImageProvider.Initialize(context);

            // This large vertical button is added first to the panel's Items, so it is the
            // leftmost item.
            var Create_Crossing_Manager = Buttons.CreateRibbonButton(
                Commands.Btn_XingManager_Text, Commands.Btn_XingManager_Desc, Commands.Btn_XingManager_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_PipeCrossingLabelManager_256x256"),
                RibbonImageProvider.Get16("Cmd_PipeCrossingLabelManager_256x256"),
                RibbonImageProvider.Get32("Cmd_PipeCrossingLabelManager_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_PipeCrossingLabelManager_Hover_256x256"),
                helpSource, true);

            // This button goes in row one of xingLabelRow, next to the table button.
            var Create_Label_Xings = Buttons.CreateRibbonButton(
                Commands.Btn_LblXing_Text, Commands.Btn_LblXing_Desc, Commands.Btn_LblXing_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_PipeCrossingLabel_256x256"),
                RibbonImageProvider.Get16("Cmd_PipeCrossingLabel_256x256"),
                RibbonImageProvider.Get32("Cmd_PipeCrossingLabel_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_PipeCrossingLabel_Hover_256x256"),
                helpSource, true);

            // This button and the next three pass null instead of helpSource as the help argument.
            // All other buttons in this method get the caller's URI.
            var Create_Update_Xings = Buttons.CreateRibbonButton(
                Commands.Btn_UpdateXingLblTbl_Text, Commands.Btn_UpdateXingLblTbl_Desc, Commands.Btn_UpdateXingLblTbl_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_PipeCrossingUpdate_256x256"),
                RibbonImageProvider.Get16("Cmd_PipeCrossingUpdate_256x256"),
                RibbonImageProvider.Get32("Cmd_PipeCrossingUpdate_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_PipeCrossingUpdate_Hover_256x256"),
                null, true);

            // This button goes in row three of xingLabelRow.
            var Create_Renumber_Xings = Buttons.CreateRibbonButton(
                Commands.Btn_RenumberXing_Text, Commands.Btn_RenumberXing_Desc, Commands.Btn_RenumberXing_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_RenumberPipeCrossingLabel_256x256"),
                RibbonImageProvider.Get16("Cmd_RenumberPipeCrossingLabel_256x256"),
                RibbonImageProvider.Get32("Cmd_RenumberPipeCrossingLabel_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_RenumberPipeCrossingLabel_Hover_256x256"),
                null, true);

            // This button goes in row two, next to the update button.
            var Create_Break_Xings = Buttons.CreateRibbonButton(
                Commands.Btn_RemXing_Text, Commands.Btn_RemXing_Desc, Commands.Btn_RemXing_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_RemovePipeCrossings_256x256"),
                RibbonImageProvider.Get16("Cmd_RemovePipeCrossings_256x256"),
                RibbonImageProvider.Get32("Cmd_RemovePipeCrossings_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_RemovePipeCrossings_Hover_256x256"),
                null, true);

            // This button reuses the Btn_RemoveX command strings that the services panel also
            // uses. Here it has the remove-pipe-crossings images and goes in row three.
            var Remove_Break_Xings = Buttons.CreateRibbonButton(
                Commands.Btn_RemoveX_Text, Commands.Btn_RemoveX_Desc, Commands.Btn_RemoveX_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_RemovePipeCrossings_256x256"),
                RibbonImageProvider.Get16("Cmd_RemovePipeCrossings_256x256"),
                RibbonImageProvider.Get32("Cmd_RemovePipeCrossings_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_RemovePipeCrossings_Hover_256x256"),
                null, true);

            // This button shares row one with the label crossings button.
            var Create_Xing_Table = Buttons.CreateRibbonButton(
                Commands.Btn_XingTbl_Text, Commands.Btn_XingTbl_Desc, Commands.Btn_XingTbl_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_PipeCrossingTable_256x256"),
                RibbonImageProvider.Get16("Cmd_PipeCrossingTable_256x256"),
                RibbonImageProvider.Get32("Cmd_PipeCrossingTable_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_PipeCrossingTable_Hover_256x256"),
                helpSource, true);

            // The four settings buttons pass the same image name for the normal and hover slots,
            // so their icons do not change on hover. These four are the only buttons in this file
            // that use the Icon_ image names.
            var Xing_Settings_Export = Buttons.CreateRibbonButton(
                Commands.Btn_XingSettTblExp_Text, Commands.Btn_XingSettTblExp_Desc, Commands.Btn_XingSettTblExp_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Icon_SettingsExport_256x256"),
                RibbonImageProvider.Get16("Icon_SettingsExport_256x256"),
                RibbonImageProvider.Get32("Icon_SettingsExport_256x256"),
                RibbonImageProvider.Get16("Icon_SettingsExport_256x256"),
                helpSource, true);

            // This import button goes in row two of the settings row.
            var Xing_Settings_Import = Buttons.CreateRibbonButton(
                Commands.Btn_XingSettTblImp_Text, Commands.Btn_XingSettTblImp_Desc, Commands.Btn_XingSettTblImp_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Icon_SettingsImport_256x256"),
                RibbonImageProvider.Get16("Icon_SettingsImport_256x256"),
                RibbonImageProvider.Get32("Icon_SettingsImport_256x256"),
                RibbonImageProvider.Get16("Icon_SettingsImport_256x256"),
                helpSource, true);

            // This export button goes in row one of the settings row.
            var Xing_Settings_Export_Label = Buttons.CreateRibbonButton(
                Commands.Btn_XingSettLblExp_Text, Commands.Btn_XingSettLblExp_Desc, Commands.Btn_XingSettLblExp_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Icon_SettingsExport_256x256"),
                RibbonImageProvider.Get16("Icon_SettingsExport_256x256"),
                RibbonImageProvider.Get32("Icon_SettingsExport_256x256"),
                RibbonImageProvider.Get16("Icon_SettingsExport_256x256"),
                helpSource, true);

            // This import button goes in row one of the settings row, next to the export one.
            var Xing_Settings_Import_Label = Buttons.CreateRibbonButton(
                Commands.Btn_XingSettLblImp_Text, Commands.Btn_XingSettLblImp_Desc, Commands.Btn_XingSettLblImp_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Icon_SettingsImport_256x256"),
                RibbonImageProvider.Get16("Icon_SettingsImport_256x256"),
                RibbonImageProvider.Get32("Icon_SettingsImport_256x256"),
                RibbonImageProvider.Get16("Icon_SettingsImport_256x256"),
                helpSource, true);

            // A large vertical button for labelling pipe elevations. The separators below set it
            // apart from its neighbours.
            var Create_Label_Elev = Buttons.CreateRibbonButton(
                Commands.Btn_LblElev_Text, Commands.Btn_LblElev_Desc, Commands.Btn_LblElev_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_LabelPipeElev_256x256"),
                RibbonImageProvider.Get16("Cmd_LabelPipeElev_256x256"),
                RibbonImageProvider.Get32("Cmd_LabelPipeElev_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_LabelPipeElev_Hover_256x256"),
                helpSource, true);

            // A large vertical button for labelling profile view parts. It is the last item before
            // the panel break.
            var Create_Label_Profile = Buttons.CreateRibbonButton(
                Commands.Btn_LblProfParts_Text, Commands.Btn_LblProfParts_Desc, Commands.Btn_LblProfParts_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_LabelProfileViewParts_256x256"),
                RibbonImageProvider.Get16("Cmd_LabelProfileViewParts_256x256"),
                RibbonImageProvider.Get32("Cmd_LabelProfileViewParts_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_LabelProfileViewParts_Hover_256x256"),
                helpSource, true);
                

            //////////
            /// INTERSECTION LABEL PANEL!!
            //////////


            RibbonRowPanel xingLabelRow = new RibbonRowPanel();

            // Two buttons with no break between them share row one.
            xingLabelRow.Items.Add(Create_Label_Xings);
            xingLabelRow.Items.Add(Create_Xing_Table);

            // Each row break ends a row of two buttons, so xingLabelRow is three rows of two.
            xingLabelRow.Items.Add(new Autodesk.Windows.RibbonRowBreak());

            // Row two holds the update button and the remove crossings button.
            xingLabelRow.Items.Add(Create_Update_Xings);
            xingLabelRow.Items.Add(Create_Break_Xings);

            xingLabelRow.Items.Add(new Autodesk.Windows.RibbonRowBreak());

            // Row three holds the renumber button and the second remove button.
            xingLabelRow.Items.Add(Create_Renumber_Xings);
            xingLabelRow.Items.Add(Remove_Break_Xings);

            // The settings row panel is laid out the same way: two rows of two buttons.
            RibbonRowPanel xingSettingsRow = new RibbonRowPanel();

            // Row one holds the label settings export and import buttons.
            xingSettingsRow.Items.Add(Xing_Settings_Export_Label);
            xingSettingsRow.Items.Add(Xing_Settings_Import_Label);

            xingSettingsRow.Items.Add(new Autodesk.Windows.RibbonRowBreak());

            // Row two holds the table settings export and import buttons.
            xingSettingsRow.Items.Add(Xing_Settings_Export);
            xingSettingsRow.Items.Add(Xing_Settings_Import);

            // CREATE PANEL
            RibbonPanelSource new_Labeling = new RibbonPanelSource()
            {
                Title = Commands.Panel_Labeling
            };

            // Items are added in order from left to right: the manager button, then the crossing
            // row panel.
            new_Labeling.Items.Add(Create_Crossing_Manager);
            new_Labeling.Items.Add(xingLabelRow);

            // A new RibbonSeparator is created for each gap, putting a dividing line between the
            // row panel and the elevation button, and between the two large label buttons.
            new_Labeling.Items.Add(new Autodesk.Windows.RibbonSeparator());
            new_Labeling.Items.Add(Create_Label_Elev);
            new_Labeling.Items.Add(new Autodesk.Windows.RibbonSeparator());
            new_Labeling.Items.Add(Create_Label_Profile);

            // With the Autodesk ribbon, items added after a RibbonPanelBreak go into the panel's
            // slide-out part, so the settings row shows only when the panel is expanded.
            new_Labeling.Items.Add(new Autodesk.Windows.RibbonPanelBreak());

            // The settings row is the only item after the break.
            new_Labeling.Items.Add(xingSettingsRow);            

            return new_Labeling;
        }

        /// <summary>
        /// Returns a panel holding only one large vertical button, for drawing profile view parts.
        /// </summary>
        public static RibbonPanelSource CreateProfileViewPanel(ResourceManagerContext context, Uri helpSource)
        {
            // Set up the image provider before the image lookups.
            RibbonImageProvider.Initialize(context);

            // This large vertical button is the panel's only item.
            var Create_DrawParts = Buttons.CreateRibbonButton(
                Commands.Btn_DrawParts_Text, Commands.Btn_DrawParts_Desc, Commands.Btn_DrawParts_Command,
                Orientation.Vertical, RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_DrawProfileViewParts_256x256"),
                RibbonImageProvider.Get16("Cmd_DrawProfileViewParts_256x256"),
                RibbonImageProvider.Get32("Cmd_DrawProfileViewParts_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_DrawProfileViewParts_Hover_256x256"),
                helpSource, true);

            
            // CREATE PANEL
            RibbonPanelSource new_Profile_View = new RibbonPanelSource()
            {
                Title = Commands.Panel_ProfileViews
            };

            // The button is placed straight in the panel's Items, with no row panel.
            new_Profile_View.Items.Add(Create_DrawParts);

            return new_Profile_View;
        }

        /// <summary>
        /// Returns the networks panel: merge and split network buttons stacked in two rows of one
        /// row panel.
        /// </summary>
        public static RibbonPanelSource CreateNetworkPanel(ResourceManagerContext context, Uri helpSource)
        {
            // Set up the image provider before the image lookups.
            RibbonImageProvider.Initialize(context);

            // This standard horizontal button fills row one.
            var Create_Merge_Network = Buttons.CreateRibbonButton(
                Commands.Btn_NetworkMerge_Text, Commands.Btn_NetworkMerge_Desc, Commands.Btn_NetworkMerge_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_MergeNetworks_256x256"),
                RibbonImageProvider.Get16("Cmd_MergeNetworks_256x256"),
                RibbonImageProvider.Get32("Cmd_MergeNetworks_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_MergeNetworks_Hover_256x256"),
                helpSource, true);

            // This standard horizontal button fills row two.
            var Create_Split_Network = Buttons.CreateRibbonButton(
                Commands.Btn_NetworkSplit_Text, Commands.Btn_NetworkSplit_Desc, Commands.Btn_NetworkSplit_Command,
                Orientation.Horizontal, RibbonItemSize.Standard,
                RibbonImageProvider.Get32("Cmd_SplitMultipleNetwork_256x256"),
                RibbonImageProvider.Get16("Cmd_SplitMultipleNetwork_256x256"),
                RibbonImageProvider.Get32("Cmd_SplitMultipleNetwork_Hover_256x256"),
                RibbonImageProvider.Get16("Cmd_SplitMultipleNetwork_Hover_256x256"),
                helpSource, true);

            // CREATE PANEL
            RibbonPanelSource panelNetwork = new RibbonPanelSource()
            {
                Title = Commands.Panel_Networks
            };

            // One row break in this row panel makes two rows.
            RibbonRowPanel rowNetwork = new RibbonRowPanel();

            // The merge button goes before the break, so it shows above the split button.
            rowNetwork.Items.Add(Create_Merge_Network);
            rowNetwork.Items.Add(new Autodesk.Windows.RibbonRowBreak());
            rowNetwork.Items.Add(Create_Split_Network);

            // The row panel is the panel's only item. The caller receives the whole tree through
            // the returned panel.
            panelNetwork.Items.Add(rowNetwork);

            return panelNetwork;
        }
    }

    
}
