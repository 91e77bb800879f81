/*
 * Checks out a licensed feature through a native library and decides whether the app may run.
 * GetLicense first applies a beta cut-off, then classifies the license setup from the current-user
 * registry value, initializes the native side and requests a checkout of the feature. On success
 * CheckExpireDate reads the expiry from the returned message and may replace that message with a
 * warning; on failure ParseErrorMsg turns the first number in the message into user text. The
 * static fields allow, flexMsg and hasMessageBeenShown are shared by every call and instance, so
 * results and the one-time warning carry over between calls in the same process.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using MELMEVEX_AppCoreResources.Core;


namespace FlexLicense
{
    public class FlexAppProgram
    {
        /// <summary>
        /// Once a call sets this true, later GetLicense calls skip the checkout entirely and return
        /// true; only the expired-beta branch resets it before that test.
        /// </summary>
        public static bool allow = false;
        /// <summary>
        /// Holds the latest text: the checkout output, an expiry warning composed by
        /// CheckExpireDate, a date-parsing exception message, or a beta caption.
        /// </summary>
        public static string flexMsg;
        /// <summary>
        /// One flag serves both the beta-expiring and the license-expiring warnings, so once either
        /// has shown, neither shows again in this process.
        /// </summary>
        private static bool hasMessageBeenShown = false;

        /// <summary>
        /// Used to initialize the DLL.
        /// User of the DLL should invoke this function before any other function.
        /// </summary>
        /// <returns>
        /// Zero if success, otherwise a Flex error code.
        /// </returns>
        [DllImport(@"FlexDll.dll", CharSet = CharSet.Ansi)]
        public static extern int Initialize();

        /// <summary>
        /// Used to request a checkout for a product's feature.
        /// </summary>
        /// <param name="FeatureName">
        /// A product's feature name to be checked out.
        /// </param>
        /// <param name="OutMsg">
        /// A pointer to a string to retrieve the result of the checkout action.
        /// </param>
        /// <returns>
        /// Returns zero if success, otherwise returns a Flex error code.
        /// </returns>
        [DllImport(@"FlexDll.dll", CharSet = CharSet.Ansi)]
        public static extern int CheckOut(string FeatureName, StringBuilder OutMsg);

        /// <summary>
        /// Used to request a checkin, to check back in a feature previously checked out.
        /// </summary>
        /// <param name="FeatureName">
        /// A product's feature name to be checked in.
        /// </param>
        /// <returns>
        /// Returns zero if success, otherwise returns a Flex error code.
        /// </returns>
        [DllImport(@"FlexDll.dll", CharSet = CharSet.Ansi)]
        public static extern int CheckIn(string FeatureName);

        /// <summary>
        /// Used to Free all allocated license handles.
        /// This function must be called when you leave calling client program.
        /// </summary>
        /// <returns>
        /// Zero if success, otherwiseA Flex error code 
        /// </returns>
        [DllImport(@"FlexDll.dll", CharSet = CharSet.Ansi)]
        public static extern int CleanUp();


        /// <summary>
        /// This method will check for Beta Status and prioritize it.
        /// If it has expired it will inform the user and close the product.
        /// if not expired it will check licensing and inform the user if License is about to expire.
        /// </summary>
        /// <param name="appData"></param>
        /// <returns></returns>
        public bool GetLicense(ref FlexAppData appData)
        {
            // The beta cut-off runs before the allow test, so even an already-authorized process
            // is stopped once the beta date passes.
            if (appData.IsBeta)
            {
               
                    DateTime currentTime = System.DateTime.Now; //current time
                    // Local times are compared; any moment after BetaExpiration counts as expired.
                    if (currentTime > appData.BetaExpiration)
                    {
                        allow = false;
                        appData.Authorized = false;

                        flexMsg = "Beta Expired";
                        string betaMessage = "Beta version " + appData.BetaVersion + " of " + appData.AppName + " expired on " + appData.BetaExpiration.ToString("M/dd/yyyy") +  ". Please uninstall and contact support@bluefield.example for an updated Beta version or a public released version of the product.";
                        
                     
                        UiUtility.ShowMessageBoxWarning( appData.AppName, flexMsg, betaMessage);
                        
                        // Returns before any checkout, without touching IsBetaExpiring.
                        return allow;
                    }
                    else
                    {
                        // Days truncates: 10 days 23 hours left gives 10 and marks the beta
                        // expiring, while 11 days 1 hour gives 11 and does not.
                        TimeSpan ts = appData.BetaExpiration - currentTime;
                        if (ts.Days <= 10)
                        {
                            appData.IsBetaExpiring = true;
                            flexMsg = "Beta version is Expiring soon";
                        }

                    }     
                }

            // if not beta or beta not expired it will follow the normal licensing path
            if (!allow)
            { 
                // Shown before the checkout; because it sets the shared flag, a license-expiry
                // warning later in the same call is suppressed.
                if(appData.IsBetaExpiring && !hasMessageBeenShown) //do this now as it only happens once
                {
                    string text = "Beta version " + appData.BetaVersion + " of " + appData.AppName + " expires on " + appData.BetaExpiration.ToString("M/dd/yyyy") + ".";
                    UiUtility.ShowMessageBoxWarning(appData.AppName,flexMsg, text);

                    hasMessageBeenShown = true;
                }


                // The heading word from GetLicenseTypeString is used only in the expiry warning.
                LicenseType licenseType = GetLicenseType();
                string licenseString = GetLicenseTypeString(licenseType);
                // Each pass through this path re-initializes the native side before CheckOut.
                Initialize();
               
                // Both branches perform the same steps; the license type only changes message
                // wording in CheckExpireDate and ParseErrorMsg.
                if (licenseType == LicenseType.Standalone)
                {
                    // The native side writes its result text into this buffer, which starts with
                    // capacity for 200 characters.
                    StringBuilder sb = new StringBuilder(200);
                    int retVal = CheckOut(appData.FeatureName, sb);
                    flexMsg = sb.ToString();
                    if (retVal == 0)
                    {
                        // May overwrite flexMsg with a composed expiry warning, which the dialog
                        // below then shows in place of the raw checkout text.
                        CheckExpireDate(licenseType, flexMsg, ref appData);
                        if (appData.IsExpiring && !hasMessageBeenShown) //do this now as it only happens once
                        {
                            UiUtility.ShowMessageBoxWarning(appData.AppName, licenseString + " License is Expiring Soon", flexMsg);
                            hasMessageBeenShown = true;
                        }
                        // Sets both the process-wide flag and the per-app flag, so later calls
                        // return early.
                        allow = true;
                        appData.Authorized = true;
                        return allow;
                    }
                }
                else
                {
                    StringBuilder sb = new StringBuilder(200);
                    int retVal = CheckOut(appData.FeatureName, sb);
                    flexMsg = sb.ToString();
                    if (retVal == 0)
                    {
                        CheckExpireDate(licenseType, flexMsg, ref appData);
                        if (appData.IsExpiring && !hasMessageBeenShown) //do this now as it only happens once
                        {
                            UiUtility.ShowMessageBoxWarning(appData.AppName, licenseString + " License is Expiring Soon", flexMsg);
                            hasMessageBeenShown = true;
                        }
                        allow = true;
                        appData.Authorized = true;
                        return allow;
                    }
                }

                // Reached when CheckOut returned nonzero in either branch.
                allow = false;
                appData.Authorized = false;
                
                // The raw native message becomes the dialog caption and the mapped explanation its
                // body.
                string parsedText = ParseErrorMsg(licenseType, flexMsg, appData);

                UiUtility.ShowMessageBoxWarning(appData.AppName, flexMsg, parsedText);
                
                return allow;
            }

            // Reached only when an earlier call already set allow; appData is returned unchanged.
            return allow;

        }

        /// <summary>
        /// get feature and expiration date from flex message
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static void CheckExpireDate(LicenseType licenseType, string msg, ref FlexAppData appData)
        {
            // Splitting on each newline character isolates the text before the first carriage
            // return or line feed; only that first line is examined.
            string[] tempArr = msg.Split(Environment.NewLine.ToCharArray());//get first line

            // Only the second comma-separated piece is used; with no comma or an empty second
            // piece nothing changes and IsExpiring keeps its value.
            string[] tempArr2 = tempArr[0].Split(',');//separate 2nd half of line
            if (tempArr2.Length > 1 && tempArr2[1].Length > 0)
            {
                // Strips the expiry wording, every period and the vendor-string prefix, leaving
                // text that Convert.ToDateTime parses using the current culture.
                string trimmedExpireDateString = tempArr2[1].Replace("expires ", "").Replace(".", "").Replace("VENDOR_STRING=", "").Replace(Environment.NewLine, "");
                
                try
                {
                    // A parse failure jumps to the catch, which replaces flexMsg with the
                    // exception text and leaves IsExpiring unchanged.
                    DateTime parsedDate = Convert.ToDateTime(trimmedExpireDateString);

                    //trim time
                    DateTime now = DateTime.Today;

                    trimmedExpireDateString = parsedDate.ToString("M/dd/yyyy");
                    // Measured from midnight today: an expiry 12 days ahead gives 12, which is at
                    // most 30, so the warning says 12 days; a past date gives a negative count and
                    // is also flagged.
                    TimeSpan workingTimeSpan = parsedDate - now;
                    if (workingTimeSpan.Days <= 30)
                    {
                        // Trial types get purchase wording; every other type, including
                        // UnableToDetermine, gets renewal wording.
                        if (licenseType == LicenseType.Trial || licenseType == LicenseType.MultiTrial)
                        {
                            flexMsg = appData.AppName + " License expires in " + workingTimeSpan.Days.ToString() +
                                                         " days. Expiration date is " + Environment.NewLine + trimmedExpireDateString
                                                         + Environment.NewLine + Environment.NewLine + "To prevent lapse in product usage contact Bluefield Design Group, LLC support to purchase the product.";
                        }
                        else
                        {
                            flexMsg = appData.AppName + " License expires in " + workingTimeSpan.Days.ToString() +
                                                        " days. Expiration date is " + Environment.NewLine + trimmedExpireDateString +
                                                        Environment.NewLine + Environment.NewLine + 
                                                        "To prevent lapse in product usage; have your account manager renew the product through our Account Portal or contact Bluefield Design Group, LLC support.";
                            
                        }

                        appData.IsExpiring = true;
                    }
                }
                catch (Exception ex)
                {
                    //just return and don't show anything
                    flexMsg = ex.Message;
                }
            }

            
           
        }

            /// <summary>
            /// Get the license type on the Software\\FLEXLM_License_Manager Registry Entries
            /// </summary>
            /// <returns>LicenseType</returns>
            public static LicenseType GetLicenseType()
            {
                //first look for FLEXRTC_License_File in registery 
                //if not there return fail;
                RegistryKey rkRTCRegKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\FLEXlm License Manager");

                // Stays null when the value is missing; a missing key, a value that cannot be read
                // or a null value all give UnableToDetermine.
                object keyValue = null;
                if (rkRTCRegKey != null)
                {
                    try
                    {
                        keyValue = rkRTCRegKey.GetValue("FLEXRTC_LICENSE_FILE");
                    }
                    catch (Exception e)
                    {
                        return LicenseType.UnableToDetermine;
                    }
                }
                else
                {
                    return LicenseType.UnableToDetermine;
                }

                if (keyValue == null)
                {
                    return LicenseType.UnableToDetermine;
                }

                //split path(s) in keyvalue by ;
                string[] retVal = keyValue.ToString().Split(';');
                // pathCount counts existing folders, trialCount existing folders whose last name
                // segment contains "Trial", and fileCount every other entry.
                int fileCount = 0;
                int pathCount = 0;

                int trialCount = 0;
                foreach (string r in retVal)
                {

                    if (Directory.Exists(r))
                    {
                        // Path.GetFileName returns the last segment, which is empty for a path
                        // ending in a separator, and Contains is case-sensitive, so "trial" does
                        // not match.
                        if (Path.GetFileName(r).Contains("Trial"))
                        {
                            trialCount++;
                        }
                        else
                        {
                           pathCount++;
                        }
                    }
                    else
                    {
                        // Anything that is not an existing folder lands here: a server entry, a
                        // file path, a missing folder, or an empty piece from a doubled or
                        // trailing semicolon.
                        fileCount++;
                    }
                }

            // For example, one existing non-trial folder and nothing else gives Standalone, two
            // such folders give MultiStandalone, and one non-folder entry alone gives Network.
            if (pathCount == 1 && fileCount == 0 && trialCount == 0)
            {
                //single license standalone
                return LicenseType.Standalone;
            }
            else if (pathCount > 1 && fileCount == 0 && trialCount == 0)
            {
                return LicenseType.MultiStandalone;
            }
            else if (pathCount == 0 && fileCount == 1 && trialCount == 0)
            {
                //single license server
                return LicenseType.Network;
            }
            else if (pathCount == 0 && fileCount > 1 && trialCount == 0)
            {
                return LicenseType.MultiNetwork;
            }
            else if (pathCount == 0 && fileCount == 0 && trialCount > 0)
            {
                return LicenseType.Trial;
            }
            else if (pathCount == 0 && fileCount == 0 && trialCount > 1)
            {
                return LicenseType.MultiTrial;
            }
            else if (pathCount >= 1 && fileCount >= 1 && trialCount >= 0)
            {
                // Any mix of at least one non-trial folder and at least one non-folder entry lands
                // here, whatever the trial count.
                return LicenseType.StandaloneAndNetwork;
            }



            // Reached, for example, when trial folders are mixed with other entries but the
            // combination matches none of the rules above.
            return LicenseType.UnableToDetermine; ;

        }

        /// <summary>
        /// Returns true if the license type means we need to use more server side logic
        /// </summary>
        /// <param name="licenseType"></param>
        /// <returns></returns>
        public static bool IsNetworkLicense(LicenseType licenseType)
        {
            // True exactly when the registry list contains non-folder entries; UnableToDetermine
            // counts as not networked.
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

        private static string GetLicenseTypeString(LicenseType licenseType)
        {
            // Multi variants collapse to their base word; an unmatched type gives an empty string,
            // so the expiry heading reads " License is Expiring Soon".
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

        private static string ParseErrorMsg(LicenseType licenseType, string msg, FlexAppData appData)
        {
            // Messages lacking either parenthesis, and UnableToDetermine for any message, skip the
            // lookup and fall through to the generic text at the end.
            if (msg.Contains("(") && msg.Contains(")"))
            {
                // Takes the first signed integer anywhere in the message, not necessarily inside
                // the parentheses; a text ending in "(-10)" with no earlier digits yields -10.
                int errorNum1 = ExtractFirstNumber(msg);

                if (licenseType == LicenseType.Standalone || licenseType == LicenseType.MultiStandalone)
                {
                    // The same code maps to different text per license group; for example -5 means
                    // a missing product for standalone but a server-side problem for network.
                    switch (errorNum1)
                    {
                        case -9:
                            return "The mac/physical address of this computer does not match the mac/physical address specified " +
                                   "in the license file. Please run the Standalone License HostId tool located on the App's Ribbon tab About panel drop down. Notify support of the issue along with the output from the Standalone License HostId tool.";
                        case -10:
                            return "The license for " + appData.AppName + " has expired. Contact Bluefield Design Group, LLC to renew the product.";
                        case -5:
                            return "Could not find a license for product " + appData.AppName + ". Contact Bluefield Design Group, LLC to resolve the issue.";
                        case -1:
                            return "Cannot find license. Please check registry key FLEXRTC_License_File at " +
                                   "Computer\\HKEY_CURRENT_USER\\Software\\FLEXlm License Manager. Contact support for additional help";
                        default:
                            return "An unexpected licensing error has occurred. Contact Bluefield Design Group, LLC to resolve the issue.";
                    }

                }
                else if (licenseType == LicenseType.Network || licenseType == LicenseType.MultiNetwork || licenseType == LicenseType.StandaloneAndNetwork)
                {
                    switch (errorNum1)
                    {
                        case -4:
                            return "License server has issued the maximum number of licenses available. Ask someone to exit Civil 3D to release the license, or contact Bluefield Design Group, LLC to purchase additional licenses to prevent this error.";
                        case -5:
                            return "License server cannot find this product available for licensing on the server. This could mean the license is expired. Please contact your IT to look into the license server.";
                        case -10:
                            return "The license for " + appData.AppName + " has expired. Please contact Bluefield Design Group, LLC to renew the product.";
                        case -15:
                            return "License server is unreachable. This could be a network issue or the license itself is expired. Please contact your IT to look into the license server.";
                        case -96:
                            return "License server is down or not responding. Please contact your IT to look into the license server.";
                        case -97:
                            return "License server is unreachable. This could be a network issue or the license itself is expired. Please contact your IT to look into the license server.";
                        default:
                            return "An unexpected licensing error has occurred. Please contact Bluefield Design Group, LLC to resolve the issue.";
                    }
                }
                else if (licenseType == LicenseType.Trial || licenseType == LicenseType.MultiTrial)
                {
                    switch (errorNum1)
                    {
                        case -5:
                            return "Could not find a license for product " + appData.AppName + ". Contact Bluefield Design Group, LLC to resolve the issue.";
                        case -10:
                            return "The trial license for " + appData.AppName + " has expired. Contact Bluefield Design Group, LLC to purchase the product if desired.";

                        default:
                            return "An unexpected licensing error has occurred. Contact Bluefield Design Group, LLC to resolve the issue.";
                    }

                }

            }

            return "An error has occurred with your license. Contact Bluefield Design Group, LLC for support.";
        }

        private static int ExtractFirstNumber(string input)
        {
            // Matches an optional minus sign followed by digits; for "error -97 here" the match is
            // -97.
            Regex regex = new Regex(@"-?\d+");
            Match match = regex.Match(input);

            if(match.Success)
            {
                // A digit run too large for an int fails TryParse, and no match at all also
                // returns 0; 0 matches no case, so callers get their default text.
                if(int.TryParse(match.Value, out int result))
                {
                    return result;
                }
            }

            return 0;
        }
    }
}
