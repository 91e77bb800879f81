// Stand-in for the CAD host: the tests drive the console host's command processor in their own process.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("PipeNetworkTools.Tests")]
