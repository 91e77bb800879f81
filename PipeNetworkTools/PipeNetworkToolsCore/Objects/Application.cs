using FlexLicense;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using MELMEVEX_AppCoreResources.Core;
using PipeNetworkTools;
using PipeNetworkToolsCore.Objects.Labels;
using RaldaTia.Modules;
using Settings.Enums;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace PipeNetworkToolsCore.Objects
{
    /// <summary>
    /// The running plug-in: its licence data, its settings (read once and kept until the cache is
    /// invalidated) and the label properties and expressions of the active drawing.
    /// </summary>
    public class Application : IApplication
    {
        private object settings;

        public Application(AppCommon appCommon, FlexAppData appData)
        {
            AppCommon = appCommon;
            AppData = appData;
        }

        public AppCommon AppCommon { get; }

        public FlexAppData AppData { get; }

        public string SettingsFileName { get; set; }

        public string AssemblyDirectory => PipeNetworkToolsCommands.AssemblyDirectory;

        public string GetAppPath(string folderName, string appFileName)
        {
            return Path.Combine(Directory.GetParent(AssemblyDirectory).Parent.FullName, "Licensing", folderName, appFileName);
        }

        /// <summary>
        /// The settings of the active drawing, or of the settings file when there are none in it
        /// or ReadSettingsFile is set.
        /// </summary>
        public object GetSettings(bool ReadSettingsFile = false, string filename = "")
        {
            if (settings == null || ReadSettingsFile || !string.IsNullOrEmpty(filename))
            {
                var app = PipeNetworkToolsCommands.appDataObject ?? new PipeNetworkToolsApp();
                settings = app.ReadSettings(ReadSettingsFile, string.IsNullOrEmpty(filename) ? SettingsFileName : filename);
            }
            return settings;
        }

        public void InvalidateSettingsCache()
        {
            settings = null;
        }

        public List<IProperty> GetPropertiesForLabel(string styleKey)
        {
            return CrossingLabel.Properties.Keys.Select(name => (IProperty)new LabelProperty(name))
                .Concat(GetExpressionsForLabel(CollectionKeys.PipeCrossingLabelExpressionsKey).Select(e => e.AsProperty())).ToList();
        }

        public List<IExpression> GetExpressionsForLabel(string styleKey)
        {
            return new ExpressionsCollection().OfType<IExpression>().ToList();
        }

        /// <summary>
        /// Reads the Expression element the reader is on and leaves the reader on the next
        /// element; an expression of the same name is replaced.
        /// </summary>
        public void ImportExpressionsFromXml(XmlReader reader, string styleKey)
        {
            var collection = new ExpressionsCollection();
            var expression = collection.OfType<Expression>().FirstOrDefault(e => e.Name == reader.GetAttribute("Name"))
                ?? new Expression { ID = System.DateTime.Now.Ticks + collection.Count, Name = reader.GetAttribute("Name") };
            expression.Description = reader.GetAttribute("Desc") ?? "";
            expression.ExpressionString = reader.GetAttribute("ExpressionString") ?? "";
            expression.FormatResultAs = int.TryParse(reader.GetAttribute("FormatResultAs"), out int format) ? format : 0;
            collection.Update(expression);
            reader.Skip();
            reader.MoveToContent();
        }
    }
}
