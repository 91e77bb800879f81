using System.Reflection;
using System.Resources;

namespace LanvoNo.Objects
{
    /// <summary>
    /// Where a product's ribbon images are found: its ResourceManager, and the pack URI of the
    /// Resources folder of its assembly.
    /// </summary>
    public class ResourceManagerContext
    {
        public ResourceManager ResourceManager { get; }
        public string PackUriResourceBase { get; }

        public ResourceManagerContext(ResourceManager resourceManager, Assembly assembly)
        {
            ResourceManager = resourceManager;
            PackUriResourceBase = "pack://application:,,,/" + assembly.GetName().Name + ";component/Resources/";
        }
    }
}
