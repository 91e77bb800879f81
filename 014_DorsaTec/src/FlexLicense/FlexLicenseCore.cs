using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows;
using System.IO;
using MELMEVEX_AppCoreResources.Core;
using System.Text.RegularExpressions;
using Window = System.Windows.Window;
using MessageBox = System.Windows.MessageBox;
using Microsoft.Win32;


namespace FlexLicense
{
    /// <summary>
    /// Standard class to have in an app that interfaces with FlexDLL to authenticate a license stored on the current workstation. This
    /// class allows you to call FlexDLL's methods within easy to use static methods.
    /// </summary>
    public static class FlexAppProgram
    {
        #region Properites and Variables

        /// <summary>
        /// Flag that indicates if the app command logic should execute (True) or if the app command login
        /// should be prevented from running (False)
        /// </summary>
        public static bool allow;

        /// <summary>
        /// Message stored from Flex DLL on successful of failed authentication of the license on the local workstation
        /// </summary>
        public static string flexMsg;
        // This flag ensures that the message is shown only once for Beta/Trial expire notification
        static bool hasMessageBeenShown;
        

        #endregion

        #region Methods

        // flexDll calls

        /// <summary>
        /// Initializes the Flex Dlls.
        /// All comments below which includes --[RET]-- Is taken from Flex's API!
        /// </summary>
        /// <returns>
        /// RET  0      On success
        /// RET -1      A memory allocation error
        /// RET -2      Missing required arguments
        /// </returns>
        [DllImport("FlexDll.dll", CharSet = CharSet.Ansi, EntryPoint = "Initialize")]
        public static extern int Initialize();

        /// <summary>
        /// Takes a FLEXLM checkout of the FeatureName provided and returns the output.
        /// </summary>
        /// <param name="OutMsg"></param>
        /// <returns>
        /// RET  0              On Sucess
        /// RET -1              Another process is running
        /// RET -2              Invalid directory
        /// RET -3              Path is too long
        /// RET -4              License server dead
        /// RET -5              License feture Not found
        /// RET -6              Feature has expired
        /// RET >0              Number of uses left for this feature
        /// </returns>
        [DllImport("FlexDll.dll", CharSet = CharSet.Ansi, EntryPoint = "CheckOut")]
        public static extern int CheckOut(string FeatureName, StringBuilder OutMsg);

        /// <summary>
        /// Returnes a Checked Out license.
        /// </summary>
        /// <param name="FeatureName">Name of the Feature to be CheckedIn</param>
        /// <returns></returns>
        [DllImport("FlexDll.dll", CharSet = CharSet.Ansi, EntryPoint = "CheckIn")]
        public static extern int CheckIn(string FeatureName);

        /// <summary>
        /// Clean up function to call after done using the license.
        /// </summary>
        /// <returns></returns>
        [DllImport("FlexDll.dll", CharSet = CharSet.Ansi, EntryPoint = "CleanUp")]
        public static extern int CleanUp();

        // FlexAppProgram method calls

