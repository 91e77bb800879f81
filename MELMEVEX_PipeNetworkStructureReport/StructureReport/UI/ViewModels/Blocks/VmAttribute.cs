/*
 * A view model for one attribute definition inside a block definition. The user picks what fills
 * the attribute: an object property, fixed text, a pipe index from 1 to 10, or an upstream or
 * downstream pipe direction. The constructor reads Tag and Prompt from the definition in the
 * drawing. ToSetting writes the current choices into a SettingsSRAttribute. ApplySettings restores
 * them, looking up the property by type and name in the grandparent VmBlocks. Setting
 * ObjectProperty also updates both column visibilities.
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
    public class VmAttribute : BaseViewModel<SettingsSRAttribute>
    {
        private VmObjectProperty _objProp;
        private int _index;
        private PipeDirection _pipeDirection;
        // Visibility held as int, and set here through the field, so that the view model runs where WPF cannot (the console host under Mono).
        private int _textColumnVisibility;
        private int _pipeIndexColumnVisibility;
        private string _text;

        public ObjectId ObjId { get; set; }

        public string Tag { get; set; }
        public string Prompt { get; set; }

        public VmObjectProperty ObjectProperty
        {
            get { return _objProp; }
            set 
            { 
                SetProperty(ref _objProp, value);
                // The text column shows only when the chosen property's Name is exactly "<text>";
                // a null property collapses it. The name argument ties this change to
                // TextColumnVisibility rather than to ObjectProperty.
                SetProperty(ref _textColumnVisibility, (int)(value?.Name == "<text>" ? Visibility.Visible : Visibility.Collapsed), nameof(TextColumnVisibility));
                // The pipe index column shows only for properties of ObjectType.Pipe, so both a
                // null property and any other type give Collapsed.
                SetProperty(ref _pipeIndexColumnVisibility, (int)(value != null && value.ObjectType == ObjectType.Pipe ? Visibility.Visible : Visibility.Collapsed), nameof(PipeIndexColumnVisibility));
            }
        }
        public int Index
        {
            get { return _index; }
            set { SetProperty(ref _index, value); }
        }

        public PipeDirection PipeDirection
        {
            get { return _pipeDirection; }
            set { SetProperty(ref _pipeDirection, value); }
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

        public string Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value); }
        }

        public ObservableCollection<PipeDirection> PipeDirections { get; set; }
        public ObservableCollection<int> Indices { get; set; }
        /// <summary>
        /// ObjectProperty stays null here until ApplySettings or the UI sets it, so both extra
        /// columns start collapsed. Index and direction default to 1 and Upstream.
        /// </summary>
        public VmAttribute(BaseViewModel<SettingsSRBlock> parent, ObjectId objId)
            : base(parent)
        { 
            _text = string.Empty;
            Indices = new ObservableCollection<int>() { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
            PipeDirections = new ObservableCollection<PipeDirection>() { PipeDirection.Upstream, PipeDirection.Downstream };
            ObjId = objId;
            // If the id does not open as an AttributeDefinition, Tag and Prompt become empty
            // strings rather than null, so the case-insensitive tag match in VmBlock.ApplySettings
            // can still call Equals on Tag.
            if (objId.GetObject(0) is AttributeDefinition attDef)
            {
                Tag = attDef.Tag;
                Prompt = attDef.Prompt;
            }
            else 
            {
                Tag = string.Empty;
                Prompt = string.Empty;
            }
            Index = 1;
            PipeDirection = PipeDirection.Upstream;
        }

        /// <summary>
        /// The definition's handle is stored as a string. Property is null when no property has
        /// been chosen.
        /// </summary>
        public override SettingsSRAttribute ToSetting()
        {
            SettingsSRAttribute att = new SettingsSRAttribute()
            {
                Tag = Tag,
                Prompt = Prompt,
                Property = ObjectProperty?.ToSetting(),
                Text = Text,
                Index = Index,
                Handle = ObjId.Handle.ToString(),
                PipeDirection = PipeDirection
            };

            return att;
        }

        public override void ApplySettings(SettingsSRAttribute setting)
        {
            if (setting == null) return;
            // The chain is attribute, then VmBlock, then VmBlocks. If the grandparent is not a
            // VmBlocks, ObjectProperty is left as it was. A match needs the same ObjectType and a
            // name equal ignoring case; with no match the property becomes null, which collapses
            // both columns.
            if (Parent?.Parent is VmBlocks parentBlocks)
            {
                ObjectProperty = parentBlocks.Properties.FirstOrDefault(x =>
                x.ObjectType == setting.Property?.ObjectType &&
                x.Name.Equals(setting.Property.Name, StringComparison.OrdinalIgnoreCase));
            }
            
            // These values are copied whether or not the property lookup ran.
            Text = setting.Text;
            Index = setting.Index;
            PipeDirection = setting.PipeDirection;
        }
    }
}
