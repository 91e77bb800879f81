// Stand-in for MELMEVEX_Flexera-StandaloneHostId.exe, the maker's separate utility that shows this machine's host id
// (the network adapter address a standalone licence is bound to), so that the user can ask for a licence.
using System;
using System.Linq;
using System.Net.NetworkInformation;

static class Program
{
    static void Main()
    {
        var ids = NetworkInterface.GetAllNetworkInterfaces().Select(n => n.GetPhysicalAddress().ToString()).Where(a => a.Trim('0').Length > 0);
        Console.WriteLine("Host ID: " + string.Join(" ", ids));
    }
}
