/*
 * Supplies the option lists that pickers in the pipe network tools bind to. Fixed choices are
 * built from localized keywords, list strings and icons. Drawing-dependent choices are built from
 * helper queries against the open drawing, such as layers, text, table and leader styles,
 * surfaces, alignments and label styles. Every getter builds and returns a new collection on each
 * read, so no state is shared between reads and nothing is cached. A list reflects the drawing
 * only as it was when the property was read.
 */
using System;
using System.Runtime.CompilerServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using PipeNetworkTools.Graphics;
using System.Xml.Schema;
using System.Windows.Media;
using System.Windows;
using RaldaTia.Modules.Globals;
using MELMEVEX_PipeNetworkSettings;
using LorroRen.Interfaces.Styles;
using CysaVia;

namespace PipeNetworkTools.UI.ViewModels
{
	public class VmItemSources
	{
		/// <summary>
		/// The parameterless constructor lets an instance be created, which only
		/// CrossingPipeLabelStyles needs, because every other member is static.
		/// </summary>
		public VmItemSources()
		{
		}
		/// <summary>
		/// Paired with TrueFalseString below, which uses the same keyword order, so index 0 means
		/// true and index 1 means false in both lists.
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
		/// Three fixed selection modes, each shown with its own icon.
		/// </summary>
		public static ObservableCollection<ListItem> SelectionModes
		{
			get
			{
				return new ObservableCollection<ListItem>
				{
					new ListItem(Keywords.KeywordNetwork, Icons.SelectionMode_Network, ""),
					new ListItem(Keywords.KeywordMultiple, Icons.SelectionMode_Multiple, ""),
					new ListItem(Keywords.KeywordPath, Icons.SelectionMode_Path, "")
				};
			}
		}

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
		/// <summary>
		/// Same keyword order as SlopeModeListStrings, so either list's index maps to decimal (0)
		/// or percentage (1).
		/// </summary>
		public static ObservableCollection<ListItem> SlopeModeList
		{
			get
			{
				return new ObservableCollection<ListItem>
				{
					new ListItem(Keywords.KeywordDecimal, Icons.Decimal, 20, 20, ""),
					new ListItem(Keywords.KeywordPercentage, Icons.Percentage, 20, 20, "")
				};
			}
		}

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
		/// Order matches ElevationModeListStrings from top down to bottom, so an index chosen in
		/// one list names the same elevation in the other.
		/// </summary>
		public static ObservableCollection<ListItem> ElevationModeList
		{
			get
			{
				return new ObservableCollection<ListItem>
				{
					new ListItem(Keywords.KeywordTop,Icons.SlopeMode_CrownWall,""),
					new ListItem(Keywords.KeywordCrown,Icons.SlopeMode_Crown,""),
					new ListItem(Keywords.KeywordCenterline,Icons.SlopeMode_Center,""),
					new ListItem(Keywords.KeywordInvert,Icons.SlopeMode_Invert,""),
					new ListItem(Keywords.KeywordBottom,Icons.SlopeMode_InvertWall,"")
				};
			}
		}

		/// <summary>
		/// Entries are custom numeric format patterns with zero to four decimals. Used as a .NET
		/// format string, "0.00" renders 3.14159 as "3.14".
		/// </summary>
		public static ObservableCollection<ListItem> Precision
		{
			get
			{
				return new ObservableCollection<ListItem>
				{
					new ListItem("0","",0,0,""),
					new ListItem("0.0","",0,0,""),
					new ListItem("0.00","",0,0,""),
					new ListItem("0.000","",0,0,""),
					new ListItem("0.0000","",0,0,"")

				};
			}
		}

		/// <summary>
		/// Each entry pads the integer part to one through five digits. Used as a format string,
		/// "000.0" renders 5.2 as "005.2".
		/// </summary>
		public static ObservableCollection<ListItem> LeadingZeros
		{
			get
			{
				return new ObservableCollection<ListItem>
				{
					new ListItem("0.0","",0,0,""),
					new ListItem("00.0","",0,0,""),
					new ListItem("000.0","",0,0,""),
					new ListItem("0000.0","",0,0,""),
					new ListItem("00000.0","",0,0,"")
				};
			}
		}

