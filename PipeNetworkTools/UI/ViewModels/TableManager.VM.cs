/*
 * Holds a table style row's numeric type, which selects its label text, and its own collection of
 * columns filled by the constructor.
 */
using RaldaTia.Localization;
using LorroRen.Interfaces.Styles;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmTableStyleRow : VmPNPTContainerBase
    {
        public int RowType { get; }
        private ObservableCollection<ITableStyleColumn> Columns { get; } = new ObservableCollection<ITableStyleColumn>();
        /// <summary>
        /// RowType 0 gives "Column Width", 1 gives "Column Value", and any other number gives
        /// "Invalid Override"; RowWidth returns the same text for each RowType.
        /// </summary>
        public string RowName
        {
            get
            {
                if (this.RowType == 0)
                    return "Column Width";
                else
                    if (this.RowType == 1)
                    return "Column Value";
                return "Invalid Override";
            }
        }
        public string RowWidth
        {
            get
            {
                if (this.RowType == 0)
                    return "Column Width";
                else
                    if (this.RowType == 1)
                    return "Column Value";
                return "Invalid Override";
            }
        }
        public VmTableStyleRow()
        {
            RowType = 0;
        }
        /// <summary>
        /// Columns are added one by one into the row's own collection, so later additions to or
        /// removals from columnData do not reach it; a null columnData throws in the foreach.
        /// </summary>
        public VmTableStyleRow(int rowType, IList<ITableStyleColumn> columnData)
        {
            RowType = rowType;
            foreach (var item in columnData)
            {
                Columns.Add(item);
            }
        }
    }
}
