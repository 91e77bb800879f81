/*
 * Supplies the option lists that palette and dialog controls bind to. Every property getter builds
 * a new ObservableCollection on each read. Fixed lists are filled from Keywords and ListStrings
 * texts. The other lists loop over names returned by the GenACADFunctions, GenC3DFunctions,
 * GenSurfaceFunctions and GenAlignmentFunctions helpers, or over CysaVia.StylesCollections. No
 * state is kept between reads, so changing a returned collection never affects the next caller,
 * and the helper-backed lists are re-queried every time.
 */
using MELMEVEX_AppCoreResources.Core;
using System;
using System.Collections.ObjectModel;
using RaldaTia.Localization;
using PipeNetworkTools.Graphics;
using PipeNetworkTools.UI;
using RaldaTia.Modules;

namespace PipeNetworkTools.UI.ViewModels
{
    /// <summary>
    /// Has no fields, so instances carry no state; an instance is only needed to read
    /// CrossingPipeLabelStyles, the one non-static property.
    /// </summary>
    public class VmItemSources
    {
        #region Constructor

        public VmItemSources()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The order is true then false, matching TrueFalseString, so a selected index means the
        /// same value in either list; each item uses the five-argument ListItem overload with 20,
        /// 20.
        /// </summary>
        public static ObservableCollection<ListItem> TrueFalse
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem(Keywords.KeywordTrue, Icons._True, 20, 20, ""),
                    new ListItem(Keywords.KeywordFalse, Icons._False, 20, 20, "")
                };
            }
        }

        /// <summary>
        /// Plain-string counterpart of TrueFalse for controls that bind to text instead of
        /// ListItem; keep both in the same order when adding entries.
        /// </summary>
        public static ObservableCollection<string> TrueFalseString
        {
            get
            {
                return new ObservableCollection<string>
                {
                    Keywords.KeywordTrue,
                    Keywords.KeywordFalse
                };
            }
        }

        /// <summary>
        /// Three entries in the order network, multiple, path, built with the three-argument
        /// ListItem overload; any code that picks a mode by index depends on this order.
        /// </summary>
        public static ObservableCollection<ListItem> SelectionModes
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem(Keywords.KeywordNetwork,   Icons.SelectionMode_Network, ""),
                    new ListItem(Keywords.KeywordMultiple, Icons.SelectionMode_Multiple, ""),
                    new ListItem(Keywords.KeywordPath,      Icons.SelectionMode_Path, "")
                };
            }
        }

        /// <summary>
        /// Uses the same keyword order as SlopeModeList (decimal first, percentage second), so
        /// index 0 or 1 means the same mode in both lists.
        /// </summary>
        public static ObservableCollection<string> SlopeModeListStrings
        {
            get
            {
                return new ObservableCollection<string>
                {
                    Keywords.KeywordDecimal,
                    Keywords.KeywordPercentage
                };
            }
        }

        public static ObservableCollection<ListItem> SlopeModeList
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem(Keywords.KeywordDecimal,    Icons.Decimal, 20, 20, ""),
                    new ListItem(Keywords.KeywordPercentage, Icons.Percentage, 20, 20, "")
                };
            }
        }

        /// <summary>
        /// Five keywords from top down to bottom; ElevationModeList repeats this order, so a new
        /// entry must go into both lists at the same position.
        /// </summary>
        public static ObservableCollection<string> ElevationModeListStrings
        {
            get
            {
                return new ObservableCollection<string>
                {
                    Keywords.KeywordTop,
                    Keywords.KeywordCrown,
                    Keywords.KeywordCenterline,
                    Keywords.KeywordInvert,
                    Keywords.KeywordBottom
                };
            }
        }

        /// <summary>
        /// Each keyword is paired with its own Icons entry, and the icon name differs from the
        /// keyword: for example, Top uses SlopeMode_CrownWall and Bottom uses SlopeMode_InvertWall.
        /// </summary>
        public static ObservableCollection<ListItem> ElevationModeList
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem(Keywords.KeywordTop,        Icons.SlopeMode_CrownWall, ""),
                    new ListItem(Keywords.KeywordCrown,      Icons.SlopeMode_Crown, ""),
                    new ListItem(Keywords.KeywordCenterline, Icons.SlopeMode_Center, ""),
                    new ListItem(Keywords.KeywordInvert,     Icons.SlopeMode_Invert, ""),
                    new ListItem(Keywords.KeywordBottom,     Icons.SlopeMode_InvertWall, "")
                };
            }
        }

        /// <summary>
        /// The item at index n has n digits after the decimal point, from "0" at index 0 to
        /// "0.0000" at index 4; these texts carry no icon and pass 0, 0.
        /// </summary>
        public static ObservableCollection<ListItem> Precision
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem("0", "", 0, 0, ""),
                    new ListItem("0.0", "", 0, 0, ""),
                    new ListItem("0.00", "", 0, 0, ""),
                    new ListItem("0.000", "", 0, 0, ""),
                    new ListItem("0.0000", "", 0, 0, "")
                 };
            }
        }

        /// <summary>
        /// The item at index n has n + 1 digits before the decimal point, so index 2 is "000.0";
        /// every entry keeps exactly one digit after the point.
        /// </summary>
        public static ObservableCollection<ListItem> LeadingZeros
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem("0.0", "", 0, 0, ""),
                    new ListItem("00.0", "", 0, 0, ""),
                    new ListItem("000.0", "", 0, 0, ""),
                    new ListItem("0000.0", "", 0, 0, ""),
                    new ListItem("00000.0", "", 0, 0, "")
                };
            }
        }

        /// <summary>
        /// Adds one item per name returned by GenACADFunctions.GetLayers(), in the returned order,
        /// each with the Layer icon; an empty result gives an empty list.
        /// </summary>
        public static ObservableCollection<ListItem> Layers
        {
            get
            {
                ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
                foreach (string l in GenACADFunctions.GetLayers())
                {
                    items.Add(new ListItem(l, Icons.Layer, 20, 20, ""));
                }
                return items;
            }
        }

        /// <summary>
        /// Follows the same pattern as Layers, but the names come from GetTextStyles() and every
        /// item uses the Mtext icon.
        /// </summary>
        public static ObservableCollection<ListItem> TextStyles
        {
            get
            {
                ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
                foreach (string l in GenACADFunctions.GetTextStyles())
                {
                    items.Add(new ListItem(l, Icons.Mtext, 20, 20, ""));
                }
                return items;
            }
        }

        /// <summary>
        /// Uses the three-argument ListItem overload, unlike Layers and TextStyles, and puts the
        /// Multileader icon on each item.
        /// </summary>
        public static ObservableCollection<ListItem> MLeaderStyles
        {
            get
            {
                var items = new ObservableCollection<ListItem>();
                foreach (var item in GenACADFunctions.GetMultiLeaderStyles())
                {
                    items.Add(new ListItem(item, Icons.Multileader, ""));
                }
                return items;
            }
        }



        /// <summary>
        /// Reads the same GetTableStyles() names as TableStyles, but yields text-only items through
        /// the five-argument overload with an empty icon and 0, 0.
        /// </summary>
        public static ObservableCollection<ListItem> TableStyleStrings
        {
            get
            {
                ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
                foreach (string l in GenACADFunctions.GetTableStyles())
                {
                    items.Add(new ListItem(l, "", 0, 0, ""));
                }
                return items;
            }
        }

        /// <summary>
        /// Uses the same names as TableStyleStrings, each carrying the Table icon through the
        /// three-argument overload.
        /// </summary>
        public static ObservableCollection<ListItem> TableStyles
        {
            get
            {
                ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
                foreach (string l in GenACADFunctions.GetTableStyles())
                {
                    items.Add(new ListItem(l, Icons.Table, ""));
                }
                return items;
            }
        }

        /// <summary>
        /// Builds text-only items from GenC3DFunctions.getSurfaceStyles(), in the order that call
        /// returns them.
        /// </summary>
        public static ObservableCollection<ListItem> SurfaceStyles
        {
            get
            {
                ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
                foreach (string l in GenC3DFunctions.getSurfaceStyles())
                {
                    items.Add(new ListItem(l, "", 0, 0, ""));
                }
                return items;
            }
        }

        /// <summary>
        /// Calls GetListOfSurfacesInDwg(false) on every read and wraps each name with the Surface
        /// icon; SurfacesWithNone builds the same list with one extra entry in front.
        /// </summary>
        public static ObservableCollection<ListItem> Surfaces
        {
            get
            {
                ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
                foreach (string l in GenSurfaceFunctions.GetListOfSurfacesInDwg(false))
                {
                    items.Add(new ListItem(l, Icons.Surface, ""));
                }
                return items;
            }
        }

        public static ObservableCollection<ListItem> SurfacesWithNone
        {
            get
            {
                ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();

                // Any exception thrown while building the None item is swallowed. The list then
                // holds only surface names, so index 0 is not guaranteed to be the None entry.
                try
                {
                    items.Add(new ListItem(UIStrings.FilterListItemNone, "", ""));
                }
                catch (Exception)
                { }

                // Surface names follow the None entry; with two surfaces returned, the list has
                // three items and the first surface sits at index 1.
                foreach (string l in GenSurfaceFunctions.GetListOfSurfacesInDwg(false))
                {
                    items.Add(new ListItem(l, Icons.Surface, ""));
                }
                return items;
            }
        }

        /// <summary>
        /// Calls getPipePlanProfLabelStyles with the fixed arguments false, "", false, "" and wraps
        /// each returned name with the Pipe_Style icon.
        /// </summary>
        public static ObservableCollection<ListItem> PipeLabelStyles
        {
            get
            {
                ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
                foreach (string l in GenC3DFunctions.getPipePlanProfLabelStyles(false, "", false, ""))
                {
                    items.Add(new ListItem(l, Icons.Pipe_Style, 20, 20, ""));
                }
                return items;
            }
        }

        /// <summary>
        /// Mirrors PipeLabelStyles, using getStructureLabelStyles with the same fixed arguments and
        /// the Structure_Style icon.
        /// </summary>
        public static ObservableCollection<ListItem> StructureLabelStyles
        {
            get
            {
                ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
                foreach (string l in GenC3DFunctions.getStructureLabelStyles(false, "", false, ""))
                {
                    items.Add(new ListItem(l, Icons.Structure_Style, 20, 20, ""));
                }
                return items;
            }
        }

        /// <summary>
        /// Three text-only shape items in the order circular, rectangular, ellipse.
        /// </summary>
        public static ObservableCollection<ListItem> PipeShapes
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem(Keywords.KeywordShapeCircular, "", 0, 0, ""),
                    new ListItem(Keywords.KeywordShapeRectangular, "", 0, 0, ""),
                    new ListItem(Keywords.KeywordShapeEllipse, "", 0, 0, "")
                };
            }
        }

        /// <summary>
        /// Two text-only unit items, inches before millimeter.
        /// </summary>
        public static ObservableCollection<ListItem> Units
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem(Keywords.KeywordUnitInches, "", 0, 0, ""),
                    new ListItem(Keywords.KeywordUnitMillimeter, "", 0, 0, "")
                };
            }
        }


        /// <summary>
        /// Five ListStrings texts in the order top, bottom, fixed, above, below; unlike the shape
        /// and unit lists, these come from ListStrings rather than Keywords.
        /// </summary>
        public static ObservableCollection<ListItem> StructureLabelDimAnchorOptions
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem(ListStrings.GraphViewTop, "", 0, 0, ""),
                    new ListItem(ListStrings.GraphViewBottom, "", 0, 0, ""),
                    new ListItem(ListStrings.GraphViewFixed, "", 0, 0, ""),
                    new ListItem(ListStrings.GraphViewAbove, "", 0, 0, ""),
                    new ListItem(ListStrings.GraphViewBelow, "", 0, 0, "")
                };
            }
        }

        public static ObservableCollection<ListItem> StructureLabelPlacementOptions
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem(ListStrings.PlacementTop, "", 0, 0, ""),
                    new ListItem(ListStrings.PlacementMiddle, "", 0, 0, ""),
                    new ListItem(ListStrings.PlacementBottom, "", 0, 0, "")
                };
            }
        }

        /// <summary>
        /// Two entries, sump first and bottom second, each with its own structure icon through the
        /// three-argument overload.
        /// </summary>
        public static ObservableCollection<ListItem> StructureDepthMeasureLocations
        {
            get
            {
                return new ObservableCollection<ListItem>
                {
                    new ListItem(ListStrings.MeasureStructureToSump, Icons.StructureSump, ""),
                    new ListItem(ListStrings.MeasureStructureToBottom, Icons.StructureBottom, ""),
                };
            }
        }
        

        /// <summary>
        /// Built like Surfaces, using GetListOfAlignmentsInDwg(false) and the Alignment icon.
        /// </summary>
        public static ObservableCollection<ListItem> Alignments
        {
            get
            {
                ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
                foreach (string l in GenAlignmentFunctions.GetListOfAlignmentsInDwg(false))
                {
                    items.Add(new ListItem(l, Icons.Alignment, ""));
                }
                return items;
            }
        }

        public static ObservableCollection<ListItem> AlignmentsWithNone
        {
            get
            {
                ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();

                // As in SurfacesWithNone, a failure while building the None item is swallowed and
                // the alignment names are still added.
                try
                {
                    items.Add(new ListItem(UIStrings.FilterListItemNone, "", ""));
                }
                catch (Exception)
                { }

                foreach (string l in GenAlignmentFunctions.GetListOfAlignmentsInDwg(false))
                {
                    items.Add(new ListItem(l, Icons.Alignment, ""));
                }
                return items;
            }
        }

        /// <summary>
        /// The only instance property here, so a binding must reach it through a VmItemSources
        /// object rather than statically; each entry shows just the style name.
        /// </summary>
        public ObservableCollection<ListItem> CrossingPipeLabelStyles
        {
            get
            {
                ObservableCollection<ListItem> items = new ObservableCollection<ListItem>();
                foreach (LorroRen.Interfaces.Collections.ICollectible i in CysaVia.StylesCollections.CrossingLabelStylesCollection)
                {
                    // Every element of CrossingLabelStylesCollection is cast directly to
                    // ICrossingLabelStyle, so an element of another type throws
                    // InvalidCastException and no list is returned.
                    LorroRen.Interfaces.Styles.ICrossingLabelStyle cls = (LorroRen.Interfaces.Styles.ICrossingLabelStyle)i;
                    items.Add(new ListItem(cls.Name, "", ""));
                }
                return items;
            }
        }

        #endregion

    }
}
