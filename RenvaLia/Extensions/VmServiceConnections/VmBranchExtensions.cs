/*
 * Deletes a branch's pipes and structures from the drawing, then clears the view-model collections
 * that listed them, so the view model no longer refers to objects that were removed.
 */
using ZalteVia.ViewModels.Linking;

namespace RenvaLia.Extensions.VmServiceConnections
{
    public static class VmBranchExtensions
    {
        public static void DeleteCustomParts(this VmBranch branch)
        {
            //  delete physically

            foreach (var customPart in branch.CustomParts)
            {
                customPart.Node.DeleteStructure();

                // Parts without a pipe graph have only their own node's structure deleted.
                if (customPart.PipeGraph is null)
                    continue;

                foreach (var branchNode in customPart.PipeGraph.Graph)
                {
                    foreach (var branchLink in branchNode.Links)
                    {
                        branchLink.DeletePipe();

                        branchLink.NodeA.DeleteStructure();

                        branchLink.NodeB.DeleteStructure();
                    }
                }
            }

            //  clear from viewmodel

            branch.CustomParts.Clear();
        }

        /// <summary>
        /// Each link's pipe and both of its end structures are deleted, so a structure shared by
        /// neighbouring links is asked to delete more than once.
        /// </summary>
        public static void DeletePipes(this VmBranch branch)
        {
            //  delete physically

            foreach (var branchLink in branch.Links)
            {
                branchLink.DeletePipe();

                branchLink.NodeA.DeleteStructure();

                branchLink.NodeB.DeleteStructure();
            }

            //  clear from viewmodel

            branch.Links.Clear();
        }
    }
}