		/// <summary>
		/// Queries the drawing on every read. If the helper returns no names, the result is an
		/// empty collection, and the order of items follows the helper's order.
		/// </summary>
		public static ObservableCollection<ListItem> Layers
		{
			get 
			{
				var items = new ObservableCollection<ListItem>();
				foreach (var item in GenACADFunctions.GetLayers())
				{
					items.Add(new ListItem(item, Icons.Layer,20, 20, ""));
				}
				return items;
			}
		}

		public static ObservableCollection<ListItem> TextStyles
		{
			get
			{
				var items = new ObservableCollection<ListItem>();
				foreach (var item in GenACADFunctions.GetTextStyles())
				{
					items.Add(new ListItem(item, Icons.Mtext, 20, 20, ""));
				}
				return items;
			}
		}

		/// <summary>
		/// Despite its name, this returns ListItem objects, with no icon, rather than plain
		/// strings. It reads the same table style names as TableStyles.
		/// </summary>
		public static ObservableCollection<ListItem> TableStyleStrings
		{
			get
			{
				var items = new ObservableCollection<ListItem>();
				foreach (var item in GenACADFunctions.GetTableStyles())
				{
					items.Add(new ListItem(item, "",0,0,""));
				}
				return items;
			}
		}

		public static ObservableCollection<ListItem> TableStyles
		{
			get
			{
				var items = new ObservableCollection<ListItem>();
				foreach (var item in GenACADFunctions.GetTableStyles())
				{
					items.Add(new ListItem(item, Icons.Table, ""));
				}
				return items;
			}
		}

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
		/// Names come from the Drawing global rather than from GenACADFunctions, unlike the other
		/// style lists here.
		/// </summary>
		public static ObservableCollection<ListItem> DimensionStyles
		{
			get
			{
				var items = new ObservableCollection<ListItem>();
				foreach (var item in RaldaTia.Modules.Globals.Drawing.DimensionStyleNames)
				{
					items.Add(new ListItem(item, Icons.Multileader, ""));
				}
				return items;
			}
		}

		/// <summary>
		/// Surface style names are listed without an icon, using the zero-size form of ListItem.
		/// </summary>
		public static ObservableCollection<ListItem> SurfaceStyles
		{
			get
			{
				var items = new ObservableCollection<ListItem>();
				foreach (var item in GenC3DFunctions.getSurfaceStyles())
				{
					items.Add(new ListItem(item, "",0,0,""));
				}
				return items;
			}
		}

		/// <summary>
		/// Includes only the surface names the helper returns. SurfacesWithNone below adds a blank
		/// choice in front of them.
		/// </summary>
		public static ObservableCollection<ListItem> Surfaces
		{
			get
			{
				var items = new ObservableCollection<ListItem>();
				foreach (var item in GenSurfaceFunctions.GetListOfSurfacesInDwg(false))
				{
					items.Add(new ListItem(item, Icons.Surface,""));
				}
				return items;
			}
		}

		public static ObservableCollection<ListItem> SurfacesWithNone
		{
			get
			{
				var items = new ObservableCollection<ListItem>();
				// The blank entry always sits at index 0, so selecting it stands for no surface.
				// Surface names therefore start at index 1.
				items.Add(new ListItem("","",""));
				foreach (var item in GenSurfaceFunctions.GetListOfSurfacesInDwg(false))
				{
					items.Add(new ListItem(item, Icons.Surface, ""));
				}
				return items;
			}
		}

		public static ObservableCollection<ListItem> PipeLabelStyles
		{
			get
			{
				var items = new ObservableCollection<ListItem>();
				// Fixed arguments are passed to the helper, and the same set is passed for
				// structure label styles below.
				foreach (var item in GenC3DFunctions.getPipePlanProfLabelStyles(false,"",false,""))
				{
					items.Add(new ListItem(item, Icons.Pipe_Style, 20, 20, ""));
				}
				return items;
			}
		}

		public static ObservableCollection<ListItem> StructureLabelStyles
		{
			get
			{
				var items = new ObservableCollection<ListItem>();
				foreach (var item in GenC3DFunctions.getStructureLabelStyles(false,"",false,""))
				{
					items.Add(new ListItem(item, Icons.Structure_Style, 20, 20, ""));
				}
				return items;
			}
		}

