using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Windows;

namespace Settings
{
    /// <summary>
    /// Root of the saved XML; each derived SettingsBase entry is written as an element named after
    /// its runtime class, so readers must map element names back to types.
    /// </summary>
    [Serializable()]
    [XmlRoot("Settings")]
    public class SettingsCollection
    {
        private string _product;

        public SettingsCollection()
        {
            // The default file sits in a DefaultSettings folder beside the folder that holds this
            // assembly's folder, i.e. two directory levels up from the DLL path.
            _fileName = System.IO.Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)), "DefaultSettings", "Settings.xml");
            _list = new List<SettingsBase>();
            _product = "Shared Settings project.";
        }

        public SettingsCollection(string fileName)
        {
            _fileName = fileName;
            // Reading replaces the list; if the file does not exist the list stays as initialised
            // and Product is left null.
            ReadSettingsFile(fileName);
        }

        #region File Management Functions

        /// <summary>
        /// Writes settings to file.
        /// </summary>
        /// <param name="fileName">Name of the file to write</param>
        /// <returns>True if succeed</returns>
        public bool WriteSettingsFile(string fileName = null)
        {
            try
            {
                // A null name falls back to FileName, which may itself be null and then throws
                // inside the try.
                if (fileName == null)
                {
                    fileName = FileName;
                }

                // skip bundles
                if (!fileName.ToLower().Contains(".bundle"))
                {
                    // create any directories that are missing
                    if (!Directory.Exists(Directory.GetParent(fileName).ToString()))
                    {
                        Directory.CreateDirectory(Directory.GetParent(fileName).ToString());
                    }

                    // The settings are serialised before File.Create truncates an existing file, so a
                    // failed serialisation leaves the file as it was.
                    string xml = WriteSettings();
                    using (var file = File.Create(fileName))
                    {
                        using (StreamWriter writer = new StreamWriter(file))
                        {
                            writer.Write(xml);
                        }
                    }
                }
            }
            catch (Exception) { Debugger.Break(); return false; }

            // The result only says a file exists at that path, not that this call wrote it; a
            // skipped bundle path returns true.
            return File.Exists(fileName);
        }

        /// <summary>
        /// Writes settings to a string.
        /// </summary>
        /// <returns>Settings in a long xml string.</returns>
        public string WriteSettings(bool removeXmlTag = false)
        {
            string xml = "";

            // write data to string
            using (StringWriter writer = new StringWriter())
            {
                // Define namespace
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // An empty prefix and namespace stops the serializer writing the xsi and xsd
                // declarations on the root.
                ns.Add("", "");

                // Use XmlAttributeOverrides class to make the derived type object serializable
                var types = CommandSettings.ToArray();
                var atts = new XmlAttributes();

                // add all types of base class to serializer
                foreach (var type in types)
                {
                    // The element name is the class name, so renaming a settings class makes older
                    // files unreadable for that entry.
                    XmlElementAttribute xmlElementAttributes = new XmlElementAttribute();
                    xmlElementAttributes.ElementName = type.GetType().Name;
                    xmlElementAttributes.Type = type.GetType();
                    atts.XmlElements.Add(xmlElementAttributes);
                }

                var xOver = new XmlAttributeOverrides();
                // The serializer only knows the derived types present right now, so a type added
                // after this point needs a new serializer.
                xOver.Add(typeof(SettingsCollection), "CommandSettings", atts);

                XmlSerializer serializer = new XmlSerializer(typeof(SettingsCollection), xOver, null, null, "");

                serializer.Serialize(writer, this, ns);
                xml = writer.ToString();
            }

            if (removeXmlTag)
            {
                // Remove xml version tag
                xml = xml.Remove(0, xml.IndexOf('<', 1));
            }

            return xml;
        }

        #endregion

        #region Settings Read/Write Functions

        public void ReplaceSettings(SettingsBase settings)
        {
            bool foundIt = false;

            if (settings != null)
            {
                // find existing
                for (int i = 0; i < _list.Count; i++)
                {
                    // Matching is by simple class name, so at most one instance of each settings
                    // class is kept.
                    if (_list[i].GetType().Name == settings.GetType().Name)
                    {
                        _list[i] = settings;
                        foundIt = true;
                        break;
                    }
                }

                // not found so add and sort it
                if (!foundIt)
                {
                    _list.Add(settings);
                    // Sorting only happens on insert; replacing in place keeps the existing
                    // position.
                    _list = _list.OrderBy(x => x.OrderId).ToList();
                }
            }
        }

        /// <summary>
        /// Replace the given settings in our collection of settings.
        /// </summary>
        /// <param name="settingsArray">Array of settings to update</param>
        public void ReplaceSettings(params SettingsBase[] settingsArray)
        {
            foreach (var settings in settingsArray)
            {
                ReplaceSettings(settings);
            }
        }

        /// <summary>
        /// Read from Settings File
        /// </summary>
        public void ReadSettingsFile()
        {
            if (File.Exists(FileName))
            {
                // Cleared only when the file exists, so a missing file leaves current settings
                // untouched.
                CommandSettings.Clear();
                using (StreamReader stream = new StreamReader(FileName))
                {
                    ReadSettings(stream.ReadToEnd());
                }
            }
        }

        /// <summary>
        /// Read from Settings File
        /// </summary>
        public void ReadSettingsFile(string fileName)
        {
            _fileName = fileName;
            ReadSettingsFile();
        }

        /// <summary>
        /// Read in Settings from raw data
        /// </summary>
        /// <param name="settingsData"></param>
        public void ReadSettings(string settingsData)
        {
            CommandSettings.Clear();

            // override details to have specific command setting types read in
            var overrides = new XmlAttributeOverrides();
            using (StringReader stream = new StringReader(settingsData))
            {
                // First pass collects the root's child element names so that each can be bound to
                // a settings type before deserialising. A file that is not well-formed gives no
                // names here; the serializer below then reports its error to the user.
                List<XName> nodes;
                try { nodes = XDocument.Load(stream).Root.Elements().Select(element => element.Name).ToList(); }
                catch (System.Xml.XmlException) { nodes = new List<XName>(); }

                var atts = new XmlAttributes();

                // First add all types of base class
                for (int i = 0; i < nodes.Count; i++)
                {
                    XName name = nodes[i];

                    XmlElementAttribute xmlElementAttributes = new XmlElementAttribute();
                    Type currentType = null;

                    // add all derived types to serializer
                    string typeName = name.LocalName;

                    // GetSettingsType prefixes "Settings." itself.
                    currentType = GetSettingsType(typeName);

                    xmlElementAttributes.ElementName = name.LocalName;
                    xmlElementAttributes.Type = currentType;
                    // Elements whose type cannot be found get no mapping and are skipped by the
                    // serializer.
                    if (xmlElementAttributes.Type != null) atts.XmlElements.Add(xmlElementAttributes);
                }

                // use override id
                overrides.Add(typeof(SettingsCollection), "CommandSettings", atts);
            }

            // Set settings from file
            using (StringReader stream = new StringReader(settingsData))
            {
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SettingsCollection), overrides);
                    SettingsCollection tempData = (SettingsCollection)serializer.Deserialize(stream);
                    // The deserialised list replaces the one built up by GetSettingsType during
                    // type lookup.
                    this.CommandSettings = tempData.CommandSettings;
                    // List.Sort needs SettingsBase to be comparable; otherwise it throws and the
                    // catch below swallows it.
                    this.CommandSettings.Sort();
                    Product = tempData.Product;
                }
                catch (Exception ex)
                {
                    // Only XML format errors are reported to the user; all other failures are
                    // silently ignored and leave an empty list.
                    if (ex.Message.Contains("There is an error in XML document"))
                    {
                        ShowImportError(ex);
                    }
                }
            }
        }

        // Kept apart so that reading settings does not load the WPF message box until it is shown.
        static void ShowImportError(Exception ex)
        {
            MessageBox.Show(ex.Message + Environment.NewLine + ex.InnerException.Message + Environment.NewLine + "Please update the selected file and try again.", "Error importing settings file");
        }

        #endregion

        /// <summary>
        /// Get the settings by settings type name
        /// </summary>
        /// <param name="settingsType"></param>
        /// <returns></returns>
        public SettingsBase GetSettingsByType(Type settingsType)
        {
            foreach (SettingsBase item in _list)
            {
                if (item.GetType().Name == settingsType.Name)
                {
                    return item;
                }
                // Also matches one level of inheritance, so asking for a base type returns the
                // first direct subclass in list order.
                if (item.GetType().BaseType.Name == settingsType.Name)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Resolves an element name to a SettingsBase type and, as a side effect, appends a default
        /// instance of it to the list.
        /// </summary>
        Type GetSettingsType(string settingsName)
        {
            Type tempType = Type.GetType("Settings." + settingsName);
            if (tempType == null)
            {
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    try
                    {
                        // Prefer the exact namespace-qualified match before falling back to a bare name match.
                        if (assembly.FullName.Contains("Settings"))
                        {
                            Type exact = assembly.GetType("Settings." + settingsName)
                                         ?? assembly.GetType(settingsName);

                            if (exact == null)
                            {
                                Type[] types;
                                try { types = assembly.GetTypes(); }
                                catch (ReflectionTypeLoadException ex)
                                {
                                    // Partially loadable assemblies still contribute the types
                                    // that did load.
                                    types = ex.Types.Where(x => x != null).ToArray();
                                }
                                exact = types.FirstOrDefault(x => x.Name == settingsName);
                            }

                            if (exact != null && typeof(SettingsBase).IsAssignableFrom(exact))
                            {
                                tempType = exact;
                                break;
                            }
                        }
                    }
                    catch { }
                }
            }

            if (tempType == null)
            {
                // Second pass searches every loaded assembly, matching on simple name and
                // SettingsBase ancestry.
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    try
                    {
                        Type[] types;
                        try { types = assembly.GetTypes(); }
                        catch (ReflectionTypeLoadException ex)
                        {
                            types = ex.Types.Where(x => x != null).ToArray();
                        }

                        Type found = types.FirstOrDefault(x => x.Name == settingsName
                                                             && typeof(SettingsBase).IsAssignableFrom(x));
                        if (found != null)
                        {
                            tempType = found;
                            break;
                        }
                    }
                    catch { }
                }
            }

            if (tempType != null) _list.Add((SettingsBase)Activator.CreateInstance(tempType));
            return tempType;
        }

        /// <summary>
        /// Printing settings out
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return WriteSettings(removeXmlTag: true); ;
        }

        /// <summary>
        /// Returns every type in the assembly assignable to T other than T itself, including
        /// abstract types and interfaces.
        /// </summary>
        public static List<Type> FindAllDerivedTypes<T>(Assembly assembly)
        {
            var derivedType = typeof(T);
            return assembly
                .GetTypes()
                .Where(t =>
                    t != derivedType &&
                    derivedType.IsAssignableFrom(t)
                    ).ToList();
        }


        #region Accessors

        /// <summary>
        /// List of All Commands Settings
        /// </summary>
        public List<SettingsBase> CommandSettings
        {
            get { return _list; }
            // Serialised through the overrides built in WriteSettings and ReadSettings; without
            // them only SettingsBase itself could be read or written.
            set { _list = value; }
        }
        private List<SettingsBase> _list = new List<SettingsBase>();

        /// <summary>
        /// Default settings file to read / write
        /// </summary>
        [XmlIgnore]
        public virtual string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }
        private string _fileName;

        [XmlAttribute]
        public string Product { get => _product; set => _product = value; }

        [XmlAttribute]
        public string Version { get => _version; set => _version = value; }
        /// <summary>
        /// Written out on every save; reading a file replaces Product but this value is not copied
        /// from the loaded data.
        /// </summary>
        private string _version = "2.0";

        #endregion
    }
}