        /// <summary>
        /// Core method in the FlexAppProgram static class. Use this method to perform the license checkout.
        /// Steps include: Check app for Beta status and stop if the Beta has expired. Initialize Flex DLls and
        /// check for a Checkout license via FlexDlls. A failed checkout shows a message built from the error returned by Flex.
        /// </summary>
        /// <param name="appData">Custome class object auto called from the FlexAppData constructor.</param>
        /// <returns></returns>
        public static bool GetLicense(ref FlexAppData appData)
        {
            //Check if it is for Beta. Stop if the Beta has expired.
            if (appData.IsBeta)
            {
                // Local time is compared against BetaExpiration, so a date built without a time of
                // day expires at midnight at the start of that day.
                DateTime dt = DateTime.Now;
                if(dt > appData.BetaExpiration)
                {
                    allow = false;
                    appData.Authorized = false;
                    flexMsg = "Beta Expired";
                    string msg = $"Beta version {appData.BetaVersion} of {appData.AppName} expired on {appData.BetaExpiration.ToString("dd-MMM-yyyy")}. Please uninstall and contact support@vendor.example for an updated Beta version or a public released version of the product.";
                    UiUtility.ShowMessageBoxWarning(appData.AppName, flexMsg, msg);
                    return allow;
                }
                else
                {
                    // diff.Days truncates toward zero, so 10 days and 23 hours still counts as 10
                    // and triggers the warning.
                    TimeSpan diff = (TimeSpan)(appData.BetaExpiration - dt);
                    // Warns when 10 or fewer whole days remain; the flag only changes the message
                    // shown below and never blocks the checkout.
                    if (diff.Days <=10)
                    {
                        appData.IsBetaExpiring = true;
                        flexMsg = "Beta version is Expiring soon";
                    }
                }
            }

            // Check for a standard license
            if (!allow)
            {
                // The beta warning and the license-expiry warning share hasMessageBeenShown, so
                // after either one is shown neither appears again for the life of the process.
                if (appData.IsBetaExpiring && !hasMessageBeenShown)
                {
                    string msg = $"Beta version {appData.BetaVersion} of {appData.AppName} expires on {appData.BetaExpiration.ToString("dd-MMM-yyyy")}.";
                    UiUtility.ShowMessageBoxWarning(appData.AppName, flexMsg, msg);
                    hasMessageBeenShown = true;
                }
                // The registry lookup decides which wording the expiry and error messages use; it
                // does not affect the checkout result itself.
                LicenseType licType = GetLicenseType();
                string licenseString = GetLicenseTypeString(licType);
                // The return code of Initialize is ignored; a failed initialization surfaces only
                // as a non-zero CheckOut result.
                Initialize();
                // The native call writes its message into this buffer, so 200 is the capacity
                // handed to it for the checkout text.
                StringBuilder sb = new StringBuilder(200);
                int result = CheckOut(appData.FeatureName, sb);
                // flexMsg holds the raw checkout text here; CheckExpireDate may replace it with a
                // friendly expiry message or an exception message.
                flexMsg = sb.ToString();
                if( result == 0)
                {
                    // Parses the date from the checkout text and sets appData.IsExpiring when 30
                    // or fewer days remain.
                    CheckExpireDate(licType, flexMsg, ref appData);
                    // Show warning that license is expiring if there is a warning.
                    if (appData.IsExpiring && !hasMessageBeenShown)
                    {
                        UiUtility.ShowMessageBoxWarning(appData.AppName, $"{licenseString} License is Expiring Soon", flexMsg);
                        hasMessageBeenShown = true;
                    }
                    // Setting allow to true makes later calls skip the whole checkout block,
                    // because allow is static and is tested before the checkout runs.
                    allow = true;
                    appData.Authorized = true;
                }
                else
                {
                    // On failure allow stays false, so the next call attempts the checkout again.
                    allow = false;
                    appData.Authorized = false;
                    // Parse Error so it show proper UI
                    string msg = ParseErrorMsg(licType, flexMsg, appData);
                    UiUtility.ShowMessageBoxWarning(appData.AppName, flexMsg, msg);
                }
            }
            // A beta that has not expired still needs a successful checkout, so the result here
            // reflects the checkout.
            return allow;
        }

