using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace IxdaNo
{
    /// <summary>
    /// A flexlm license server: the licenses it serves and who has them, as the license tool reports them.
    /// </summary>
    public class Server
    {
        public Server(string serverName, string port)
        {
            ServerName = serverName;
            Port = port;
        }

        public string ServerName { get; }
        public string Port { get; }
        public NetworkData NetworkData { get; set; }
        public ObservableCollection<Product> Products { get; } = new ObservableCollection<Product>();
        public bool IsUp { get; private set; }

        /// <summary>
        /// Asks the server through LmUtil.exe ("lmstat -a") and reads its answer into Products. A server that does not
        /// answer is not up and has no products.
        /// </summary>
        public void Refresh()
        {
            string lmUtil = NetworkData.SoftwareDefintion.EmbeddedResourcePaths.First(p => Path.GetFileName(p) == "LmUtil.exe");
            ProcessStartInfo info = new ProcessStartInfo(lmUtil, "lmstat -a -c " + this) { UseShellExecute = false, RedirectStandardOutput = true, CreateNoWindow = true };
            string answer;
            using (Process process = Process.Start(info))
            {
                answer = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
            Products.Clear();
            IsUp = answer.Contains("license server UP");
            Product product = null;
            foreach (string line in answer.Split('\n'))
            {
                // "Users of FEATURE:  (Total of 5 licenses issued;  Total of 2 licenses in use)"
                Match feature = Regex.Match(line, @"^Users of (\S+):\s+\(Total of (\d+) licenses? issued;\s+Total of (\d+) licenses? in use\)");
                // "    user host display (v2024.0) (server/27000 101), start Tue 3/12 8:15"
                Match user = Regex.Match(line, @"^\s+(\S+) (\S+) (\S+) \((\S+)\) \((\S+)/(\d+) \d+\), start (\S+ \S+) (\d+:\d+)");
                if (IsUp && feature.Success)
                {
                    int total = int.Parse(feature.Groups[2].Value);
                    // lmstat names a license by its feature code only.
                    product = new Product { ProductCode = feature.Groups[1].Value, ProductName = feature.Groups[1].Value, LicenseTotal = total, LicenseRemainder = total - int.Parse(feature.Groups[3].Value) };
                    Products.Add(product);
                }
                else if (product != null && user.Success)
                {
                    product.UsedLicenses.Add(new LicenseData
                    {
                        UserName = user.Groups[1].Value,
                        HostName = user.Groups[2].Value,
                        MachineName = user.Groups[3].Value,
                        Version = user.Groups[4].Value,
                        ServerName = user.Groups[5].Value,
                        ServerPort = user.Groups[6].Value,
                        ServerAddress = ToString(),
                        StartDate = user.Groups[7].Value,
                        StartTime = user.Groups[8].Value
                    });
                }
            }
            NetworkData.TriggerChanged("Products");
        }

        /// <summary>
        /// "Port@ServerName", the form the registry value holds.
        /// </summary>
        public override string ToString()
        {
            return Port + "@" + ServerName;
        }
    }
}
