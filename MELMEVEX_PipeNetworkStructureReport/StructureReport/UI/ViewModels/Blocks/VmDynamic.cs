/*
 * A view model for one dynamic property of a block definition. It offers the same choices as an
 * attribute: an object property, fixed text, a pipe index from 1 to 10, or a pipe direction. It is
 * named after the property's PropertyName and carries no handle, so VmBlock matches it back to its
 * settings by name alone. Unlike VmAttribute, it restores Index, PipeDirection and Text before the
 * property lookup, and it falls back to the first available property when no stored property
 * matches.
 */
using Autodesk.AutoCAD.DatabaseServices;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;
using Pipe_Network_Structure_Report_Settings;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace PipeNetworkStructureReport.StructureReport.UI.ViewModels.Blocks
{
    public class VmDynamic : BaseViewModel<SettingsSRDynamic>
    {
        private VmObjectProperty _objProp;
        // Visibility held as int, and set here through the field, so that the view model runs where WPF cannot (the console host under Mono).
        private int _textColumnVisibility;
        private int _pipeIndexColumnVisibility;
        private int _index;
        private string _text;
        private PipeDirection _pipeDirection;

        public string Name { get; set; }

        public VmObjectProperty ObjectProperty
        {
            get { return _objProp; }
            set 
            { 
                SetProperty(ref _objProp, value);
                // Here the text column is shown when the property's DisplayName, not its Name,
                // equals "<text>".
                SetProperty(ref _textColumnVisibility, (int)(value?.DisplayName == "<text>" ? Visibility.Visible : Visibility.Collapsed), nameof(TextColumnVisibility));
                SetProperty(ref _pipeIndexColumnVisibility, (int)(value != null && value.ObjectType == ObjectType.Pipe ? Visibility.Visible : Visibility.Collapsed), nameof(PipeIndexColumnVisibility));
            }
        }

        public Visibility TextColumnVisibility
        {
            get { return (Visibility)_textColumnVisibility; }
            set { SetProperty(ref _textColumnVisibility, (int)value); }
        }

        public Visibility PipeIndexColumnVisibility
        {
            get { return (Visibility)_pipeIndexColumnVisibility; }
            set { SetProperty(ref _pipeIndexColumnVisibility, (int)value); }
        }

        public int Index
        {
            get { return _index; }
            set { SetProperty(ref _index, value); }
        }

        public string Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value); }
        }

        public PipeDirection PipeDirection
        {
            get { return _pipeDirection; }
            set { SetProperty(ref _pipeDirection, value); }
        }

        public ObservableCollection<PipeDirection> PipeDirections { get; set; }
        public ObservableCollection<int> Indices { get; set; }
        /// <summary>
        /// Only the property name is read from dynProp. ObjectProperty stays null until
        /// ApplySettings or the UI sets it.
        /// </summary>
        public VmDynamic(BaseViewModel<SettingsSRBlock> parent, DynamicBlockReferenceProperty dynProp)
            : base(parent)
        {
            _text = string.Empty;
            Indices = new ObservableCollection<int>() { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
            PipeDirections = new ObservableCollection<PipeDirection>() { PipeDirection.Upstream, PipeDirection.Downstream };
            Name = dynProp.PropertyName;
            Index = 1;
            PipeDirection = PipeDirection.Upstream;
        }

        /// <summary>
        /// The stored Name is the only key used to match this entry when the settings are applied
        /// again.
        /// </summary>
        public override SettingsSRDynamic ToSetting()
        {
            SettingsSRDynamic dyn = new SettingsSRDynamic()
            {
                Name = Name,
                ObjectProperty = ObjectProperty?.ToSetting(),
                Index = Index,
                PipeDirection = PipeDirection,
                Text = Text,
            };

            return dyn;
        }

        public override void ApplySettings(SettingsSRDynamic setting)
        {
            if (setting == null) return; 
            Index = setting.Index;
            PipeDirection = setting.PipeDirection;
            Text = setting.Text;

            // Without a VmBlocks grandparent, the method returns before the lookup, leaving
            // ObjectProperty unchanged.
            if (!(Parent?.Parent is VmBlocks parentBlocks)) return;
            // If the stored ObjectProperty is null, the type comparison is false for every entry,
            // and the && stops before reading its Name. The result then falls back to the first
            // property in the list, or to null if the list is empty.
            ObjectProperty = parentBlocks.Properties.FirstOrDefault(p =>
                p.ObjectType == setting?.ObjectProperty?.ObjectType &&
                p.Name.Equals(setting.ObjectProperty.Name, StringComparison.OrdinalIgnoreCase))
                         ?? parentBlocks.Properties.FirstOrDefault();
        }
    }
}
