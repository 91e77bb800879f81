/*
 * Holds the per-app licensing state that FlexAppProgram.GetLicense reads and updates: app and
 * feature names, authorization and expiry flags, and beta or hotfix details. The beta and hotfix
 * constructors reset every flag and read the license setup from the current-user registry once, so
 * IsNetworkLicense reflects the registry as it was at construction. Helpers also read an
 * environment variable, and read or create the current-user registry value that GetLicenseType
 * parses as a semicolon-separated list of license locations. Because the class is abstract,
 * callers work through a subclass.
 */
using System;
using System.ComponentModel;
using System.Data;
using Microsoft.Win32;


namespace FlexLicense
{
    public abstract class FlexAppData
    {

        /// <summary>
        /// App Name
        /// </summary>
        public string AppName{ get; set;}
        /// <summary>
        /// Flex Feature Name
        /// </summary>
        public string FeatureName{ get; set;}

        /// <summary>
        /// Becomes true only after a successful checkout in GetLicense and false after an expired
        /// beta or a failed checkout.
        /// </summary>
        public bool Authorized { get; set; }
        /// <summary>
        /// Set by CheckExpireDate when the expiry date parsed from the checkout message is 30 or
        /// fewer days away.
        /// </summary>
        public bool IsExpiring { get; set; }
        public bool IsNetworkLicense { get; set; }

        public bool IsHotfix { get; set; }
        public string HotfixVersion { get; set; }

        public bool IsBeta { get; set; }
        /// <summary>
        /// Compared against the local current time in GetLicense; the default value lies in the
        /// past, so a beta created without a date is treated as expired.
        /// </summary>
        public DateTime BetaExpiration { get; set; }
        public string BetaVersion { get; set; }
        /// <summary>
        /// Set by GetLicense when 10 or fewer whole days remain before BetaExpiration.
        /// </summary>
        public bool IsBetaExpiring { get; set; }

        public string AppPath { get; set; }



        /// <summary>
        /// Empty constructor
        /// </summary>
        public FlexAppData()
        {
            // Unlike the other constructors, this one leaves names and version strings null and
            // does not query the license type, so IsNetworkLicense stays false.
            Authorized = false;
        }
 
        /// <summary>
        /// Constructor for FlexAppData with beta values
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="featureName"></param>
        public FlexAppData(string appName, string featureName, bool isBeta = false, DateTime betaExpiration = default(DateTime), string betaVersion ="0.0.0.0")
        {
            AppName = appName;
            FeatureName = featureName;
            Authorized = false;
            IsExpiring = false;
            IsNetworkLicense = false;
            IsHotfix = false;
            HotfixVersion = "0.0.0.0";
            IsBeta = isBeta;
            IsBetaExpiring = false;
            BetaExpiration = betaExpiration;
            BetaVersion = betaVersion;

            // Reads the registry now; GetLicense reads the type again on each call but does not
            // write it back to IsNetworkLicense.
            LicenseType licenseType = FlexAppProgram.GetLicenseType();
            IsNetworkLicense = FlexAppProgram.IsNetworkLicense(licenseType);
        }

        /// <summary>
        /// Constructor for FlexAppData with hotfix values
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="featureName"></param>
        public FlexAppData(string appName, string featureName, bool isHotfix = false, string hotfixVersion = "0.0.0.0")
        {
            AppName = appName;
            FeatureName = featureName;
            Authorized = false;
            IsExpiring = false;
            IsNetworkLicense = false;
            IsHotfix = isHotfix;
            HotfixVersion = hotfixVersion;
            IsBeta = false;
            IsBetaExpiring = false;
            BetaExpiration = new DateTime();
            BetaVersion = "0.0.0.0";

            LicenseType licenseType = FlexAppProgram.GetLicenseType();
            IsNetworkLicense = FlexAppProgram.IsNetworkLicense(licenseType);
        }

        /// <summary>
        /// Returns true if our created environment variable called 
        /// FLEXRTC_License_File
        /// exists with a value.
        /// </summary>
        /// <returns></returns>
        public bool DoesComputerHaveEnvironmentVariable()
        {
            // A variable that is set but empty counts as absent.
            if (String.IsNullOrEmpty(Environment.GetEnvironmentVariable("FLEXRTC_License_File")))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get our made up Environment Variable
        /// YOU NEED to use DoesComputerHaveEnvironmentVariable()
        /// before getting it and confirming communications
        /// with user
        /// </summary>
        /// <returns></returns>
        public string GetEnvironmentVariable()
        {
            // Returns null when the variable is not set.
            return Environment.GetEnvironmentVariable("FLEXRTC_License_File");
        }

        public string GetFlexeraRegistryString()
        {
            try
            {
                // Opens the key read-only through the default registry view; a missing key, a
                // missing value or any exception all yield null.
                using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(@"Software\FLEXlm License Manager\"))
                {
                    if (registryKey != null)
                    {
                        object registryValueObject = registryKey.GetValue("FLEXRTC_LICENSE_FILE");

                        if (registryValueObject != null)
                        {
                            // Whatever the value's type, it is returned as its ToString text.
                            return registryValueObject.ToString();
                        }

                    }
                    return null;
                    
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error in GetFlexeraRegistryString: " + e.Message);
                return null;
            }
        }

        public static bool CreateFlexeraRegistry(string licensePath)
        {
            try
            {
                // Create or open the software key
         

                var localMachine = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser,RegistryView.Registry64);
                // Opens the subkey writable in the 64-bit view of the current-user hive, creating
                // it when it does not exist.
                RegistryKey adkKey = localMachine.OpenSubKey(@"Software\FLEXlm License Manager\", true);

                if(adkKey == null)
                {
                    adkKey = localMachine.CreateSubKey(@"Software\FLEXlm License Manager\");
                }

                // Set the value of the key
                if (adkKey.GetValue("FLEXRTC_LICENSE_FILE") == null)
                {
                    // The value is written only when absent, so an existing license path is never
                    // overwritten and the method then returns false.
                    adkKey.SetValue("FLEXRTC_LICENSE_FILE", licensePath);
                    return true;
                }

            }
            catch (Exception e)
            { 
                Console.WriteLine("Error in CreateFlexeraRegistry" + e.Message);
                return false;
            }

            // Reached when the value already existed; true is returned only when this call wrote
            // it.
            return false;
        }
    }
}
