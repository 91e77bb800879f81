// Stand-in for MELMEVEX_NetworkBorrowLicenseUtility.exe, the maker's separate utility that borrows a network licence
// from the licence server for use away from the network. No licence server can be had here: it answers as the
// utility does when the server refuses.
using System;
using Microsoft.Win32;

static class Program
{
    static int Main()
    {
        object server = Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\FLEXlm License Manager", "FLEXRTC_LICENSE_FILE", "");
        Console.WriteLine("Cannot borrow a licence from " + server + ": the licence server refused the request (no licence server is available).");
        return 1;
    }
}
