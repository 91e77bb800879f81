/*
 * Creates AutoCAD ribbon buttons and split buttons from a label, images, size and optional help
 * link. Each factory copies its arguments onto a new control and turns a "{0}" in the label into a
 * line break through CmdInclReturns. It also attaches MouseEntered and MouseLeft lambdas that
 * capture the hover images and the normal images, so the shared handlers can swap them in and
 * back. Plain buttons also get a CommandHandler and carry their command in CommandParameter, which
 * that handler sends to the active drawing when clicked. Split buttons take their entries from a
 * prebuilt item collection instead of a command.
 */
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanvoNo.RibbonHelpers
{
    public class Buttons
    {
        public static RibbonButton CreateRibbonButton(string btnText, string btnDesc, string btnCommand, Orientation btnOrientation, RibbonItemSize btnSize, ImageSource btnLargeImage, ImageSource btnSmallImage, ImageSource btnLargeHoverImage, ImageSource btnSmallHoverImage, Uri helpSource = null, bool showText = true)
        {
            RibbonButton button = new RibbonButton();
            button.Text = CmdInclReturns(btnText);
            button.Description = btnDesc;
            // The trailing space ends the command name when the string reaches the command line,
            // so the command starts without waiting for Enter; Id below keeps the bare name.
            button.CommandParameter = btnCommand + " ";
            button.Orientation = btnOrientation;
            button.Size = btnSize;
            button.LargeImage = btnLargeImage;
            button.Image = btnSmallImage;
            button.ShowImage = true;
            button.ShowText = showText;
            if (helpSource != null)
            {
                button.HelpSource = helpSource;
            }
            button.CommandHandler = new LanvoNo.RibbonHelpers.CommandHandler();
            button.Id = btnCommand;
            // Each lambda captures this call's own image arguments, so every button swaps between
            // its own hover and normal images rather than shared ones.
            button.MouseEntered += (sender, e) => button_MouseEntered(sender, e, btnLargeHoverImage, btnSmallHoverImage);
            button.MouseLeft += (sender, e) => button_MouseLeft(sender, e, btnLargeImage, btnSmallImage);
            return button;
        }

        public static RibbonSplitButton CreateRibbonSplitButton(string btnInitialText, bool btnIsSynchronized, Orientation btnOrientation, RibbonImageSize btnSize, ImageSource btnLargeImage, ImageSource btnSmallImage, ImageSource btnLargeHoverImage, ImageSource btnSmallHoverImage, Collection<RibbonItem> btnSubItems, Uri helpSource = null)
        {
            RibbonSplitButton splitButton = new RibbonSplitButton();
            splitButton.ShowImage = true;
            splitButton.ShowText = true;
            splitButton.Text = CmdInclReturns(btnInitialText);
            splitButton.IsSplit = true;
            splitButton.IsSynchronizedWithCurrentItem = btnIsSynchronized;
            splitButton.Orientation = btnOrientation;
            splitButton.ListImageSize = btnSize;
            splitButton.LargeImage = btnLargeImage;
            splitButton.Image = btnSmallImage;
            if (helpSource != null)
            {
                splitButton.HelpSource = helpSource;
            }
            // This overwrites the orientation set from btnOrientation above, so split buttons made
            // here end up horizontal whatever is passed.
            splitButton.Orientation = Orientation.Horizontal;
            splitButton.Size = RibbonItemSize.Standard;
            // Sub-items are added in collection order; a null collection throws here, while an
            // empty one yields a split button with no entries.
            for (int j = 0; j < btnSubItems.Count; j++)
            {
                splitButton.Items.Add(btnSubItems[j]);
            }
            splitButton.MouseEntered += (sender, e) => button_MouseEntered(sender, e, btnLargeHoverImage, btnSmallHoverImage);
            splitButton.MouseLeft += (sender, e) => button_MouseLeft(sender, e, btnLargeImage, btnSmallImage);
            splitButton.DropDownOpened += splitButton_DropDownOpen;
            splitButton.DropDownClosed += splitButton_DropDownClosed;
            return splitButton;

        }

        /// <summary>
        /// Works like CreateRibbonSplitButton except that HelpSource is assigned even when null and
        /// the button is Large rather than Standard.
        /// </summary>
        public static RibbonSplitButton CreateLargeRibbonSplitButton(string btnInitialText, bool btnIsSynchronized, Orientation btnOrientation, RibbonImageSize btnSize, ImageSource btnLargeImage, ImageSource btnSmallImage, ImageSource btnLargeHoverImage, ImageSource btnSmallHoverImage, Collection<RibbonItem> btnSubItems, Uri helpSource)
        {
            RibbonSplitButton splitButton = new RibbonSplitButton();
            splitButton.ShowImage = true;
            splitButton.ShowText = true;
            splitButton.Text = CmdInclReturns(btnInitialText);
            splitButton.IsSplit = true;
            splitButton.IsSynchronizedWithCurrentItem = btnIsSynchronized;
            splitButton.Orientation = btnOrientation;
            splitButton.ListImageSize = btnSize;
            splitButton.LargeImage = btnLargeImage;
            splitButton.Image = btnSmallImage;
            splitButton.HelpSource = helpSource;
            splitButton.Orientation = Orientation.Horizontal;
            splitButton.Size = RibbonItemSize.Large;
            for (int j = 0; j < btnSubItems.Count; j++)
            {
                splitButton.Items.Add(btnSubItems[j]);
            }
            splitButton.MouseEntered += (sender, e) => button_MouseEntered(sender, e, btnLargeHoverImage, btnSmallHoverImage);
            splitButton.MouseLeft += (sender, e) => button_MouseLeft(sender, e, btnLargeImage, btnSmallImage);
            splitButton.DropDownOpened += splitButton_DropDownOpen;
            splitButton.DropDownClosed += splitButton_DropDownClosed;
            return splitButton;

        }


        /// <summary>
        /// Formats only when the label contains "{0}", so plain labels pass through untouched; for
        /// example "Pipe{0}Slope" becomes "Pipe", a newline and "Slope". A label with "{0}" plus
        /// any other unescaped brace makes string.Format throw, and a null label throws on
        /// Contains.
        /// </summary>
        private static string CmdInclReturns(string localString)
        {
            string cleanString = localString;
            if(localString.Contains("{0}"))
            {
                cleanString = string.Format(localString, Environment.NewLine);
            }
            return cleanString;
        }


        // When the mouse enters the button we want to change the images.
        private static void button_MouseEntered(object sender, EventArgs e, ImageSource btnLargeImage, ImageSource btnSmallImage)
        {
            // The cast throws InvalidCastException if the event comes from an item that is not a
            // RibbonButton.
            RibbonButton button = (RibbonButton)sender;
            button.LargeImage = btnLargeImage;
            button.Image = btnSmallImage;
        }

        // When the mouse leaves the button we want to restore the original images
        private static void button_MouseLeft(object sender, EventArgs e, ImageSource btnLargeImage, ImageSource btnSmallImage)
        {
            // Restores the images captured when the button was created, so any image change made
            // to the button later is undone on the first mouse-out.
            RibbonButton button = (RibbonButton)sender;
            button.LargeImage = btnLargeImage;
            button.Image = btnSmallImage;
        }

        private static void splitButton_DropDownOpen(object btnsender, EventArgs btne)
        {
        }

        private static void splitButton_DropDownClosed(object sender, EventArgs e)
        {
        }

    }
}
