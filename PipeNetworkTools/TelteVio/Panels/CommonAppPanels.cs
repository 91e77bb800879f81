/*
 * Builds the shared About panel source for a product's Autodesk ribbon tab. It makes one button
 * per help, update, support, licensing, palette, ribbon and settings command, each with localized
 * text, a command name formatted with the product acronym, and named images from the given
 * resource context. The buttons are grouped into two row panels separated by a panel break, with a
 * large Settings button optionally placed before the break. The filled RibbonPanelSource is
 * returned without being attached to any panel or tab.
 */
using Autodesk.Windows;
using LanvoNo.Objects;
using LanvoNo.RibbonHelpers;
using RaldaTia.Localization;
using System;
using System.Windows.Controls;

namespace TelteVio.Panels
{
    /// <summary>
    /// Stateless; the single static method builds a fresh panel source on each call.
    /// </summary>
    public class CommonAppPanels
    {
        /// <summary>
        /// Create a ribbon panel for the about panel, and returns its panel source
        /// </summary>
        /// <param name="context">Resource manager context to pull images from mngr</param>
        /// <param name="productAcronym">Acronym used in command names and optionally the panel name</param>
        /// <param name="productName">Product name, used in descriptions</param>
        /// <param name="helpSource">Source of the context help for buttons</param>
        /// <param name="showSettings">True if should show settings button</param>
        /// <param name="includeAcronymOnPanelName">
        /// True if to append a dash and the product acronym to the About panel name
        /// e.g., "About - PNT" instead of "About"
        /// </param>
        public static RibbonPanelSource CreateAboutPanel(
            ResourceManagerContext context,
            string productAcronym,
            string productName,
            Uri helpSource,
            bool showSettings = true,
            bool includeAcronymOnPanelName = false)
        {
            // Initialize must receive the context before any Get32 or Get16 call below. Each
            // button then takes four images: Get32 and Get16 of a base resource name and of its
            // _Hover name.
            RibbonImageProvider.Initialize(context);

            // Create buttons for about panel
            RibbonButton btnCmd_Updates = Buttons.CreateRibbonButton(
                Commands.Btn_Updates_Text
                , String.Format(Commands.Btn_Updates_DescriptionCurrent, productName)
                , String.Format(Commands.Btn_Updates_Command, productAcronym)
                , Orientation.Horizontal
                , RibbonItemSize.Standard
                , RibbonImageProvider.Get32("Cmd_Updates_256x256")
                , RibbonImageProvider.Get16("Cmd_Updates_256x256")
                , RibbonImageProvider.Get32("Cmd_Updates_Hover_256x256")
                , RibbonImageProvider.Get16("Cmd_Updates_Hover_256x256")
                , helpSource, true);
            // Command strings are format strings that take the acronym, so one builder serves
            // several products. The descriptions of Updates, About, Help, Support and Settings
            // also take the product name; the others are used as they are.
            RibbonButton btnCmd_About = Buttons.CreateRibbonButton(
                Commands.Btn_About_Text
                , String.Format(Commands.Btn_About_Desc, productName)
                , String.Format(Commands.Btn_About_Command, productAcronym)
                , Orientation.Horizontal
                , RibbonItemSize.Standard
                , RibbonImageProvider.Get32("Cmd_About_256x256")
                , RibbonImageProvider.Get16("Cmd_About_256x256")
                , RibbonImageProvider.Get32("Cmd_About_Hover_256x256")
                , RibbonImageProvider.Get16("Cmd_About_Hover_256x256")
                , helpSource, true);
            // Help is created here but placed in aboutRow1, not in the top row with About.
            RibbonButton btnCmd_Help = Buttons.CreateRibbonButton(
                Commands.Btn_Help_Text
                , String.Format(Commands.Btn_Help_Desc, productName)
                , String.Format(Commands.Btn_Help_Command, productAcronym)
                , Orientation.Horizontal
                , RibbonItemSize.Standard
                , RibbonImageProvider.Get32("Cmd_Help_256x256")
                , RibbonImageProvider.Get16("Cmd_Help_256x256")
                , RibbonImageProvider.Get32("Cmd_Help_Hover_256x256")
                , RibbonImageProvider.Get16("Cmd_Help_Hover_256x256")
                , helpSource, true);
            // The description is used unformatted, so this text is the same for every product.
            RibbonButton btnCmd_ResetPalette = Buttons.CreateRibbonButton(
                Commands.Btn_ResetPalette_Text
                , Commands.Btn_ResetPalette_Desc
                , String.Format(Commands.Btn_ResetPalette_Command, productAcronym)
                , Orientation.Horizontal
                , RibbonItemSize.Standard
                , RibbonImageProvider.Get32("Cmd_ResetPalette_256x256")
                , RibbonImageProvider.Get16("Cmd_ResetPalette_256x256")
                , RibbonImageProvider.Get32("Cmd_ResetPalette_Hover_256x256")
                , RibbonImageProvider.Get16("Cmd_ResetPalette_Hover_256x256")
                , helpSource, true);
            RibbonButton btnCmd_LoadRibbon = Buttons.CreateRibbonButton(
                Commands.Btn_LoadRib_Text
                , Commands.Btn_LoadRib_Desc
                , String.Format(Commands.Btn_LoadRib_Command, productAcronym)
                , Orientation.Horizontal
                , RibbonItemSize.Standard
                , RibbonImageProvider.Get32("Cmd_LoadRibbon_256x256")
                , RibbonImageProvider.Get16("Cmd_LoadRibbon_256x256")
                , RibbonImageProvider.Get32("Cmd_LoadRibbon_Hover_256x256")
                , RibbonImageProvider.Get16("Cmd_LoadRibbon_Hover_256x256")
                , helpSource, true);
            RibbonButton btnCmd_Support = Buttons.CreateRibbonButton(
                Commands.Btn_Support_Text
                , String.Format(Commands.Btn_Support_Desc, productName)
                , String.Format(Commands.Btn_Support_Command, productAcronym)
                , Orientation.Horizontal
                , RibbonItemSize.Standard
                , RibbonImageProvider.Get32("Cmd_Support_256x256")
                , RibbonImageProvider.Get16("Cmd_Support_256x256")
                , RibbonImageProvider.Get32("Cmd_Support_Hover_256x256")
                , RibbonImageProvider.Get16("Cmd_Support_Hover_256x256")
                , helpSource, true);
            // These BorrowLicense images are reused by the two license buttons below, so the three
            // license buttons are told apart only by their text.
            RibbonButton btnCmd_BorrowLicense = Buttons.CreateRibbonButton(
                Commands.Btn_BorrowLic_Text
                , Commands.Btn_BorrowLic_Desc
                , String.Format(Commands.Btn_BorrowLic_Command, productAcronym)
                , Orientation.Horizontal
                , RibbonItemSize.Standard
                , RibbonImageProvider.Get32("Cmd_BorrowLicense_256x256")
                , RibbonImageProvider.Get16("Cmd_BorrowLicense_256x256")
                , RibbonImageProvider.Get32("Cmd_BorrowLicense_Hover_256x256")
                , RibbonImageProvider.Get16("Cmd_BorrowLicense_Hover_256x256")
                , helpSource, true);
            // This button's command is formatted the same way and is placed in aboutRow1, a row
            // panel; that is the layout Notifications searches when it looks for the panel hosting
            // a button.
            RibbonButton btnCmd_ToggleCommandUpdates = Buttons.CreateRibbonButton(
                Commands.Btn_ToggleUpdateIdentifier_Text
                , Commands.Btn_ToggleUpdateIdentifier_Desc
                , String.Format(Commands.Btn_ToggleUpdateIdentifier_Command, productAcronym)
                , Orientation.Horizontal
                , RibbonItemSize.Standard
                , RibbonImageProvider.Get32("Cmd_ToggleCommandUpdates_256x256")
                , RibbonImageProvider.Get16("Cmd_ToggleCommandUpdates_256x256")
                , RibbonImageProvider.Get32("Cmd_ToggleCommandUpdates_Hover_256x256")
                , RibbonImageProvider.Get16("Cmd_ToggleCommandUpdates_Hover_256x256")
                , helpSource, true);
            // Settings is the only Vertical, Large button. It is always built, but it is added to
            // the panel only when showSettings is true.
            RibbonButton btnCmd_Settings = Buttons.CreateRibbonButton(
                Commands.Btn_Settings_Text
                , String.Format(Commands.Btn_Settings_Desc, productName)
                , String.Format(Commands.Btn_Settings_Command, productAcronym)
                , Orientation.Vertical
                , RibbonItemSize.Large
                , RibbonImageProvider.Get32("Cmd_Settings_256x256")
                , RibbonImageProvider.Get16("Cmd_Settings_256x256")
                , RibbonImageProvider.Get32("Cmd_Settings_Hover_256x256")
                , RibbonImageProvider.Get16("Cmd_Settings_Hover_256x256")
                , helpSource, true);

            // License Who Has and License Stand Alone reuse the BorrowLicense images.
            RibbonButton btnCmd_LicenseWhohas = Buttons.CreateRibbonButton(
                Commands.Btn_LicenseWhohas_Text
                , Commands.Btn_LicenseWhohas_Desc
                , String.Format(Commands.Btn_LicenseWhohas_Command, productAcronym)
                , Orientation.Horizontal
                , RibbonItemSize.Standard
                , RibbonImageProvider.Get32("Cmd_BorrowLicense_256x256")
                , RibbonImageProvider.Get16("Cmd_BorrowLicense_256x256")
                , RibbonImageProvider.Get32("Cmd_BorrowLicense_Hover_256x256")
                , RibbonImageProvider.Get16("Cmd_BorrowLicense_Hover_256x256")
                , helpSource, true);

            RibbonButton btnCmd_LicenseStandAlone = Buttons.CreateRibbonButton(
                Commands.Btn_LicenseStandAlone_Text
                , Commands.Btn_LicenseStandAlone_Desc
                , String.Format(Commands.Btn_LicenseStandAlone_Command, productAcronym)
                , Orientation.Horizontal
                , RibbonItemSize.Standard
                , RibbonImageProvider.Get32("Cmd_BorrowLicense_256x256")
                , RibbonImageProvider.Get16("Cmd_BorrowLicense_256x256")
                , RibbonImageProvider.Get32("Cmd_BorrowLicense_Hover_256x256")
                , RibbonImageProvider.Get16("Cmd_BorrowLicense_Hover_256x256")
                , helpSource, true);

            // Create panel for about page
            //{ Help | Reset Palette | -- }
            //{ Load Ribbon | ToggleUpdates | -- }
            //{ License Stand Alone | -- }
            //{ Borrow License | License Who Has }
            RibbonRowPanel aboutRow1 = new RibbonRowPanel();
            // Items in a row panel flow left to right, and each RibbonRowBreak starts a new row,
            // which gives the four rows laid out above.
            aboutRow1.Items.Add(btnCmd_Help);
            aboutRow1.Items.Add(btnCmd_ResetPalette);
            aboutRow1.Items.Add(new RibbonRowBreak());
            aboutRow1.Items.Add(btnCmd_LoadRibbon);
            aboutRow1.Items.Add(btnCmd_ToggleCommandUpdates);
            aboutRow1.Items.Add(new RibbonRowBreak());
            aboutRow1.Items.Add(btnCmd_LicenseStandAlone);
            aboutRow1.Items.Add(new RibbonRowBreak());
            aboutRow1.Items.Add(btnCmd_BorrowLicense);
            aboutRow1.Items.Add(btnCmd_LicenseWhohas);

            RibbonPanelSource aboutPanel = new RibbonPanelSource();
            if (includeAcronymOnPanelName)
            {
                aboutPanel.Title = Commands.Panel_About + " - " + productAcronym;
            }
            else
            {
                aboutPanel.Title = Commands.Panel_About;
            }
            // The break is created here but added only after the top row and the optional Settings
            // button. In the Autodesk ribbon, items after a RibbonPanelBreak go to the panel's
            // slide-out area, so aboutRow1 stays hidden until the panel is expanded.
            RibbonPanelBreak aboutBreak0 = new RibbonPanelBreak();
            //{ About | -- | Updates | -- | Support }
            RibbonRowPanel aboutRow0 = new RibbonRowPanel();
            // The two row breaks put About, Updates and Support on three separate rows.
            aboutRow0.Items.Add(btnCmd_About);
            aboutRow0.Items.Add(new RibbonRowBreak());
            aboutRow0.Items.Add(btnCmd_Updates);
            aboutRow0.Items.Add(new RibbonRowBreak());
            aboutRow0.Items.Add(btnCmd_Support);

            aboutPanel.Items.Add(aboutRow0);

            // With showSettings false, the panel goes straight from the top row to the break.
            if (showSettings)
            {
                aboutPanel.Items.Add(btnCmd_Settings);
            }

            // The order of the Items.Add calls sets the display order: top row, optional Settings,
            // break, then aboutRow1.
            aboutPanel.Items.Add(aboutBreak0);
            aboutPanel.Items.Add(aboutRow1);
            // Only the source is returned; wrapping it in a RibbonPanel and adding it to a tab is
            // left to the caller.
            return aboutPanel;
        }
    }
}
