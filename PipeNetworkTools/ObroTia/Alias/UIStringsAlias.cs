/*
 * Supplies the pipe network tool's display text, prompts and log messages as static members of one
 * class, with UIStrings aliased to the RaldaTia.Localization resource class. The members take
 * three forms: compile-time constants, read-only static properties, and a long run of public
 * static string fields set by their initializers. The properties either forward to UIStrings on
 * each read or return fixed text. GetString is the one method: it looks up any resource key for
 * the current UI culture and, when the lookup finds nothing, builds readable text from the key
 * itself. No member reads another, so callers may use them in any order.
 */
using UIStrings = RaldaTia.Localization.UIStrings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ObroTia.Alias
{
    /// <summary>
    /// Holds the tool's display text as plain members, so no instance state is involved. Members
    /// backed by UIStrings follow the resource lookup, and the rest are fixed English text.
    /// </summary>
    public class UIStringsAlias
    {
        #region UserSettings

        /// <summary>
        /// Const values are copied into every assembly that reads them when that assembly is
        /// compiled, so callers must be rebuilt to pick up a new value.
        /// </summary>
        public const string VmCanvasDisplaySettingsCanvaseBackgroundTitle = "Canvas Background";
        /// <summary>
        /// Because these are const, they can appear where C# needs a constant expression, such as
        /// attribute arguments or case labels. The static fields further down cannot be used there.
        /// </summary>
        public const string VmCanvasDisplaySettingsCanvaseBackgroundContent = "Should other colors automatically adjust for contrast with the new background?";
        /// <summary>
        /// The question above and this warning are separate members, and neither ends with a space.
        /// A caller that shows both chooses their order and the spacing between them.
        /// </summary>
        public const string VmCanvasDisplaySettingsCanvaseBackgroundAdditionalContent = "Changing the canvas background color may affect visibility.";

        /// <summary>
        /// Reads the resource on every access, so a culture change takes effect on the next read.
        /// Literal members such as the one below stay English.
        /// </summary>
        public static string LabelElevationMode => UIStrings.LabelElevationMode;

        /// <summary>
        /// An expression-bodied literal has no setter, so unlike the public fields below it cannot
        /// be reassigned at run time. It also returns the same English text whatever the UI culture
        /// is.
        /// </summary>
        public static string SetServiceSlopeHeaderText => "Set Service Slope (Percentage)";

        /// <summary>
        /// The two headers of this data grid come from different sources. The pipe adjustment
        /// header is read from UIStrings on each access, while the separation distance header on
        /// the next line is fixed English.
        /// </summary>
        public static string PaletteServiceConnectionsDataGridHeaderConnectionPipeAdjustment => UIStrings.PaletteServiceConnectionsDataGridHeaderConnectionPipeAdjustment;
        /// <summary>
        /// Same text as ServiceConnectionsLinkingUserControlHeaderTestDistance, and
        /// WriteMessageTestDistance is this text plus a colon. The three are separate members, so
        /// editing one leaves the other two unchanged.
        /// </summary>
        public static string PaletteServiceConnectionsDataGridHeaderConnectionTestDistance => "Minimum Separation Distance";
        /// <summary>
        /// The five calculation mode labels from here down are fixed text and never pass through
        /// GetString or UIStrings. "Slope (%)" matches the slope headers used by the linking, links
        /// and structure controls.
        /// </summary>
        public static string ElevationCalculationModeSlope => "Slope (%)";
        public static string ElevationCalculationModeElevation => "Elevation";
        public static string ElevationCalculationModeCover => "Cover";
        public static string ElevationCalculationModeAutodeskConnectionPoint => "Autodesk Connection Point";
        public static string ElevationCalculationModeNearestStructure => "Nearest Structure";

        /// <summary>
        /// Four fixed column headers for the condition list. ConditionHeaderName and
        /// ServiceConnectionsLinkingUserControlHeaderName both hold "Name" but are independent
        /// members.
        /// </summary>
        public static string ConditionHeaderName => "Name";
        public static string ConditionHeaderStatus => "Status";
        public static string ConditionHeaderExpression => "Expression";
        public static string ConditionHeaderTemplate => "Template";

        /// <summary>
        /// Every member from here through LabelIncrementValue forwards to a UIStrings property of
        /// the same name. If that property is missing or renamed, the build fails here, rather than
        /// falling back to key text the way GetString does.
        /// </summary>
        public static string GroupBoxHeaderRenameStructures => UIStrings.GroupBoxHeaderRenameStructures;
        public static string LabelPropertyFields => UIStrings.LabelPropertyFields;
        public static string ButtonLabelInsert => UIStrings.ButtonLabelInsert;
        public static string LabelName => UIStrings.LabelName;
        public static string GroupHeaderRenameIncrementing => UIStrings.GroupHeaderRenameIncrementing;
        public static string LabelNumberStyle => UIStrings.LabelNumberStyle;
        public static string LabelStartingNumber => UIStrings.LabelStartingNumber;
        public static string LabelIncrementValue => UIStrings.LabelIncrementValue;
        /// <summary>
        /// The text inside the angle brackets matches ServiceConnectionsSettingNextCounter ("Next
        /// Counter"), so keep the two equal if either changes.
        /// </summary>
        public static string ServiceConnectionNameFormat => "SC <[Next Counter]>";

        /// <summary>
        /// Captions for settings import, export and rename. They are fixed-text properties, so a
        /// translated caption has to be written here rather than added to the resources.
        /// </summary>
        public static string ButtonImportSettings => "Import Settings";
        public static string ButtonExportSettings => "Export Settings";
        public static string ButtonRenameSetting => "Rename Setting";

        /// <summary>
        /// PreviewMainPipe holds the same text as ServiceConnectionsSettingMainPipe, but that one
        /// is a separate assignable field, so the two can drift apart at run time.
        /// </summary>
        public static string PreviewSurface => "Surface";
        public static string PreviewMainPipe => "Main Pipe";

        /// <summary>
        /// The four conflict messages come in the same order as the four conflict parameter check
        /// boxes further down: gravity, pressure, feature lines and 3D polylines.
        /// </summary>
        public static string ConflictGravity => "Conflict with gravity main";
        public static string ConflictPressure => "Conflict with pressure main";
        public static string ConflictFeatureLine => "Conflict with feature line";
        public static string ConflictPolyline3d => "Conflict with 3D polyline";

        /// <summary>
        /// Looks up localized text by resource key for the current UI culture. When no entry
        /// exists, it falls back to a readable segment of the key.
        /// </summary>
        public static string GetString(string key)
        {
            // CurrentUICulture is read on every call, so the result follows culture changes made
            // while the program runs. A null key makes ResourceManager throw ArgumentNullException
            // before the fallback is reached.
            string returnString = UIStrings.ResourceManager.GetString(key, CultureInfo.CurrentUICulture);

            // Only a null result triggers the fallback, so a resource that exists but holds an
            // empty string is returned as that empty string. A key with a leading underscore keeps
            // it: "_Lead" splits to the single segment "Lead", Skip(1) leaves nothing, and
            // DefaultIfEmpty returns "_Lead" whole. Doubled separators collapse, so "Pipe__Size"
            // gives "Size".
            if (returnString == null)
            {
                // The fallback returns the second '_'-separated segment, and any later segments
                // are dropped. For example, "Status_Valid_Now" gives "Valid", and a key with no
                // underscore, such as "Plain", gives "Plain" itself. A key made only of
                // underscores splits into nothing and is returned unchanged.
                return key.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).DefaultIfEmpty(key).FirstOrDefault();
            }
            // A found entry is returned as it is. Since DefaultIfEmpty leaves at least one element
            // in the fallback, neither path returns null once a non-null key has passed the
            // lookup.
            return returnString;
        }

        #endregion UserSettings

        #region RuleSet

        /// <summary>
        /// These are assignable static fields rather than properties, so they are read at use time
        /// and never pass through the resource lookup.
        /// </summary>
        public static string RuleSetStatusNone = "None";
        /// <summary>
        /// None of these fields is readonly, so any code can assign them, and every later read
        /// anywhere in the program sees the new text. RuleSetStatusTrue and RuleSetStatusFalse
        /// equal what Boolean.ToString returns for true and false.
        /// </summary>
        public static string RuleSetStatusTrue = "True";
        public static string RuleSetStatusFalse = "False";

        /// <summary>
        /// The four error statuses are plain English and are not routed through UIStrings, so they
        /// read the same under every UI culture.
        /// </summary>
        public static string RuleSetStatusSyntaxError = "Syntax Error";
        public static string RuleSetStatusInvalidVariables = "Invalid Variables";
        public static string RuleSetStatusEvaluationError = "Evaluation Error";
        public static string RuleSetStatusUnknownError = "Unknown Error";

        #endregion RuleSet

        #region Part

        /// <summary>
        /// This value has a space where the next two entries have an underscore. Passed to
        /// GetString with no matching resource, it comes back whole as "Structure Start", while
        /// Structure_End below would come back as "End".
        /// </summary>
        public static string ServiceConnectionPartTypeStructureStart = "Structure Start";
        /// <summary>
        /// Unlike the start entry, this value uses an underscore. Passed to GetString with no
        /// matching resource entry, it would come back as "Intermediate".
        /// </summary>
        public static string ServiceConnectionPartTypeStructureIntermediate = "Structure_Intermediate";
        public static string ServiceConnectionPartTypeStructureEnd = "Structure_End";
        /// <summary>
        /// "Pipe" has no underscore, so like the start entry it passes through the GetString
        /// fallback unchanged.
        /// </summary>
        public static string ServiceConnectionPartTypePipe = "Pipe";

        #endregion Part

        #region ServiceConnectionsUI

        /// <summary>
        /// Tooltip for picking a network. It names pipe or structure as the objects to pick, the
        /// same pair that ServiceConnectionsUpdatePrompt asks for.
        /// </summary>
        public static string ServiceConnectionSelectPipeToolTip = "Select network by pipe or structure";

        /// <summary>
        /// Context menu captions, each an independent field. ServiceConnectionUpdateAll and
        /// ServiceConnectionsLinkingUserControlButtonConflictUpdateAll both hold "Update All", but
        /// assigning one does not change the other.
        /// </summary>
        public static string MenuItemHeaderZoomToService = "Zoom to Service";
        public static string MenuItemHeaderSwapTemplate = "Swap template";
        public static string MenuItemHeaderUpdate = "Update";
        public static string ServiceConnectionUpdateAll = "Update All";
        public static string MenuItemHeaderUpdateMain = "Main Connection Update";
        public static string MenuItemHeaderMainNetworkSwap = "Main Network Swap";
        public static string MenuItemHeaderAddBranchToServiceConnection = "Add Branch";
        public static string MenuItemHeaderApplyRuleSet = "Apply Rule Set";
        public static string MenuItemHeaderServiceConnectionApplyNameFormat = "Apply Name Format";
        public static string MenuItemHeaderUpdateConflict = "Update Conflict(s)";

        /// <summary>
        /// Selection prompts. Neither ends with a colon or space, so any prompt punctuation has to
        /// come from the caller.
        /// </summary>
        public static string ServiceConnectionsUpdatePrompt = "Select pipes or structures to update service connection";
        public static string ServiceConnectionsAddBranchPrompt = "Select pipes or polylines to add a branch";

        /// <summary>
        /// The linking control's grid headers from here to the slope entry match, value for value,
        /// the ServiceConnectionsLinksUserControl headers further down. The two sets are separate
        /// fields.
        /// </summary>
        public static string ServiceConnectionsLinkingUserControlDataGridTemplateColumnHeaderApply = "Apply";
        public static string ServiceConnectionsLinkingUserControlDataGridTemplateColumnHeaderElevation = "Elevation";
        public static string ServiceConnectionsLinkingUserControlDataGridTemplateColumnHeaderId = "Id";
        public static string ServiceConnectionsLinkingUserControlDataGridTemplateColumnHeaderMainPipeName = "Main Pipe Name";
        public static string ServiceConnectionsLinkingUserControlDataGridTemplateColumnHeaderSlope = "Slope (%)";

        /// <summary>
        /// Text column headers; they match the Links control's text column headers below, again as
        /// separate fields.
        /// </summary>
        public static string ServiceConnectionsLinkingUserControlDataGridTextColumnHeaderRuleSet = "Rule Set";
        public static string ServiceConnectionsLinkingUserControlDataGridTextColumnHeaderSetting = "Setting";
        public static string ServiceConnectionsLinkingUserControlDataGridTextColumnHeaderTemplate = "Template";

        /// <summary>
        /// Group box titles for the linking control's four sections.
        /// </summary>
        public static string ServiceConnectionsLinkingUserControlGroupBoxHeaderLateralNetwork = "Lateral Network";
        public static string ServiceConnectionsLinkingUserControlGroupBoxHeaderMainlineNetwork = "Mainline Network";
        public static string ServiceConnectionsLinkingUserControlGroupBoxHeaderServiceConnections = "Service Connections";
        public static string ServiceConnectionsLinkingUserControlGroupBoxHeaderSettings = "Settings";

        /// <summary>
        /// Apply, Apply All and Remove match the Links control's buttons further down. Add exists
        /// only in this set.
        /// </summary>
        public static string ServiceConnectionsLinkingUserControlButtonContentAdd = "Add";
        public static string ServiceConnectionsLinkingUserControlButtonContentApplyAll = "Apply All";
        public static string ServiceConnectionsLinkingUserControlButtonContentApply = "Apply";
        public static string ServiceConnectionsLinkingUserControlButtonContentRemove = "Remove";
        /// <summary>
        /// The two conflict buttons differ only in scope: every conflict, or only the selected
        /// ones.
        /// </summary>
        public static string ServiceConnectionsLinkingUserControlButtonConflictUpdateAll = "Update All";
        public static string ServiceConnectionsLinkingUserControlButtonConflictUpdateSelected = "Update Selected";

        /// <summary>
        /// Single-word labels for the linking control's input fields.
        /// </summary>
        public static string ServiceConnectionsLinkingUserControlLabelContentNetwork = "Network";
        public static string ServiceConnectionsLinkingUserControlLabelContentRuleSet = "Rule Set";
        public static string ServiceConnectionsLinkingUserControlLabelContentSetting = "Setting";
        public static string ServiceConnectionsLinkingUserControlLabelContentSurface = "Surface";

        /// <summary>
        /// Four selection mode captions: two choose by network or pipe selection, and two by
        /// polyline layer or polyline selection.
        /// </summary>
        public static string ServiceConnectionsLinkingUserControlRadioButtonContentByNetwork = "By Network";
        public static string ServiceConnectionsLinkingUserControlRadioButtonContentByPipeSelection = "By Pipe Selection";
        public static string ServiceConnectionsLinkingUserControlRadioButtonContentByPolylineLayer = "By Polyline Layer";
        public static string ServiceConnectionsLinkingUserControlRadioButtonContentByPolylineSelection = "By Polyline Selection";

        /// <summary>
        /// Headers from here to ServiceConnectionsLinkingUserControlHeaderTemplate repeat several
        /// grid headers above, such as Elevation, Main Pipe Name, Slope (%), Rule Set, Setting and
        /// Template. They are distinct fields with their own values.
        /// </summary>
        public static string ServiceConnectionsLinkingUserControlHeaderServiceConnectionNetwork = "Service Connection Network";
        public static string ServiceConnectionsLinkingUserControlHeaderCreateServiceConnection = "Create Service Connection";
        public static string ServiceConnectionsLinkingUserControlHeaderElevation = "Elevation";
        public static string ServiceConnectionsLinkingUserControlHeaderTestDistance = "Minimum Separation Distance";
        public static string ServiceConnectionsLinkingUserControlHeaderName = "Name";
        public static string ServiceConnectionsLinkingUserControlHeaderMainPipeName = "Main Pipe Name";
        public static string ServiceConnectionsLinkingUserControlHeaderSlope = "Slope (%)";
        public static string ServiceConnectionsLinkingUserControlHeaderRuleSet = "Rule Set";
        public static string ServiceConnectionsLinkingUserControlHeaderSetting = "Setting";
        public static string ServiceConnectionsLinkingUserControlHeaderTemplate = "Template";

        public static string ServiceConnectionsLinkingUserControlHeaderMainlineNetwork = "Mainline Network";
        public static string ServiceConnectionsLinkingUserControlHeaderSettings = "Settings";

        /// <summary>
        /// Short labels for two tolerance inputs. Their longer explanations are the two tooltip
        /// strings that follow.
        /// </summary>
        public static string ServiceConnectionsTolerancesUserControlMainTolerance = "Mains";
        public static string ServiceConnectionsTolerancesUserControlNodeTolerance = "Nodes snap";
        /// <summary>
        /// The tooltips describe two distances: how far a pipe or polyline end may lie from the
        /// main pipe, and how close ends must be to merge into one node.
        /// </summary>
        public static string ServiceConnectionsTolerancesUserControlMainToolTip = "Tolerance for the end of the pipe or polyline from the main pipe.";
        public static string ServiceConnectionsTolerancesUserControlNodeToolTip = "Tolerance for the ends of pipes or polylines to be combined into one node.";

        public static string SwapTemplateTitle = "Swap Template";
        /// <summary>
        /// Ends with an exclamation mark and no trailing space, so it reads as a complete sentence
        /// on its own.
        /// </summary>
        public static string NoServiceConnectionsSelectedMessage = "No service connections selected!";
        public static string MainNetworkSwapTitle = "Main Network Swap";
        public static string MainNetworkUpdateTitle = "Main Network Update";
        /// <summary>
        /// The title reads "Apply Format Name", while the menu caption
        /// MenuItemHeaderServiceConnectionApplyNameFormat reads "Apply Name Format". They are
        /// separate fields with different word order.
        /// </summary>
        public static string ServiceConnectionApplyFormatTitle = "Apply Format Name";

        #endregion ServiceConnectionsUI

        #region TemplateCustomUserControl

        /// <summary>
        /// Single-character captions: "-" for delete, "+" for add, "^" for up, and the capital
        /// letter "V" for down. All are plain ASCII characters rather than arrow symbols.
        /// </summary>
        public static string TemplateCustomUserControlDeletePart = "-";
        /// <summary>
        /// This caption is identical to the add-pipe caption, so the tooltips further down are what
        /// tell the two buttons apart.
        /// </summary>
        public static string TemplateCustomUserControlAddStructure = "+";
        public static string TemplateCustomUserControlAddPipe = "+";
        public static string TemplateCustomUserControlMoveUp = "^";
        public static string TemplateCustomUserControlMoveDown = "V";

        /// <summary>
        /// Label for choosing intermediate structures. The related group box text "Structure
        /// Intermediate" is held in a separate field below.
        /// </summary>
        public static string TemplateCustomUserControlIntermediateStructuresSelect = "Intermediate Structures";
        /// <summary>
        /// The trailing space is intended for text appended after it, so keep it when editing.
        /// </summary>
        public static string TemplateCustomUserControlErrors = "Errors: ";

        /// <summary>
        /// Labels for the numeric template inputs and display options. None carries a unit or a
        /// trailing colon.
        /// </summary>
        public static string TemplateCustomUserControlLength = "Length";
        public static string TemplateCustomUserControlMainDiameter = "Main Diameter";
        public static string TemplateCustomUserControlMainElevation = "Main Elevation";
        public static string TemplateCustomUserControlDisplaySettings = "Display Settings";
        public static string TemplateCustomUserControlShowLabels = "Show Labels";
        public static string TemplateCustomUserControlMainWallThickness = "Main Wall Thickness";
        public static string TemplateCustomUserControlParts = "Parts";
        public static string TemplateCustomUserControlPreview = "Preview";
        public static string TemplateCustomUserControlLegend = "Legend";
        public static string TemplateCustomUserControlStructureDiameter = "Structure Diameter";
        public static string TemplateCustomUserControlSurfaceElevation = "Surface Elevation";

        /// <summary>
        /// Holds "Preview Options". The three tooltips after it give the words behind the
        /// single-character add and delete captions above.
        /// </summary>
        public static string TemplateCustomUserControlGroupBoxHeaderOptions = "Preview Options";
        public static string TemplateCustomUserControlGroupBoxHeaderStructureIntermediate = "Structure Intermediate";
        public static string TemplateCustomUserControlToolTipAddPipe = "Add Pipe";
        public static string TemplateCustomUserControlToolTipAddStructure = "Add Structure";
        public static string TemplateCustomUserControlToolTipDeletePart = "Delete Part";

        #endregion TemplateCustomUserControl

        #region CanvasUserControl

        /// <summary>
        /// The only text in the canvas control region.
        /// </summary>
        public static string CanvasUserControlZoomToExtents = "Zoom to Extents";

        #endregion CanvasUserControl

        #region PartUserControls

        #region PipeUserControl

        /// <summary>
        /// PipeUserControlStartStructure and PipeUserControlEndStructure have the same text as
        /// ServiceConnectionsSettingStartStructure and ServiceConnectionsSettingEndStructure
        /// further down.
        /// </summary>
        public static string PipeUserControlParameters = "Parameters";
        public static string PipeUserControlPipe = "Pipe";
        public static string PipeUserControlEndStructure = "End Structure";
        public static string PipeUserControlStartStructure = "Start Structure";

        #endregion PipeUserControl

        #region StructureUserControl

        /// <summary>
        /// Group box titles for the structure editor. Start and end design parameters are separate
        /// headers.
        /// </summary>
        public static string StructureUserControlGroupBoxHeaderStructure = "Structure";
        public static string StructureUserControlGroupBoxHeaderStructureOmitStructure = "Omit Structure";
        public static string StructureUserControlGroupBoxHeaderEndDesignParameters = "End Design Parameters";
        public static string StructureUserControlGroupBoxHeaderGeometry = "Geometry";
        public static string StructureUserControlGroupBoxHeaderPipe = "Pipe";
        public static string StructureUserControlGroupBoxHeaderStartDesignParameters = "Start Design Parameters";

        /// <summary>
        /// Check box captions in sentence case, unlike the title-case headers around them.
        /// </summary>
        public static string StructureUserControlCheckBoxAddPipe = "Add pipe";
        public static string StructureUserControlCheckBoxVertical = "Vertical";

        /// <summary>
        /// Field labels for structure geometry and placement. Only the slope label shows a unit,
        /// using the same "(%)" form as the grid headers.
        /// </summary>
        public static string StructureUserControlLabelAngle = "Angle";
        public static string StructureUserControlLabelCover = "Cover";
        public static string StructureUserControlLabelDeltaX = "Delta X";
        public static string StructureUserControlLabelDeltaY = "Delta Y";
        public static string StructureUserControlLabelDistance = "Distance";
        public static string StructureUserControlLabelElevation = "Elevation";
        public static string StructureUserControlLabelFromStructure = "From Structure";
        public static string StructureUserControlLabelMethod = "Method";
        public static string StructureUserControlLabelPreviewCover = "Preview Cover";
        public static string StructureUserControlLabelSlopeIntersection = "Slope Intersection";
        public static string StructureUserControlLabelSlope = "Slope (%)";
        public static string StructureUserControlLabelStructureIntersection = "Structure Intersection";
        public static string StructureUserControlLabelType = "Type";

        #endregion StructureUserControl

        #endregion PartUserControls

        #region ServiceConnectionsLinksUserControl

        /// <summary>
        /// These header texts match the linking control grid above. The slope entry here has no
        /// Slope in its member name, so searching by the value "Slope (%)" finds every slope
        /// header.
        /// </summary>
        public static string ServiceConnectionsLinksUserControlDataGridTemplateColumnHeaderApply = "Apply";
        public static string ServiceConnectionsLinksUserControlDataGridTemplateColumnHeaderElevation = "Elevation";
        public static string ServiceConnectionsLinksUserControlDataGridTemplateColumnHeaderId = "Id";
        public static string ServiceConnectionsLinksUserControlDataGridTemplateColumnHeaderMainPipeName = "Main Pipe Name";
        public static string ServiceConnectionsLinksUserControlDataGridTemplateColumnHeader = "Slope (%)";

        public static string ServiceConnectionsLinksUserControlDataGridTextColumnHeaderRuleSet = "Rule Set";
        public static string ServiceConnectionsLinksUserControlDataGridTextColumnHeaderSetting = "Setting";
        public static string ServiceConnectionsLinksUserControlDataGridTextColumnHeaderTemplate = "Template";

        /// <summary>
        /// The Links control has no Add caption, unlike the linking control's button set.
        /// </summary>
        public static string ServiceConnectionsLinksUserControlButtonContentApplyAll = "Apply All";
        public static string ServiceConnectionsLinksUserControlButtonContentApply = "Apply";
        public static string ServiceConnectionsLinksUserControlButtonContentRemove = "Remove";

        /// <summary>
        /// Both errors are full sentences ending in a period.
        /// ServiceConnectionsLinksUserControlErrorTitle on the next line is a separate short title.
        /// </summary>
        public static string ServiceConnectionsLinksUserControlErrorNoLateralPipesFound = "No lateral pipes found for service connection linking.";
        public static string ServiceConnectionsLinksUserControlErrorNoPolylinesFound = "No Polylines found for service connection linking.";
        public static string ServiceConnectionsLinksUserControlErrorTitle = "Service Connection Linking";

        #endregion ServiceConnectionsLinksUserControl

        #region ServiceConnectionsSwapTemplate

        /// <summary>
        /// The window title is longer than SwapTemplateTitle above. The three labels repeat texts
        /// that also appear as separate fields elsewhere.
        /// </summary>
        public static string ServiceConnectionsSwapTemplateTitle = "Service Connections Swap Template";
        public static string ServiceConnectionsSwapTemplateLabelContentSetting = "Setting";
        public static string ServiceConnectionsSwapTemplateLabelContentRuleSet = "Rule Set";
        public static string ServiceConnectionsSwapTemplateLabelContentTemplate = "Template";

        #endregion ServiceConnectionsSwapTemplate

        #region RuleSetUserControl

        /// <summary>
        /// Group box titles for the rule set editor.
        /// </summary>
        public static string RuleSetUserControlGroupBoxHeaderConditions = "Conditions";
        public static string RuleSetUserControlGroupBoxHeaderRuleSets = "Rule Sets";
        public static string RuleSetUserControlGroupBoxHeaderTestValues = "Test values";

        /// <summary>
        /// Six button captions reuse four characters: two members hold "-" and two hold "+", so the
        /// caption alone does not tell delete rule set from delete condition.
        /// </summary>
        public static string RuleSetUserControlButtonContentDeleteRuleSet = "-";
        public static string RuleSetUserControlButtonContentDeleteCondition = "-";
        public static string RuleSetUserControlButtonContentMoveUp = "^";
        public static string RuleSetUserControlButtonContentAddRuleSet = "+";
        public static string RuleSetUserControlButtonContentAddCondition = "+";
        public static string RuleSetUserControlButtonContentMoveDown = "V";

        /// <summary>
        /// Each label pairs a description with a short name in parentheses, such as "Depth (D)".
        /// Nothing in this class parses those short names; they are plain text.
        /// </summary>
        public static string RuleSetUserControlLabelContentDepth = "Depth (D)";
        public static string RuleSetUserControlLabelContentLength = "Length (L)";
        public static string RuleSetUserControlLabelContentMainElevation = "Main Elevation (MainElev)";
        public static string RuleSetUserControlLabelContentMaxCover = "Maximum Cover (MaxCover)";
        /// <summary>
        /// The abbreviation in parentheses is displayed next to the variable name a user types into
        /// rule conditions, so it must stay in step with that name.
        /// </summary>
        public static string RuleSetUserControlLabelContentMinCover = "Mininum Cover (MinCover)";
        /// <summary>
        /// Ends with ": " so a rule set name can be appended directly.
        /// </summary>
        public static string RuleSetUserControlLabelContentRuleSet = "Rule Set: ";
        public static string RuleSetUserControlLabelContentSurfElev = "Surface Elevation (SurfElev)";
        /// <summary>
        /// The conflict labels use the short names CAbove and CBelow, following the same
        /// description-then-parentheses pattern.
        /// </summary>
        public static string RuleSetUserControlLabelContentConflictAbove = "Conflict Above (CAbove)";
        public static string RuleSetUserControlLabelContentConflictBelow = "Conflict Below (CBelow)";

        #endregion RuleSetUserControl

        #region PartSelectUserControl

        /// <summary>
        /// The trailing ": " on these labels separates them from the value shown after them.
        /// </summary>
        public static string PartSelectUserControlLabelContentFamily = "Family: ";
        public static string PartSelectUserControlLabelContentPartsList = "Parts list: ";
        public static string PartSelectUserControlLabelContentSize = "Size: ";

        #endregion PartSelectUserControl

        #region SystemCommands

        #region ConfirmServiceConnectionDeletion

        /// <summary>
        /// Three single nouns grouped with the deletion confirmation texts. None contains a
        /// placeholder or braces, so any of them could fill the {0} of DeletingThisService without
        /// extra escaping.
        /// </summary>
        public static string Condition = "Condition";
        public static string Custom = "Custom";
        public static string ServiceConnection = "Service Connection";

        /// <summary>
        /// Text: Deleting this service {0} will remove the link to the service connection.
        /// </summary>
        public static string DeletingThisService = "Deleting this service {0} will remove the link to the service connection.";

        /// <summary>
        /// DeletingThisService above has one placeholder, and string.Format with no argument for it
        /// throws FormatException. These two plain texts need no formatting.
        /// </summary>
        public static string DoYouWantToProceed = "Do you want to proceed?";
        public static string DoNotAskAgain = "Do not ask again";

        #endregion ConfirmServiceConnectionDeletion

        #region CalculationReturn

        /// <summary>
        /// Same sentence as WriteMessageEndStructureSlopeIntersectionPoint in the message region.
        /// They are independent fields, so editing one leaves the other as it was.
        /// </summary>
        public static string ErrorEndStructureCannotBeSlope = "End structure cannot be slope when used as an intersection point.";
        public static string Elevation = "Elevation";
        /// <summary>
        /// The trailing space lets detail text be appended directly.
        /// </summary>
        public static string ErrorIntersectionConnectionStructuresNotSet = "Intersection connection structures not set ";
        /// <summary>
        /// Prefixes for generated names. A number or suffix is expected to follow them directly, so
        /// they carry no separator.
        /// </summary>
        public static string RuleSetNamePrefix = "RuleSet";
        /// <summary>
        /// Like RuleSetNamePrefix above, these prefixes are single words with no trailing
        /// separator.
        /// </summary>
        public static string SettingNamePrefix = "Setting";
        public static string SlopeNamePrefix = "Slope";
        public static string StructureNamePrefix = "Structure";
        /// <summary>
        /// Unlike ErrorIntersectionConnectionStructuresNotSet, these two end without a trailing
        /// space or colon, so they are complete messages.
        /// </summary>
        public static string ErrorSlopeToSurfaceConnectionStructureNotSet = "Slope to surface connection structure not set";
        public static string ErrorSlopesAreParallel = "Slopes are parallel";

        #endregion CalculationReturn

        #region DynamicChangesHandler

        /// <summary>
        /// Ends with ": " so the saved setting names can be appended.
        /// </summary>
        public static string SettingsSaved = "Settings saved: ";

        #endregion DynamicChangesHandler

        #region PipesService

        /// <summary>
        /// Two short messages in title case with no trailing punctuation.
        /// </summary>
        public static string WriteMessagPartNotFound = "Part Not Found";
        public static string WriteMessageNetworkNotFound = "Network Not Found";

        #endregion PipesService

        #region BarsEditDoubleValue

        /// <summary>
        /// Three headers for name formatting templates, one each for service connections,
        /// structures and pipes, all ending in the same phrase.
        /// </summary>
        public static string VmServiceConnectionsSettingNameServiceFormatHeader = "Service Connections - Name Formatting Template";
        public static string VmServiceConnectionsSettingNameStructuresFormatHeader = "Structures - Name Formatting Template";
        public static string VmServiceConnectionsSettingNamePipesFormatHeader = "Pipes - Name Formatting Template";

        #endregion BarsEditDoubleValue

        #region DisplaySettings
        /// <summary>
        /// Check box captions for which object kinds take part in conflict checks. They come in the
        /// same order as the four Conflict messages near the top.
        /// </summary>
        public static string ConflictParamsGroupBoxHeader = "Conflict Parameters";
        public static string ConflictParamsGroupBoxUseGravity = "Gravity Networks";
        public static string ConflictParamsGroupBoxUsePressure = "Pressure Networks";
        public static string ConflictParamsGroupBoxUseFeatureLines = "Feature Lines";
        public static string ConflictParamsGroupBoxUsePolylines3d = "3d Polylines";

        public static string CanvasSettingsBackground = "Background";

        /// <summary>
        /// The main pipe pair labels a color and a multiplier. The CanvasSettingsMainPipeDiamter
        /// field is used as it stands, and its text is "Diameter Multiplier".
        /// </summary>
        public static string CanvasSettingsMainPipeColor = "Color";
        public static string CanvasSettingsMainPipeDiamter = "Diameter Multiplier";

        public static string CanvasSettingsLegendLabelColor = "Legend Label Color";

        /// <summary>
        /// Pipes, structures, omitted structures and labels all reuse "Selected Color" and
        /// "Unselected Color", so the text alone does not show which object kind a control belongs
        /// to. Each is its own field and can be changed alone.
        /// </summary>
        public static string CanvasSettingsPipeSelectedColor = "Selected Color";
        public static string CanvasSettingsPipeSelectedWidth = "Selected Multiplier";

        public static string CanvasSettingsPipeUnselectedColor = "Unselected Color";
        public static string CanvasSettingsPipeUnselectedWidth = "Unselected Multiplier";

        public static string CanvasSettingsStructureSelectedColor = "Selected Color";
        public static string CanvasSettingsStructureSelectedMultiplier = "Selected Multiplier";

        public static string CanvasSettingsStructureUnselectedColor = "Unselected Color";
        public static string CanvasSettingsStructureUnselectedMultiplier = "Unselected Multiplier";

        public static string CanvasSettingsStructureOmitSelectedColor = "Selected Color";
        public static string CanvasSettingsStructureOmitSelectedMultiplier = "Selected Multiplier";

        public static string CanvasSettingsStructureOmitUnselectedColor = "Unselected Color";
        public static string CanvasSettingsStructureOmitUnselectedMultiplier = "Unselected Multiplier";

        /// <summary>
        /// Label settings use "Height" where the pipe and structure groups use "Multiplier", so
        /// their numbers are set differently from the others.
        /// </summary>
        public static string CanvasSettingsLabelsSelectedColor = "Selected Color";
        public static string CanvasSettingsLabelsSelectedHeight = "Selected Height";

        public static string CanvasSettingsLabelsUnselectedColor = "Unselected Color";
        public static string CanvasSettingsLabelsUnselectedHeight = "Unselected Height";

        /// <summary>
        /// Guide lines have a surface pair and an intersection pair.
        /// CanvasSettingsGuideLinesSelectedHeight holds "Surface Multiplier", so go by its value
        /// when pairing it with its color.
        /// </summary>
        public static string CanvasSettingsGuideLinesSurfaceColor = "Surface Color";
        public static string CanvasSettingsGuideLinesSelectedHeight = "Surface Multiplier";

        public static string CanvasSettingsGuideLinesIntersectionColor = "Intersection Color";
        public static string CanvasSettingsGuideLinesIntersectionWidth = "Intersection Multiplier";

        #endregion DisplaySettings

        #region Template
        /// <summary>
        /// Validation messages for a template with an unset part selection. Each ends in a period
        /// and can stand alone.
        /// </summary>
        public static string TemplateStructureSelectStartNotSet = "Template Start Structure Part Select not set.";
        public static string TemplateStructureSelectEndNotSet = "Template End Structure Part Select not set.";
        public static string TemplateStructureSelectIntermediateNotSet = "Template Intermediate Structure Part Select not set.";
        public static string TemplatePipeSelectNotSet = "Template Pipe Part Select not set.";
        /// <summary>
        /// These two name the start and end structure of a pipe in the template, rather than a part
        /// selection like the four above.
        /// </summary>
        public static string TemplateCustomStartStructureNotSet = "Template Pipe Start Structure not set.";
        public static string TemplateCustomEndStructureNotSet = "Template Pipe End Structure not set.";

        #endregion Template

        #region Parts

        /// <summary>
        /// Lookup failure messages for the three levels of part selection: list, family and size.
        /// </summary>
        public static string VmPartSelectPartsListNotFound = "Parts list not found.";
        public static string VmPartSelectPartsFamilyNotFound = "Parts family not found.";
        public static string VmPartSelectPartsPartSizeNotFound = "Parts size not found.";

        #endregion Parts

        #region ServiceConnectionCommands

        /// <summary>
        /// ProcessedService has no trailing punctuation or space, so a caller that appends an
        /// identifier supplies the separator. DoneUpdating is a complete sentence.
        /// </summary>
        public static string ProcessedService = "Processed service";
        public static string DoneUpdating = "Done updating.";
        /// <summary>
        /// The start and end node failures are separate messages, so a log shows which end of the
        /// branch link could not be created.
        /// </summary>
        public static string BranchLinkNodANotCreated = "Unable to create the start node for the branch link.";
        public static string BranchLinkNodBNotCreated = "Unable to create the end node for the branch link.";

        public static string Unknown = "Unknown";

        #endregion ServiceConnectionCommands

        #endregion SystemCommands

        #region(INFO)ServiceConnectionsManagerWindow

        /// <summary>
        /// Window title and tab headers. The Settings tab text matches several other "Settings"
        /// fields, which are separate members.
        /// </summary>
        public static string ServiceConnectionsManagerWindowTitle = "Service Connections Manager";
        public static string ServiceConnectionsManagerWindowTabItemHeaderServiceConnections = "Service Connections";
        public static string ServiceConnectionsManagerWindowTabItemHeaderSettings = "Settings";

        #endregion (INFO)ServiceConnectionsManagerWindow

        #region(UI - Settings)ServiceConnectionsSettingsUserControl

        /// <summary>
        /// The add and delete buttons again use "+" and "-". The tooltips in this region give the
        /// words "Add setting", "Remove setting", "Add template" and "Remove template".
        /// </summary>
        public static string ServiceConnectionsSettingsUserControlButtonContentAddSetting = "+";
        public static string ServiceConnectionsSettingsUserControlButtonContentDeleteSetting = "-";
        /// <summary>
        /// The trailing ": " separates the label from the setting name shown after it.
        /// </summary>
        public static string ServiceConnectionsSettingsUserControlLabelContentSetting = "Setting: ";
        public static string ServiceConnectionsSettingsUserControlToolTipAddSetting = "Add setting";
        public static string ServiceConnectionsSettingsUserControlToolTipDeleteSetting = "Remove setting";
        public static string ServiceConnectionsSettingsUserControlTabItemHeaderRuleSets = "Rule Sets";
        public static string ServiceConnectionsSettingsUserControlTabItemHeaderTemplates = "Templates";
        public static string ServiceConnectionsSettingsUserControlButtonContentDeleteTemplate = "-";
        public static string ServiceConnectionsSettingsUserControlButtonContentAddTemplate = "+";
        public static string ServiceConnectionsSettingsUserControlLabelContentTemplates = "Templates";
        public static string ServiceConnectionsSettingsUserControlToolTipAddTemplate = "Add template";
        public static string ServiceConnectionsSettingsUserControlToolTipDeleteTemplate = "Remove template";

        #endregion (UI - Settings)ServiceConnectionsSettingsUserControl

        #region(UI - Settings)ServiceConnectionsSettingUserControl

        /// <summary>
        /// Tab header covering both naming and tolerance inputs.
        /// </summary>
        public static string ServiceConnectionsSettingUserControlTabItemHeaderName = "Names and Tolerances";

        public static string ServiceConnectionsSettingStartStructure = "Start Structure";
        public static string ServiceConnectionsSettingEndStructure = "End Structure";
        public static string ServiceConnectionsSettingMainPipe = "Main Pipe";
        public static string ServiceConnectionsSettingSetting = "Setting";
        public static string ServiceConnectionsSettingRuleSet = "Rule Set";
        public static string ServiceConnectionsSettingTemplate = "Template";
        public static string ServiceConnectionsSettingSlope = "Slope";
        public static string ServiceConnectionsSettingElevation = "Elevation";
        public static string ServiceConnectionsSettingNetworkName = "Network Name";
        public static string ServiceConnectionsSettingRefSurfaceName = "Reference Surface Name";
        public static string ServiceConnectionsSettingRefAlignmentName = "Reference Alignment Name";
        public static string ServiceConnectionsSettingPartSizeName = "Part Size Name";
        public static string ServiceConnectionsSettingNextCounter = "Next Counter";
        /// <summary>
        /// ServiceConnectionsSettingUpstreamStructureDownName holds "Upper Structure Name", while
        /// its counterpart on the next line holds "Downstream Structure Name".
        /// </summary>
        public static string ServiceConnectionsSettingUpstreamStructureDownName = "Upper Structure Name";
        public static string ServiceConnectionsSettingDownstreamStructureName = "Downstream Structure Name";

        #endregion (UI - Settings)ServiceConnectionsSettingUserControl

        #region(UI - Start)ServiceConnectionsWindow

        /// <summary>
        /// Window title and the two tab headers of the starting window.
        /// </summary>
        public static string ServiceConnectionsWindowTitle = "Service Connections";
        public static string ServiceConnectionsWindowTabItemSelection = "Selection";
        public static string ServiceConnectionsWindowTabItemSettings = "Settings";

        #endregion (UI - Start)ServiceConnectionsWindow

        #region(UI - Template)TemplateElevationUserControl

        /// <summary>
        /// The elevation template has four group boxes and four part labels. The slope template
        /// below has the same layout without the connection box, the initial calculation box and
        /// the intermediate structure label.
        /// </summary>
        public static string TemplateElevationUserControlGroupBoxHeaderConnection = "Connection";
        public static string TemplateElevationUserControlGroupBoxHeaderDesignParameters = "Design Parameters";
        public static string TemplateElevationUserControlGroupBoxHeaderInitalElevationCalculation = "Inital Elevation Calculation";
        public static string TemplateElevationUserControlGroupBoxHeaderServiceConnectionParts = "Service Connection Parts";
        public static string TemplateElevationUserControlLabelContentPipe = "Pipe";
        public static string TemplateElevationUserControlLabelContentStructureEnd = "Structure End";
        public static string TemplateElevationUserControlLabelContentStructureIntermediate = "Structure Intermediate";
        public static string TemplateElevationUserControlLabelContentStructureStart = "Structure Start";

        #endregion (UI - Template)TemplateElevationUserControl

        #region(UI - Template)TemplateSlopeUserControl

        public static string TemplateSlopeUserControlGroupBoxHeaderDesignParameters = "Design Parameters";
        public static string TemplateSlopeUserControlGroupBoxHeaderServiceConnectionParts = "Service Connection Parts";
        public static string TemplateSlopeUserControlLabelContentPipe = "Pipe";
        public static string TemplateSlopeUserControlLabelContentStructureEnd = "Structure End";
        public static string TemplateSlopeUserControlLabelContentStructureStart = "Structure Start";

        #endregion (UI - Template)TemplateSlopeUserControl

        #region (UI - Template)TemplateTypeSelectUserControl

        /// <summary>
        /// "Starts With:" ends with a colon and no space, unlike the "Setting: " style labels, so
        /// whatever shows it supplies any gap before the value.
        /// </summary>
        public static string TemplateTypeSelectUserControlButtonContentOK = "OK";
        public static string TemplateTypeSelectUserControlButtonContentCancel = "Cancel";
        public static string TemplateTypeSelectUserControlStartWith = "Starts With:";

        #endregion (UI - Template)TemplateTypeSelectUserControl

        #region(Write Message)ServiceConnections

        /// <summary>
        /// Leading text for an error line. The trailing space lets the location be appended
        /// directly.
        /// </summary>
        public static string WriteMessageErrorIn = "Error in ";
        /// <summary>
        /// Section captions for an exception report: stack trace, inner exception, the ToString
        /// text and a generic error heading. None has a colon, so the caller adds separators.
        /// </summary>
        public static string WriteMessageStackTrace = "Stack Trace";
        public static string WriteMessageInnerException = "Inner Exception";
        public static string WriteMessageToString = "To String";
        public static string WriteMessageError = "Error";

        /// <summary>
        /// Messages ending with ':' expect a detail value after them, and the caller supplies any
        /// spacing.
        /// </summary>
        public static string WriteMessageConnectionStructureNotCalculated = "Connection Structure not calculated:";
        public static string WriteMessageConnectionStructureNotFound = "Connection Structure not found:";
        public static string WriteMessageConnectionStructureNotSet = "Connection Structure not set:";
        public static string WriteMessageIntersectionStructuresNotSet = "Intersection structures not set:";
        public static string WriteMessageEndStructureSlopeIntersectionPoint = "End structure cannot be slope when used as an intersection point.";

        public static string WriteMessageErrorExtendingPolyline = "Error extending polyline";
        /// <summary>
        /// Like the colon-ended messages above, this one expects a detail value after it. The
        /// polyline extension error on the line before it has no colon and stands alone.
        /// </summary>
        public static string WriteMessageErrorFindingIntersectionPoint = "Error finding intersection point:";
        public static string WriteMessageName = "Name";
        public static string WriteMessageZeroLengthPipeFound = "Zero length pipe found.";
        public static string WriteMessageUnableToExtendPipeToMainPipe = "Unable to extend pipe to main pipe";
        public static string WriteMessageUnableToFindLocation = "Unable to find location! Make sure the template is shorter than the laterals selected.";
        public static string WriteMessageOutsideLimits = "The calculated value is outside the limits of the service connection.";
        public static string WriteMessageUnableToFindIntersectionLocation = "Unable to find a valid intersection location! Make sure the elevations of the design are possible for this location.";
        public static string WriteMessageSurfaceNotProvided = "Surface not provided:";
        public static string WriteMessageUnableToFindSurfaceTarget = "Unable to find surface target!";
        public static string WriteMessageNoAutodeskConnPointsFound = "No Autodesk Connection Points found!";
        public static string WriteMessageTestDistance = "Minimum Separation Distance:";
        /// <summary>
        /// Trailing word for a distance message: "Minimum Separation Distance:" is followed by a
        /// number and then this text.
        /// </summary>
        public static string WriteMessageUnits = "units!";
        /// <summary>
        /// This message ends with "!" and is complete. WriteMessageNoStructuresFoundWithin on the
        /// next line stops mid-phrase with neither space nor colon, so the caller must add a space
        /// before the distance that completes it.
        /// </summary>
        public static string WriteMessageNoStructuresToConnectToFound = "No Structures to connect to found!";
        public static string WriteMessageNoStructuresFoundWithin = "No Structure found within";
        public static string WriteMessageUnableToCreatePipe = "Unable to create pipe.";
        public static string WriteMessageStartOrEndStructureNotFound = "Start or end structure not found.";
        public static string WriteMessagePartName = "Part Name:";
        public static string WriteMessageStartStructureNotFound = "Start structure not found.";
        /// <summary>
        /// Ends with a colon after "zero length", so the part identifier follows the reason.
        /// </summary>
        public static string WriteMessageUnableToCreatePipeForPart = "Unable to create pipe for part, zero length:";
        /// <summary>
        /// Messages ending in "Skipping." here and below report an item passed over. They are
        /// complete sentences, so nothing is expected to be appended.
        /// </summary>
        public static string WriteMessageObjectIsNotCorrect = "Object is not a pipe or polyline. Skipping.";
        public static string WriteMessageNoNewBranchesFound = "No new branches found. Make sure the selected polylins or graphs are within the tolerances.";
        public static string WriteMessageNoMainlinePipesFound = "No mainline pipes found for service connection linking.";
        public static string WriteMessageNoServiceConnectionsFound = "No service connection graphs found.";
        public static string WriteMessageLateralNetworkNull = "Unable to open service lateral network.";
        public static string WriteMessageNoObjectsFound = "No objects found for service connection linking.";
        public static string WriteMessageNoNewObjectsFound = "No new objects found for service connection linking.";
        public static string WriteMessageNoTemplateFound = "Unable to find template to apply to service connection!";
        /// <summary>
        /// A paired before-and-after label. Both end with a colon and no space.
        /// </summary>
        public static string WriteMessageOldValue = "Old value:";
        public static string WriteMessageNewValue = "New value:";
        /// <summary>
        /// These messages end with a space so an identifier can be appended without extra
        /// formatting.
        /// </summary>
        public static string WriteMessageUnableToFindServiceConnection = "Unable to find service connection to update: ";
        /// <summary>
        /// Unlike the message above it, this one ends with a colon and no space, so the caller
        /// supplies the gap before the detail.
        /// </summary>
        public static string WriteMessageUnableToProcessUpdate = "Unable to process update:";
        public static string WriteMessageUnableToCreateServiceNoBranches = "Unable to create service connection, no branches found.";
        public static string WriteMessageStartOrEndNodeNotFound = "Start or end node not found for the link. Skipping.";
        public static string WriteMessagePipeHasNoLengthSkipping = "Pipe has no length. Skipping.";
        public static string WriteMessagePipeNotFound = "Pipe was unable to be found. Skipping.";
        public static string WriteMessageStructureNotFound = "Structure was unable to be found. Skipping.";
        public static string WriteMessageMainPipeNodeNotFound = "Main Pipe Node was unable to be found. Skipping.";
        /// <summary>
        /// WriteMessageCurveNotFound has the same text as WriteMessagePipeNotFound, so the logged
        /// message alone does not tell a curve lookup from a pipe lookup.
        /// </summary>
        public static string WriteMessageCurveNotFound = "Pipe was unable to be found. Skipping.";
        public static string WriteMessageTemplateTypeMismatch = "Template type mismatch. Skipping.";
        public static string WriteMessagePolylineHasNoLengthSkipping = "Polyline has no length. Skipping.";
        /// <summary>
        /// These two end with ": " so an object name can follow directly. Unlike the Skipping
        /// messages before them, they expect appended text.
        /// </summary>
        public static string WriteMessageStructureNotCreated = "Structure was unable to be created: ";
        public static string WriteMessagePipeNotCreated = "Pipe was unable to be created: ";

        #endregion (Write Message)ServiceConnections

        #region BarsEditDoubleValue(Variables)

        /// <summary>
        /// Used as a variable name rather than display text, so changing it changes the name that
        /// depends on it.
        /// </summary>
        public static string BranchId = "BranchId";

        #endregion BarsEditDoubleValue(Variables)

        #region(Dialogs)

        /// <summary>
        /// Verbatim strings without backslashes or quotes hold the same text as ordinary literals.
        /// </summary>
        public static string ErrorCannotDeleteStartStructure = @"Cannot delete Start Structure.";
        public static string ErrorCannotDeleteEndStructure = @"Cannot delete End Structure.";
        public static string ErrorCannotMoveTheStartStructure = @"Cannot move the Start Structure.";
        public static string ErrorCannotMoveTheEndStructure = @"Cannot move the End Structure.";
        /// <summary>
        /// The four messages above name the start and end structures. These two cover moving any
        /// part to either end.
        /// </summary>
        public static string ErrorCannotMoveThePartToEnd = "Cannot move the part to the end.";
        public static string ErrorCannotMoveThePartToStart = "Cannot move the part to the start.";

        #endregion(Dialogs)
    }
}
