/*
 * Holds one structure's order and its X and Y offset from the report base point, and copies them
 * to and from a SettingsSRStructureLocation. Values come from the constructor, from saved
 * settings, or from two points picked in the active drawing's editor by the PickPoint command.
 * Every property raises change notification through SetProperty, so bound controls update when a
 * pick or a settings load changes them.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Pipe_Network_Structure_Report_Settings;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;
using System.Windows.Input;
using MELMEVEX_AppCoreResources.Core;

namespace PipeNetworkStructureReport.StructureReport.UI.ViewModels
{
    public class VmStructureLocation : BaseViewModel<SettingsSRStructureLocation>
    {
        private int _order;
        private double _xOffset;
        private double _yOffset;
        public int Order { get => _order; set => SetProperty(ref _order, value); }
        public double XOffset { get => _xOffset; set => SetProperty(ref _xOffset, value); }
        public double YOffset { get => _yOffset; set => SetProperty(ref _yOffset, value); }

        /// <summary>
        /// Setting the values through the properties rather than the fields raises change
        /// notification for each of them at construction.
        /// </summary>
        public VmStructureLocation(BaseViewModel parent, int order, double xOffset, double yOffset) : base(parent)
        {
            Order = order;
            XOffset = xOffset;
            YOffset = yOffset;
        }

        /// <summary>
        /// With null settings, ApplySettings returns at once, so Order stays 0 and both offsets
        /// stay 0.0.
        /// </summary>
        public VmStructureLocation(BaseViewModel parent, SettingsSRStructureLocation settings) : base(parent)
        {
            ApplySettings(settings);
        }

        private RelayCommand _pickPoint;
        /// <summary>
        /// The offset is the second picked point minus the first, so it is independent of where the
        /// base point is.
        /// </summary>
        public ICommand PickPoint => _pickPoint ??= new RelayCommand(param => OnPickPoint());
        private void OnPickPoint()
        {
            var editor = Application.DocumentManager.MdiActiveDocument.Editor;
            // The Message initializer runs after the constructor, so the constructor's prompt text
            // is replaced at once. The same options object is reused for the second prompt, with
            // only Message changed, so both prompts keep the same BasePoint and dashed-line
            // settings.
            var pointOptions = new PromptPointOptions("\nEnter base point for the report ")
            {
                BasePoint = new Point3d(1, 1, 1),
                UseDashedLine = true,
                Message = "\nEnter base point of report ",
            };
            var originPr = editor.GetPoint(pointOptions);
            // Cancelling either prompt leaves the old offsets unchanged.
            if (originPr.Status != PromptStatus.OK) return;
            var originPt = originPr.Value;
            pointOptions.Message = "\nEnter location relative to base point ";
            var relativePr = editor.GetPoint(pointOptions);
            if (relativePr.Status != PromptStatus.OK) return;
            var relativePt = relativePr.Value;
            // E.g. base (10, 5) and location (14, 2) give XOffset 4 and YOffset -3.
            XOffset = relativePt.X - originPt.X;
            YOffset = relativePt.Y - originPt.Y;
        }

        /// <summary>
        /// ToSetting and ApplySettings copy the same three values, so a saved location is restored
        /// exactly.
        /// </summary>
        public override SettingsSRStructureLocation ToSetting() => new SettingsSRStructureLocation { Order = Order, XOffset = XOffset, YOffset = YOffset };

        public override void ApplySettings(SettingsSRStructureLocation setting)
        {
            // A null setting keeps the current order and offsets.
            if (setting is null) return;
            Order = setting.Order;
            XOffset = setting.XOffset;
            YOffset = setting.YOffset;
        }
    }
}
