// Stand-in for the licence tool LmUtil.exe, which the network licence usage program (008) runs as
// "lmstat -a -c port@server" to ask a licence server which features it serves and who has them. No licence server
// can be had here: the server named answers as one that is down (the connection is refused).
using System;

static class LmUtil
{
    static int Main(string[] args)
    {
        int at = Array.IndexOf(args, "-c");
        string server = at >= 0 && at + 1 < args.Length ? args[at + 1] : "";
        Console.WriteLine("License server status: " + server);
        Console.WriteLine();
        Console.WriteLine("Error getting status: Cannot connect to license server system " + server + ". (-15,570:111 \"Connection refused\")");
        return 1;
    }
}
