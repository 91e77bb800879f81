/*
 * Two-way sort direction; Ascending is 0, so default(SortOrder) is Ascending.
 */
namespace PipeNetworkStructureReport.StructureReport
{
    public enum SortOrder
    {
        Ascending = 0,
        Descending = 1
    }
}
