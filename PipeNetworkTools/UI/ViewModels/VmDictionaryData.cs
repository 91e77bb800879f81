/*
 * Presents a dictionary as a tree node: Name is read from the wrapped dictionary, and Children
 * builds one node per nested dictionary followed by one per XRecord.
 */
using PipeNetworkTools.UI.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmDictionaryData : VmPNPTContainerBase, INode
    {
        /// <summary>
        /// Null after the parameterless constructor, in which case Name returns an empty string and
        /// Children an empty list.
        /// </summary>
        LorroRen.Interfaces.IDBDictionary root;

        public bool IsSelected { get; set; }
        public bool IsExpanded { get; set; }

        public string Name { get { if (root != null) return root.Name; else return ""; } }

        public ICollectionView ChildrenView
        {
            get
            {
                return CollectionViewSource.GetDefaultView(Children);
            }
        }

        public ICollection<INode> Children
        {
            get
            {
                // A new collection is built on every read, so child nodes and any state set on
                // them, such as IsExpanded, do not carry over, and ChildrenView views a fresh list
                // each time.
                ObservableCollection<INode> children = new ObservableCollection<INode>();

                if (root != null)
                {
                    foreach (var child in root.Contents)
                    {
                        // Each nested dictionary becomes its own node, and that node's Children
                        // are built only when they are read.
                        children.Add(new VmDictionaryData(child));
                    }

                    foreach (var xRecord in root.XRecords)
                    {
                        VmXrecordData vmXrecordData = new VmXrecordData(xRecord);
                        children.Add(vmXrecordData);
                    }
                }

                return children;
            }
        }

        public VmDictionaryData()
        {

        }

        public VmDictionaryData(LorroRen.Interfaces.IDBDictionary rootDictionary)
        {
            root = rootDictionary;
        }
    }
}
