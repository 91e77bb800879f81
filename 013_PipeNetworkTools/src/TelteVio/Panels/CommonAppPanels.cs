/*
 * Builds the About ribbon panel shared by the application's products. Each command button comes
 * from Buttons.CreateRibbonButton with localized text, a command string formatted with the product
 * acronym, 32 and 16 pixel images plus hover variants from RibbonImageProvider, and one shared
 * help Uri. The buttons are then grouped into two row panels split by a panel break, with an
 * optional large Settings button placed before the break. RibbonImageProvider is initialized with
 * the caller's resource context on entry, before any image is fetched.
 */
using System;
using Autodesk.Windows;
using LanvoNo.Objects;
using LanvoNo.RibbonHelpers;
using RaldaTia.Localization;
using System.Windows.Controls;


namespace TelteVio.Panels
{
	/// <summary>
	/// Holds only a static method, so it is used without creating an instance.
	/// </summary>
	public class CommonAppPanels
	{
		/// <summary>
		/// Returns a new panel on each call. productName fills the placeholder in several
		/// descriptions, and productAcronym fills every command string and, when
		/// includeAcronymOnPanelName is true, the title. showSettings only decides whether the
		/// Settings button is added, since that button is built either way.
		/// </summary>
		public static RibbonPanelSource CreateAboutPanel(ResourceManagerContext context, string productAcronym, string productName, Uri helpSource, bool showSettings = true, bool includeAcronymOnPanelName = false)
		{
			// Must run before the Get32 and Get16 calls below, which read their images through the
			// context set here.
			RibbonImageProvider.Initialize(context);

			// Each button takes a text, a description formatted with productName, and a command
			// formatted with productAcronym. For example, a {0} in the command text becomes the
			// acronym. It also takes its layout and size, four images from the normal and Hover
			// keys, and the shared help Uri.
			RibbonButton btnUpdates = Buttons.CreateRibbonButton(
				RaldaTia.Localization.Commands.Btn_Updates_Text,
				string.Format(RaldaTia.Localization.Commands.Btn_Updates_DescriptionCurrent, productName),
				string.Format(RaldaTia.Localization.Commands.Btn_Updates_Command, productAcronym),
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_Updates_256x256"),
				RibbonImageProvider.Get16("Cmd_Updates_256x256"),
				RibbonImageProvider.Get32("Cmd_Updates_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_Updates_Hover_256x256"),
				helpSource
			);

			// About and Help follow the same pattern as Updates; only the Settings button differs,
			// being vertical and large.
			RibbonButton btnAbout = Buttons.CreateRibbonButton(
				RaldaTia.Localization.Commands.Btn_About_Text,
				string.Format(RaldaTia.Localization.Commands.Btn_About_Desc, productName),
				string.Format(RaldaTia.Localization.Commands.Btn_About_Command, productAcronym),
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_About_256x256"),
				RibbonImageProvider.Get16("Cmd_About_256x256"),
				RibbonImageProvider.Get32("Cmd_About_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_About_Hover_256x256"),
				helpSource
			);

			RibbonButton btnHelp = Buttons.CreateRibbonButton(
				RaldaTia.Localization.Commands.Btn_Help_Text,
				string.Format(RaldaTia.Localization.Commands.Btn_Help_Desc, productName),
				string.Format(RaldaTia.Localization.Commands.Btn_Help_Command, productAcronym),
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_Help_256x256"),
				RibbonImageProvider.Get16("Cmd_Help_256x256"),
				RibbonImageProvider.Get32("Cmd_Help_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_Help_Hover_256x256"),
				helpSource
			);

			// Reset Palette
			RibbonButton btnResetPalette = Buttons.CreateRibbonButton(
				RaldaTia.Localization.Commands.Btn_ResetPalette_Text,
				RaldaTia.Localization.Commands.Btn_ResetPalette_Desc,
				string.Format(RaldaTia.Localization.Commands.Btn_ResetPalette_Command, productAcronym),
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_ResetPalette_256x256"),
				RibbonImageProvider.Get16("Cmd_ResetPalette_256x256"),
				RibbonImageProvider.Get32("Cmd_ResetPalette_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_ResetPalette_Hover_256x256"),
				helpSource
			);

			// Load Ribbon
			RibbonButton btnLoadRibbon = Buttons.CreateRibbonButton(
				RaldaTia.Localization.Commands.Btn_LoadRib_Text,
				RaldaTia.Localization.Commands.Btn_LoadRib_Desc,
				string.Format(RaldaTia.Localization.Commands.Btn_LoadRib_Command, productAcronym),
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_LoadRibbon_256x256"),
				RibbonImageProvider.Get16("Cmd_LoadRibbon_256x256"),
				RibbonImageProvider.Get32("Cmd_LoadRibbon_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_LoadRibbon_Hover_256x256"),
				helpSource
			);

			// Support
			RibbonButton btnSupport = Buttons.CreateRibbonButton(
				RaldaTia.Localization.Commands.Btn_Support_Text,
				string.Format(RaldaTia.Localization.Commands.Btn_Support_Desc, productName),
				string.Format(RaldaTia.Localization.Commands.Btn_Support_Command, productAcronym),
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_Support_256x256"),
				RibbonImageProvider.Get16("Cmd_Support_256x256"),
				RibbonImageProvider.Get32("Cmd_Support_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_Support_Hover_256x256"),
				helpSource
			);


			// Borrow License
			RibbonButton btnBorrowLicense = Buttons.CreateRibbonButton(
				RaldaTia.Localization.Commands.Btn_BorrowLic_Text,
				RaldaTia.Localization.Commands.Btn_BorrowLic_Desc,
				string.Format(RaldaTia.Localization.Commands.Btn_BorrowLic_Command, productAcronym),
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_BorrowLicense_256x256"),
				RibbonImageProvider.Get16("Cmd_BorrowLicense_256x256"),
				RibbonImageProvider.Get32("Cmd_BorrowLicense_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_BorrowLicense_Hover_256x256"),
				helpSource
			);

			// Toggle Command Updates
			RibbonButton btnToggleUpdateIdentifier = Buttons.CreateRibbonButton(
				RaldaTia.Localization.Commands.Btn_ToggleUpdateIdentifier_Text,
				RaldaTia.Localization.Commands.Btn_ToggleUpdateIdentifier_Desc,
				string.Format(RaldaTia.Localization.Commands.Btn_ToggleUpdateIdentifier_Command, productAcronym),
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_ToggleCommandUpdates_256x256"),
				RibbonImageProvider.Get16("Cmd_ToggleCommandUpdates_256x256"),
				RibbonImageProvider.Get32("Cmd_ToggleCommandUpdates_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_ToggleCommandUpdates_Hover_256x256"),
				helpSource
			);

			// Settings
			RibbonButton btnSettings = Buttons.CreateRibbonButton(
				RaldaTia.Localization.Commands.Btn_Settings_Text,
				string.Format(RaldaTia.Localization.Commands.Btn_Settings_Desc, productName),
				string.Format(RaldaTia.Localization.Commands.Btn_Settings_Command, productAcronym),
				Orientation.Vertical,
				RibbonItemSize.Large,
				RibbonImageProvider.Get32("Cmd_Settings_256x256"),
				RibbonImageProvider.Get16("Cmd_Settings_256x256"),
				RibbonImageProvider.Get32("Cmd_Settings_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_Settings_Hover_256x256"),
				helpSource
			);



			// License check buttons
			RibbonButton licenseWhohasButton = Buttons.CreateRibbonButton(
				RaldaTia.Localization.Commands.Btn_LicenseWhohas_Text,
				RaldaTia.Localization.Commands.Btn_LicenseWhohas_Desc,
				string.Format(RaldaTia.Localization.Commands.Btn_LicenseWhohas_Command, productAcronym),
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_BorrowLicense_256x256"),
				RibbonImageProvider.Get16("Cmd_BorrowLicense_256x256"),
				RibbonImageProvider.Get32("Cmd_BorrowLicense_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_BorrowLicense_Hover_256x256"),
				helpSource
			);

			// Uses the same four BorrowLicense image keys as the Borrow License and Who Has
			// buttons, so all three license buttons show one icon.
			RibbonButton licenseStandaloneButton = Buttons.CreateRibbonButton(
				RaldaTia.Localization.Commands.Btn_LicenseStandAlone_Text,
				RaldaTia.Localization.Commands.Btn_LicenseStandAlone_Desc,
				string.Format(RaldaTia.Localization.Commands.Btn_LicenseStandAlone_Command, productAcronym),
				Orientation.Horizontal,
				RibbonItemSize.Standard,
				RibbonImageProvider.Get32("Cmd_BorrowLicense_256x256"),
				RibbonImageProvider.Get16("Cmd_BorrowLicense_256x256"),
				RibbonImageProvider.Get32("Cmd_BorrowLicense_Hover_256x256"),
				RibbonImageProvider.Get16("Cmd_BorrowLicense_Hover_256x256"),
				helpSource
			);


			// Rows below the panel break: Help + ResetPalette, LoadRibbon + ToggleUpdates, licence buttons
			RibbonRowPanel row1 = new RibbonRowPanel();
			// RibbonRowBreak ends a row inside the row panel, so row1 traced in order gives four
			// rows: Help and Reset Palette, Load Ribbon and Toggle Updates, the standalone license
			// button alone, then Borrow License and Who Has.
			row1.Items.Add(btnHelp);
			row1.Items.Add(btnResetPalette);
			row1.Items.Add(new RibbonRowBreak());
			row1.Items.Add(btnLoadRibbon);
			row1.Items.Add(btnToggleUpdateIdentifier);
			row1.Items.Add(new RibbonRowBreak());
			row1.Items.Add(licenseStandaloneButton);
			row1.Items.Add(new RibbonRowBreak());
			row1.Items.Add(btnBorrowLicense);
			row1.Items.Add(licenseWhohasButton);


			// Panel title format: "About - PNP"
			RibbonPanelSource aboutPanel = new RibbonPanelSource();
			// With false the title is the localized About label alone, so panels built for
			// different products get the same title.
			if (includeAcronymOnPanelName)
			{
				aboutPanel.Title = RaldaTia.Localization.Commands.Panel_About + " - " + productAcronym;
			}
			else
			{
				aboutPanel.Title = RaldaTia.Localization.Commands.Panel_About;
			}

			// Items added after this break (only row1) are set apart from the part of the panel
			// before it.
			RibbonPanelBreak row2Break = new RibbonPanelBreak();



			// About, Updates and Support each end up on their own row, giving a three-row stack.
			RibbonRowPanel row2 = new RibbonRowPanel();
			row2.Items.Add(btnAbout);
			row2.Items.Add(new RibbonRowBreak());
			row2.Items.Add(btnUpdates);
			row2.Items.Add(new RibbonRowBreak());
			row2.Items.Add(btnSupport);

			// The order of the Add calls sets the layout: row2, then the large Settings button
			// when showSettings is true, then the break, then row1.
			aboutPanel.Items.Add(row2);
			if (showSettings) aboutPanel.Items.Add(btnSettings);
			aboutPanel.Items.Add(row2Break);
			aboutPanel.Items.Add(row1);

			return aboutPanel;
		}
	}
}
