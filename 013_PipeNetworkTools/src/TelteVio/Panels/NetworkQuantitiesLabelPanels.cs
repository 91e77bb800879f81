/*
 * Fills a caller-supplied ribbon panel source for the network quantities label command. It
 * initializes RibbonImageProvider with the given context, builds one large button, inserts it into
 * the existing panel, then retitles and returns that same panel.
 */
using System;
using Autodesk.Windows;
using LanvoNo.Objects;
using LanvoNo.RibbonHelpers;
using RaldaTia.Localization;
using System.Windows.Controls;


namespace TelteVio.Panels
{
	public class NetworkQuantitiesLabelPanels
	{
		public static RibbonPanelSource CreateNetworkQuantitiesPanel(ResourceManagerContext context, RibbonPanelSource panelSource, string productAcronym, Uri helpSource)
		{
			// Ensure RibbonImageProvider is initialized with the correct ResourceManagerContext
			RibbonImageProvider.Initialize(context);

			RibbonButton btnQuantity = Buttons.CreateRibbonButton(
				RaldaTia.Localization.Commands.Btn_Quantities_Text,
				RaldaTia.Localization.Commands.Btn_Quantities_Desc,
				string.Format(RaldaTia.Localization.Commands.Btn_Quantities_Command, productAcronym),
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_NetworkQuantitiesLabel_256x256"),
				RibbonImageProvider.Get16("Cmd_NetworkQuantitiesLabel_256x256"),
				RibbonImageProvider.Get32("Cmd_NetworkQuantitiesLabel_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_NetworkQuantitiesLabel_Hover_256x256"),
				helpSource
			);

			panelSource.Title = RaldaTia.Localization.Product.NetworkQuantitiesLabel;
			// Index 1 puts the button after the panel's first item. Insert needs at least one item
			// already present, so on an empty Items collection it fails with an out-of-range
			// index.
			panelSource.Items.Insert(1, btnQuantity);
			return panelSource;
		}
	}
}
