/*
 * Builds the ribbon panels for a pipe-network tool tab on the Autodesk ribbon. Each static method
 * returns one new RibbonPanelSource built from localized strings and named images. Every method
 * follows the same path: it initializes the shared static RibbonImageProvider with the given
 * context, then creates buttons through Buttons.CreateRibbonButton. It may group some of them into
 * split buttons with Buttons.CreateRibbonSplitButton, stacks them in RibbonRowPanel rows separated
 * by RibbonRowBreak, and adds the result to a titled panel. Some methods insert a product acronym
 * into command strings, and some forward boolean flags unchanged to the split-button factory. Each
 * method sets the image context before reading images, so the methods can be called in any order;
 * the caller places each returned panel on a tab.
 */
using Autodesk.Windows;
using LanvoNo.RibbonHelpers;
using System;
using System.Windows.Controls;
using PipeNetworkResourcesLoc = RaldaTia.Localization.Commands;

namespace TelteVio.Panels
{
	/// <summary>
	/// A stateless factory: every method builds and returns a fresh panel, so calling one twice
	/// yields two independent panels with their own button instances. The only shared state it
	/// touches is the static RibbonImageProvider. Each method re-initializes that provider before
	/// any Get32 or Get16 lookup, so a panel built after another always reads images through its
	/// own context argument.
	/// </summary>
	public class PipeNetworkToolsPanels
	{
		//  ▪▪▪▪▪  [ SELECTION PANEL ]  ▪▪▪▪▪  //

		public static RibbonPanelSource CreateSelectionPanel(LanvoNo.Objects.ResourceManagerContext context, Uri helpSource)
		{
			// Context
			RibbonImageProvider.Initialize(context);

			// Create Ribbon Buttons
			var btn_PartSelectionHelper = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_PartSelectionHelper_Text,
				PipeNetworkResourcesLoc.Btn_PartSelectionHelper_Desc,
				PipeNetworkResourcesLoc.Btn_PartSelectionHelper_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_Selections_256x256"),
				RibbonImageProvider.Get16("Cmd_Selections_256x256"),
				RibbonImageProvider.Get32("Cmd_Selections_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_Selections_Hover_256x256"),
				helpSource);

			// Selection Panel
			RibbonPanelSource panel = new()
			{
				Title = PipeNetworkResourcesLoc.Panel_Selection
			};

			// Column Break
			RibbonPanelBreak columnBreak = new();

			// Panel Items
			panel.Items.Add(btn_PartSelectionHelper);

			// Return Selection Panel
			return panel;
		}

		//  ▪▪▪▪▪  [ QUANTITIES PANEL ]  ▪▪▪▪▪  //

		public static RibbonPanelSource CreateQuantitiesPanel(LanvoNo.Objects.ResourceManagerContext context, string productAcronym, Uri helpSource)
		{
			// Context
			RibbonImageProvider.Initialize(context);

			// Create Ribbon Buttons
			var btn_QtyCalc = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_Quantities_Text,
				PipeNetworkResourcesLoc.Btn_Quantities_Desc,
				string.Format(PipeNetworkResourcesLoc.Btn_Quantities_Command, productAcronym), // Command-specific variables passed (productAcronym)
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_NetworkQuantitiesLabel_256x256"),
				RibbonImageProvider.Get16("Cmd_NetworkQuantitiesLabel_256x256"),
				RibbonImageProvider.Get32("Cmd_NetworkQuantitiesLabel_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_NetworkQuantitiesLabel_Hover_256x256"),
				helpSource);

