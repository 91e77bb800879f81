/*
 * Backs a dialog that edits a label style. Each bound property reads from and writes to the
 * wrapped ILabelStyle, and an embedded VmLabelTextEditor edits the label's text. The style-taking
 * constructor picks or creates the style, seeds the text editor from it, then sets the window
 * defaults; Apply is enabled only when the style name is non-empty. The StyleName setter keeps
 * that rule as the name is edited. Apply copies the edited text back into the style before closing
 * the window with a true result, while Cancel only sets IsCancelled and closes.
 */
using RaldaTia.Localization;
using PipeNetworkTools.Graphics;
using PipeNetworkTools.UI.Views;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Modules;
using LorroRen.Interfaces.Styles;
using System.Windows;
using System.Windows.Input;
using MELMEVEX_AppCoreResources.Localization;
using System;
using BelteRix;
using System.Collections.Generic;
using LorroRen.Interfaces.Labels;

namespace PipeNetworkTools.UI.ViewModels
{


    public class VmLabelStyleEditor : VmPNPTContainerBase
    {
        /// <summary>
        /// The wrapped style. Getters fall back to fixed defaults while it is null, but setters
        /// write to it directly, so they need the style-taking constructor to have set it.
        /// </summary>
        private ILabelStyle _labelStyle;

        /// <summary>
        /// Set only by CommandCancel, which closes the window without setting a DialogResult.
        /// </summary>
        public bool IsCancelled { get; set; } = false;
        private ICommand _cancel;
        private ICommand _select;
        private ICommand _selectColor;
        /// <summary>
        /// Null when the parameterless constructor is used; CommandSelect reads its LabelText.
        /// </summary>
        public VmLabelTextEditor vmLabelTextEditor { get; set; }


        public ILabelStyle LabelStyle { get { return _labelStyle; } }

        public string StyleName
        {
            get
            {
                if (_labelStyle != null)
                {
                    return _labelStyle.Name;
                }
                else return "";
            }
            set
            {
                if (_labelStyle.Name != value)
                {
                    _labelStyle.Name = value;
                    OnPropertyChanged("StyleName");


                    // Keeps the rule from SetDefaults: Apply is enabled only while the name is
                    // non-empty, so clearing the name to "" disables it.
                    if (_labelStyle.Name.Length == 0) { this.ButtonApplyIsEnabled = false; } else { this.ButtonApplyIsEnabled = true; }
                }
            }
        }
        public string StyleDescription
        {
            get
            {
                if (_labelStyle != null)
                {
                    return _labelStyle.Description;
                }
                else return "";
            }
            set
            {
                if (_labelStyle.Description != value)
                {
                    _labelStyle.Description = value;
                    OnPropertyChanged("StyleDescription");
                }
            }
        }
        public string MLeaderStyle
        {
            // With no style, the first entry of VmItemSources.MLeaderStyles is shown.
            get
            {
                if (_labelStyle != null)
                {
                    return _labelStyle.AcadObjectStyleName;
                }
                else return VmItemSources.MLeaderStyles[0].Text;
            }
            set
            {
                if (_labelStyle.AcadObjectStyleName != value)
                {
                    _labelStyle.AcadObjectStyleName = value;
                    OnPropertyChanged("MLeaderStyle");
                }
            }
        }
        public double LabelRotation
        {
            get
            {
                if (_labelStyle != null)
                {
                    return _labelStyle.LabelRotation;
                }
                else return 0;
            }
            set
            {
                // The change check uses the raw value, before it is brought into range.
                if (_labelStyle.LabelRotation != value)
                {
                    // Values above 360 are reduced with IEEERemainder, whose result can be
                    // negative: 450 gives 90, but 600 gives -120, which the next block turns into
                    // 240.
                    if (value > 360)
                    {
                        value = Math.IEEERemainder(value, 360);
                    }
                    // A negative value gets 360 added to its remainder, so -30 becomes 330.
                    if (value < 0)
                    {
                        double remainder = Math.IEEERemainder(value, 360);
                        value = 360 + remainder;
                    }
                    _labelStyle.LabelRotation = value;
                    OnPropertyChanged("LabelRotation");
                }
            }
        }
        public string LabelLayer
        {
            get
            {
                if (_labelStyle != null)
                {
                    return _labelStyle.LabelLayerName;

                }
                else return "0";
            }
            set
            {
                if (_labelStyle.LabelLayerName != value)
                {
                    _labelStyle.LabelLayerName = value;
                    OnPropertyChanged("LabelLayer");
                }
            }
        }
        public string LabelColor
        {
            get
            {
                if (_labelStyle != null)
                {
                    return _labelStyle.Color.ToString();

                }
                else return "BYLAYER";
            }
            set
            {
                // Compares by the color's string form, the same form the getter exposes, such as
                // "BYLAYER".
                if (_labelStyle.Color.ToString() != value)
                {
                    _labelStyle.Color = value;
                    OnPropertyChanged("LabelColor");
                }
            }
        }

