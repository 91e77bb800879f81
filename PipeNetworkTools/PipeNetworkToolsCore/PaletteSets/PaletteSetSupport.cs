/*
 * Builds and shows one shared AutoCAD palette set with three tabs, each hosting a WPF support
 * control that is bound to a view model holding a tab name and a web address. ShowSupportPalette
 * creates the palette set on its first call and stores it in a static field, so later calls only
 * make the existing one visible again. FixPaletteSize nudges the size after the tabs are added,
 * and ResetPalette restores size, docking and style.
 */
using System;
using System.Drawing;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using RaldaTia.Localization;
using Autodesk.AutoCAD.Windows;
using MELMEVEX_AppCoreResources.UI;
using System.Windows.Forms.Integration;
using MELMEVEX_AppCoreResources.Core;
using PipeNetworkTools;
using PipeNetworkTools.Objects;
using AppCommon = PipeNetworkTools.Objects.AppCommon;

namespace PipeNetworkToolsCore.PaletteSets
{
    public class PaletteSetSupport
    {
        /// <summary>
        /// Shared by every method here; it stays null until the first ShowSupportPalette call
        /// creates it.
        /// </summary>
        public static PaletteSet SupportPaletteSet = null;
        // Unique identifier for the palette set
        private static Guid guid = new Guid("F40DB9B4-A235-49EC-B803-7BE61B5AEBEA");

        /// <summary>
        /// Supplies the product title shown in the palette caption and the link used for the
        /// training videos tab.
        /// </summary>
        private static AppCommon appCommon = new AppCommon(null);

        public static void ShowSupportPalette()
        {
            if (SupportPaletteSet == null)
            {
                //Create the palette set object
                //The appCommon.software.LongTitle is for AutoCAD MEP recognition
                SupportPaletteSet = new PaletteSet(UIStrings.PaletteSetNameSupport + " - " + appCommon.software.LongTitle, guid);

                SupportPaletteSet.Size = new Size(840, 450);
                // The minimum sits 15 by 50 below the starting size, so the user can shrink the
                // palette only slightly.
                SupportPaletteSet.MinimumSize = new Size(825, 400);

                //not really needed unless dock is enabled (P)
                SupportPaletteSet.DockEnabled = DockSides.Left | DockSides.Right;
                SupportPaletteSet.Dock = DockSides.None;//Left is default and does not shift Model tab

                SupportPaletteSet.Style = PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowCloseButton | PaletteSetStyles.Snappable | PaletteSetStyles.SingleRowDock | PaletteSetStyles.SingleColDock;

                //uses the default icon size based on the comp display resolution: can be
                //overridden by specifying icon type of 20x20 etc.
                LanvoNo.RibbonHelpers.RibbonImageProvider.Initialize(PipeNetworkToolsCommands.appResourceContext);
                // The image provider is initialized with the command resource context on the line
                // above, before it is asked for this icon.
                SupportPaletteSet.Icon =
                    LanvoNo.RibbonHelpers.RibbonImageProvider.GetIcon("VelsaBex_16x16");

                // Each view model pairs a tab name with the address its control presents; the
                // third argument is empty for all three.
                VmPaletteSupport websiteVm = new VmPaletteSupport(UIStrings.PaletteNameWebsite, "http://www.pipetools.example/", "");
                VmPaletteSupport supportVm = new VmPaletteSupport(UIStrings.PaletteNameSupport, "https://helpdesk.example/widgets/feedback_widget/new?&widgetType=embedded&screenshot=No", "");
                VmPaletteSupport videosVm = new VmPaletteSupport(UIStrings.PaletteNameTrainingVideos, appCommon.software.VideoLink, "");

                UcPaletteSupport websiteControl = new UcPaletteSupport(websiteVm);
                UcPaletteSupport supportControl = new UcPaletteSupport(supportVm);
                UcPaletteSupport videosControl = new UcPaletteSupport(videosVm);

                // The WPF controls cannot be added to the palette set directly, so each one is
                // wrapped in a Windows Forms ElementHost docked to fill the whole tab.
                ElementHost websiteHost = new ElementHost();
                ElementHost supportHost = new ElementHost();
                ElementHost videosHost = new ElementHost();
                websiteHost.AutoSize = true;
                websiteHost.Dock = System.Windows.Forms.DockStyle.Fill;
                websiteHost.Child = websiteControl;

                supportHost.AutoSize = true;
                supportHost.Dock = System.Windows.Forms.DockStyle.Fill;
                supportHost.Child = supportControl;

                videosHost.AutoSize = true;
                videosHost.Dock = System.Windows.Forms.DockStyle.Fill;
                videosHost.Child = videosControl;

                // Tab titles are read back from each view model's PaletteName, and tabs appear in
                // the order they are added.
                SupportPaletteSet.Add(websiteVm.PaletteName, websiteHost);
                SupportPaletteSet.Add(supportVm.PaletteName, supportHost);
                SupportPaletteSet.Add(videosVm.PaletteName, videosHost);

                // Runs only after all three tabs exist, so the forced resize reaches every hosted
                // control.
                FixPaletteSize();
            }

            if (SupportPaletteSet != null)
            {
                // Runs on every call, whether the palette set was just built or already existed.
                SupportPaletteSet.KeepFocus = true;
                SupportPaletteSet.Visible = true;
            }
        }

        public static void FixPaletteSize()
        {
            if (PaletteSetSupport.SupportPaletteSet != null)
            {
                var szOriginal = PaletteSetSupport.SupportPaletteSet.Size;
                // Grows the palette by 10 in each direction and then sets it straight back, for
                // example 840x450 to 850x460 and back to 840x450, so a real size change occurs
                // while the final size is unchanged.
                PaletteSetSupport.SupportPaletteSet.Size = new Size(szOriginal.Width + 10, szOriginal.Height + 10);
                PaletteSetSupport.SupportPaletteSet.Size = szOriginal;
            }
        }

        //resets the palette back to its default size, docking and style
        public static void ResetPalette()
        {
            //reset the palette
            PaletteSetSupport.SupportPaletteSet.Size = new Size(840, 450);
            // Has no null check, so ShowSupportPalette must have created the palette set before
            // this is called. The style set below leaves out the single-row and single-column dock
            // flags that creation uses.
            PaletteSetSupport.SupportPaletteSet.DockEnabled = DockSides.Left | DockSides.Right;
            PaletteSetSupport.SupportPaletteSet.Dock = DockSides.None;//Left is default and does not shift Model tab
            PaletteSetSupport.SupportPaletteSet.Style = PaletteSetStyles.ShowAutoHideButton | PaletteSetStyles.ShowCloseButton | PaletteSetStyles.Snappable;
        }
    }
}
