/*
 * A minimal node implementing INode that holds a read-only name and reports its Children as null.
 */
using System.Collections.Generic;
using PipeNetworkTools.UI.Interfaces;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmNode : VmPNPTContainerBase,INode
    {
        private string _name;

        public string Name => _name;

        public VmNode()
        {
        }

        public VmNode(string name)
        {
            _name = name;
        }

        public ICollection<INode> Children => null;
    }
}