        /// <summary>
        /// No style is set, so the getters show their defaults, Apply stays disabled and
        /// vmLabelTextEditor stays null.
        /// </summary>
        public VmLabelStyleEditor()
        {
            SetDefaults();
        }
        public VmLabelStyleEditor(IStyle style, IList<LorroRen.Interfaces.Labels.IExpression> expressions = null)
        {

            // Anything that is not an ILabelStyle, null included, is replaced by a new
            // CrossingLabelStyle, so the editor always has a style after this constructor.
            _labelStyle = style as ILabelStyle;
            if (_labelStyle == null) _labelStyle = new CrossingLabelStyle();

            // Expressions passed in are used in place of the style's own expressions in the text
            // editor's list.
            vmLabelTextEditor = new VmLabelTextEditor(_labelStyle.Properties, expressions ?? _labelStyle.Expressions);
            // An empty LabelContent leaves the text editor's initial text in place.
            if (!string.IsNullOrEmpty(_labelStyle.LabelContent))
            {
                vmLabelTextEditor.LabelText = _labelStyle.LabelContent;
            }
            // Called last so that Apply's enabled state reflects the final style's name.
            SetDefaults();
        }
        public void SetDefaults()
        {

            this.ButtonApplyText = Translation.Label_Apply;
            this.ButtonCancelText = Translation.Label_Cancel;
            this.HelpVisibility = false;
            if (_labelStyle != null) { this.ButtonApplyIsEnabled = _labelStyle.Name.Length > 0; } else { this.ButtonApplyIsEnabled = false; }
            this.ButtonCancelIsEnabled = true;
            this.ButtonNextIsEnabled = false;
            this.ButtonPreviousIsEnabled = false;
            this.HideButtonPrevious = true;
            this.HideButtonNext = true;
            this.WindowHeight = 400;
            this.WindowWidth = 600;
            this.WindowMinWidth = 600;
            this.WindowMinHeight = 400;
            this.WindowTitle = Globals.AppData.AppName + " | " + UIStrings.WindowTitleCrossingLabelStyleEditor;
            this.CommandName = UIStrings.WindowTitleCrossingLabelStyleEditor;
            this.WindowIconPath = Ui.AppLogo;
            this.CommandIconPath = Icons.Style_LabelEdit;
            this.IsSecondaryDlg = true;
        }

        public ICommand CommandCancel
        {
            get
            {
                // Built once and cached. The parameter must be the dialog Window; a null parameter
                // does nothing.
                return _cancel ?? (_cancel = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        this.IsCancelled = true;
                        Window window = (Window)x;
                        window.Close();
                        return;
                    }
                }));
            }
        }
        public ICommand CommandSelect
        {
            get
            {
                return _select ?? (_select = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        // The text is copied into the style before the window closes, so a caller
                        // reading LabelStyle after a true DialogResult sees the edited content.
                        _labelStyle.LabelContent = this.vmLabelTextEditor.LabelText;
                        Window window = (Window)x;
                        window.DialogResult = true;
                        window.Close();
                        return;
                    }
                }));
            }
        }

        public ICommand SelectColor
        {
            get
            {
                return _selectColor ?? (_selectColor = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        System.Windows.Controls.TextBox tb = (System.Windows.Controls.TextBox)x;
                        // The prompt starts from the current color string and returns a color
                        // string. "256" is stored as BYLAYER, "0" as BYBLOCK, and any other result
                        // as returned.
                        string RGB = GenACADFunctions.PromptForColorAsString(this.LabelColor.ToString());
                        if (RGB == "256")
                        {
                            this.LabelColor = "BYLAYER";
                        }
                        else if (RGB == "0")
                        {
                            this.LabelColor = "BYBLOCK";
                        }
                        else
                        {
                            this.LabelColor = RGB;
                        }
                    }
                }));
            }
        }



    }
}