        /// <summary>
        /// Checkout was successful and the expiration date must be collected. Format the date to Day-Month_Abbreviation-Year. Check
        /// the date with the current date and determine how long the license has until expiration to display warning messages where needed.
        /// After calling this method from GetLicense(), appData.IsExpiring will be TRUE when the license expires within 30 days.
        /// </summary>
        /// <param name="msg">License Check results</param>
        /// <param name="appData">App data to hold results</param>
        public static void CheckExpireDate(LicenseType licenseType, string msg, ref FlexAppData appData)
        {
            // The expiration date is taken from the second comma separated value of the first line of the checkout output.

            CultureInfo provider = CultureInfo.InvariantCulture;
            // Splitting on the characters of Environment.NewLine breaks on both CR and LF, which
            // yields empty entries between them; only the first line is used.
            string[] checkouts = msg.Split(Environment.NewLine.ToCharArray());
            // vendorStrings[1] throws IndexOutOfRangeException when the first line has no comma,
            // and that throw falls outside the try block below.
            string[] vendorStrings = checkouts[0].Split(new[] { ',' });
            if (vendorStrings[1].Length > 0)
            {
                // Strips the "expires ", "VENDOR_STRING=" prefixes and periods so that only the
                // date text is left; for example "expires 15-jan-2030." becomes "15-jan-2030".
                string dateString = vendorStrings[1].Replace("expires ", "").Replace(".", "").Replace("VENDOR_STRING=", "").Replace(Environment.NewLine, "") as string;
                try
                {
                    string[] split = dateString.Split(new[] { '-' });
                    // Convert.ToDateTime uses the current culture rather than the provider
                    // declared above; text it cannot parse lands in the catch and replaces
                    // flexMsg.
                    DateTime expireDate = Convert.ToDateTime(dateString);
                    DateTime today = DateTime.Today;
                    dateString = expireDate.ToString("dd-MMM-yyyy");
                    // Measured from today at midnight, so a license ending today gives 0 days and
                    // a past date gives a negative count that still sets IsExpiring.
                    TimeSpan diff = (TimeSpan)(expireDate - today);
                    if (diff.Days <= 30)
                    {
                        // Trial users are told to purchase; every other type, including
                        // UnableToDetermine, is told to renew.
                        if( licenseType == LicenseType.Trial || licenseType == LicenseType.MultiTrial)
                        {
                            flexMsg = appData.AppName + " License expires in " + diff.Days.ToString() + " days. Expiration date is " +
                                Environment.NewLine + dateString + Environment.NewLine + Environment.NewLine +
                                "To prevent lapse in product usage contact WeltaRix, LLC support to purchase the product.";
                        }
                        else
                        {

                            flexMsg = appData.AppName + " License expires in " + diff.Days.ToString() + " days. Expiration date is " +
                                Environment.NewLine + dateString + Environment.NewLine + Environment.NewLine +
                                "To prevent lapse in product usage; have your account manager renew the product through our Account Portal or contact WeltaRix, LLC support.";
                        }
                        appData.IsExpiring = true;
                    }
                }
                catch (Exception e)
                {
                    // The parse error text replaces flexMsg, and IsExpiring stays false, so no
                    // expiry warning is shown.
                    flexMsg = e.Message;
                }
            }
        }

