/*
 * Builds the product description used by the shared app core for the pipe network tools. The
 * constructor collects the add-in's own assembly paths from the executing assembly's folder. It
 * collects the AutoCAD and Civil 3D managed assemblies from the version folder that
 * AdskVersionControl reports. It then chooses one of three SoftwareDefinition setups by the
 * feature code in the FlexAppData, or a general one when none matches. Whichever branch runs, the
 * public software field ends up set and CheckForUpdates is called on it before the constructor
 * returns, so every new instance triggers an update check.
 */
using MELMEVEX_AppCoreResources.Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using RaldaTia.Localization;
using static RaldaTia.Modules.Globals;
using FlexLicense;

namespace PipeNetworkTools.Objects
{
   /// <summary>
   /// Derives from the core library's class of the same name, which is why the base is written with
   /// its full namespace; this subclass adds the software field and fills it in the constructor.
   /// </summary>
   public class AppCommon : MELMEVEX_AppCoreResources.Core.AppCommon
   {
      

      /// <summary>
      /// Still null when the version control object below is created; it is then assigned by one of
      /// the feature branches or by the fallback, so it is never null once the constructor has
      /// returned.
      /// </summary>
      public SoftwareDefinition software = null;

      /// <summary>
      /// appData may be omitted or null; then only the general fallback definition is built, with
      /// beta and hotfix flags off.
      /// </summary>
      public AppCommon(FlexAppData appData = null)
      {
         // Set paths for AppCommon
         string codeBase = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase).Path;
         // UriBuilder.Path keeps URL escapes, so unescaping turns e.g. %20 back into a space
         // before the directory part is taken; without it a folder with spaces would yield a path
         // that does not exist.
         string assemblyFolder = Path.GetDirectoryName(Uri.UnescapeDataString(codeBase));
         
         // Add paths for Software, Resource, and UI assemblies
         List<string> assemblyPaths = new List<string>();

         // Paths are only composed, not checked, and expect each assembly to sit beside the
         // executing one; this one list is handed to whichever SoftwareDefinition is built.
         assemblyPaths.Add(Path.Combine(assemblyFolder, "WelvaRenCore.dll"));
         assemblyPaths.Add(Path.Combine(assemblyFolder, "WelvaRen.dll"));
         assemblyPaths.Add(Path.Combine(assemblyFolder, "TorraTra.dll"));
         assemblyPaths.Add(Path.Combine(assemblyFolder, "Melmevex_PipeNetworkSettings.dll"));
         assemblyPaths.Add(Path.Combine(assemblyFolder, "RaldaTia.dll"));
         assemblyPaths.Add(Path.Combine(assemblyFolder, "Melmevex_AppCoreResources.dll"));
         assemblyPaths.Add(Path.Combine(assemblyFolder, "DorsaTec.dll"));

         // Set the supported API versions for the Designated build folder
         MELMEVEX_AppCoreResources.AdskVersionControl.AdskVersionControl dllFoldersVersionControl = new MELMEVEX_AppCoreResources.AdskVersionControl.AdskVersionControl(software);
         
         List<string> dependencyPaths = new List<string>();

         // The host assemblies are listed only when the reported version folder exists; otherwise
         // dependencyPaths stays empty and the definitions carry no dependency paths.
         if(Directory.Exists(dllFoldersVersionControl.CurrentVersionOpened.path))
         {
            dependencyPaths.Add(Path.Combine(dllFoldersVersionControl.CurrentVersionOpened.path, "AcCoreMgd.dll"));
            dependencyPaths.Add(Path.Combine(dllFoldersVersionControl.CurrentVersionOpened.path, "AcDbMgd.dll"));
            dependencyPaths.Add(Path.Combine(dllFoldersVersionControl.CurrentVersionOpened.path, "AcMgd.dll"));
            dependencyPaths.Add(Path.Combine(dllFoldersVersionControl.CurrentVersionOpened.path, "AecBaseMgd.dll"));
            // The Civil 3D database assembly is looked up one level down, in the C3D subfolder,
            // unlike the other four.
            dependencyPaths.Add(Path.Combine(dllFoldersVersionControl.CurrentVersionOpened.path, "C3D", "AeccDbMgd.dll"));
         }
         
         // Passed, with the acknowledgement text and link, unchanged to all four definitions, so
         // every variant is declared as needing Civil 3D.
         bool doesRequireCivil3D = true;
         string specialThanks = "Special thanks to Example Partners Consulting for their expertise and assistance in development of this set of tools.";
         string specialThanksUrlLink = "https://partner.example/";

