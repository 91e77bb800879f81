using System;
using System.Collections.Generic;

namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// What the about, help and update screens tell of a product.
    /// </summary>
    public class SoftwareDefinition
    {
        public SoftwareDefinition(string prodCode, string longTitle, string description, string termsUrl, string securityCenterUrl,
            Version productVersion, string buildDate, List<string> embeddedResourcePaths, List<string> userDataResourcePaths,
            bool dataPathsAreInstallationRelative, string registryPath, string menuRegistryPath, bool useSeparateUpgradeCode,
            string upgradeCode, bool isHotfix = false, string hotfixVersion = "")
        {
            ProductFeatCode = prodCode;
            LongTitle = longTitle;
            Description = description;
            EndUserLicenseAgreementLink = termsUrl;
            PrivacyStatementLink = securityCenterUrl;
            CurrentVersion = productVersion;
            EmbeddedResourcePaths = embeddedResourcePaths;
        }

        public string ProductFeatCode { get; set; }
        public string LongTitle { get; set; }
        public string Description { get; set; }
        public string EndUserLicenseAgreementLink { get; set; }
        public string PrivacyStatementLink { get; set; }
        public string VideoLink { get; set; }
        public string HelpDeskLink { get; set; }
        public string VersionHistoryLink { get; set; }
        public string AppIconPath { get; set; }
        public Version CurrentVersion { get; set; }

        /// <summary>
        /// The files the product ships beside its program (libraries, tools).
        /// </summary>
        public List<string> EmbeddedResourcePaths { get; }

        /// <summary>
        /// The result of the last <see cref="CheckForUpdates"/>.
        /// </summary>
        public SoftwareUpdates Updates { get; private set; } = new SoftwareUpdates(new Version(), new Version());

        /// <summary>
        /// No update service can be reached from the host, so the installed version is the newest known one.
        /// </summary>
        public void CheckForUpdates()
        {
            Version installed = CurrentVersion ?? new Version();
            Updates = new SoftwareUpdates(installed, installed);
        }
    }

    public class SoftwareUpdates
    {
        public SoftwareUpdates(Version installedVersion, Version newVersion)
        {
            NewVersion = newVersion;
            UpdateAvailable = newVersion > installedVersion;
        }

        public bool UpdateAvailable { get; }

        public Version NewVersion { get; }
    }
}
