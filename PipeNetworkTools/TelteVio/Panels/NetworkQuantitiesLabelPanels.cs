/*
 * Adds a large, vertical network quantities label button with normal and hover icons to a
 * caller-supplied ribbon panel source and sets the panel's title, returning that same instance.
 */
using Autodesk.Windows;
using LanvoNo.Objects;
using LanvoNo.RibbonHelpers;
using RaldaTia.Localization;
using System;
using System.Windows.Controls;

namespace TelteVio.Panels
{
    public class NetworkQuantitiesLabelPanels
    {
        public static RibbonPanelSource CreateNetworkQuantitiesPanel(
            ResourceManagerContext context,
            RibbonPanelSource panelSource,
            string productAcronym,
            Uri? helpSource)
        {
            // Runs before the Get32 and Get16 image lookups below, which take no context of their
            // own.
            RibbonImageProvider.Initialize(context);

            // The command string is the format template filled with productAcronym; each ! asserts
            // that its image lookup returned non-null.
            var networkQuantitiesLabelButton = Buttons.CreateRibbonButton(
                Commands.Btn_Quantities_Text,
                Commands.Btn_Quantities_Desc,
                string.Format(Commands.Btn_Quantities_Command, productAcronym),
                Orientation.Vertical,
                RibbonItemSize.Large,
                RibbonImageProvider.Get32("Cmd_NetworkQuantitiesLabel_256x256")!,
                RibbonImageProvider.Get16("Cmd_NetworkQuantitiesLabel_256x256")!,
                RibbonImageProvider.Get32("Cmd_NetworkQuantitiesLabel_Hover_256x256")!,
                RibbonImageProvider.Get16("Cmd_NetworkQuantitiesLabel_Hover_256x256")!,
                helpSource,
                showText: true);

            panelSource.Title = Product.NetworkQuantitiesLabel;
            // Index 1 puts the button after the first existing item, so the panel is expected to
            // hold at least one item already.
            panelSource.Items.Insert(1, networkQuantitiesLabelButton);

            return panelSource;
        }
    }
}
