/*
 * Loads the program's settings when AutoCAD starts it as an extension. Initialize resets the
 * static allow flag, points the static debug log path into the app folder, then calls
 * ReadSettings. ReadSettings uses settings text from the drawing first. Otherwise it falls back to
 * Settings.xml in the app path: a file with a Version attribute is read directly, a file whose
 * last top-level node has no attributes goes through TranslateOldSettings, and a missing file gets
 * a new collection written out. Terminate checks the feature in only while the allow flag is true.
 */
using Autodesk.AutoCAD.DatabaseServices;
using FlexLicense;
using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Settings
{
    public abstract class ApplicationData : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        public FlexLicense.FlexAppData appData = new PipeNetworkFlexAppData("Base Settings", "SETT", false, "0.0.0.0");
        public int jobNum = 0;
        public string featVer = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        /// <summary>
        /// Static, so every instance shares one path, and each Initialize call overwrites it.
        /// </summary>
        public static string debugLogPath;
        public static string settingsFileName = "Settings.xml";
        protected ApplicationData() { }

        public void Initialize()
        {
            // Terminate skips check-in and cleanup unless this flag is true by shutdown.
            FlexAppProgram.allow = false;
            // Plain concatenation: an AppPath of C:\App gives C:\App\_logger.csv.
            debugLogPath = appData.AppPath + "\\_logger.csv";
            ReadSettings();
        }

        public void Terminate()
        {
            if (FlexAppProgram.allow == true)
            {
                FlexAppProgram.CheckIn(appData.FeatureName);
                FlexAppProgram.CleanUp();
            }
        }

        public SettingsCollection ReadSettings()
        {
            var settings = new SettingsCollection();
            try
            {
                // A non-null string is parsed directly; null sends the lookup to the settings
                // file.
                string res = GenSettingsFunctions.ReadSettingsFromDrawing(appData);
                if (res != null)
                    settings.ReadSettings(res);
                else
                {
                    var settingsFile = Path.Combine(appData.AppPath, settingsFileName);
                    if (File.Exists(settingsFile))
                    {
                        using (var file = new StreamReader(settingsFile, true))
                        {
                            var xmldoc = new XmlDocument();
                            xmldoc.XmlResolver = null;
                            xmldoc.Load(file);
                            if(xmldoc.ChildNodes.Count >= 1)
                            {
                                // The last top-level node is tested, which is the root element
                                // when an XML declaration comes first. If it has attributes but no
                                // Version, nothing is loaded and the empty collection is returned.
                                if (xmldoc.ChildNodes[xmldoc.ChildNodes.Count - 1].Attributes.Count >= 1)
                                {
                                    if (
                                        xmldoc.ChildNodes[xmldoc.ChildNodes.Count - 1].Attributes.GetNamedItem("Version") != null
                                    )
                                    {
                                        settings.ReadSettingsFile(settingsFile);
                                    }
                                }
                                else
                                {
                                    // Releases the reader's handle before TranslateOldSettings
                                    // opens the same file again.
                                    file.Close();
                                    settings = TranslateOldSettings(settingsFile);
                                }
                            }
                        }
                    }
                    else
                        settings = CreateNewSettingsCollection(true);
                }
            }
            catch (Exception ex)
            {
                // Any failure is only printed. The caller gets whatever collection existed at that
                // point, for example the empty one if translation threw.
                Console.WriteLine(ex.ToString());
            }
            return settings;
        }

        public SettingsCollection TranslateOldSettings(string filename)
        {
            // Starts from a collection whose file name and product are already set, so the later
            // write has them.
            SettingsCollection settings = CreateNewSettingsCollection();

            using (var file = new StreamReader(filename, true))
            {
                var xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                xmldoc.Load(file);
                file.Close();
                if (xmldoc.ChildNodes.Count >= 1)
                {
                    if (xmldoc.ChildNodes[xmldoc.ChildNodes.Count - 1].Attributes.Count >= 1)
                    { }
                    else
                    {
                        var hasData = 1;

                        var settingsDoc = new XmlDocument();
                        settingsDoc.XmlResolver = null;
                        settingsDoc.Load(filename);
                        var nodes = settingsDoc["Settings"].ChildNodes;

                        if (hasData > 0)
                        {
                            // Orders the command settings by their CompareTo before the file is
                            // rewritten.
                            settings.CommandSettings.Sort(
                                (SettingsBase x, SettingsBase y) => x.CompareTo(y)
                            );
                            settings.WriteSettingsFile(null);
                        }
                    }
                }
            }

            return settings;
        }

        public SettingsCollection CreateNewSettingsCollection(bool writeFile = false)
        {
            var config = new SettingsCollection();

            config.FileName = Path.Combine(appData.AppPath, settingsFileName);
            config.Product = appData.AppName;
            // ReadSettings passes true only when Settings.xml does not exist.
            if (writeFile)
                config.WriteSettingsFile(null);
            return config;
        }
    }
}