        /// <summary>
        /// Checks system regisries for an environment variable find a list of license file directories in .INI type format.
        /// Parse each file and determines how many "standalone" and how many "network" licenses there are.
        /// Determines group license type by searching for specific paths defined in the method.
        /// Extra licenses are not currently supported.
        /// Standard and extra license paths is there for expansion.
        /// </summary>
        /// <returns></returns>
        public static LicenseType GetLicenseType()
        {
            object obj = null;
            // Reads only the current user's hive; a license configured only under the machine hive
            // gives UnableToDetermine.
            var regKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\FLEXlm License Manager");
            if (regKey != null)
            {
                try
                {
                    // The value is a semicolon-separated list of entries; existing folders count
                    // as standalone or trial and anything else, such as port@host, counts as
                    // network.
                    obj = regKey.GetValue("FLEXRTC_LICENSE_FILE");
                }
                catch (Exception)
                {
                    return LicenseType.UnableToDetermine;
                }
            }
            else
                return LicenseType.UnableToDetermine;

            // Split all values from registry
            if (obj == null)
                return LicenseType.UnableToDetermine;
            //Get the license type
            string licPath = obj.ToString();
            //Parse the licensece type
            string[] fullDirs = licPath.Split(new[] { ';' });
            // Every entry that is not an existing directory counts as network, including empty
            // entries produced by a trailing semicolon.
            int nwCount = 0;
            int saCount = 0;
            int trCount = 0;
            foreach (string stDir in fullDirs)
            {
                if (Directory.Exists(stDir))
                {
                    // A folder counts as trial when its last path segment contains "Trial", and
                    // the check is case-sensitive.
                    if( Path.GetFileName(stDir).Contains("Trial"))
                    {
                        trCount++;
                    }
                    else
                    {
                        saCount++;
                    }
                }
                else
                {
                    nwCount++;
                }
            }
            // The branches are tested in order; a trial entry mixed with standalone alone or
            // network alone falls through to UnableToDetermine.
            if (saCount == 1 && nwCount == 0 && trCount == 0)
            {
                // Only a single standalone license is officially registered in the Registry
                return LicenseType.Standalone;
            }
            else if (saCount > 1 && nwCount == 0 && trCount == 0)
            {
                return LicenseType.MultiStandalone;
            }
            else if (saCount == 0 && nwCount == 1 && trCount == 0)
            {
                // Only a single network license is officially registered in the Registry
                return LicenseType.Network;
            }
            else if (saCount == 0 && nwCount > 1 && trCount == 0)
            {
                return LicenseType.MultiNetwork;
            }
            else if (saCount == 0 && nwCount == 0 && trCount == 1)
            {
                // Only a single trial license is officially registered in the Registry
                return LicenseType.Trial;
            }
            else if (saCount == 0 && nwCount == 0 && trCount > 1)
            {
                return LicenseType.MultiTrial;
            }
            else if (saCount >= 1 && nwCount >= 1 && trCount >= 0)
            {
                // Multiple both Standalone and Neteork licenses are officially registered in the Registry
                return LicenseType.StandaloneAndNetwork;
            }
            else
                return LicenseType.UnableToDetermine;
        }


