using System.IO;
using MELMEVEX_AppCoreResources.Core;

namespace MELMEVEX_AppCoreResources.AdskVersionControl
{
    /// <summary>
    /// The release of the host that runs the product.
    /// </summary>
    public class AdskVersionControl
    {
        public AdskVersionControl(SoftwareDefinition software)
        {
            CurrentVersionOpened = new SoftwareVersion();
        }

        public SoftwareVersion CurrentVersionOpened { get; }
    }

    /// <summary>
    /// A host release, read from the host's own API assembly: its major version (e.g. 24 for R24)
    /// and the folder that holds the host's API assemblies.
    /// </summary>
    public class SoftwareVersion
    {
        public SoftwareVersion()
        {
            var hostApi = typeof(Autodesk.AutoCAD.ApplicationServices.Application).Assembly;
            rVersionInt = hostApi.GetName().Version.Major;
            path = Path.GetDirectoryName(hostApi.Location);
        }

        public int rVersionInt;

        public string path;
    }
}