         // An unknown feature code with a non-null appData matches no branch and gets the general
         // description below, as a missing appData does.
         if (appData != null)
         {
            // The == comparison is ordinal and case-sensitive, so "pnpt" falls through to the
            // fallback; the variants differ only in feature code, title, description, video and
            // version history links and icon, and each takes its beta and hotfix data from
            // appData.
            if (appData.FeatureName == "PNPT")
               software = new SoftwareDefinition
                  (
                  string.Empty, string.Empty, string.Empty, String.Empty, string.Empty, new Version(), "",
                  assemblyPaths, dependencyPaths, doesRequireCivil3D,
                  specialThanks, specialThanksUrlLink,
                  appData.IsBeta, appData.BetaVersion,
                  appData.IsHotfix, appData.HotfixVersion
                  )
                  {
                     ProductFeatCode = "PNPT",
                     LongTitle = "Pipe Network Productivity Tools",
                     Description = UIStrings.AppDescription,
                     EndUserLicenseAgreementLink = "https://vendor.example/software-eula/",
                     VideoLink = "https://www.youtube.com/playlist?list=EXAMPLE_PLAYLIST_A",
                     HelpDeskLink = Utility.AddLanguageArgument("https://vendor.example/support/"),
                     VersionHistoryLink = Utility.AddLanguageArgument("https://helpdesk.example/support/solutions/folders/43000331760"),
                     CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version,
                     PrivacyStatementLink = "https://vendor.example/privacy-policy/",
                     AppIconPath = Graphics.UiOther.About_Logo
                  };
            else if (appData.FeatureName == "SAPN")
               software = new SoftwareDefinition
                  (
                  string.Empty, string.Empty, string.Empty, String.Empty, string.Empty, new Version(), "",
                  assemblyPaths, dependencyPaths, doesRequireCivil3D,
                  specialThanks, specialThanksUrlLink,
                  appData.IsBeta, appData.BetaVersion,
                  appData.IsHotfix, appData.HotfixVersion
                  )
                  {
                     ProductFeatCode = "SAPN",
                     LongTitle = "Slope Across Pipes",
                     Description = UIStrings.AppDescription_SlopeAcrossPipes,
                     EndUserLicenseAgreementLink = "https://vendor.example/software-eula/",
                     VideoLink = "https://youtube.com/playlist?list=EXAMPLE_PLAYLIST_B",
                     HelpDeskLink = Utility.AddLanguageArgument("https://vendor.example/support/"),
                     VersionHistoryLink = Utility.AddLanguageArgument("https://helpdesk.example/en/support/solutions/folders/43000333093"),
                     CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version,
                     PrivacyStatementLink = "https://vendor.example/privacy-policy/",
                     AppIconPath = Graphics.UiOther.About_Logo_SlopeAcrossPipes
                  };
            else if (appData.FeatureName == "PNQL")
               software = new SoftwareDefinition
                  (
                  string.Empty, string.Empty, string.Empty, String.Empty, string.Empty, new Version(), "",
                  assemblyPaths, dependencyPaths, doesRequireCivil3D,
                  specialThanks, specialThanksUrlLink,
                  appData.IsBeta, appData.BetaVersion,
                  appData.IsHotfix, appData.HotfixVersion
                  )
                  {
                     ProductFeatCode = "PNQL",
                     LongTitle = "Network Quantities Label",
                     Description = UIStrings.AppDescription_NetworkQuantitiesLabel,
                     EndUserLicenseAgreementLink = "https://vendor.example/software-eula/",
                     VideoLink = "https://www.youtube.com/playlist?list=EXAMPLE_PLAYLIST_A",
                     HelpDeskLink = Utility.AddLanguageArgument("https://vendor.example/support/"),
                     VersionHistoryLink = Utility.AddLanguageArgument("https://helpdesk.example/support/solutions/folders/43000331760"),
                     CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version,
                     PrivacyStatementLink = "https://vendor.example/privacy-policy/",
                     AppIconPath = Graphics.UiOther.About_Logo_NetworkQuantitiesLabel
                  };
         }
         // Catches both a null appData and an unmatched feature code; this definition sets no
         // ProductFeatCode or LongTitle and passes false with empty strings for beta and hotfix.
         if (software == null)
            software = new SoftwareDefinition
               (
               string.Empty, string.Empty, string.Empty, String.Empty, string.Empty, new Version(), "",
               assemblyPaths, dependencyPaths, doesRequireCivil3D,
               specialThanks, specialThanksUrlLink,
               false, "",
               false, ""
               )
               {
                  Description = UIStrings.AppDescription,
                  EndUserLicenseAgreementLink = "https://vendor.example/software-eula/",
                  VideoLink = "https://www.youtube.com/playlist?list=EXAMPLE_PLAYLIST_A",
                  HelpDeskLink = Utility.AddLanguageArgument("https://vendor.example/support/"),
                  VersionHistoryLink = Utility.AddLanguageArgument("https://helpdesk.example/support/solutions/folders/43000331760"),
                  CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version,
                  PrivacyStatementLink = "https://vendor.example/privacy-policy/",
                  AppIconPath = Graphics.UiOther.About_Logo
               };

         // Runs once per constructed instance, after software is settled;
         // DialogHelper.ShowSettings builds a new AppCommon each time, so each settings dialog
         // triggers its own check.
         software.CheckForUpdates();

      }
   }
}
