/*
 * Acts as the root view model of the structure report options, built from the drawing database and
 * the saved report settings. The constructor reads the drawing's blocks and layers, builds
 * property lists by reflecting over the Civil network, structure and pipe types, passes them to
 * the child view models, and then applies the settings. Commands import the sample blocks and
 * sample settings, and export or import a settings file. ToSetting and ApplySettings pass each
 * settings section to the child that owns it, so the children are the shared state that every
 * command reads or changes.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Pipe_Network_Structure_Report_Settings;
using Pipe_Network_Structure_Report_Settings.Extensions;
using PipeNetworkStructureReport.Extensions;
using PipeNetworkStructureReport.StructureReport.UI.ViewModels.Blocks;
using PipeNetworkStructureReport.Utilities;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using PipeNetworkStructureReport.Properties;
using Civil = Autodesk.Civil;
using MELMEVEX_AppCoreResources.Core;

namespace PipeNetworkStructureReport.StructureReport.UI.ViewModels
{
    public class VmStructureReport : BaseViewModel<SettingsStructureReport>
    {
        /// <summary>
        /// These names are not read from a Civil type. They are appended to the pipe property lists
        /// as extra choices, and each string serves as both the display name and the source
        /// property name.
        /// </summary>
        public const string PipePropertyAddedBottomElevation = "BottomElevation";
        public const string PipePropertyAddedInvertElevation = "InvertElevation";
        public const string PipePropertyAddedCenterlineElevation = "CenterlineElevation";
        public const string PipePropertyAddedCrownElevation = "CrownElevation";
        public const string PipePropertyAddedTopElevation = "TopElevation";

        /// <summary>
        /// The Northing and Easting names are added to the pipe lists as well. Because the
        /// structure list also holds the pipe properties, it shows each of them twice, once tagged
        /// Structure and once tagged Pipe.
        /// </summary>
        public const string StructurePropertyAddedNorthing = "Northing";
        public const string StructurePropertyAddedEasting = "Easting";
        public const string StructurePropertyAddedOuterDiameterOrWidth = "OuterDiameterOrWidth";
        public const string StructurePropertyAddedOuterLength = "OuterLength";

        public ObservableCollection<VmLayer> Layers { get; set; }

        public VmBlocks ReportBorder { get; set; }

        public VmStructures Structures { get; set; }
        public VmPlacements Placements { get; set; }
        public VmPipes Pipes { get; set; }
        public VmSheetSets SheetSets { get; set; }

        private bool _noteAcknowledged;
        public bool NoteAcknowledged { get => _noteAcknowledged; set => SetProperty(ref _noteAcknowledged, value); }
        private bool _noteExpanded;
        public bool NoteExpanded { get => _noteExpanded; set => SetProperty(ref _noteExpanded, value); }

        /// <summary>
        /// Passing null to the base makes this view model the root. settingsStructureReport is read
        /// before any null check, so it must not be null.
        /// </summary>
        public VmStructureReport(Database db, SettingsStructureReport settingsStructureReport) : base(null)
        {
            NoteAcknowledged = settingsStructureReport.NoteAcknowledged;
            // The note starts expanded until the user has acknowledged it.
            NoteExpanded = !NoteAcknowledged;

            // The same block list is passed to ReportBorder, Structures and Pipes, so all three
            // offer the same blocks.
            var blocks = VmBlock.GetBlocks(db);
            Layers = new ObservableCollection<VmLayer>(db.GetLayers());

            // Names taken from both base entity types are removed from every property list below,
            // along with the names removed after this.
            var objTypeProps = typeof(Entity).GetProperties().Select(x => x.Name).ToList();
            // Union drops duplicate names, so a name found on both Entity types appears in the
            // skip list only once.
            objTypeProps = objTypeProps.Union(typeof(Civil.DatabaseServices.Entity).GetProperties().Select(x => x.Name)).ToList();
            // Removing these names from the skip list keeps them selectable, although they are
            // defined on the base entity types. Removing a name that is not in the list does
            // nothing.
            objTypeProps.Remove("FolderId");
            objTypeProps.Remove("StyleName");
            objTypeProps.Remove("Description");
            objTypeProps.Remove("Name");
            objTypeProps.Remove("EndPoint");
            objTypeProps.Remove("StartPoint");
            objTypeProps.Remove("Layer");
            objTypeProps.Remove("ColorIndex");

            // Both lists are filtered by the same skip list, so a name excluded from one is
            // excluded from the other.
            var pipeProps = GetPipeProperties(objTypeProps);
            var structProps = GetStructureProperties(objTypeProps);

            // Each list starts with the "<default>", "<empty>" and "<text>" entries, which have no
            // source property and the type None.
            ReportBorder = new VmBlocks(this, blocks, GetReportProperties(objTypeProps), false);
            Structures = new VmStructures(this, blocks, structProps);
            Pipes = new VmPipes(this, blocks, pipeProps);
            // SheetSets gets its settings here at construction and again through ApplySettings at
            // the end.
            SheetSets = new VmSheetSets(this, settingsStructureReport.SheetSets);
            // Placements takes no settings here. It gets them only through the ApplySettings call
            // below.
            Placements = new VmPlacements(this, db);
            // This call comes last because ApplySettings needs every child view model to exist
            // already.
            ApplySettings(settingsStructureReport);
        }

        /// <summary>
        /// The list holds the three fixed entries, then the Network properties that pass the skip
        /// list, sorted by name and tagged ObjectType.Report.
        /// </summary>
        private List<VmObjectProperty> GetReportProperties(List<string> propNamesToSkip)
        {
            var props = new List<VmObjectProperty> {
                new VmObjectProperty(this, "<default>", "", ObjectType.None),
                new VmObjectProperty(this, "<empty>", "", ObjectType.None),
                new VmObjectProperty(this, "<text>", "", ObjectType.None)
            };

            var networkProps = typeof(Civil.DatabaseServices.Network).GetProperties()
                .Where(x => !propNamesToSkip.Contains(x.Name))
                .OrderBy(x => x.Name);
            foreach (var prop in networkProps)
                props.Add(new VmObjectProperty(this, prop.Name, prop.Name, ObjectType.Report));

            return props;
        }

        private List<VmObjectProperty> GetPipeProperties(List<string> propNamesToSkip)
        {
            var props = new List<VmObjectProperty> {
                new VmObjectProperty(this, "<default>", "", ObjectType.None),
                new VmObjectProperty(this, "<empty>", "", ObjectType.None),
                new VmObjectProperty(this, "<text>", "", ObjectType.None)
            };
            // The shared overload appends the pipe properties after the three fixed entries.
            GetPipeProperties(props, propNamesToSkip);
            return props;
        }

        /// <summary>
        /// Reflected Civil pipe properties and the added elevation and coordinate names are sorted
        /// together by name, then appended.
        /// </summary>
        private void GetPipeProperties(List<VmObjectProperty> props, List<string> propNamesToSkip)
        {
            // The filter compares property names only. So a Pipe property that shares a name with
            // a base-type property still in the skip list is left out.
            var pipeCivilProps = typeof(Civil.DatabaseServices.Pipe).GetProperties()
                .Where(x => !propNamesToSkip.Contains(x.Name))
                .OrderBy(x => x.Name);
            var addedProps = new List<VmObjectProperty>();

            foreach (var prop in pipeCivilProps)
                addedProps.Add(new VmObjectProperty(this, prop.Name, prop.Name, ObjectType.Pipe));

            addedProps.Add(new VmObjectProperty(this, PipePropertyAddedBottomElevation, PipePropertyAddedBottomElevation, ObjectType.Pipe));
            addedProps.Add(new VmObjectProperty(this, PipePropertyAddedInvertElevation, PipePropertyAddedInvertElevation, ObjectType.Pipe));
            addedProps.Add(new VmObjectProperty(this, PipePropertyAddedCenterlineElevation, PipePropertyAddedCenterlineElevation, ObjectType.Pipe));
            addedProps.Add(new VmObjectProperty(this, PipePropertyAddedCrownElevation, PipePropertyAddedCrownElevation, ObjectType.Pipe));
            addedProps.Add(new VmObjectProperty(this, PipePropertyAddedTopElevation, PipePropertyAddedTopElevation, ObjectType.Pipe));
            addedProps.Add(new VmObjectProperty(this, StructurePropertyAddedNorthing, StructurePropertyAddedNorthing, ObjectType.Pipe));
            addedProps.Add(new VmObjectProperty(this, StructurePropertyAddedEasting, StructurePropertyAddedEasting, ObjectType.Pipe));

            // Sorting only addedProps keeps the fixed entries, and anything already in props, at
            // the front.
            props.AddRange(addedProps.OrderBy(x => x.Name));
        }

        /// <summary>
        /// The resulting order is the three fixed entries, then the structure properties and the
        /// four added names sorted together, then the pipe block sorted on its own. For example,
        /// "Northing" appears once in the structure block and once more in the pipe block.
        /// </summary>
        private List<VmObjectProperty> GetStructureProperties(List<string> propsNamesToSkip)
        {
            var props = new List<VmObjectProperty> {
                new VmObjectProperty(this, "<default>", "", ObjectType.None),
                new VmObjectProperty(this, "<empty>", "", ObjectType.None),
                new VmObjectProperty(this, "<text>", "", ObjectType.None)
            };
            var structProps = typeof(Civil.DatabaseServices.Structure).GetProperties()
                .Where(x => !propsNamesToSkip.Contains(x.Name))
                .OrderBy(x => x.Name);

            var addedProps = new List<VmObjectProperty>();
            foreach (var prop in structProps)
                addedProps.Add(new VmObjectProperty(this, prop.Name, prop.Name, ObjectType.Structure));

            addedProps.Add(new VmObjectProperty(this, StructurePropertyAddedNorthing, StructurePropertyAddedNorthing, ObjectType.Structure));
            addedProps.Add(new VmObjectProperty(this, StructurePropertyAddedEasting, StructurePropertyAddedEasting, ObjectType.Structure));
            addedProps.Add(new VmObjectProperty(this, StructurePropertyAddedOuterDiameterOrWidth, StructurePropertyAddedOuterDiameterOrWidth, ObjectType.Structure));
            addedProps.Add(new VmObjectProperty(this, StructurePropertyAddedOuterLength, StructurePropertyAddedOuterLength, ObjectType.Structure));
            props.AddRange(addedProps.OrderBy(x => x.Name));
            // Structure lists also offer the pipe properties after their own, each tagged
            // ObjectType.Pipe so the source object can be told apart.
            GetPipeProperties(props, propsNamesToSkip);
            return props;
        }

        private RelayCommand _importSample;
        public ICommand ImportSample => _importSample ??= new RelayCommand(param => OnImportSample());
        /// <summary>
        /// The whole import sits in one try block. If any step throws, the message is written and
        /// the later steps are skipped, but the blocks already imported stay in the drawing and in
        /// the lists.
        /// </summary>
        private void OnImportSample()
        {
            try
            {
                // Each sample block is added to every block list, so the imported sample settings
                // can refer to them by name.
                var inPipeId = Utility.ImportBlockResource("InPipe", Properties.Resources.InPipe);
                AddBlockObjId(inPipeId);

                var outPipeId = Utility.ImportBlockResource("OutPipe", Properties.Resources.OutPipe);
                AddBlockObjId(outPipeId);

                var structCircId = Utility.ImportBlockResource("StructTableCircular", Properties.Resources.StructTableCircular);
                AddBlockObjId(structCircId);

                var structRectId = Utility.ImportBlockResource("StructTableRectangular", Properties.Resources.StructTableRectangular);
                AddBlockObjId(structRectId);

                var structFormId = Utility.ImportBlockResource("StructureReportForm", Properties.Resources.StructureReportForm);
                AddBlockObjId(structFormId);

                // The sample settings are applied only after the blocks are imported, so the
                // blocks they name exist.
                var xml = Properties.Resources.SampleStructureReportSettings;
                // The sample settings are embedded XML and are turned into a
                // SettingsStructureReport before they are applied, like a file import.
                var settings = xml.FromXML<SettingsStructureReport>();
                ApplySettings(settings);
                // Loading a sample or settings file counts as acknowledging the note.
                NoteAcknowledged = true;
                NoteExpanded = false;
            }
            catch (Exception ex)
            {
                Utils.WriteErrorMessage(ex, nameof(OnImportSample));
            }
        }

        /// <summary>
        /// The id is offered to the report border list and to every structure and pipe block list,
        /// so each list can show the block.
        /// </summary>
        private void AddBlockObjId(ObjectId objectId)
        {
            // Null, invalid or erased ids from a failed import are skipped, so no list gets a dead
            // block.
            if (objectId.IsNull || !objectId.IsValid || objectId.IsErased) return;
            ReportBorder.AddBlockObjId(objectId);
            Structures.CircularStructure.AddBlockObjId(objectId);
            Structures.RectangularStructure.AddBlockObjId(objectId);
            Structures.EndStructure.AddBlockObjId(objectId);
            Pipes.InDirection.AddBlockObjId(objectId);
            Pipes.OutDirection.AddBlockObjId(objectId);
            Pipes.InDirection.AddBlockObjId(objectId);
        }

        private RelayCommand _exportSettings;
        public ICommand ExportSettings => _exportSettings ??= new RelayCommand(param => OnExportSettings());
        private void OnExportSettings()
        {
            try
            {
                // The current state is taken as a settings snapshot, and ToSetting builds a new
                // object on each call.
                var setting = ToSetting();
                // Writes the current state as returned by ToSetting; the file name comes back from
                // the export call.
                SettingsSRBase.ExportSettings(setting, out string fileName);
                Utils.WriteMessage("Saved settings: " + fileName);
            }
            catch (Exception ex)
            {
                Utils.WriteErrorMessage(ex, nameof(OnExportSettings));
            }
        }

        private RelayCommand _importSettings;
        public ICommand ImportSettings => _importSettings ??= new RelayCommand(param => OnImportSettings());
        private void OnImportSettings()
        {
            try
            {
                // The import call chooses and reads the file. This method only applies what that
                // call returns.
                var setting = SettingsSRBase.ImportSettings();
                // A null result, for example when no file is chosen, leaves the current options as
                // they are.
                if (setting is null) return;
                ApplySettings(setting);
                // Setting the flags after ApplySettings collapses the note whenever a settings
                // file is imported without error.
                NoteAcknowledged = true;
                NoteExpanded = false;
            }
            catch (Exception ex)
            {
                Utils.WriteErrorMessage(ex, nameof(OnImportSettings));
            }
        }

        /// <summary>
        /// NoteAcknowledged is saved so that the constructor can start the note collapsed on the
        /// next load.
        /// </summary>
        public override SettingsStructureReport ToSetting()
        {
            // Each section is built by its own child view model, so the saved structure follows
            // the child view models.
            var setting = new SettingsStructureReport
            {
                ReportBorder = ReportBorder.ToSetting(),
                Placements = Placements.ToSetting(),
                Pipes = Pipes.ToSetting(),
                Structures = Structures.ToSetting(),
                SheetSets = SheetSets.ToSetting(),
                NoteAcknowledged = NoteAcknowledged,
            };
            return setting;
        }

        /// <summary>
        /// A null setting leaves everything unchanged; NoteAcknowledged is not read here.
        /// </summary>
        public override void ApplySettings(SettingsStructureReport setting)
        {
            // The sections are applied one by one in order. If a child throws, the sections after
            // it are not applied.
            if (setting is null) return;
            ReportBorder.ApplySettings(setting.ReportBorder);
            Placements.ApplySettings(setting.Placements);
            Pipes.ApplySettings(setting.Pipes);
            Structures.ApplySettings(setting.Structures);
            SheetSets.ApplySettings(setting.SheetSets);
        }
    }
}
