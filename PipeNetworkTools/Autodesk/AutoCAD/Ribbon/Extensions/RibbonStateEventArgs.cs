/*
 * Carries the host's ribbon control and its state to InitializeRibbon handlers; both are fixed
 * when constructed.
 */
using Autodesk.Windows;
using System;

namespace Autodesk.AutoCAD.Ribbon.Extensions
{
    public class RibbonStateEventArgs : EventArgs
    {
        public RibbonStateEventArgs(RibbonControl ribbonControl, RibbonState state)
        {
            RibbonControl = ribbonControl;
            State = state;
        }

        public RibbonControl RibbonControl { get; }
        public RibbonState State { get; }
    }
}
