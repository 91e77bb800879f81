/*
 * Keeps a pipe slope catalog as a list of PipeStandardData entries and moves it to and from XML
 * files in a catalog folder. GetSettingsFiles lists the folder's .xml names, and it first seeds
 * the folder with four built-in tables through CreateInitialStandards when the folder is missing
 * or empty. ReadSettings loads one file into an instance and renumbers its IDs to list order.
 * WriteSettings saves an instance under the file name held in its first entry's Catalog, so any
 * list that is written must be non-empty and carry that name. Failures while writing are shown as
 * a command-line message rather than thrown, which is why CreateStandardsFile checks the disk
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;
using Autodesk.AutoCAD.DatabaseServices;
using RaldaTia.Localization;
using static RaldaTia.Modules.Globals;
using static Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PipeNetworkTools
{
    /// <summary>
    ///     Slope catalog settings.
    /// </summary>
    [Serializable]
    [XmlRoot("Standards")]
    public class SlopeCatalogSettings
    {
        #region Fields

        // pipe catalog list
        private List<PipeStandardData> _slopeCatalogList;
        /// <summary>
        /// Serialized as a Version element next to the Standard elements. ReadSettings copies it
        /// from the file, while the built-in tables and new files leave it null, and XmlSerializer
        /// then leaves the element out.
        /// </summary>
        private string _version;
        private static bool _CreatingStandards;

        #endregion

        #region Properties

        /// <summary>
        ///     SlopeCatalogList
        /// </summary>
        [XmlElement("Standard")]
        public List<PipeStandardData> SlopeCatalogList
        {
            // Serialized as repeated Standard elements directly under the Standards root, in list
            // order, with no wrapper element around them.
            get => _slopeCatalogList;
            // ReadSettings uses this setter to take the deserialized list as a whole. A null list
            // would make RenumberPipeCatalogList throw on Count and make WriteSettings fail on its
            // lookup of entry 0.
            set => _slopeCatalogList = value;
        }

        /// <summary>
        ///     Version
        /// </summary>
        public string Version
        {
            get => _version;
            set => _version = value;
        }

        #endregion

        #region Constructors

        public SlopeCatalogSettings()
        {
            // XmlSerializer needs this parameterless constructor. The list is created here because
            // the collection initializers in CreateInitialStandards call Add on the existing list
            // rather than assigning a new one, and CreateStandardsFile also adds to it. Without
            // this line, both would throw NullReferenceException.
            _slopeCatalogList = new List<PipeStandardData>();
        }

        #endregion

        #region Members

        /// <summary>
        ///     Read settings.
        /// </summary>
        /// <param name="CatalogFilePath"></param>
        public void ReadSettings(string CatalogFilePath)
        {
            // Loads the catalog at CatalogFilePath into this instance. A missing file is reported
            // on the active document's command line and leaves the current list and version
            // untouched. Malformed XML is not caught here, so the exception from XmlSerializer
            // reaches the caller.
            if (!File.Exists(CatalogFilePath))
            {
                Autodesk.AutoCAD.EditorInput.Editor ed = DocumentManager.MdiActiveDocument.Editor;
                ed.WriteMessage(Environment.NewLine + AppData.AppName + ": " +
                                ErrorMessages.ErrorCatalogSettingsFileDoesntExist);
                ed.WriteMessage(Environment.NewLine + CatalogFilePath);
                return;
            }

            using (var sr = new StreamReader(CatalogFilePath))
            {
                // A new serializer is built on each call. It reads a Standards root with Standard
                // and Version children, which is the same shape that WriteSettings produces.
                var serializer = new XmlSerializer(typeof(SlopeCatalogSettings));
                // Deserializes into a separate instance, whose constructor builds its own list,
                // and then copies that list and the version onto this one. Loading therefore
                // replaces the current entries instead of merging with them.
                var catalog = (SlopeCatalogSettings)serializer.Deserialize(sr);
                SlopeCatalogList = catalog.SlopeCatalogList;
                Version = catalog.Version;
                // IDs stored in the file are discarded and reset to list positions. For example,
                // entries saved with IDs 3, 7, 7 come back as 0, 1, 2, so gaps or duplicates in a
                // file do not survive loading.
                RenumberPipeCatalogList();
            }

        }

        /// <summary>
        ///     Write settigs for a particular file.
        /// </summary>
        /// <param name="RootCatalogPath"></param>
        /// <param name="catalog"></param>
        public static void WriteSettings(string RootCatalogPath, SlopeCatalogSettings catalog)
        {
            // Saves catalog as XML inside RootCatalogPath and creates the folder first. Folder
            // creation sits outside the try, so its failures are thrown to the caller, while
            // anything that fails from the try onward is only reported as a message.
            if (!Directory.Exists(RootCatalogPath))
            {
                Directory.CreateDirectory(RootCatalogPath);
            }

            try
            {
                // The file name comes from the first entry's Catalog, not from a parameter. An
                // empty list throws ArgumentOutOfRangeException and a null Catalog makes
                // Path.Combine throw, and both end in the catch below with nothing written. If
                // Catalog is a rooted path, Path.Combine ignores RootCatalogPath and the file goes
                // to that path instead.
                string CatalogFilePath = catalog.SlopeCatalogList[0].Catalog;
                // A StreamWriter opened this way overwrites an existing file of the same name
                // rather than appending, so saving replaces the whole catalog file.
                using (var sw = new StreamWriter(Path.Combine(RootCatalogPath, CatalogFilePath)))
                {
                    var namespaces = new XmlSerializerNamespaces();
                    // Registering the empty prefix with an empty namespace stops XmlSerializer
                    // from adding the xmlns:xsi and xmlns:xsd attributes to the Standards root.
                    namespaces.Add("", "");
                    var serializer = new XmlSerializer(typeof(SlopeCatalogSettings));
                    serializer.Serialize(sw, catalog, namespaces);
                    sw.Close();
                }
            }
            catch (Exception exception)
            {
                // Any exception from choosing the path, opening the file or serializing is turned
                // into a message on the active document and swallowed. Callers therefore get no
                // return value or exception that signals the failure.
                DocumentManager.MdiActiveDocument.Editor
                    .WriteMessage(Environment.NewLine + AppData.AppName + ": " +
                                  ErrorMessages.ErrorCatalogCouldntBeSaved + Environment.NewLine + exception.Message);
            }
        }

        /// <summary>
        ///     Create standards file.
        /// </summary>
        /// <returns></returns>
        public static bool CreateStandardsFile(string RootCatalogPath, string newCatalogName, string appName)
        {
            // Creates a new catalog file holding one placeholder entry and returns true only when
            // that file is present on disk afterwards. The extension test is a case-sensitive
            // Contains, so 'Storm' becomes 'Storm.xml' and 'Storm.XML' becomes 'Storm.XML.xml',
            // while a name such as 'a.xml.bak' is kept unchanged.
            if (!newCatalogName.Contains(".xml"))
            {
                newCatalogName += ".xml";
            }

            // Stays false when a file of that name already exists, so an existing catalog is never
            // overwritten. In that case the caller gets the same false as for a failed write.
            bool fileWasCreated = false;
            if (!Directory.Exists(RootCatalogPath))
            {
                Directory.CreateDirectory(RootCatalogPath);
            }

            if (!File.Exists(Path.Combine(RootCatalogPath, newCatalogName)))
            {
                var newStandardList = new SlopeCatalogSettings();
                // The single entry's Catalog carries the file name because WriteSettings takes the
                // target name from entry 0. The entry's other fields are left unset here.
                newStandardList.SlopeCatalogList.Add(new PipeStandardData
                {
                    ID = 0,
                    Catalog = newCatalogName
                });
                WriteSettings(RootCatalogPath, newStandardList);
                // WriteSettings reports errors without throwing, so success is judged by checking
                // the disk again.
                if (File.Exists(Path.Combine(RootCatalogPath, newCatalogName)))
                {
                    fileWasCreated = true;
                }
            }

            return fileWasCreated;
        }

        /// <summary>
        ///     Create initial standards.
        /// </summary>
        public static void CreateInitialStandards(string RootCatalogPath)
        {
            // Seeds RootCatalogPath with four built-in slope tables. Each table is written only
            // when its file is missing, so files already in the folder, including edited copies
            // under the same names, are left alone. Deleting one of these files lets the next call
            // recreate it with these values.
            if (!Directory.Exists(RootCatalogPath))
            {
                Directory.CreateDirectory(RootCatalogPath);
            }

            // create 370.320 slope standards if it doesnt exist
            var epaStandardsFile = "Illinois EPA Sect 370-320.xml";
            // Every table follows the same pattern. The code checks for the file, builds a
            // SlopeCatalogSettings whose entries all carry that file name as Catalog, and hands it
            // to WriteSettings, which derives the path from entry 0.
            if (!File.Exists(Path.Combine(RootCatalogPath, epaStandardsFile)))
            {
                // The collection initializer adds entries to the list the constructor created.
                // There are 14 entries, each circular with equal height and width in inches,
                // listed in ascending size, and the slope decreases as the size grows.
                var epaStandards = new SlopeCatalogSettings
                {
                    SlopeCatalogList =
                    {
                        // PipeStandardData
                        new PipeStandardData
                        {
                            // These IDs already equal the list positions, which matches what the
                            // renumbering in ReadSettings produces when the file is loaded back.
                            ID = 0,
                            Catalog = epaStandardsFile,
                            PipeHeight = 8,
                            PipeWidth = 8,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0040
                        },
                        new PipeStandardData
                        {
                            ID = 1,
                            Catalog = epaStandardsFile,
                            PipeHeight = 10,
                            PipeWidth = 10,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0028
                        },
                        new PipeStandardData
                        {
                            ID = 2,
                            Catalog = epaStandardsFile,
                            PipeHeight = 12,
                            PipeWidth = 12,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0022
                        },
                        new PipeStandardData
                        {
                            ID = 3,
                            Catalog = epaStandardsFile,
                            PipeHeight = 14,
                            PipeWidth = 14,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0017
                        },
                        new PipeStandardData
                        {
                            ID = 4,
                            Catalog = epaStandardsFile,
                            PipeHeight = 15,
                            PipeWidth = 15,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0015
                        },
                        new PipeStandardData
                        {
                            ID = 5,
                            Catalog = epaStandardsFile,
                            PipeHeight = 16,
                            PipeWidth = 16,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0014
                        },
                        new PipeStandardData
                        {
                            ID = 6,
                            Catalog = epaStandardsFile,
                            PipeHeight = 18,
                            PipeWidth = 18,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0012
                        },
                        new PipeStandardData
                        {
                            ID = 7,
                            Catalog = epaStandardsFile,
                            PipeHeight = 21,
                            PipeWidth = 21,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0010
                        },
                        new PipeStandardData
                        {
                            ID = 8,
                            Catalog = epaStandardsFile,
                            PipeHeight = 24,
                            PipeWidth = 24,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0008
                        },
                        new PipeStandardData
                        {
                            ID = 9,
                            Catalog = epaStandardsFile,
                            PipeHeight = 27,
                            PipeWidth = 27,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00067
                        },
                        new PipeStandardData
                        {
                            ID = 10,
                            Catalog = epaStandardsFile,
                            PipeHeight = 30,
                            PipeWidth = 30,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00058
                        },
                        new PipeStandardData
                        {
                            ID = 11,
                            Catalog = epaStandardsFile,
                            PipeHeight = 33,
                            PipeWidth = 33,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0005
                        },
                        new PipeStandardData
                        {
                            ID = 12,
                            Catalog = epaStandardsFile,
                            PipeHeight = 36,
                            PipeWidth = 36,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00046
                        },
                        new PipeStandardData
                        {
                            ID = 13,
                            Catalog = epaStandardsFile,
                            PipeHeight = 42,
                            PipeWidth = 42,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00036
                        }
                    }
                };
                WriteSettings(RootCatalogPath, epaStandards);
            }

            // From size 8 upward, this table uses the same slopes as the previous one at every
            // size both tables list. It adds sizes 4 and 6 and leaves out 14 and 16, giving 14
            // entries with IDs 0 to 13, all circular, in inches, with slopes falling as the size
            // grows.
            var sanStandardsFile = "Sanitary - Pipe Flowing Full based on Mannings Formula Nominal Min Slope.xml";
            if (!File.Exists(Path.Combine(RootCatalogPath, sanStandardsFile)))
            {
                var sanitaryStandards = new SlopeCatalogSettings
                {
                    SlopeCatalogList =
                    {
                        // PipeStandardData
                        new PipeStandardData
                        {
                            ID = 0,
                            Catalog = sanStandardsFile,
                            PipeHeight = 4,
                            PipeWidth = 4,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0120
                        },
                        new PipeStandardData
                        {
                            ID = 1,
                            Catalog = sanStandardsFile,
                            PipeHeight = 6,
                            PipeWidth = 6,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0060
                        },
                        new PipeStandardData
                        {
                            ID = 2,
                            Catalog = sanStandardsFile,
                            PipeHeight = 8,
                            PipeWidth = 8,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0040
                        },
                        new PipeStandardData
                        {
                            ID = 3,
                            Catalog = sanStandardsFile,
                            PipeHeight = 10,
                            PipeWidth = 10,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0028
                        },
                        new PipeStandardData
                        {
                            ID = 4,
                            Catalog = sanStandardsFile,
                            PipeHeight = 12,
                            PipeWidth = 12,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0022
                        },
                        new PipeStandardData
                        {
                            ID = 5,
                            Catalog = sanStandardsFile,
                            PipeHeight = 15,
                            PipeWidth = 15,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0015
                        },
                        new PipeStandardData
                        {
                            ID = 6,
                            Catalog = sanStandardsFile,
                            PipeHeight = 18,
                            PipeWidth = 18,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0012
                        },
                        new PipeStandardData
                        {
                            ID = 7,
                            Catalog = sanStandardsFile,
                            PipeHeight = 21,
                            PipeWidth = 21,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0010
                        },
                        new PipeStandardData
                        {
                            ID = 8,
                            Catalog = sanStandardsFile,
                            PipeHeight = 24,
                            PipeWidth = 24,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0008
                        },
                        new PipeStandardData
                        {
                            ID = 9,
                            Catalog = sanStandardsFile,
                            PipeHeight = 27,
                            PipeWidth = 27,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00067
                        },
                        new PipeStandardData
                        {
                            ID = 10,
                            Catalog = sanStandardsFile,
                            PipeHeight = 30,
                            PipeWidth = 30,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00058
                        },
                        new PipeStandardData
                        {
                            ID = 11,
                            Catalog = sanStandardsFile,
                            PipeHeight = 33,
                            PipeWidth = 33,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0005
                        },
                        new PipeStandardData
                        {
                            ID = 12,
                            Catalog = sanStandardsFile,
                            PipeHeight = 36,
                            PipeWidth = 36,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00046
                        },
                        new PipeStandardData
                        {
                            ID = 13,
                            Catalog = sanStandardsFile,
                            PipeHeight = 42,
                            PipeWidth = 42,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00036
                        }
                    }
                };
                WriteSettings(RootCatalogPath, sanitaryStandards);
            }

            // Ten entries cover sizes 10 to 36 with IDs 0 to 9. The slopes here differ from the
            // two tables above; for example, size 12 has 0.0033 where those tables have 0.0022.
            // The slope still decreases with size.
            var strmStandardsFile = "Storm - Pipe Flowing Full based on Mannings Formula Nominal Min Slope.xml";
            if (!File.Exists(Path.Combine(RootCatalogPath, strmStandardsFile)))
            {
                var stormStandards = new SlopeCatalogSettings
                {
                    SlopeCatalogList =
                    {
                        new PipeStandardData
                        {
                            ID = 0,
                            Catalog = strmStandardsFile,
                            PipeHeight = 10,
                            PipeWidth = 10,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0040
                        },
                        new PipeStandardData
                        {
                            ID = 1,
                            Catalog = strmStandardsFile,
                            PipeHeight = 12,
                            PipeWidth = 12,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0033
                        },
                        new PipeStandardData
                        {
                            ID = 2,
                            Catalog = strmStandardsFile,
                            PipeHeight = 15,
                            PipeWidth = 15,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0025
                        },
                        new PipeStandardData
                        {
                            ID = 3,
                            Catalog = strmStandardsFile,
                            PipeHeight = 18,
                            PipeWidth = 18,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0022
                        },
                        new PipeStandardData
                        {
                            ID = 4,
                            Catalog = strmStandardsFile,
                            PipeHeight = 21,
                            PipeWidth = 21,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0019
                        },
                        new PipeStandardData
                        {
                            ID = 5,
                            Catalog = strmStandardsFile,
                            PipeHeight = 24,
                            PipeWidth = 24,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0017
                        },
                        new PipeStandardData
                        {
                            ID = 6,
                            Catalog = strmStandardsFile,
                            PipeHeight = 27,
                            PipeWidth = 27,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0016
                        },
                        new PipeStandardData
                        {
                            ID = 7,
                            Catalog = strmStandardsFile,
                            PipeHeight = 30,
                            PipeWidth = 30,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0015
                        },
                        new PipeStandardData
                        {
                            ID = 8,
                            Catalog = strmStandardsFile,
                            PipeHeight = 33,
                            PipeWidth = 33,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0014
                        },
                        new PipeStandardData
                        {
                            ID = 9,
                            Catalog = strmStandardsFile,
                            PipeHeight = 36,
                            PipeWidth = 36,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0012
                        }
                    }
                };
                WriteSettings(RootCatalogPath, stormStandards);
            }

            // Thirteen entries cover sizes 6 to 39 with IDs 0 to 12, and this is the only built-in
            // table that includes size 39. Several slopes carry five decimal places, such as
            // 0.00335 at size 8 and 0.00115 at size 18.
            var twStandardsFile = "Wastewater - Texas Commission on Environmental Quality Min Slope.xml";
            if (!File.Exists(Path.Combine(RootCatalogPath, twStandardsFile)))
            {
                var texasStandards = new SlopeCatalogSettings
                {
                    SlopeCatalogList =
                    {
                        new PipeStandardData
                        {
                            ID = 0,
                            Catalog = twStandardsFile,
                            PipeHeight = 6,
                            PipeWidth = 6,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0050
                        },
                        new PipeStandardData
                        {
                            ID = 1,
                            Catalog = twStandardsFile,
                            PipeHeight = 8,
                            PipeWidth = 8,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00335
                        },
                        new PipeStandardData
                        {
                            ID = 2,
                            Catalog = twStandardsFile,
                            PipeHeight = 10,
                            PipeWidth = 10,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0025
                        },
                        new PipeStandardData
                        {
                            ID = 3,
                            Catalog = twStandardsFile,
                            PipeHeight = 12,
                            PipeWidth = 12,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0020
                        },
                        new PipeStandardData
                        {
                            ID = 4,
                            Catalog = twStandardsFile,
                            PipeHeight = 15,
                            PipeWidth = 15,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0015
                        },
                        new PipeStandardData
                        {
                            ID = 5,
                            Catalog = twStandardsFile,
                            PipeHeight = 18,
                            PipeWidth = 18,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00115
                        },
                        new PipeStandardData
                        {
                            ID = 6,
                            Catalog = twStandardsFile,
                            PipeHeight = 21,
                            PipeWidth = 21,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00095
                        },
                        new PipeStandardData
                        {
                            ID = 7,
                            Catalog = twStandardsFile,
                            PipeHeight = 24,
                            PipeWidth = 24,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00080
                        },
                        new PipeStandardData
                        {
                            ID = 8,
                            Catalog = twStandardsFile,
                            PipeHeight = 27,
                            PipeWidth = 27,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00070
                        },
                        new PipeStandardData
                        {
                            ID = 9,
                            Catalog = twStandardsFile,
                            PipeHeight = 30,
                            PipeWidth = 30,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.0006
                        },
                        new PipeStandardData
                        {
                            ID = 10,
                            Catalog = twStandardsFile,
                            PipeHeight = 33,
                            PipeWidth = 33,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00055
                        },
                        new PipeStandardData
                        {
                            ID = 11,
                            Catalog = twStandardsFile,
                            PipeHeight = 36,
                            PipeWidth = 36,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00045
                        },
                        new PipeStandardData
                        {
                            ID = 12,
                            Catalog = twStandardsFile,
                            PipeHeight = 39,
                            PipeWidth = 39,
                            PipeShape = PipeStandardData.PipeCrossShape.Circular,
                            Unit = PipeStandardData.MeasUnitType.Inch,
                            PipeSlope = 0.00040
                        }
                    }
                };
                // Because WriteSettings swallows errors, the caller cannot rely on all four files
                // existing after this method returns.
                WriteSettings(RootCatalogPath, texasStandards);
            }
        }

        /// <summary>
        ///     Get standards from all *.xml files.
        /// </summary>
        /// <returns></returns>
        public static List<string> GetSettingsFiles(string RootCatalogPath)
        {
            // Returns the bare file names, not full paths, of the .xml files in RootCatalogPath,
            // seeding the folder first when needed. A returned name must be combined with
            // RootCatalogPath before it is passed to ReadSettings, which checks File.Exists on the
            // string it receives.
            if (!Directory.Exists(RootCatalogPath))
            {
                Directory.CreateDirectory(RootCatalogPath);
                // A new folder is seeded right away. The file count below is then non-zero, so
                // seeding is not repeated unless every write failed, in which case the second
                // check tries once more.
                SlopeCatalogSettings.CreateInitialStandards(RootCatalogPath);
            }

            // This check covers a folder that already existed but is empty. It counts files of any
            // extension, so a folder holding only a .txt file is not seeded and the method returns
            // an empty list.
            if (Directory.GetFiles(RootCatalogPath).Length == 0)
            {
                CreateInitialStandards(RootCatalogPath);
            }

            List<string> standardsFiles = new List<string>();
            var dirInfo = new DirectoryInfo(RootCatalogPath);
            // Only the top folder is searched, so catalog files in subfolders are not listed.
            foreach (var file in dirInfo.GetFiles("*.xml"))
            {
                standardsFiles.Add(file.Name);
            }

            // Sorting uses the default culture-aware string comparison, so the order does not
            // depend on the order in which the file system returned the files.
            standardsFiles.Sort();
            return standardsFiles;
        }

        /// <summary>
        ///     Renumber pipe catalog list.
        /// </summary>
        private void RenumberPipeCatalogList()
        {
            // Sets each entry's ID to its index, so the IDs run from 0 to Count-1 with no gaps or
            // duplicates. An empty list leaves nothing to change.
            for (int i = 0; i < SlopeCatalogList.Count; i++)
            {
                SlopeCatalogList[i].ID = i;
            }
        }
        #endregion
    }
}
