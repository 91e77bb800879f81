using MELMEVEX_AppCoreResources.Core;
using LorroRen.Interfaces.Labels;
using System.Collections.Generic;
using System.Xml;

namespace LorroRen.Interfaces
{
    /// <summary>
    /// The Application object interface
    /// </summary>
    public interface IApplication
    {
        /// <summary>
        /// Gets the Application Common
        /// </summary>
        AppCommon AppCommon { get; }

        /// <summary>
        /// Gets the Application Data
        /// </summary>
        FlexLicense.FlexAppData AppData { get; }

        /// <summary>
        /// Gets the assembly directory
        /// </summary>
        string AssemblyDirectory { get; }

        /// <summary>
        /// Gets the path for a file within a folder in the Civil3D install directory
        /// </summary>
        /// <param name="folderName">The folder name</param>
        /// <param name="appFileName">The file name</param>
        /// <returns>The full path to the parameter values</returns>
        string GetAppPath(string folderName, string appFileName);

        /// <summary>
        /// Gets the list of properties for the specified label style
        /// </summary>
        /// <param name="styleKey">The Label Style Key to reference</param>
        List<IProperty> GetPropertiesForLabel(string styleKey);

        /// <summary>
        /// Gets the list of expressions for the specified label style
        /// </summary>
        /// <param name="styleKey">The Label Style Key to reference</param>
        List<IExpression> GetExpressionsForLabel(string styleKey);

        /// <summary>
        /// Imports the expression information from the XML file
        /// </summary>
        /// <param name="reader">The XML Reader</param>
        /// <param name="styleKey">The Pipe-Surface Label Style Key to get expressions for</param>
        void ImportExpressionsFromXml(XmlReader reader, string styleKey);

        /// <summary>
        /// Invalidates the settings cache.
        /// </summary>
        void InvalidateSettingsCache();

        /// <summary>
        /// Gets the application settings.
        /// </summary>
        /// <param name="ReadSettingsFile">Should read the contents from the file</param>
        /// <param name="filename">The file name to read</param>
        object GetSettings(bool ReadSettingsFile = false, string filename = "");

        /// <summary>
        /// Gets or sets the settings file name.
        /// </summary>
        string SettingsFileName { get; set; }
    }
}
