/*
 * Wraps an IXRecord for a tree view, exposing its name, its result buffer as text and one child
 * node per buffer entry, all read again from the wrapped record on each property access.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;
using LorroRen.Interfaces;
using PipeNetworkTools.UI.Interfaces;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmXrecordData : VmPNPTContainerBase, INode
    {
        /// <summary>
        /// Set only by the IXRecord constructor. With the parameterless constructor it stays null,
        /// so Name and ResultBuffer return empty strings and Children returns an empty list.
        /// </summary>
        private IXRecord xr;

        public bool IsSelected { get; set; }

        public bool IsExpanded { get; set; }
        public string Name
        {
            get
            {
                if (xr != null)
                    return xr.Name;
                else
                    return "";
            }
        }
        /// <summary>
        /// Lists each entry as "(key:value)" on its own line, and a null value gives "(key:)".
        /// </summary>
        public string ResultBuffer
        {
            get
            {
                string rbs = "";
                if (xr != null)
                    foreach (var d in xr.ResultBufferData)
                    {
                        rbs += "(" + d.Key + ":" + d.Value?.ToString() + ")" + System.Environment.NewLine;
                    }
                // Removes the newline added after the last entry; for example, keys 1 and 2 with
                // values A and null give "(1:A)" and "(2:)" on two lines with no trailing break.
                rbs = rbs.TrimEnd(System.Environment.NewLine.ToCharArray());
                return rbs;
            }
        }


        public ICollectionView ChildrenView
        {
            // Children builds a new list on every read, so each read of ChildrenView asks for the
            // default view of a different collection.
            get { return CollectionViewSource.GetDefaultView(Children); }
        }
        public ICollection<INode> Children
        {
            get {
                var children = new List<INode>();
                if (xr != null)
                    foreach (var d in xr.ResultBufferData)
                    {
                        children.Add(new VmNode("(" + d.Key + ":" + d.Value?.ToString() + ")"));
                    }
                return children;         }
        }

        public VmXrecordData()
        {

        }
        public VmXrecordData(IXRecord xRecord)
        {
           xr = xRecord;
        }
    }
}