		/// <summary>
		/// Three fixed shape keywords without icons. Callers comparing a selection should use the
		/// same Keywords values.
		/// </summary>
		public static ObservableCollection<ListItem> PipeShapes
		{
			get
			{
				return new ObservableCollection<ListItem> {
					new ListItem(Keywords.KeywordShapeCircular,"",0,0,""),
					new ListItem(Keywords.KeywordShapeRectangular,"",0,0,""),
					new ListItem(Keywords.KeywordShapeEllipse,"",0,0,"")
				};
			}
		}


		/// <summary>
		/// Only inches and millimeters are offered.
		/// </summary>
		public static ObservableCollection<ListItem> Units
		{
			get
			{
				return new ObservableCollection<ListItem> {					
					new ListItem(Keywords.KeywordUnitInches,"",0,0,""),
					new ListItem(Keywords.KeywordUnitMillimeter,"",0,0,"")
				};
			}
		}


		/// <summary>
		/// Five anchor choices taken from ListStrings graph view entries, without icons.
		/// </summary>
		public static ObservableCollection<ListItem> StructureLabelDimAnchorOptions
		{
			get
			{
				return new ObservableCollection<ListItem> {
					new ListItem(ListStrings.GraphViewTop,"",0,0,""),
					new ListItem(ListStrings.GraphViewBottom,"",0,0,""),					
					new ListItem(ListStrings.GraphViewFixed,"",0,0,""),
					new ListItem(ListStrings.GraphViewAbove,"",0,0,""),
					new ListItem(ListStrings.GraphViewBelow,"",0,0,"")
				};
			}
		}
		/// <summary>
		/// Three vertical placement choices: top, middle and bottom.
		/// </summary>
		public static ObservableCollection<ListItem> StructureLabelPlacementOptions
		{
			get
			{
				return new ObservableCollection<ListItem> {					
					new ListItem(ListStrings.PlacementTop,"",0,0,""),
					new ListItem(ListStrings.PlacementMiddle,"",0,0,""),
					new ListItem(ListStrings.PlacementBottom,"",0,0,"")
				};
			}
		}

		/// <summary>
		/// Two ways to measure structure depth, to the sump or to the bottom, each with its own
		/// icon.
		/// </summary>
		public static ObservableCollection<ListItem> StructureDepthMeasureLocations
		{
			get
			{
				return new ObservableCollection<ListItem> {					
					new ListItem(ListStrings.MeasureStructureToSump,Icons.StructureSump,""),
					new ListItem(ListStrings.MeasureStructureToBottom,Icons.StructureBottom,"")
				};
			}
		}

		/// <summary>
		/// Lists the alignment names the helper returns from the open drawing, each with the
		/// alignment icon.
		/// </summary>
		public static ObservableCollection<ListItem> Alignments
		{
			get
			{
				var items = new ObservableCollection<ListItem>();
				foreach (var item in GenAlignmentFunctions.GetListOfAlignmentsInDwg(false))
				{
					items.Add(new ListItem(item, Icons.Alignment, ""));
				}
				return items;
			}
		}

		public static ObservableCollection<ListItem> AlignmentsWithNone
		{
			get
			{
				var items = new ObservableCollection<ListItem>();
				// As with SurfacesWithNone, the leading blank entry means no alignment, which
				// shifts the real names to start at index 1.
				items.Add(new ListItem("","",""));
				foreach (var item in GenAlignmentFunctions.GetListOfAlignmentsInDwg(false))
				{
					items.Add(new ListItem(item, Icons.Alignment, ""));
				}
				return items;
			}
		}

		/// <summary>
		/// This is the only instance property, so a binding to it needs a VmItemSources object
		/// rather than a static reference.
		/// </summary>
		public ObservableCollection<ListItem> CrossingPipeLabelStyles
		{
			get
			{
				var CrossingPipeStyles = new ObservableCollection<ListItem>();
				// Because the loop variable has an explicit type, foreach casts each element to
				// ICrossingLabelStyle. An element of any other type throws InvalidCastException.
				foreach (ICrossingLabelStyle pipeLabelStyle in StylesCollections.CrossingLabelStylesCollection)
				{
					// The name is read through the IStyle interface, and the label style
					// collection's order is kept.
					CrossingPipeStyles.Add(new ListItem(((IStyle)pipeLabelStyle).Name,"",""));
				}
				return CrossingPipeStyles;
			}
		}	
	}
}
