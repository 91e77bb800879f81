using System.Collections.Generic;

namespace IxdaNo
{
    /// <summary>
    /// A license a server serves, with the users who have it.
    /// </summary>
    public class Product
    {
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public int LicenseTotal { get; set; }
        public int LicenseRemainder { get; set; }
        public List<LicenseData> UsedLicenses { get; } = new List<LicenseData>();
    }
}
