/*
 * Exposes the settings for building a feature line from a pipe network as bindable properties for
 * a WPF dialog. Each property casts the inherited Settings to SettingsFeatureLineFromPipes on
 * every access. Setters write through and raise OnPropertyChanged only when Settings is set.
 * Without settings, getters fall back to AlignMode.Global, false, layer "0" or a list's first
 * entry. Style and site choices are checked by name against lists rebuilt from the drawing on each
 * read, so a stored name that is not found shows as the first entry. The settings constructor
 * clears the stored site and label set so the user picks them again.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;
using Autodesk.Civil.DatabaseServices;
using RaldaTia.Localization;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.UI;
using PipeNetworkTools.Graphics;
using Settings;
using Settings.Enums;


namespace PipeNetworkTools.UI.ViewModels {
    /// <summary>
    /// The view model for creating a feature line based on a network of pipes
    /// </summary>
    public class VmSettingsCreateFeatureLineOfPipes : VmPNPTContainerBase {
        #region Alignment Direction
        /// <summary>
        /// Without settings the getter reports AlignMode.Global, and a set is dropped with no
        /// change notification, so the control shows the old value.
        /// </summary>
        public AlignMode ElevationMode {
            get {
                return Settings != null ?((SettingsFeatureLineFromPipes)Settings).ElevationMode : AlignMode.Global;
            }
            set {
                if (Settings != null) {
                    ((SettingsFeatureLineFromPipes)Settings).ElevationMode = value;
                    OnPropertyChanged(nameof(ElevationMode));
                }
            }
        }

        public bool AlignModeUseGlobals {
            get {
                SettingsFeatureLineFromPipes set = (SettingsFeatureLineFromPipes)Settings;
                return set != null && set.AlignModeUseGlobals;
            }
            set {
                if (Settings != null) {
                    ((SettingsFeatureLineFromPipes)Settings).AlignModeUseGlobals = value;
                    OnPropertyChanged(nameof(AlignModeUseGlobals));
                }
            }
        }

        /// <summary>
        /// Always Visible for feature lines; the profile view model returns Collapsed for the same
        /// property.
        /// </summary>
        public Visibility ShowCreatePolylineCheckbox => Visibility.Visible;
        
        #endregion

        #region Civil settings
        public bool UseCivilDrawingSettings {
            get {
                return Settings != null && ((SettingsFeatureLineFromPipes)Settings).UseCivilSettings;
            }
            set {
                if (Settings != null) {
                    ((SettingsFeatureLineFromPipes) Settings).UseCivilSettings = value;
                    OnPropertyChanged(nameof(UseCivilDrawingSettings));
                }
            }
        }

        public string SelectedObjectLayer {
            get {
                // Layer "0" is the fallback only when no settings exist; unlike
                // SelectedObjectStyle, a stored layer name is returned without checking that it is
                // in LayerList.
                return Settings != null ? ((SettingsFeatureLineFromPipes)Settings).ObjectLayer : "0";
            }
            set {
                if (Settings != null) {
                    ((SettingsFeatureLineFromPipes)Settings).ObjectLayer = value;
                    OnPropertyChanged(nameof(SelectedObjectLayer));
                }
            }
        }
        public string SelectedObjectStyle {
            get {
                if (Settings != null) {
                    var set = (SettingsFeatureLineFromPipes)Settings;
                    // StylesList is built fresh here for the check and again for the fallback. A
                    // stored style is kept only on an exact name match, so with styles A and B a
                    // stored "Old" shows as "A". The fallback needs at least one style in the
                    // list.
                    if (set.ObjectStyle != null
                        && (StylesList.Where(x => x.Text == set.ObjectStyle).Any())) {
                        return set.ObjectStyle;
                    }
                }
                return StylesList[0].Text;
            }
            set {
                if (Settings != null) {
                    ((SettingsFeatureLineFromPipes)Settings).ObjectStyle = value;
                    OnPropertyChanged(nameof(SelectedObjectStyle));
                }
            }
        }

        public string SelectedSpecial {
            get {
                if (Settings != null) {
                    var set = (SettingsFeatureLineFromPipes)Settings;
                    // The settings constructor nulls ObjectSite, so this returns the first entry,
                    // the none item, until the user picks a site.
                    if (set.ObjectSite != null) {
                        foreach (var item in SpecialList) {
                            if (item.Text == set.ObjectSite) {
                                return item.Text; 
                            }
                        }
                    }
                }
                return SpecialList[0].Text;
            }
            set {
                if (Settings != null) {
                    ((SettingsFeatureLineFromPipes)Settings).ObjectSite = value;
                    OnPropertyChanged(nameof(SelectedSpecial));
                }
            }
        }

        /// <summary>
        /// Built anew on every read, so each binding refresh queries the drawing. Any exception
        /// while reading styles is caught, leaving the list with whatever was added before it.
        /// </summary>
        public ObservableCollection<ListItem> StylesList {
            get {
                var StylesList = new ObservableCollection<ListItem>();
                // Get All Feature Line Styles
                try {
                    foreach (var item in GenC3DFunctions.getFeatureLineStyles()) {
                        StylesList.Add(new ListItem(item, PipeNetworkTools.Graphics.Icons.FeatureLine_Style, ""));
                    }
                } catch (System.Exception) { }
                return StylesList;
            }
        }

        /// <summary>
        /// A new collection of layer names is created on every read.
        /// </summary>
        public ObservableCollection<string> LayerList => new ObservableCollection<string>(GenACADFunctions.GetLayers());

        public ObservableCollection<ListItem> SpecialList {
            get {
                var SpecialList = new ObservableCollection<ListItem>();
                // The none item goes first, so SpecialList[0] is the fallback in SelectedSpecial
                // and the list is never empty even when the drawing has no sites.
                SpecialList.Add(new ListItem("<" + Keywords.KeywordNone + ">", Icons.Site, ""));
                // Get All Sites
                foreach (var item in GenSiteFunctions.getSites(false)) {
                    SpecialList.Add(new ListItem(item, Icons.Site, ""));
                }
                return SpecialList;
            }
        }

        public string CreationSettingsHeaderText {
            get {
                // Fills the shared localized header template with the feature line noun; the
                // profile view model fills the same template with its own noun.
                return string.Format(UIStrings.GroupBoxHeaderCivilObjectCreationSettings, UIStrings.GeneralFeatureLine);
            }
        }
        public string UseCivilSettingsText {
            get {
                return string.Format(UIStrings.CheckBoxUseCivilDrawingSettings, UIStrings.GeneralFeatureLine);
            }
        }

        public string SpecialListSelectLabelText {
            get {
                return UIStrings.LabelSelectFeatureLineSite;
            }
        }
        #endregion

        public bool CreateAs3DPoly {
            get {
                return Settings != null && ((SettingsFeatureLineFromPipes)Settings).CreateAs3DPoly;
            }
            set {
                if (Settings != null) {
                    ((SettingsFeatureLineFromPipes)Settings).CreateAs3DPoly = value;
                    OnPropertyChanged(nameof(CreateAs3DPoly));
                }
            }
        }
        /// <summary>
        /// Checks against VmItemSources.Layers rather than LayerList, and falls back to the first
        /// entry of that list when the stored name has no match.
        /// </summary>
        public string Polyline3DLayer {
            get {
                if (Settings != null) {
                    var set = (SettingsFeatureLineFromPipes)Settings;
                    if (VmItemSources.Layers.Where(x => x.Text == set.Poly3DLayer).Any()) {
                        return set.Poly3DLayer;
                    }
                }
                return VmItemSources.Layers[0].Text;
            }
            set {
                if (Settings != null) {
                    ((SettingsFeatureLineFromPipes)Settings).Poly3DLayer = value;
                    OnPropertyChanged(nameof(Polyline3DLayer));
                }
            }
        }


        /// <summary>
        /// Initializes a new instance of the VmSettingsCreateFeatureLineOfPipes class.  Does nothing.
        /// </summary>
        public VmSettingsCreateFeatureLineOfPipes() {
        }

        /// <summary>
        /// Clearing the site and label set means the dialog never opens with an earlier site or
        /// label set already selected.
        /// </summary>
        public VmSettingsCreateFeatureLineOfPipes(SettingsFeatureLineFromPipes settings) {
            Settings = settings;
            // Force users to set their own
            ((SettingsFeatureLineFromPipes)Settings).ObjectSite = null;
            settings.LabelSet = null;


        }
    }

}
