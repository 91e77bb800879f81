/*
 * Enumerations used by the report settings. Alias names share a value: Entering and Upstream equal
 * In (0), Exiting and Downstream equal Out (1), and OutsideWall equals Outside (2). Centerline
 * therefore takes 3.
 */
namespace Pipe_Network_Structure_Report_Settings
{
    public enum ObjectType
    {
        None,
        Network,
        Pipe,
        Structure,
        Block,
        Report
    }
    public enum PipeDirection
    {
        In,
        Out,
        None,
        Other,
        Entering = In,
        Upstream = In,
        Exiting = Out,
        Downstream = Out
    }

    public enum PipeAtWall
    {
        None,
        Inside,
        Outside,
        OutsideWall = Outside,
        Centerline
    }
}
