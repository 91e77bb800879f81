/*
 * Builds the product description that the shared core application object needs for this add-in. It
 * finds the folder of the running assembly and lists the add-in's own libraries from that folder.
 * When the detected AutoCAD install folder exists, it also lists the AutoCAD and Civil 3D managed
 * libraries from there. It then fills a SoftwareDefinition whose feature code, title, description,
 * video and version-history links and icon depend on the licensed feature name, falling back to a
 * generic definition otherwise. Every construction ends by asking that definition to check for
 * updates.
 */
using MELMEVEX_AppCoreResources.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MELMEVEX_AppCoreResources.AdskVersionControl;
using PipeNetworkTools.Graphics;

namespace PipeNetworkTools.Objects
{
	/// <summary>
	/// Extends the core AppCommon with the add-in's software definition; all setup happens in the
	/// constructor.
	/// </summary>
	public class AppCommon : MELMEVEX_AppCoreResources.Core.AppCommon
	{
		/// <summary>
		/// Assigned by the constructor, which never returns with it null; DialogHelper reads it
		/// after construction.
		/// </summary>
		public SoftwareDefinition software;

		/// <summary>
		/// appData is optional: null, or a FeatureName other than PNPT, SAPN or PNQL, leads to the
		/// generic definition with beta and hotfix switched off.
		/// </summary>
		public AppCommon(FlexLicense.FlexAppData? appData = null) : base()
		{
			// Get the folder where the executeable is located
			UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
			// Unescaping before GetDirectoryName restores characters such as spaces, so the
			// library paths combined below point at the real folder.
			string libDirectory = Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));

			// Dynamically Load the DLL's (using full path)
			List<string> dllFilesToLoad = new List<string>
			{
				System.IO.Path.Combine(libDirectory, "WelvaRenCore.dll"),
				System.IO.Path.Combine(libDirectory, "WelvaRen.dll"),
				System.IO.Path.Combine(libDirectory, "TorraTra.dll"),
				System.IO.Path.Combine(libDirectory, "Melmevex_PipeNetworkSettings.dll"),
				System.IO.Path.Combine(libDirectory, "RaldaTia.dll"),
				System.IO.Path.Combine(libDirectory, "Melmevex_AppCoreResources.dll"),
				System.IO.Path.Combine(libDirectory, "DorsaTec.dll")
			}; // MELMEVEX dlls

			// AutoCAD version controled load
			var adskMgr = new AdskVersionControl(this.software);
			// Stays empty when the detected install folder does not exist, so the definition then
			// lists no AutoCAD libraries rather than paths that are missing.
			var acadDllsToLoad = new List<string>();
			if (Directory.Exists(adskMgr.CurrentVersionOpened.path))
			{
				acadDllsToLoad.Add(Path.Combine(adskMgr.CurrentVersionOpened.path, "AcCoreMgd.dll"));
				acadDllsToLoad.Add(Path.Combine(adskMgr.CurrentVersionOpened.path, "AcDbMgd.dll"));
				acadDllsToLoad.Add(Path.Combine(adskMgr.CurrentVersionOpened.path, "AcMgd.dll"));
				acadDllsToLoad.Add(Path.Combine(adskMgr.CurrentVersionOpened.path, "AecBaseMgd.dll"));
				// The Civil 3D database library is looked up in a C3D subfolder of the install
				// folder, unlike the four libraries above.
				acadDllsToLoad.Add(Path.Combine(adskMgr.CurrentVersionOpened.path, "C3D", "AeccDbMgd.dll"));
			} // AutoCAD dlls