        /// <summary>
        /// Checks the current license type to determine if its a network license, instead of a standalone or trial license
        /// </summary>
        /// <param name="licenseType"></param>
        /// <returns></returns>
        public static bool IsNetworkLicense(LicenseType licenseType)
        {
            // The mixed standalone-and-network type counts as network; UnableToDetermine counts as
            // standalone.
            switch (licenseType)
            {
                case LicenseType.Standalone:
                    return false;
                case LicenseType.MultiStandalone:
                    return false;
                case LicenseType.Network:
                    return true;
                case LicenseType.MultiNetwork:
                    return true;
                case LicenseType.Trial:
                    return false;
                case LicenseType.MultiTrial:
                    return false;
                case LicenseType.StandaloneAndNetwork:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Simple string formatter to output license type in text for users to read.
        /// </summary>
        /// <param name="licenseType"></param>
        /// <returns></returns>
        private static string GetLicenseTypeString(LicenseType licenseType)
        {
            // Single and multiple variants share one label because the text is used only in the
            // title of the expiry warning.
            switch (licenseType)
            {
                case LicenseType.Standalone:
                    return "Standalone";
                case LicenseType.MultiStandalone:
                    return "Standalone";
                case LicenseType.Network:
                    return "Network";
                case LicenseType.MultiNetwork:
                    return "Network";
                case LicenseType.Trial:
                    return "Trial";
                case LicenseType.MultiTrial:
                    return "Trial";
                case LicenseType.StandaloneAndNetwork:
                    return "Standalone and Network";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Parses the errors to search for specificize string values. 
        /// </summary>
        /// <param name="licenseType">Needed to differentiate between license types</param>
        /// <param name="msg">Licensing message result</param>
        /// <returns>Custom message to display to Customers and sales reps when errors occur on FlexAppProgram.GetLicense()</returns>
        private static string ParseErrorMsg(LicenseType licenseType, string msg, FlexAppData appData)
        {
            // Error string is found within the string that is recieved from Flex Client.
            // The error code is given in parentheses, for example "(-5,114:2)".


            // Parse out the number code from the output string
            bool hasValue = (msg.Contains("(") && msg.Contains(")"));
            // Without parentheses the message carries no code, so only the generic error text is
            // returned.
            if (hasValue)
            {
                // Only the first number will be returned.
                int returnCode = ExtractFirstNumber(msg);
                // The code numbers below are those found in the message text, not the values
                // listed for the CheckOut return.
                if (licenseType == LicenseType.Standalone || licenseType == LicenseType.MultiStandalone)
                {
                    switch (returnCode)
                    {
                        // This text is repeated for trial licenses below, so a change to one may
                        // need the same change to the other.
                        case -5: // FLEX_FEATURE_NOT_FOUND
                            return "Could not find a license for product " + appData.AppName + ". Contact WeltaRix, LLC to resolve the issue.";
                        case -10: // 	FLEX_FEATURE_EXPIRED 	License has expired.
                            //Now return an error message, because a license must be expired
                            return "The license for " + appData.AppName + " has expired. Contact WeltaRix, LLC to renew the product.";
                        default:
                            return "An unexpected licensing error has occured. Contact WeltaRix, LLC to resolve the issue.";
                    }
                }
                else if(licenseType == LicenseType.Network || licenseType == LicenseType.MultiNetwork || licenseType == LicenseType.StandaloneAndNetwork)
                {
                    switch(returnCode)
                    {
                        // Too many licenses in use. All licenses are checked out.
                        case -4: 
                            // Network licenses read -4 as every seat being in use.
                            return "License server has issued the maximum number of licenses available. Ask someone to exit Civil 3D to release the license, or contact WeltaRix, LLC to purchase additional licenses to prevent this error";
                            
                        // Host or server cannot be contacted
                        case -15:
                        // Both codes mean the server could not be reached.
                        case -97:
                            return "License server is unreachable. This could be a network issue or the license itself is expired. Contact your IT to look into the license server.";
                        
                        
                        case -10: // 	FLEX_FEATURE_EXPIRED 	License has expired.
                            return "The license for " + appData.AppName + " has expired. Contact WeltaRix, LLC to renew the product.";

                        case -5: // FLEX_FEATURE_NOT_FOUND  license server datafile has expired
                            return "License server cannot find this product available for licensing on the server. This could mean the license is expired. Contact your IT to look into the license server.";
                            // Any other error code number could be a network connection timeout, network unreachable or server license file expired.
                        default:
                            return "An unexpected licensing error has occured. Contact WeltaRix, LLC to resolve the issue.";
                    }
                }
                else if(licenseType == LicenseType.Trial || licenseType == LicenseType.MultiTrial)
                {
                    switch (returnCode)
                    {
                        case -5: // FLEX_FEATURE_NOT_FOUND
                            return "Could not find a license for product " + appData.AppName + ". Contact WeltaRix, LLC to resolve the issue.";
                        case -10: // 	FLEX_FEATURE_EXPIRED 	License has expired.
                            //Now return an error message, because a license must be expired
                            return "The trial license for " + appData.AppName + " has expired. Contact WeltaRix, LLC to purchase the product if desired.";
                        default:
                            return "An unexpected licensing error has occured. Contact WeltaRix, LLC to resolve the issue.";
                    }
                }

                // No standalone
                // No Network
                // No Trial
                else
                    return "An error has occurred with your license. Contact WeltaRix, LLC for support.";
            }
            else
                return "An error has occurred with your license. Contact WeltaRix, LLC for support.";
        }

        /// <summary>
        /// Finds the first available number in the license checkout strong to get the return code messge.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        static int ExtractFirstNumber(string input)
        {
            // Matches the first integer anywhere in the text with its sign, so a digit before the
            // parentheses would be taken instead of the code.
            string pattern = @"-?\d+";
            Regex regex = new Regex(pattern);
            Match match = regex.Match(input);

            if (match.Success)
            {
                int firstNumber;
                // TryParse fails on a number beyond int range, which then falls through to 0.
                if (int.TryParse(match.Value, out firstNumber))
                {
                    return firstNumber;
                }
            }

            // Zero matches no case in ParseErrorMsg, so it always gives the generic message.
            return 0; // Default value if no number is found
        }
        #endregion
    }

    /// <summary>
    /// All Required MELMEVEX Developed FlexLicense objects are attached to this class. Monitor variables and more importantly,
    /// create desired constructors to intialize this class.
    /// App Locaye example: public static readonly string AppLocalStandard = System.IO.Path.Combine( Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WeltaRix, LLC", "MELMEVEX - Feature Name").
    /// </summary>
    public class FlexAppData
    {
        /// <summary>
        /// Stores the user-friendly name of the application within the scope of this class
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// Stores the formatted app Feature Name for checkout license documents as well as future license files
        /// </summary>
        public string FeatureName { get; set; }

        /// <summary>
        /// Provides the ability to initialize the default class state variables to false at first with static privide Authorization
        /// </summary>
        public bool Authorized { get; set; }
        /// <summary>
        /// Keeps track of whether the license expires soon
        /// </summary>
        public bool IsExpiring { get; set; }


        /// <summary>
        /// Keeps track of authorized status for network licensing. 
        /// True  - Network License
        /// False - Standalone License
        /// </summary>
        public bool IsNetworkLIcense { get; set; }


        /// <summary>
        /// If True, the Beta expiration date is checked before the license check is made.
        /// </summary>
        public bool IsBeta { get; set; }


        /// <summary>
        /// Compared against DateTime.Now in GetLicense; the constructor's default of new DateTime()
        /// is the minimum date, which makes a beta expire at once.
        /// </summary>
        public DateTime BetaExpiration { get; set; }

        public string BetaVersion { get; set; }

        /// <summary>
        /// Set by GetLicense when 10 or fewer days remain; it changes only the warning shown, not
        /// the authorization.
        /// </summary>
        public bool IsBetaExpiring { get; set; }

        /// <summary>
        /// Standard path to the documents folder with Red Transit Consumltants, LLC ./ Product Name format.
        /// </summary>
        public string AppPath
        {
            get
            {
                // Resolves to the user's Documents folder, not to local application data.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "WeltaRix, LLC", AppName);
            }
        }


        /// <summary>
        /// Default Constructor
        /// </summary>
        public FlexAppData()
        {
            Authorized = false;
        }
        /// <summary>
        /// Main constructore to initialize your class variables and automtically fetch the license type once
        /// these classes are intialized.
        /// </summary>
        /// <param name="appName">Applicaion's name</param>
        /// <param name="featureName">Perferred feature name. Make sure it meets the requirements for FLEX</param>
        /// <param name="isBeta">True if the program is a Beta version.</param>
        /// <param name="betaExpiration">Date the Beta version expires.</param>
        /// <param name="betaVersion">Version of the Beta.</param>
        public FlexAppData(string appName, string featureName, bool isBeta = false, DateTime betaExpiration = new DateTime(), string betaVersion = "0.0.0.0")
        {
            // AppName and FeatureName are not checked for null; FeatureName is passed as it is to
            // the native checkout.
            AppName = appName;
            FeatureName = featureName;
            Authorized = false;
            IsExpiring = false;
            IsNetworkLIcense = false;
            IsBeta = isBeta;
            IsBetaExpiring = false;
            BetaExpiration = betaExpiration;
            BetaVersion = betaVersion;

            // Try to get the license type from registry so we know if this app can check if it is a network license or not.
            LicenseType licType = FlexAppProgram.GetLicenseType();
            // Looks up the license type from the registry once, when the object is built; a later
            // registry change does not update IsNetworkLIcense.
            IsNetworkLIcense = FlexAppProgram.IsNetworkLicense(licType);
        }
    }

    /// <summary>
    /// Defines the License type to better control licensing variations
    /// </summary>
    public enum LicenseType
    {
        /// <summary>
        /// Zero is the default value of the enum, so an unset LicenseType reads as
        /// UnableToDetermine.
        /// </summary>
        UnableToDetermine = 0,
        Standalone = 1,
        Network = 2,
        Trial = 3,
        StandaloneAndNetwork = 4,
        MultiNetwork = 5,
        MultiStandalone  = 6,
        MultiTrial = 7
    }
}
