/*
 * Per-column settings: order, width, and cell, header and InvalidText strings.
 */
namespace LorroRen.Interfaces.Styles
{
	public interface ITableStyleColumn
	{
		int ColumnOrder { get; set; }
		int ColumnWidth { get; set; }
		string ColumnText { get; set; }
		string HeaderText { get; set; }
		string InvalidText { get; set; }
	}
}
