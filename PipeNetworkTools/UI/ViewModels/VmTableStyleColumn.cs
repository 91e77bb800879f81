/*
 * Wraps one ITableStyleColumn for binding, forwarding order, width, column text, header text and
 * invalid text to it. Getters fall back to 0 or an empty string when no column is attached.
 * Setters write and raise PropertyChanged only when the new value differs from the current one.
 */
using MELMEVEX_AppCoreResources.Core;
using System.Windows;

using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using BelteRix;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmTableStyleColumn : VmPNPTContainerBase
    {
        /// <summary>
        /// A public field, so replacing the wrapped column raises no change notification for the
        /// bound properties.
        /// </summary>
        public ITableStyleColumn ColumnData;
        public int ColumnOrder 
        {
            get
            {
                if (ColumnData != null)
                {
                    return ColumnData.ColumnOrder;
                }
                return 0;
            }
            set
            {
                // The comparison suppresses redundant notifications. Setting ColumnOrder to its
                // current value, for example 3 when it is already 3, writes nothing and raises
                // nothing.
                if (ColumnData.ColumnOrder != value)
                {
                    ColumnData.ColumnOrder = value;
                    OnPropertyChanged("ColumnOrder");
                }
            }
        }
        public int ColumnWidth 
        {
            get
            {
                if (ColumnData != null)
                {
                    return ColumnData.ColumnWidth;
                }
                return 0;
            }
            set
            {
                // Setters dereference ColumnData directly, unlike the getters, so they rely on a
                // column being attached.
                if (ColumnData.ColumnWidth != value)
                {
                    ColumnData.ColumnWidth = value;
                    OnPropertyChanged("ColumnWidth");
                }
            }
        }
        public string ColumnText 
        {
            get
            {
                if (ColumnData != null)
                {
                    return ColumnData.ColumnText;
                }
                return "";
            }
            set
            {
                // String comparison is by value, so assigning equal text produces no event.
                if (ColumnData.ColumnText != value)
                {
                    ColumnData.ColumnText = value;
                    OnPropertyChanged("ColumnText");
                }
            }
        }
        public string HeaderText
        {
            get
            {
                if (ColumnData != null)
                {
                    return ColumnData.HeaderText;
                }
                return "";
            }
            set
            {
                if (ColumnData.HeaderText != value)
                {
                    ColumnData.HeaderText = value;
                    OnPropertyChanged("HeaderText");
                }
            }
        }
        public string InvalidText 
        {
            get
            {
                if (ColumnData != null)
                {
                    return ColumnData.InvalidText;
                }
                return "";
            }
            set
            {
                if (ColumnData.InvalidText != value)
                {
                    ColumnData.InvalidText = value;
                    OnPropertyChanged("InvalidText");
                }
            }
        }

        public VmTableStyleColumn()
        {
            // The parameterless constructor creates a fresh TableStyleColumn, so setters have a
            // target to write to.
            ColumnData = new TableStyleColumn();
        }
        public VmTableStyleColumn(ITableStyleColumn data)
        {
            // Wraps the given instance, so edits made through this view model land on the caller's
            // object.
            ColumnData = data;
        }
    }
}
