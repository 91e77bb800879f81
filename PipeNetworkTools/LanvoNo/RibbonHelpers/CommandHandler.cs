/*
 * Runs a ribbon click as an AutoCAD command: the ribbon passes the clicked button to Execute,
 * which reads its CommandParameter and queues that text on the active document; CanExecute always
 * returns true, so these buttons are never disabled.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Windows;
using System;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace LanvoNo.RibbonHelpers
{
    public class CommandHandler : ICommand
    {
        [DllImport("acad.exe", EntryPoint = "acedPostCommandPrompt")]
        static extern void acedPostCommandPrompt();


        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;


        /// <summary>
        /// This method executes when the user clicks a menu item.
        /// </summary>
        /// <param name="parameter">Command</param>
        public void Execute(object parameter)
        {
            RibbonButton button = (RibbonButton)parameter;
            if (button != null)
            {
                string newCommand = string.Empty;
                string activeCommand = string.Empty;

                bool isSplitBtn = false;

                // For a parameter such as "A|B " the segment after the first bar, "B ", is what
                // runs; without a bar the whole string runs.
                if (button.CommandParameter.ToString().Contains("|"))
                {
                    string[] arrCommands = button.CommandParameter.ToString().Split('|');
                    newCommand = arrCommands[0];
                    activeCommand = arrCommands[1];
                    isSplitBtn = true;
                }
                else
                {
                    activeCommand = button.CommandParameter.ToString();
                }


                // Throws if no document is active; the arguments activate the document, do not
                // wrap up an inactive one, and echo the command.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute(activeCommand, true, false, true);



            }
        }

    }
}