			// This is the second button of the Quantities panel, and like the first it builds its
			// command with string.Format. The resource template must contain a {0} placeholder to
			// receive the acronym. For example, a template "{0}BARRELS" with productAcronym "AB"
			// would yield "ABBARRELS". A null acronym is formatted as an empty string, while
			// malformed braces in the template make string.Format throw a FormatException while
			// the panel is being built.
			var btn_StructQtyBarrel = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_StructureBarrels_Text,
				PipeNetworkResourcesLoc.Btn_StructureBarrels_Desc,
				string.Format(PipeNetworkResourcesLoc.Btn_StructureBarrels_Command, productAcronym), // Command-specific variables passed (productAcronym)
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_StructureBarrelQuantities_256x256"),
				RibbonImageProvider.Get16("Cmd_StructureBarrelQuantities_256x256"),
				RibbonImageProvider.Get32("Cmd_StructureBarrelQuantities_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_StructureBarrelQuantities_Hover_256x256"),
				helpSource);

			// Quantities Panel
			RibbonPanelSource panel = new()
			{
				Title = PipeNetworkResourcesLoc.Panel_Quantities
			};

			// Create Quantities Panel Row
			RibbonRowPanel quantitiesRow = new();
			// A RibbonRowPanel lays its items out left to right. Each RibbonRowBreak starts a new
			// row, so this add puts the quantity button alone on the first row.
			quantitiesRow.Items.Add(btn_QtyCalc);
			// Without this break, both Standard-size buttons would sit side by side on one row
			// instead of being stacked.
			quantitiesRow.Items.Add(new RibbonRowBreak());
			// Ends up alone on the second row, giving a two-high stack of small buttons inside the
			// single row panel added below.
			quantitiesRow.Items.Add(btn_StructQtyBarrel);

			// Panel Items
			panel.Items.Add(quantitiesRow);

			// Return Quantities Panel
			return panel;
		}

		//  ▪▪▪▪▪  [ PIPE NETWORK PARTS PANEL ]  ▪▪▪▪▪  //

		public static RibbonPanelSource CreatePartsPanel(LanvoNo.Objects.ResourceManagerContext context, bool RecallSwapMatchInsert, bool RecallModifyParts, Uri helpSource)
		{
			// Context
			RibbonImageProvider.Initialize(context);

			// Create Ribbon Buttons
			var btn_SwapMultParts = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_SwapMultParts_Text,
				PipeNetworkResourcesLoc.Btn_SwapMultParts_Desc,
				PipeNetworkResourcesLoc.Btn_SwapMultParts_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_SwapMultipleParts_256x256"),
				RibbonImageProvider.Get16("Cmd_SwapMultipleParts_256x256"),
				RibbonImageProvider.Get32("Cmd_SwapMultipleParts_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_SwapMultipleParts_Hover_256x256"),
				helpSource);

			// The parts-panel buttons from here down are mostly not added to the panel directly.
			// They become members of the two split buttons created further on, so their Large size
			// and Vertical orientation describe how each appears inside a split's drop-down list,
			// not on the panel face.
			var btn_RenameParts = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_RenameParts_Text,
				PipeNetworkResourcesLoc.Btn_RenameParts_Desc,
				PipeNetworkResourcesLoc.Btn_RenameParts_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_RenameParts_256x256"),
				RibbonImageProvider.Get16("Cmd_RenameParts_256x256"),
				RibbonImageProvider.Get32("Cmd_RenameParts_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_RenameParts_Hover_256x256"),
				helpSource);

			// This is the second entry in the ModifyParts split. The position in the list passed
			// to CreateRibbonSplitButton, not the order of creation, decides where it appears in
			// the drop-down.
			var btn_ModDesc = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_ModPartDesc_Text,
				PipeNetworkResourcesLoc.Btn_ModPartDesc_Desc,
				PipeNetworkResourcesLoc.Btn_ModPartDesc_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_ModifyDescriptions_256x256"),
				RibbonImageProvider.Get16("Cmd_ModifyDescriptions_256x256"),
				RibbonImageProvider.Get32("Cmd_ModifyDescriptions_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_ModifyDescriptions_Hover_256x256"),
				helpSource);

			// This is the fourth member of the ModifyParts split. btn_MatchPartDesc is created
			// later in code but listed before this button.
			var btn_ModRef = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_ModPartRef_Text,
				PipeNetworkResourcesLoc.Btn_ModPartRef_Desc,
				PipeNetworkResourcesLoc.Btn_ModPartRef_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_ModifyPartReferences_256x256"),
				RibbonImageProvider.Get16("Cmd_ModifyPartReferences_256x256"),
				RibbonImageProvider.Get32("Cmd_ModifyPartReferences_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_ModifyPartReferences_Hover_256x256"),
				helpSource);

			// This button's image names are reused as the face images of the ModifyParts split.
			// Renaming these resources therefore means changing both calls.
			var btn_ModStyles = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_ModPartStyles_Text,
				PipeNetworkResourcesLoc.Btn_ModPartStyles_Desc,
				PipeNetworkResourcesLoc.Btn_ModPartStyles_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_ModifyPartStyles_256x256"),
				RibbonImageProvider.Get16("Cmd_ModifyPartStyles_256x256"),
				RibbonImageProvider.Get32("Cmd_ModifyPartStyles_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_ModifyPartStyles_Hover_256x256"),
				helpSource);

			// This is the second member of the SwapMatchInsert split, between btn_SwapMultParts
			// and btn_SplitPipe.
			var btn_MatchParts = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_MatchParts_Text,
				PipeNetworkResourcesLoc.Btn_MatchParts_Desc,
				PipeNetworkResourcesLoc.Btn_MatchParts_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_MatchParts_256x256"),
				RibbonImageProvider.Get16("Cmd_MatchParts_256x256"),
				RibbonImageProvider.Get32("Cmd_MatchParts_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_MatchParts_Hover_256x256"),
				helpSource);

			// This is the last of the three members of the SwapMatchInsert split.
			var btn_SplitPipe = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_SplitPipe_Text,
				PipeNetworkResourcesLoc.Btn_SplitPipe_Desc,
				PipeNetworkResourcesLoc.Btn_SplitPipe_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_SplitPipe_256x256"),
				RibbonImageProvider.Get16("Cmd_SplitPipe_256x256"),
				RibbonImageProvider.Get32("Cmd_SplitPipe_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_SplitPipe_Hover_256x256"),
				helpSource);

			// This is the sixth and last member of the ModifyParts split.
			var btn_SwitchCoord = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_SwitchCoord_Text,
				PipeNetworkResourcesLoc.Btn_SwitchCoord_Desc,
				PipeNetworkResourcesLoc.Btn_SwitchCoord_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_SwitchCoordinates_256x256"),
				RibbonImageProvider.Get16("Cmd_SwitchCoordinates_256x256"),
				RibbonImageProvider.Get32("Cmd_SwitchCoordinates_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_SwitchCoordinates_Hover_256x256"),
				helpSource);

			// Unlike the other parts buttons, this one is not placed in a split. It is added
			// straight to the row panel, which is why it uses Horizontal orientation and Standard
			// size to match the stacked split buttons above it.
			var btn_ModHyd = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_ModHyd_Text,
				PipeNetworkResourcesLoc.Btn_ModHyd_Desc,
				PipeNetworkResourcesLoc.Btn_ModHyd_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_ModifyHydraulic_256x256"),
				RibbonImageProvider.Get16("Cmd_ModifyHydraulic_256x256"),
				RibbonImageProvider.Get32("Cmd_ModifyHydraulic_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_ModifyHydraulic_Hover_256x256"),
				helpSource);

			// This is listed third in the ModifyParts split, right after btn_ModDesc, even though
			// it is created after all the other single buttons.
			var btn_MatchPartDesc = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_MatchPartDesc_Text,
				PipeNetworkResourcesLoc.Btn_MatchPartDesc_Desc,
				PipeNetworkResourcesLoc.Btn_MatchPartDesc_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_MatchDescriptions_256x256"),
				RibbonImageProvider.Get16("Cmd_MatchDescriptions_256x256"),
				RibbonImageProvider.Get32("Cmd_MatchDescriptions_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_MatchDescriptions_Hover_256x256"),
				helpSource);

			// Create Ribbon Buttons Split
			var btn_SwapMatchInsert_Split = Buttons.CreateRibbonSplitButton(
				PipeNetworkResourcesLoc.SplitBtn_SwapMatchInsert_Text,
				RecallSwapMatchInsert,
				Orientation.Horizontal,
				RibbonImageSize.Large,
				RibbonImageProvider.Get32("Cmd_SwapMultipleParts_256x256"),
				RibbonImageProvider.Get16("Cmd_SwapMultipleParts_256x256"),
				RibbonImageProvider.Get32("Cmd_SwapMultipleParts_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_SwapMultipleParts_Hover_256x256"),
				new()
				{
					btn_SwapMultParts,
					btn_MatchParts,
					btn_SplitPipe,
				},
				helpSource);

			// The split's text is the same Panel_ModParts resource used as this panel's title, so
			// editing that string changes both. RecallModifyParts is passed through as is;
			// whatever it controls is handled inside CreateRibbonSplitButton.
			var btn_ModifyParts = Buttons.CreateRibbonSplitButton(
				PipeNetworkResourcesLoc.Panel_ModParts,
				RecallModifyParts,
				Orientation.Horizontal,
				RibbonImageSize.Large,
				RibbonImageProvider.Get32("Cmd_ModifyPartStyles_256x256"),
				RibbonImageProvider.Get16("Cmd_ModifyPartStyles_256x256"),
				RibbonImageProvider.Get32("Cmd_ModifyPartStyles_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_ModifyPartStyles_Hover_256x256"),
				new()
				{
					btn_RenameParts,
					btn_ModDesc,
					btn_MatchPartDesc,
					btn_ModRef,
					btn_ModStyles,
					btn_SwitchCoord,
				},
				helpSource);

			// Modify Pipe Network Parts Panel
			RibbonPanelSource panel = new()
			{
				Title = PipeNetworkResourcesLoc.Panel_ModParts
			};

			// Create Panel Row
			RibbonRowPanel splitRibbonRow = new();
			// This builds three stacked rows in one row panel: the swap/match split, then the
			// modify split, then the hydraulics button.
			splitRibbonRow.Items.Add(btn_SwapMatchInsert_Split);
			// This row break sends the ModifyParts split to a second row instead of beside the
			// first split.
			splitRibbonRow.Items.Add(new RibbonRowBreak());
			// This places the ModifyParts split on the second row.
			splitRibbonRow.Items.Add(btn_ModifyParts);
			// A second break is needed so the hydraulics button gets a third row of its own.
			splitRibbonRow.Items.Add(new RibbonRowBreak());
			// The hydraulics button is added last, so it sits at the bottom of the three-high
			// stack.
			splitRibbonRow.Items.Add(btn_ModHyd);

			// Panel Items
			panel.Items.Add(splitRibbonRow);

			// Create Panel
			return panel;
		}

		//  █████  [ CREATE PARTS PANEL ]  █████  //

		public static RibbonPanelSource CreateNewElevationLineworkPanel(LanvoNo.Objects.ResourceManagerContext context, Uri helpSource)
		{
			// Context
			RibbonImageProvider.Initialize(context);

			// Create Ribbon Buttons
			var btn_NewFlPipes = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_FlPipes_Text,
				PipeNetworkResourcesLoc.Btn_FlPipes_Desc,
				PipeNetworkResourcesLoc.Btn_FlPipes_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_FeatureLineFromPipes_256x256"),
				RibbonImageProvider.Get16("Cmd_FeatureLineFromPipes_256x256"),
				RibbonImageProvider.Get32("Cmd_FeatureLineFromPipes_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_FeatureLineFromPipes_Hover_256x256"),
				helpSource);

			// This is the second large vertical button of the create-parts panel. Its command
			// string is used directly, with no acronym formatting.
			var btn_NewProfPipes = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_ProfPipes_Text,
				PipeNetworkResourcesLoc.Btn_ProfPipes_Desc,
				PipeNetworkResourcesLoc.Btn_ProfPipes_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_CreateProfilePipes_256x256"),
				RibbonImageProvider.Get16("Cmd_CreateProfilePipes_256x256"),
				RibbonImageProvider.Get32("Cmd_CreateProfilePipes_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_CreateProfilePipes_Hover_256x256"),
				helpSource);

			// Create Parts Panel
			RibbonPanelSource panel = new()
			{
				Title = PipeNetworkResourcesLoc.Panel_CreateParts
			};

			// Column Break
			RibbonPanelBreak columnBreak = new();

			// Panel Items
			panel.Items.Add(btn_NewFlPipes);
			// Both buttons go straight into the panel without a row panel. Being Large and
			// Vertical, they appear as two full-height buttons side by side, in the order added.
			panel.Items.Add(btn_NewProfPipes);

			// Return Create Parts Panel
			return panel;
		}

		//  ▪▪▪▪▪  [ ELEVATIONS & SLOPES PANEL ]  ▪▪▪▪▪  //

		public static RibbonPanelSource CreatePipeElevPanel(LanvoNo.Objects.ResourceManagerContext context, string productAcronym, bool RecallSlopeAcrossPipes, bool RecallSlopePipeStructures, Uri helpSource)
		{
			// Context
			RibbonImageProvider.Initialize(context);

			// Create Ribbon Buttons
			// Slope Across Pipes Split
			var btn_PipeSlopeSing = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_PipeSlopeSing_Text,
				PipeNetworkResourcesLoc.Btn_PipeSlopeSing_Desc,
				string.Format(PipeNetworkResourcesLoc.Btn_PipeSlopeSing_Command, productAcronym), // Command-specific variables passed (productAcronym)
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_PipeSlopeSingle_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeSlopeSingle_256x256"),
				RibbonImageProvider.Get32("Cmd_PipeSlopeSingle_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeSlopeSingle_Hover_256x256"),
				helpSource);

			// This is the multi-pipe counterpart of btn_PipeSlopeSing. Its image names are also
			// used for the face of the SlopeAcrossPipes split.
			var btn_PipeSlopeMult = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_PipeSlopeMult_Text,
				PipeNetworkResourcesLoc.Btn_PipeSlopeMult_Desc,
				string.Format(PipeNetworkResourcesLoc.Btn_PipeSlopeMult_Command, productAcronym), // Command-specific variables passed (productAcronym)
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_PipeSlopeMultiple_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeSlopeMultiple_256x256"),
				RibbonImageProvider.Get32("Cmd_PipeSlopeMultiple_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeSlopeMultiple_Hover_256x256"),
				helpSource);

			// This is the first of four structure and slope buttons that share the
			// acronym-formatted command pattern. Each relies on its resource template holding a
			// {0} placeholder.
			var btn_StructAssignDrop = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_StructAssignDrop_Text,
				PipeNetworkResourcesLoc.Btn_StructAssignDrop_Desc,
				string.Format(PipeNetworkResourcesLoc.Btn_StructAssignDrop_Command, productAcronym), // Command-specific variables passed (productAcronym)
				Orientation.Horizontal,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_AssignStrucutreDrops_256x256"),
				RibbonImageProvider.Get16("Cmd_AssignStrucutreDrops_256x256"),
				RibbonImageProvider.Get32("Cmd_AssignStrucutreDrops_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_AssignStrucutreDrops_Hover_256x256"),
				helpSource);

			// This is the fourth entry of the SlopeAcrossPipes split, following
			// btn_StructAssignDrop.
			var btn_StructureAssignSkip = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_StructureAssignSkip_Text,
				PipeNetworkResourcesLoc.Btn_StructureAssignSkip_Desc,
				string.Format(PipeNetworkResourcesLoc.Btn_StructureAssignSkip_Command, productAcronym), // Command-specific variables passed (productAcronym)
				Orientation.Horizontal,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_AssignStructureSkips_256x256"),
				RibbonImageProvider.Get16("Cmd_AssignStructureSkips_256x256"),
				RibbonImageProvider.Get32("Cmd_AssignStructureSkips_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_AssignStructureSkips_Hover_256x256"),
				helpSource);

			// This is the fifth entry of the SlopeAcrossPipes split. Its command is built from the
			// same productAcronym as the others in this method.
			var btn_AssignPipeSlope = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_AssignPipeSlope_Text,
				PipeNetworkResourcesLoc.Btn_AssignPipeSlope_Desc,
				string.Format(PipeNetworkResourcesLoc.Btn_AssignPipeSlope_Command, productAcronym), // Command-specific variables passed (productAcronym)
				Orientation.Horizontal,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_AssignPipeSlopes_256x256"),
				RibbonImageProvider.Get16("Cmd_AssignPipeSlopes_256x256"),
				RibbonImageProvider.Get32("Cmd_AssignPipeSlopes_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_AssignPipeSlopes_Hover_256x256"),
				helpSource);

			// This is the settings-manager button, and it is the last of the six SlopeAcrossPipes
			// split members. Its command is formatted with the acronym like the slope buttons.
			var btn_ExtendedSettMgr = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_ExtSettMgr_Text,
				PipeNetworkResourcesLoc.Btn_ExtSettMgr_Desc,
				string.Format(PipeNetworkResourcesLoc.Btn_ExtSettMgr_Command, productAcronym), // Command-specific variables passed (productAcronym)
				Orientation.Horizontal,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_ExtendedSettingsManager_256x256"),
				RibbonImageProvider.Get16("Cmd_ExtendedSettingsManager_256x256"),
				RibbonImageProvider.Get32("Cmd_ExtendedSettingsManager_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_ExtendedSettingsManager_Hover_256x256"),
				helpSource);

			// Adjust Pipes to Surface Split
			var btn_PipeToSurf = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_PipeToSurf_Text,
				PipeNetworkResourcesLoc.Btn_PipeToSurf_Desc,
				PipeNetworkResourcesLoc.Btn_PipeToSurf_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_AdjustPipesSurface_256x256"),
				RibbonImageProvider.Get16("Cmd_AdjustPipesSurface_256x256"),
				RibbonImageProvider.Get32("Cmd_AdjustPipesSurface_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_AdjustPipesSurface_Hover_256x256"),
				helpSource);

			// This is the second member of the pipe-to-surface split. Unlike the slope group, its
			// command string is taken as is, without string.Format.
			var btn_PipeRaise = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_PipeRaise_Text,
				PipeNetworkResourcesLoc.Btn_PipeRaise_Desc,
				PipeNetworkResourcesLoc.Btn_PipeRaise_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_RaiseLowerPipes_256x256"),
				RibbonImageProvider.Get16("Cmd_RaiseLowerPipes_256x256"),
				RibbonImageProvider.Get32("Cmd_RaiseLowerPipes_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_RaiseLowerPipes_Hover_256x256"),
				helpSource);

			// This is the third and last member of the pipe-to-surface split.
			var btn_PipeDaylight = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_DaylightPipe_Text,
				PipeNetworkResourcesLoc.Btn_DaylightPipe_Desc,
				PipeNetworkResourcesLoc.Btn_DaylightPipe_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_DaylightPipe_256x256"),
				RibbonImageProvider.Get16("Cmd_DaylightPipe_256x256"),
				RibbonImageProvider.Get32("Cmd_DaylightPipe_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_DaylightPipe_Hover_256x256"),
				helpSource);


			// Create Ribbon Buttons Split
			var btn_SlopeAcrossPipes_Split = Buttons.CreateRibbonSplitButton(
				PipeNetworkResourcesLoc.SplitBtn_SlopeAcrossPipes_Text,
				RecallSlopeAcrossPipes,
				Orientation.Horizontal,
				RibbonImageSize.Large,
				RibbonImageProvider.Get32("Cmd_PipeSlopeMultiple_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeSlopeMultiple_256x256"),
				RibbonImageProvider.Get32("Cmd_PipeSlopeMultiple_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeSlopeMultiple_Hover_256x256"),
				new()
				{
					btn_PipeSlopeSing,
					btn_PipeSlopeMult,
					btn_StructAssignDrop,
					btn_StructureAssignSkip,
					btn_AssignPipeSlope,
					btn_ExtendedSettMgr,
				},
				helpSource);

			// The flag passed here is RecallSlopePipeStructures, the method's second boolean. It
			// is forwarded unchanged, just as RecallSlopeAcrossPipes is forwarded for the first
			// split. The face reuses the AdjustPipesSurface images of btn_PipeToSurf, the split's
			// first member.
			var btn_PipeToSurf_Split = Buttons.CreateRibbonSplitButton(
				PipeNetworkResourcesLoc.SplitBtn_PipeSurface_Text,
				RecallSlopePipeStructures,
				Orientation.Horizontal,
				RibbonImageSize.Large,
				RibbonImageProvider.Get32("Cmd_AdjustPipesSurface_256x256"),
				RibbonImageProvider.Get16("Cmd_AdjustPipesSurface_256x256"),
				RibbonImageProvider.Get32("Cmd_AdjustPipesSurface_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_AdjustPipesSurface_Hover_256x256"),
				new()
				{
					btn_PipeToSurf,
					btn_PipeRaise,
					btn_PipeDaylight,
				},
				helpSource);

			// Elevations and Slopes Panel
			RibbonPanelSource panel = new()
			{
				Title = PipeNetworkResourcesLoc.Panel_ElevSlope
			};

			// Row Panel
			RibbonRowPanel splitRibbonRow = new();
			// This panel holds a single row panel with two stacked rows, each one a split button.
			splitRibbonRow.Items.Add(btn_SlopeAcrossPipes_Split);
			// This break moves the surface split below the slope split instead of beside it.
			splitRibbonRow.Items.Add(new RibbonRowBreak());
			// The surface split fills the second and last row; nothing else is added to this
			// panel.
			splitRibbonRow.Items.Add(btn_PipeToSurf_Split);

			// Panel Items
			panel.Items.Add(splitRibbonRow);

			// Return Elevations and Slopes Panel
			return panel;
		}

		//  ▪▪▪▪▪  [ PIPE NETWORK STRUCTURES PANEL ]  ▪▪▪▪▪  //

		public static RibbonPanelSource CreateStructurePanel(LanvoNo.Objects.ResourceManagerContext context, bool RecallSlopeStructureSumps, Uri helpSource)
		{
			// Context
			RibbonImageProvider.Initialize(context);

			// Create Ribbon Buttons
			var btn_SumpDepth = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_SetSumpDepth_Text,
				PipeNetworkResourcesLoc.Btn_SetSumpDepth_Desc,
				 PipeNetworkResourcesLoc.Btn_SetSumpDepth_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_SetSumpDepths_256x256"),
				RibbonImageProvider.Get16("Cmd_SetSumpDepths_256x256"),
				RibbonImageProvider.Get32("Cmd_SetSumpDepths_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_SetSumpDepths_Hover_256x256"),
				helpSource);

			// This button is added directly to the first row of the structures row panel, above
			// the split.
			var btn_SetRimElev = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_SetRimElev_Text,
				PipeNetworkResourcesLoc.Btn_SetRimElev_Desc,
				PipeNetworkResourcesLoc.Btn_SetRimElev_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_SetRimElev_256x256"),
				RibbonImageProvider.Get16("Cmd_SetRimElev_256x256"),
				RibbonImageProvider.Get32("Cmd_SetRimElev_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_SetRimElev_Hover_256x256"),
				helpSource);

			// This is the first member of the StrucPipes split. Its images are not used for the
			// split face, which borrows btn_SumpDepth's SetSumpDepths images instead.
			var btn_DepthRim = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_DepthRim_Text,
				PipeNetworkResourcesLoc.Btn_DepthRim_Desc,
				PipeNetworkResourcesLoc.Btn_DepthRim_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_PipeDepthFromRim_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeDepthFromRim_256x256"),
				RibbonImageProvider.Get32("Cmd_PipeDepthFromRim_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeDepthFromRim_Hover_256x256"),
				helpSource);

			// This is the second of the three buttons grouped in the StrucPipes split.
			var btn_AdjustPipeElev = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_AdjustPipeElev_Text,
				PipeNetworkResourcesLoc.Btn_AdjustPipeElev_Desc,
				PipeNetworkResourcesLoc.Btn_AdjustPipeElev_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_AdjustPipeElevations_256x256"),
				RibbonImageProvider.Get16("Cmd_AdjustPipeElevations_256x256"),
				RibbonImageProvider.Get32("Cmd_AdjustPipeElevations_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_AdjustPipeElevations_Hover_256x256"),
				helpSource);

			// This is the third and last member of the StrucPipes split.
			var btn_StructureDetail = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_StructureDetail_Text,
				PipeNetworkResourcesLoc.Btn_StructureDetail_Desc,
				 PipeNetworkResourcesLoc.Btn_StructureDetail_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_StructureDetail_256x256"),
				RibbonImageProvider.Get16("Cmd_StructureDetail_256x256"),
				RibbonImageProvider.Get32("Cmd_StructureDetail_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_StructureDetail_Hover_256x256"),
				helpSource);

			// This is the only button in this panel that uses the generic Settings images. It is
			// placed after the panel break, so it lives in the slide-out area rather than on the
			// visible face.
			var btn_StrucDetailSettings = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_StrucDetailSettings_Text,
				PipeNetworkResourcesLoc.Btn_StrucDetailSettings_Desc,
				PipeNetworkResourcesLoc.Btn_StrucDetailSettings_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_Settings_256x256"),
				RibbonImageProvider.Get16("Cmd_Settings_256x256"),
				RibbonImageProvider.Get32("Cmd_Settings_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_Settings_Hover_256x256"),
				helpSource);


			// Create Ribbon Buttons
			var btn_StrucPipes_Split = Buttons.CreateRibbonSplitButton(
				PipeNetworkResourcesLoc.SplitBtn_StructPipes_Text,
				RecallSlopeStructureSumps,
				Orientation.Horizontal,
				RibbonImageSize.Large,
				RibbonImageProvider.Get32("Cmd_SetSumpDepths_256x256"),
				RibbonImageProvider.Get16("Cmd_SetSumpDepths_256x256"),
				RibbonImageProvider.Get32("Cmd_SetSumpDepths_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_SetSumpDepths_Hover_256x256"),
				new()
				{
					btn_DepthRim,
					btn_AdjustPipeElev,
					btn_StructureDetail,
				},
				helpSource);

			// Structures Panel
			RibbonPanelSource panel = new()
			{
				Title = PipeNetworkResourcesLoc.Panel_Structures
			};

			// Create Panel Row
			RibbonRowPanel splitRibbonRow = new();
			// The row panel is filled top to bottom: rim elevation, then the StrucPipes split,
			// then sump depth, giving three stacked rows.
			splitRibbonRow.Items.Add(btn_SetRimElev);
			// This break puts the split on the second row.
			splitRibbonRow.Items.Add(new RibbonRowBreak());
			// The split's face images match btn_SumpDepth, which sits directly below it on the
			// next row.
			splitRibbonRow.Items.Add(btn_StrucPipes_Split);
			// Without this break, btn_SumpDepth would share the second row with the split.
			splitRibbonRow.Items.Add(new RibbonRowBreak());
			// btn_SumpDepth takes the third row. It is added as a standalone button, not as a
			// member of the split.
			splitRibbonRow.Items.Add(btn_SumpDepth);

			// Panel Items
			panel.Items.Add(splitRibbonRow);
			// In the Autodesk ribbon, items added after a RibbonPanelBreak go to the panel's
			// slide-out section, which is shown only when the user expands the panel. The items
			// before it form the always-visible face.
			panel.Items.Add(new RibbonPanelBreak());
			// Because it comes after the break, the detail-settings button appears only in the
			// expanded panel.
			panel.Items.Add(btn_StrucDetailSettings);

			// Return Network Structures Panel
			return panel;
		}

		//  ▪▪▪▪▪  [ SERVICES PANEL ]  ▪▪▪▪▪  //

		public static RibbonPanelSource CreateServicesPanel(LanvoNo.Objects.ResourceManagerContext context, Uri helpSource)
		{
			// Context
			RibbonImageProvider.Initialize(context);

			// Create Ribbon Buttons
			var btn_ServSet = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_ServSet_Text,
				PipeNetworkResourcesLoc.Btn_ServSet_Desc,
				PipeNetworkResourcesLoc.Btn_ServSet_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_SetServiceConnections_256x256"),
				RibbonImageProvider.Get16("Cmd_SetServiceConnections_256x256"),
				RibbonImageProvider.Get32("Cmd_SetServiceConnections_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_SetServiceConnections_Hover_256x256"),
				helpSource);

			// This is the second stacked button in the services row panel, on the row between
			// btn_ServSet and the update/remove pair.
			var btn_ServTbl = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_ServTbl_Text,
				PipeNetworkResourcesLoc.Btn_ServTbl_Desc,
				PipeNetworkResourcesLoc.Btn_ServTbl_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_CreateServiceTable_256x256"),
				RibbonImageProvider.Get16("Cmd_CreateServiceTable_256x256"),
				RibbonImageProvider.Get32("Cmd_CreateServiceTable_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_CreateServiceTable_Hover_256x256"),
				helpSource);

			// This shares the third row with btn_RemX, because no RibbonRowBreak separates them
			// below.
			var btn_UpdateService = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_UpdateService_Text,
				PipeNetworkResourcesLoc.Btn_UpdateService_Desc,
				PipeNetworkResourcesLoc.Btn_UpdateService_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_UpdateServiceConnections_256x256"),
				RibbonImageProvider.Get16("Cmd_UpdateServiceConnections_256x256"),
				RibbonImageProvider.Get32("Cmd_UpdateServiceConnections_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_UpdateServiceConnections_Hover_256x256"),
				helpSource);

			// The same Btn_RemoveX resources are used again in the labeling panel. Both buttons
			// therefore issue the same command string, though with different images.
			var btn_RemX = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_RemoveX_Text,
				PipeNetworkResourcesLoc.Btn_RemoveX_Desc,
				PipeNetworkResourcesLoc.Btn_RemoveX_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_RemoveServiceLink_256x256"),
				RibbonImageProvider.Get16("Cmd_RemoveServiceLink_256x256"),
				RibbonImageProvider.Get32("Cmd_RemoveServiceLink_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_RemoveServiceLink_Hover_256x256"),
				helpSource);

			// This is the only Large, Vertical button here. It is added to the panel before the
			// row panel, so it stands full height to the left of the stacked buttons.
			var btn_ServMgr = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_ServMgr_Text,
				PipeNetworkResourcesLoc.Btn_ServMgr_Desc,
				PipeNetworkResourcesLoc.Btn_ServMgr_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_ServiceConnectionManager_256x256"),
				RibbonImageProvider.Get16("Cmd_ServiceConnectionManager_256x256"),
				RibbonImageProvider.Get32("Cmd_ServiceConnectionManager_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_ServiceConnectionManager_Hover_256x256"),
				helpSource);

			// Create Services Panel
			RibbonPanelSource panel = new()
			{
				Title = PipeNetworkResourcesLoc.Panel_Services
			};

			// Create Panel Row
			RibbonRowPanel newLinesRow = new();
			// The row panel gets three rows: set connections, service table, and then update plus
			// remove side by side.
			newLinesRow.Items.Add(btn_ServSet);
			// This break puts the service-table button on its own second row.
			newLinesRow.Items.Add(new RibbonRowBreak());
			// btn_ServTbl fills the second row alone.
			newLinesRow.Items.Add(btn_ServTbl);
			// This break starts the third row for the update and remove buttons.
			newLinesRow.Items.Add(new RibbonRowBreak());
			// The update button is the first item of the third row.
			newLinesRow.Items.Add(btn_UpdateService);
			// No break is added before this button, so it sits beside btn_UpdateService on the
			// third row.
			newLinesRow.Items.Add(btn_RemX);

			// Panel Items
			panel.Items.Add(btn_ServMgr);
			// Panel items render left to right in insertion order, so the manager button stays
			// left of this stacked row panel.
			panel.Items.Add(newLinesRow);

			// Return Services Panel
			return panel;
		}

		/// <summary>
		/// Builds a reduced services panel with its own title. It reuses the Services panel's image
		/// names but takes its text and commands from the ServConn resource keys, and it has three
		/// stacked buttons with no remove button and no large manager button. Apart from that it
		/// follows the same steps as CreateServicesPanel, including initializing the image provider
		/// first.
		/// </summary>
		public static RibbonPanelSource CreateServicesPanelBeta(LanvoNo.Objects.ResourceManagerContext context, Uri helpSource)
		{
			// Context
			RibbonImageProvider.Initialize(context);

			// Create Ribbon Buttons
			var btn_ServSet = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_ServConn_Text,
				PipeNetworkResourcesLoc.Btn_ServConn_Desc,
				PipeNetworkResourcesLoc.Btn_ServConn_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_SetServiceConnections_256x256"),
				RibbonImageProvider.Get16("Cmd_SetServiceConnections_256x256"),
				RibbonImageProvider.Get32("Cmd_SetServiceConnections_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_SetServiceConnections_Hover_256x256"),
				helpSource);

			// The variable is named btn_ServTbl, but it carries the ServConnMgr strings and
			// command. Only its images come from the service-table set.
			var btn_ServTbl = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_ServConnMgr_Text,
				PipeNetworkResourcesLoc.Btn_ServConnMgr_Desc,
				PipeNetworkResourcesLoc.Btn_ServConnMgr_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_CreateServiceTable_256x256"),
				RibbonImageProvider.Get16("Cmd_CreateServiceTable_256x256"),
				RibbonImageProvider.Get32("Cmd_CreateServiceTable_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_CreateServiceTable_Hover_256x256"),
				helpSource);

			// This uses the ServConnUpdate resources with the UpdateServiceConnections images, and
			// it becomes the bottom row.
			var btn_UpdateService = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_ServConnUpdate_Text,
				PipeNetworkResourcesLoc.Btn_ServConnUpdate_Desc,
				PipeNetworkResourcesLoc.Btn_ServConnUpdate_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_UpdateServiceConnections_256x256"),
				RibbonImageProvider.Get16("Cmd_UpdateServiceConnections_256x256"),
				RibbonImageProvider.Get32("Cmd_UpdateServiceConnections_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_UpdateServiceConnections_Hover_256x256"),
				helpSource);

			// Create Services Panel
			RibbonPanelSource panel = new()
			{
				Title = PipeNetworkResourcesLoc.Panel_ServicesBeta
			};

			// Create Panel Row
			RibbonRowPanel newLinesRow = new();
			// The layout is three rows of one button each, because every button is separated by a
			// RibbonRowBreak.
			newLinesRow.Items.Add(btn_ServSet);
			// This break sends the manager-strings button to the second row.
			newLinesRow.Items.Add(new RibbonRowBreak());
			// btn_ServTbl sits alone on the second row.
			newLinesRow.Items.Add(btn_ServTbl);
			// This break gives the update button its own third row.
			newLinesRow.Items.Add(new RibbonRowBreak());
			// btn_UpdateService is the last item; this beta panel has no slide-out part.
			newLinesRow.Items.Add(btn_UpdateService);

			// Panel Items
			panel.Items.Add(newLinesRow);

			// Return Services Panel
			return panel;
		}

		//  ▪▪▪▪▪  [ LABELING PANEL ]  ▪▪▪▪▪  //

		public static RibbonPanelSource CreateLabelingPanel(LanvoNo.Objects.ResourceManagerContext context, bool RecallLabelCrossings, bool RecallTableCrossings, Uri helpSource)
		{
			// Context
			RibbonImageProvider.Initialize(context);

			// Create Ribbon Buttons
			var btn_XingMgr = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_XingManager_Text,
				PipeNetworkResourcesLoc.Btn_XingManager_Desc,
				PipeNetworkResourcesLoc.Btn_XingManager_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_PipeCrossingLabelManager_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeCrossingLabelManager_256x256"),
				RibbonImageProvider.Get32("Cmd_PipeCrossingLabelManager_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeCrossingLabelManager_Hover_256x256"),
				helpSource);

			// Column 1
			var btn_LabelXing = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_LblXing_Text,
				PipeNetworkResourcesLoc.Btn_LblXing_Desc,
				PipeNetworkResourcesLoc.Btn_LblXing_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_PipeCrossingLabel_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeCrossingLabel_256x256"),
				RibbonImageProvider.Get32("Cmd_PipeCrossingLabel_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeCrossingLabel_Hover_256x256"),
				helpSource);

			// This call passes no helpSource argument, so the help link for this button is
			// whatever CreateRibbonButton uses when that argument is left out. The same applies to
			// the next three buttons.
			var btn_UpXing = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_UpdateXingLblTbl_Text,
				PipeNetworkResourcesLoc.Btn_UpdateXingLblTbl_Desc,
				PipeNetworkResourcesLoc.Btn_UpdateXingLblTbl_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_PipeCrossingUpdate_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeCrossingUpdate_256x256"),
				RibbonImageProvider.Get32("Cmd_PipeCrossingUpdate_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeCrossingUpdate_Hover_256x256"));

			// Like btn_UpXing, this is created with nine arguments and no help Uri.
			var btn_RenumberPipeXing = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_RenumberXing_Text,
				PipeNetworkResourcesLoc.Btn_RenumberXing_Desc,
				PipeNetworkResourcesLoc.Btn_RenumberXing_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_RenumberPipeCrossingLabel_256x256"),
				RibbonImageProvider.Get16("Cmd_RenumberPipeCrossingLabel_256x256"),
				RibbonImageProvider.Get32("Cmd_RenumberPipeCrossingLabel_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_RenumberPipeCrossingLabel_Hover_256x256"));

			// This is created with no helpSource. It shares the RemovePipeCrossings image names
			// with btn_RemX below.
			var btn_RemPipeXing = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_RemXing_Text,
				PipeNetworkResourcesLoc.Btn_RemXing_Desc,
				PipeNetworkResourcesLoc.Btn_RemXing_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_RemovePipeCrossings_256x256"),
				RibbonImageProvider.Get16("Cmd_RemovePipeCrossings_256x256"),
				RibbonImageProvider.Get32("Cmd_RemovePipeCrossings_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_RemovePipeCrossings_Hover_256x256"));

			// This uses the same Btn_RemoveX resources as the Services panel, so it runs the same
			// command, but here it is drawn with the RemovePipeCrossings images and has no help
			// Uri.
			var btn_RemX = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_RemoveX_Text,
				PipeNetworkResourcesLoc.Btn_RemoveX_Desc,
				PipeNetworkResourcesLoc.Btn_RemoveX_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_RemovePipeCrossings_256x256"),
				RibbonImageProvider.Get16("Cmd_RemovePipeCrossings_256x256"),
				RibbonImageProvider.Get32("Cmd_RemovePipeCrossings_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_RemovePipeCrossings_Hover_256x256"));

			// This crossing-table button does receive helpSource. It shares the first row of
			// column one with btn_LabelXing.
			var btn_CreateXingTbl = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_XingTbl_Text,
				PipeNetworkResourcesLoc.Btn_XingTbl_Desc,
				PipeNetworkResourcesLoc.Btn_XingTbl_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_PipeCrossingTable_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeCrossingTable_256x256"),
				RibbonImageProvider.Get32("Cmd_PipeCrossingTable_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_PipeCrossingTable_Hover_256x256"),
				helpSource);

			// Column 2
			var btn_XingTblExp = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_XingSettTblExp_Text,
				PipeNetworkResourcesLoc.Btn_XingSettTblExp_Desc,
				PipeNetworkResourcesLoc.Btn_XingSettTblExp_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Icon_SettingsExport_256x256"),
				RibbonImageProvider.Get16("Icon_SettingsExport_256x256"),
				RibbonImageProvider.Get32("Icon_SettingsExport_256x256"),
				RibbonImageProvider.Get16("Icon_SettingsExport_256x256"),
				helpSource);

			// The settings export and import buttons use one image for both normal and hover
			// states, so they show no hover change.
			var btn_XingTblImp = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_XingSettTblImp_Text,
				PipeNetworkResourcesLoc.Btn_XingSettTblImp_Desc,
				PipeNetworkResourcesLoc.Btn_XingSettTblImp_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Icon_SettingsImport_256x256"),
				RibbonImageProvider.Get16("Icon_SettingsImport_256x256"),
				RibbonImageProvider.Get32("Icon_SettingsImport_256x256"),
				RibbonImageProvider.Get16("Icon_SettingsImport_256x256"),
				helpSource);

			// This is the label-settings export button. It is placed first in column two, ahead of
			// the table-settings pair created above it.
			var btn_XingLblExp = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_XingSettLblExp_Text,
				PipeNetworkResourcesLoc.Btn_XingSettLblExp_Desc,
				PipeNetworkResourcesLoc.Btn_XingSettLblExp_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Icon_SettingsExport_256x256"),
				RibbonImageProvider.Get16("Icon_SettingsExport_256x256"),
				RibbonImageProvider.Get32("Icon_SettingsExport_256x256"),
				RibbonImageProvider.Get16("Icon_SettingsExport_256x256"),
				helpSource);

			// This is the label-settings import button, which shares column two's first row with
			// btn_XingLblExp.
			var btn_XingLblImp = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_XingSettLblImp_Text,
				PipeNetworkResourcesLoc.Btn_XingSettLblImp_Desc,
				PipeNetworkResourcesLoc.Btn_XingSettLblImp_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Icon_SettingsImport_256x256"),
				RibbonImageProvider.Get16("Icon_SettingsImport_256x256"),
				RibbonImageProvider.Get32("Icon_SettingsImport_256x256"),
				RibbonImageProvider.Get16("Icon_SettingsImport_256x256"),
				helpSource);

			// Column 3
			var btn_LabelElev = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_LblElev_Text,
				PipeNetworkResourcesLoc.Btn_LblElev_Desc,
				PipeNetworkResourcesLoc.Btn_LblElev_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_LabelPipeElev_256x256"),
				RibbonImageProvider.Get16("Cmd_LabelPipeElev_256x256"),
				RibbonImageProvider.Get32("Cmd_LabelPipeElev_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_LabelPipeElev_Hover_256x256"),
				helpSource);

			// This is the second large vertical button of the labeling panel's face. It is
			// separated from btn_LabelElev by a RibbonSeparator.
			var btn_LblProfParts = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_LblProfParts_Text,
				PipeNetworkResourcesLoc.Btn_LblProfParts_Desc,
				PipeNetworkResourcesLoc.Btn_LblProfParts_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_LabelProfileViewParts_256x256"),
				RibbonImageProvider.Get16("Cmd_LabelProfileViewParts_256x256"),
				RibbonImageProvider.Get32("Cmd_LabelProfileViewParts_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_LabelProfileViewParts_Hover_256x256"),
				helpSource);

			// Create Row Panels
			RibbonRowPanel columnOneRow = new();
			// Column one is one row panel of three rows with two buttons each. This row holds
			// label crossing and crossing table.
			columnOneRow.Items.Add(btn_LabelXing);
			// No break precedes this button, so it sits beside btn_LabelXing.
			columnOneRow.Items.Add(btn_CreateXingTbl);
			// This break ends the first row.
			columnOneRow.Items.Add(new RibbonRowBreak());
			// The second row starts with the update button.
			columnOneRow.Items.Add(btn_UpXing);
			// The remove-crossings button pairs with the update button on row two.
			columnOneRow.Items.Add(btn_RemPipeXing);
			// This break ends the second row.
			columnOneRow.Items.Add(new RibbonRowBreak());
			// The third row starts with the renumber button.
			columnOneRow.Items.Add(btn_RenumberPipeXing);
			// btn_RemX completes the third row; column one ends here.
			columnOneRow.Items.Add(btn_RemX);

			// Column two is a separate row panel that holds the settings export and import
			// buttons. It goes after the panel break, so it appears only in the slide-out.
			RibbonRowPanel columnTwo = new();
			// The first row holds label settings, export then import.
			columnTwo.Items.Add(btn_XingLblExp);
			// btn_XingLblImp sits beside the export button, with no break between them.
			columnTwo.Items.Add(btn_XingLblImp);
			// This break puts the table-settings pair on a second row.
			columnTwo.Items.Add(new RibbonRowBreak());
			// The second row starts with table settings export.
			columnTwo.Items.Add(btn_XingTblExp);
			// Table settings import completes the second row.
			columnTwo.Items.Add(btn_XingTblImp);

			// Labeling Panel
			RibbonPanelSource panel = new()
			{
				Title = PipeNetworkResourcesLoc.Panel_Labeling
			};

			// Panel Items
			panel.Items.Add(btn_XingMgr);
			// The visible face reads left to right: the large manager button, column one's three
			// stacked rows, a separator, and then the two large label buttons.
			panel.Items.Add(columnOneRow);
			// A RibbonSeparator draws a divider between neighbouring items; it adds no button.
			panel.Items.Add(new RibbonSeparator());
			// This button is framed between two separators on the panel face.
			panel.Items.Add(btn_LabelElev);
			// This separator divides the elevation label button from the profile-parts button.
			panel.Items.Add(new RibbonSeparator());
			// This is the last item on the visible face, since the panel break comes next.
			panel.Items.Add(btn_LblProfParts);
			// Everything added after this break, here only column two, goes to the panel's
			// expandable slide-out area.
			panel.Items.Add(new RibbonPanelBreak());
			// The settings export and import rows are reachable only when the user expands the
			// Labeling panel.
			panel.Items.Add(columnTwo);

			// Return Panel
			return panel;
		}

		//  █████  [ NETWORK PROFILE VIEW MODEL PANEL ]  █████  //

		public static RibbonPanelSource CreateProfileViewPanel(LanvoNo.Objects.ResourceManagerContext context, Uri helpSource)
		{
			// Context
			RibbonImageProvider.Initialize(context);

			// Create Ribbon Buttons
			var btn_PipesLabelEnable = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_DrawParts_Text,
				PipeNetworkResourcesLoc.Btn_DrawParts_Desc,
				PipeNetworkResourcesLoc.Btn_DrawParts_Command,
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_DrawProfileViewParts_256x256"),
				RibbonImageProvider.Get16("Cmd_DrawProfileViewParts_256x256"),
				RibbonImageProvider.Get32("Cmd_DrawProfileViewParts_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_DrawProfileViewParts_Hover_256x256"),
				helpSource);

			// Create Profile Views Panel
			RibbonPanelSource panel = new()
			{
				Title = PipeNetworkResourcesLoc.Panel_ProfileViews
			};

			// Panel Items
			panel.Items.Add(btn_PipesLabelEnable);

			// Return Profile Views Panel
			return panel;
		}

		//  █████  [ NETWORK PANEL ]  █████  //

		public static RibbonPanelSource CreateNetworkPanel(LanvoNo.Objects.ResourceManagerContext context, Uri helpSource)
		{
			// Context
			RibbonImageProvider.Initialize(context);

			// Create Ribbon Buttons
			var btn_NetworkMerge = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_NetworkMerge_Text,
				PipeNetworkResourcesLoc.Btn_NetworkMerge_Desc,
				PipeNetworkResourcesLoc.Btn_NetworkMerge_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_MergeNetworks_256x256"),
				RibbonImageProvider.Get16("Cmd_MergeNetworks_256x256"),
				RibbonImageProvider.Get32("Cmd_MergeNetworks_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_MergeNetworks_Hover_256x256"),
				helpSource);

			// This is the second Standard, Horizontal network button, placed under the merge
			// button in the row panel.
			var btn_NetworkSplit = Buttons.CreateRibbonButton(
				PipeNetworkResourcesLoc.Btn_NetworkSplit_Text,
				PipeNetworkResourcesLoc.Btn_NetworkSplit_Desc,
				PipeNetworkResourcesLoc.Btn_NetworkSplit_Command,
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_SplitMultipleNetwork_256x256"),
				RibbonImageProvider.Get16("Cmd_SplitMultipleNetwork_256x256"),
				RibbonImageProvider.Get32("Cmd_SplitMultipleNetwork_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_SplitMultipleNetwork_Hover_256x256"),
				helpSource);

			// Create Networks Panel
			RibbonPanelSource panel = new()
			{
				Title = PipeNetworkResourcesLoc.Panel_Networks
			};

			// Row Panel
			RibbonRowPanel mergeRibbonRow = new();
			// The row panel stacks two small buttons: merge on top, split below.
			mergeRibbonRow.Items.Add(btn_NetworkMerge);
			// This break moves btn_NetworkSplit onto a second row instead of beside the merge
			// button.
			mergeRibbonRow.Items.Add(new RibbonRowBreak());
			// The split button fills the second row, and the single row panel becomes the panel's
			// only item.
			mergeRibbonRow.Items.Add(btn_NetworkSplit);

			// Panel Items
			panel.Items.Add(mergeRibbonRow);

			// Return Networks Panel
			return panel;
		}
	}
}
