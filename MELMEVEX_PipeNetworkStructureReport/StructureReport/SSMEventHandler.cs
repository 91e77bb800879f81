using ACSMCOMPONENTS24Lib;
using PipeNetworkStructureReport.StructureReport.UI.Views;
using PipeNetworkStructureReport.Utilities;

namespace PipeNetworkStructureReport.StructureReport
{
    // Our SSMEventHandler class definition. For each
    // AutoCAD SSM event (AcSmEvent), we're just
    // going to write a simple message, to see when the events
    // are fired.

    public class SSMEventHandler : IAcSmEvents
    {
        /// <summary>
        /// Fires for every sheet set component change and only echoes the component's type name,
        /// whatever the event code.
        /// </summary>
        public void OnChanged(AcSmEvent eventcode, IAcSmPersist comp)
        {
            Utils.WriteMessage(comp.GetTypeName() + "  Modified!!!\n");
        }
    }
}
