using RaldaTia.Localization;
using LanvoNo.Objects;
using LanvoNo.RibbonHelpers;
using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Windows;
namespace TelteVio.Panels
{
    /// <summary>
    /// Builds the two three-row button stacks of the slope-across-pipes panel and inserts them into
    /// a panel source supplied by the caller.
    /// </summary>
    public class SlopeAcrossPipesPanels
    {
        //creates the ribbon item collections
        public static RibbonPanelSource CreateSlopeAcrossPipesPanel(ResourceManagerContext context, RibbonPanelSource panelSource, string productAcronym, Uri helpSource)
        {
            // Must run before any Get16 or Get32 call below, because the image provider throws
            // InvalidOperationException until it has a context.
            RibbonImageProvider.Initialize(context);
            // Each button command is a localized format string whose {0} is filled with
            // productAcronym, so the same resources serve every product prefix.
            RibbonButton PSinglebtn;
            //List final button result
            PSinglebtn =
               Buttons.CreateRibbonButton(Commands.Btn_PipeSlopeSing_Text,
                                         Commands.Btn_PipeSlopeSing_Desc,
                                         string.Format(Commands.Btn_PipeSlopeSing_Command, productAcronym),
                                         Orientation.Horizontal, //Horizontal or vertical representation 
                                         RibbonItemSize.Standard, //Standard or Large  
                                         RibbonImageProvider.Get32("Cmd_PipeSlopeSingle_256x256"),// resource name of large image
                                         RibbonImageProvider.Get16("Cmd_PipeSlopeSingle_256x256"), // resource name of small image
                                         RibbonImageProvider.Get32("Cmd_PipeSlopeSingle_Hover_256x256"),// resource name of large hover image
                                         RibbonImageProvider.Get16("Cmd_PipeSlopeSingle_Hover_256x256"), // resource name of small hover image,
                                         helpSource);


            // Second button of the first stack, built the same way as the single pipe slope
            // button.
            RibbonButton PSplebtn;
            //List final button result
            PSplebtn =
               Buttons.CreateRibbonButton(Commands.Btn_PipeSlopeMult_Text,
                                         Commands.Btn_PipeSlopeMult_Desc,
                                         string.Format(Commands.Btn_PipeSlopeMult_Command, productAcronym),
                                         Orientation.Horizontal, //Horizontal or vertical representation 
                                         RibbonItemSize.Standard, //Standard or Large  
                                         RibbonImageProvider.Get32("Cmd_PipeSlopeMultiple_256x256"),// resource name of large image
                                         RibbonImageProvider.Get16("Cmd_PipeSlopeMultiple_256x256"), // resource name of small image
                                         RibbonImageProvider.Get32("Cmd_PipeSlopeMultiple_Hover_256x256"),// resource name of large hover image
                                         RibbonImageProvider.Get16("Cmd_PipeSlopeMultiple_Hover_256x256"), // resource name of small hover image,
                                         helpSource);

            // First button of the second stack; the resource names, including their spelling, must
            // match the resource keys exactly or the image comes back null.
            RibbonButton DropSeqDatabtn;
                //List final button result
                DropSeqDatabtn =
                   Buttons.CreateRibbonButton(Commands.Btn_StructAssignDrop_Text,
                                             Commands.Btn_StructAssignDrop_Desc,
                                             string.Format(Commands.Btn_StructAssignDrop_Command, productAcronym),
                                             Orientation.Horizontal, //Horizontal or vertical representation 
                                             RibbonItemSize.Standard, //Standard or Large  
                                             RibbonImageProvider.Get32("Cmd_AssignStrucutreDrops_256x256"),// resource name of large image
                                             RibbonImageProvider.Get16("Cmd_AssignStrucutreDrops_256x256"), // resource name of small image
                                             RibbonImageProvider.Get32("Cmd_AssignStrucutreDrops_Hover_256x256"),// resource name of large hover image
                                             RibbonImageProvider.Get16("Cmd_AssignStrucutreDrops_Hover_256x256"), // resource name of small hover image,
                                             helpSource);

            // Second button of the second stack, built the same way as the drop assignment button.
            RibbonButton NoDropSkipbtn;
                //List final button result
                NoDropSkipbtn =
                   Buttons.CreateRibbonButton(Commands.Btn_StructureAssignSkip_Text,
                                             Commands.Btn_StructureAssignSkip_Desc,
                                             string.Format(Commands.Btn_StructureAssignSkip_Command, productAcronym),
                                             Orientation.Horizontal, //Horizontal or vertical representation 
                                             RibbonItemSize.Standard, //Standard or Large  
                                             RibbonImageProvider.Get32("Cmd_AssignStructureSkips_256x256"),// resource name of large image
                                             RibbonImageProvider.Get16("Cmd_AssignStructureSkips_256x256"), // resource name of small image
                                             RibbonImageProvider.Get32("Cmd_AssignStructureSkips_Hover_256x256"),// resource name of large hover image
                                             RibbonImageProvider.Get16("Cmd_AssignStructureSkips_Hover_256x256"), // resource name of small hover image,
                                             helpSource);

            // Third button of the second stack.
            RibbonButton PipeSlopeclbtn;
            //List final button result
            PipeSlopeclbtn =
                   Buttons.CreateRibbonButton(Commands.Btn_AssignPipeSlope_Text,
                                             Commands.Btn_AssignPipeSlope_Desc,
                                             string.Format(Commands.Btn_AssignPipeSlope_Command, productAcronym),
                                             Orientation.Horizontal, //Horizontal or vertical representation 
                                             RibbonItemSize.Standard, //Standard or Large  
                                             RibbonImageProvider.Get32("Cmd_AssignPipeSlopes_256x256"),// resource name of large image
                                             RibbonImageProvider.Get16("Cmd_AssignPipeSlopes_256x256"), // resource name of small image
                                             RibbonImageProvider.Get32("Cmd_AssignPipeSlopes_Hover_256x256"),// resource name of large hover image
                                             RibbonImageProvider.Get16("Cmd_AssignPipeSlopes_Hover_256x256"), // resource name of small hover image,
                                             helpSource);

            // The settings manager button goes into the first stack, not the second, despite being
            // declared after the assignment buttons.
            RibbonButton PipeSlopettMgrbtn;
            //List final button result
            PipeSlopettMgrbtn =
               Buttons.CreateRibbonButton(Commands.Btn_ExtSettMgr_Text,
                                         Commands.Btn_ExtSettMgr_Desc,
                                         string.Format(Commands.Btn_ExtSettMgr_Command, productAcronym),
                                         Orientation.Horizontal, //Horizontal or vertical representation 
                                         RibbonItemSize.Standard, //Standard or Large  
                                         RibbonImageProvider.Get32("Cmd_ExtendedSettingsManager_256x256"),// resource name of large image
                                         RibbonImageProvider.Get16("Cmd_ExtendedSettingsManager_256x256"), // resource name of small image
                                         RibbonImageProvider.Get32("Cmd_ExtendedSettingsManager_Hover_256x256"),// resource name of large hover image
                                         RibbonImageProvider.Get16("Cmd_ExtendedSettingsManager_Hover_256x256"), // resource name of small hover image,
                                         helpSource);
            // The title is what Panels.DoesTabContainPanelName compares against, so changing it
            // changes whether an existing panel is found.
            panelSource.Title = Product.SlopeAcrossPipes;

            //create Slope Across Pipe Ribbon Panels
            RibbonRowPanel singlePipes = new RibbonRowPanel();
            singlePipes.Items.Add(PSinglebtn);
            // A row break between buttons stacks them vertically inside the row panel, giving
            // three rows per stack.
            singlePipes.Items.Add(new RibbonRowBreak());
            singlePipes.Items.Add(PSplebtn);
            singlePipes.Items.Add(new RibbonRowBreak());
            singlePipes.Items.Add(PipeSlopettMgrbtn);

            //create Slope Across Pipe Ribbon Panels
            RibbonRowPanel multipPipes = new RibbonRowPanel();
            multipPipes.Items.Add(DropSeqDatabtn);
            multipPipes.Items.Add(new RibbonRowBreak());
            multipPipes.Items.Add(NoDropSkipbtn);
            multipPipes.Items.Add(new RibbonRowBreak());
            multipPipes.Items.Add(PipeSlopeclbtn);
            // Inserting at index 2 and then 3 assumes the panel source already holds at least two
            // items; with fewer, Insert throws ArgumentOutOfRangeException.
            panelSource.Items.Insert(2, singlePipes);
            // Inserted after singlePipes so the two stacks appear side by side in that order.
            panelSource.Items.Insert(3, multipPipes);
            return panelSource;
        }
    }
}