			// Populate Software Definition
			bool loadOnDemand = true;
			// The thanks text, website link and load-on-demand flag are passed unchanged to all
			// four definitions below.
			string thanksMsg = "Special thanks to Contoso Engineering for their expertise and assistance in development of this set of tools.";
			string websiteLink = "https://partner.example/";
			// FeatureName is compared exactly, so a value differing only in letter case falls
			// through to the generic definition.
			if (appData != null)
			{
				if (appData.FeatureName == "PNPT") //check which tool it is
				{
					// Beta and hotfix state come from the license data only in these feature
					// branches; CurrentVersion is taken from the executing assembly's version in
					// every branch.
					this.software = new SoftwareDefinition(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 
						new Version(), "", dllFilesToLoad, acadDllsToLoad, loadOnDemand, thanksMsg, websiteLink, appData.IsBeta, appData.BetaVersion, appData.IsHotfix, appData.HotfixVersion)
					{

						ProductFeatCode = "PNPT",
						LongTitle = "Pipe Network Productivity Tools",
						Description = RaldaTia.Localization.UIStrings.AppDescription,
						EndUserLicenseAgreementLink = "https://vendor.example/software-eula/",
						VideoLink = "https://videos.vendor.example/playlist/pipe-network-tools",
						HelpDeskLink = MELMEVEX_AppCoreResources.Core.Utility.AddLanguageArgument("https://vendor.example/support/"),
                        VersionHistoryLink = MELMEVEX_AppCoreResources.Core.Utility.AddLanguageArgument("https://helpdesk.vendor.example/support/solutions/folders/43000331760"),
                        CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version,
						PrivacyStatementLink = "https://vendor.example/privacy-policy/",
						AppIconPath = UiOther.About_Logo
					};
				}
				else if (appData.FeatureName == "SAPN") //slopeAcrossPipes
				{
					// Same shape as the PNPT branch, with its own description, video playlist,
					// version-history folder and icon.
					this.software = new SoftwareDefinition(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 
						new Version(), "", dllFilesToLoad, acadDllsToLoad, loadOnDemand, thanksMsg, websiteLink, appData.IsBeta, appData.BetaVersion, appData.IsHotfix, appData.HotfixVersion)
					{
						ProductFeatCode = "SAPN",
						LongTitle = "Slope Across Pipes",
						Description = RaldaTia.Localization.UIStrings.AppDescription_SlopeAcrossPipes,
						EndUserLicenseAgreementLink = "https://vendor.example/software-eula/",
						VideoLink = "https://videos.vendor.example/playlist/slope-across-pipes",
						HelpDeskLink = MELMEVEX_AppCoreResources.Core.Utility.AddLanguageArgument("https://vendor.example/support/"),
						VersionHistoryLink = MELMEVEX_AppCoreResources.Core.Utility.AddLanguageArgument("https://helpdesk.vendor.example/en/support/solutions/folders/43000333093"),
						CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version,
						PrivacyStatementLink = "https://vendor.example/privacy-policy/",
						AppIconPath = UiOther.About_Logo_SlopeAcrossPipes
					};
				}
				else if (appData.FeatureName == "PNQL") //networkQuantitiesLabel
				{
					// Reuses the PNPT video and version-history links but has its own feature
					// code, title, description and icon.
					this.software = new SoftwareDefinition(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 
						new Version(), "", dllFilesToLoad, acadDllsToLoad, loadOnDemand, thanksMsg, websiteLink, appData.IsBeta, appData.BetaVersion, appData.IsHotfix, appData.HotfixVersion)
					{
						ProductFeatCode = "PNQL",
						LongTitle = "Network Quantities Label",
						Description = RaldaTia.Localization.UIStrings.AppDescription_NetworkQuantitiesLabel,
						EndUserLicenseAgreementLink = "https://vendor.example/software-eula/",
						VideoLink = "https://videos.vendor.example/playlist/pipe-network-tools",
						HelpDeskLink = MELMEVEX_AppCoreResources.Core.Utility.AddLanguageArgument("https://vendor.example/support/"),
						VersionHistoryLink = MELMEVEX_AppCoreResources.Core.Utility.AddLanguageArgument("https://helpdesk.vendor.example/support/solutions/folders/43000331760"),
						CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version,
						PrivacyStatementLink = "https://vendor.example/privacy-policy/",
						AppIconPath = UiOther.About_Logo_NetworkQuantitiesLabel
					};
				}
			}
			// Reached with no license data or an unrecognized feature name; ProductFeatCode and
			// LongTitle stay unset, and beta and hotfix are fixed to false with empty version
			// strings.
			if (this.software == null)
			{
                this.software = new SoftwareDefinition(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 
					new Version(), "", dllFilesToLoad, acadDllsToLoad, loadOnDemand, thanksMsg, websiteLink, false, "", false, "")
				{
					Description = RaldaTia.Localization.UIStrings.AppDescription,
					EndUserLicenseAgreementLink = "https://vendor.example/software-eula/",
					VideoLink = "https://videos.vendor.example/playlist/pipe-network-tools",
					HelpDeskLink = MELMEVEX_AppCoreResources.Core.Utility.AddLanguageArgument("https://vendor.example/support/"),
					VersionHistoryLink = MELMEVEX_AppCoreResources.Core.Utility.AddLanguageArgument("https://helpdesk.vendor.example/support/solutions/folders/43000331760"),
					CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version,
					PrivacyStatementLink = "https://vendor.example/privacy-policy/",
					AppIconPath = UiOther.About_Logo
				};
            }

			// Runs on every construction, including the one DialogHelper makes each time the
			// settings dialog opens.
			this.software.CheckForUpdates();
		}
	}
}
