/*
 * Holds the placement settings for structure report forms and works out where each form and each
 * structure block goes in the drawing. NumberOfStructuresPerReport keeps StructureLocations at
 * that many entries. ReportDirection sets the row or column label and the two sign factors that
 * GetNextBasePt uses to step from one form to the next. GetStructureBlockLocation offsets a block
 * from a form's insert point by the location at the requested position in Order. GetNextBasePt
 * keeps state between calls in CurrentRow, CurrentColumn, RowMaxHeight and ColumnMaxWidth, so
 * forms must be placed in sequence through one instance.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using PipeNetworkStructureReport.Utilities;
using PipeNetworkStructureReport.Extensions;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;
using Pipe_Network_Structure_Report_Settings;

namespace PipeNetworkStructureReport.StructureReport.UI.ViewModels {
   public class VmPlacements : BaseViewModel<SettingsSRPlacements> {
      private int _numberOfStructuresPerReport;
      private bool _createLayouts;
      private double _paddingTop;
      private double _paddingBottom;
      private double _paddingLeft;
      private double _paddingRight;
      private VmLayoutTab _layoutTab;
      private string _reportDirection;
      private string _directionString;
      private int _numberPerDirection;
      private double _xOffset;
      private double _yOffset;

      /// <summary>
      /// The label shown beside NumberPerDirection: rows for directions that run top down or bottom
      /// up first, columns for those that run sideways first.
      /// </summary>
      internal const string DirectionStringRow = "Number of rows: ";
      internal const string DirectionStringColumn = "Number of columns: ";
      /// <summary>
      /// These texts are both the items offered in ReportDirections and the values the switches in
      /// ReportDirection and GetNextBasePt match on. Changing any of them changes which branch is
      /// taken, and a saved ReportDirection with the old text falls back to the first entry on
      /// load.
      /// </summary>
      internal const string RD_TopDownLeftRight = "Top Down, Left to Right";
      internal const string RD_TopDownRightLeft = "Top Down, Right to Left";
      internal const string RD_BottomUpLeftRight = "Bottom Up, Left to Right";
      internal const string RD_BottomUpRightLeft = "Bottom Up, Right to Left";
      internal const string RD_LeftRightTopDown = "Left to Right, Top Down";
      internal const string RD_LeftRightBottomUp = "Left to Right, Bottom Up";
      internal const string RD_RightLeftTopDown = "Right to Left, Top Down";
      internal const string RD_RightLeftBottomUp = "Right to Left, Bottom Up";

      public int NumberOfStructuresPerReport {
         get => _numberOfStructuresPerReport;
         set {
            SetProperty(ref _numberOfStructuresPerReport, value);
            // Sorting first puts the collection in Order, so the trimming loop below removes the
            // entries with the highest Order.
            SortStructureLocations();
            // Only slots past the current end are filled. For example, a count of 2 raised to 4
            // adds entries for i = 2 and 3, and the one for i = 3 gets 300 for both of its last
            // two arguments.
            for(int i = 0;i < NumberOfStructuresPerReport;i++) {
               if(i >= StructureLocations.Count) {
                  StructureLocations.Add(new VmStructureLocation(this, StructureLocations.Count, 100 * i, 100 * i));
               }
            }
            // Trims from the end down to the new count; a value of zero or less empties the list.
            for(int i = StructureLocations.Count-1;i >= NumberOfStructuresPerReport;i--) {
               StructureLocations.RemoveAt(i);
            }
         }
      }
      // Made when the window first reads it, so that the view model also loads where WPF cannot (the console host under Mono).
      private ICollectionView _structureLocationsView;
      public ICollectionView StructureLocationsView {get => _structureLocationsView ??= GetStructureLocationsView(); set => _structureLocationsView = value;}
      public ObservableCollection<VmStructureLocation> StructureLocations {get; set;}
      public bool CreateLayouts {
         get => _createLayouts;
         set => SetProperty(ref _createLayouts, value);
      }
      public double PaddingTop {
         get => _paddingTop;
         set => SetProperty(ref _paddingTop, value);
      }
      public double PaddingBottom {
         get => _paddingBottom;
         set => SetProperty(ref _paddingBottom, value);
      }
      public double PaddingLeft {
         get => _paddingLeft;
         set => SetProperty(ref _paddingLeft, value);
      }
      public double PaddingRight {
         get => _paddingRight;
         set => SetProperty(ref _paddingRight, value);
      }
      public ObservableCollection<VmLayoutTab> LayoutTabs {get; set;}
      public VmLayoutTab LayoutTab {
         get => _layoutTab;
         set => SetProperty(ref _layoutTab, value);
      }
      public ObservableCollection<string> ReportDirections {get; set;}
      public string ReportDirection {
         get => _reportDirection;
         set {
            SetProperty(ref _reportDirection, value);
            // A value matching no case, such as null, leaves DirectionString as it was.
            switch(value) {
            case RD_TopDownLeftRight:
            case RD_TopDownRightLeft:
            case RD_BottomUpLeftRight:
            case RD_BottomUpRightLeft:
               DirectionString = DirectionStringRow;
               break;
            case RD_LeftRightTopDown:
            case RD_LeftRightBottomUp:
            case RD_RightLeftTopDown:
            case RD_RightLeftBottomUp:
               DirectionString = DirectionStringColumn;
               break;
            }
            // The row factor is the sign of each X step and the column factor the sign of each Y
            // step in GetNextBasePt, so top down gives −1 (lower Y) and right to left gives −1
            // (lower X). Any unknown value takes the default branch with the Right to Left, Bottom
            // Up factors.
            switch(value) {
            case RD_TopDownLeftRight:
               DirectionFactorColumn = -1;
               DirectionFactorRow = 1;
               break;
            case RD_TopDownRightLeft:
               DirectionFactorColumn = -1;
               DirectionFactorRow = -1;
               break;
            case RD_BottomUpLeftRight:
               DirectionFactorColumn = 1;
               DirectionFactorRow = 1;
               break;
            case RD_BottomUpRightLeft:
               DirectionFactorColumn = 1;
               DirectionFactorRow = -1;
               break;
            case RD_LeftRightTopDown:
               DirectionFactorColumn = -1;
               DirectionFactorRow = 1;
               break;
            case RD_LeftRightBottomUp:
               DirectionFactorColumn = 1;
               DirectionFactorRow = 1;
               break;
            case RD_RightLeftTopDown:
               DirectionFactorColumn = -1;
               DirectionFactorRow = -1;
               break;
            case RD_RightLeftBottomUp:
            default:
               DirectionFactorColumn = 1;
               DirectionFactorRow = -1;
               break;
            }
         }
      }
      public string DirectionString {
         get => _directionString;
         set => SetProperty(ref _directionString, value);
      }
      public int NumberPerDirection {
         get => _numberPerDirection;
         set => SetProperty(ref _numberPerDirection, value);
      }
      public double ReportXOffset {
         get => _xOffset;
         set => SetProperty(ref _xOffset, value);
      }
      public double ReportYOffset {
         get => _yOffset;
         set => SetProperty(ref _yOffset, value);
      }
      /// <summary>
      /// Plain properties without change notification; only the ReportDirection setter assigns the
      /// factors.
      /// </summary>
      public int DirectionFactorRow {get; set;}
      public int DirectionFactorColumn {get; set;}
      /// <summary>
      /// Cursor state for GetNextBasePt. RowMaxHeight and ColumnMaxWidth start at zero and hold the
      /// tallest and widest form seen in the current line.
      /// </summary>
      public int CurrentRow {get; set;}
      public int CurrentColumn {get; set;}
      public double RowMaxHeight {get; set;}
      public double ColumnMaxWidth {get; set;}

      /// <summary>
      /// StructureLocations starts empty; its entries come only from NumberOfStructuresPerReport or
      /// ApplySettings. The database is used only to list its layouts.
      /// </summary>
      public VmPlacements(BaseViewModel parent, Database db) : base(parent) {
         _directionString = string.Empty;
         CreateLayouts = true;
         StructureLocations = new ObservableCollection<VmStructureLocation>();
         NumberPerDirection = 3;
         ReportDirections = new ObservableCollection<string>() {
            RD_TopDownLeftRight,
            RD_TopDownRightLeft,
            RD_BottomUpLeftRight,
            RD_BottomUpRightLeft,
            RD_LeftRightTopDown,
            RD_LeftRightBottomUp,
            RD_RightLeftTopDown,
            RD_RightLeftBottomUp
         };
         // Assigned through the property, so the setter gives the first direction its label and
         // factors.
         ReportDirection = ReportDirections[0];
         // LayoutTab stays null here; ApplySettings is what picks one.
         LayoutTabs = new ObservableCollection<VmLayoutTab>(db.GetLayouts(this));
         CurrentRow = 0;
         CurrentColumn = 0;
      }

      /// <summary>
      /// Sorting the default view shows the bound list in Order without moving items in the
      /// collection itself.
      /// </summary>
      private ICollectionView GetStructureLocationsView() {
         var view = CollectionViewSource.GetDefaultView(StructureLocations);
         view.SortDescriptions.Add(new SortDescription(nameof(VmStructureLocation.Order), ListSortDirection.Ascending));
         return view;
      }

      /// <summary>
      /// Rebuilds the collection in Order from the same item instances, so each index matches its
      /// rank by Order before the count is adjusted.
      /// </summary>
      private void SortStructureLocations() {
         var list = StructureLocations.OrderBy(x => x.Order).ToList();
         StructureLocations.Clear();
         foreach(var l in list) {
            StructureLocations.Add(l);
         }
      }

      /// <summary>
      /// Row-first directions move each form along X by currentWidth plus ReportXOffset, then wrap
      /// back to basePt.X and step Y. With NumberPerDirection 3, the first form sits at basePt,
      /// calls 1 and 2 step X, raising CurrentRow to 2, and call 3 finds 2 &gt;= 2 and wraps.
      /// Column-first directions do the same with the axes swapped.
      /// </summary>
      public Point3d GetNextBasePt(Point3d basePt, Point3d lastPt, double currentHeight, double currentWidth) {
         // Running maxima over the current line decide how far a wrap moves.
         RowMaxHeight = Math.Max(RowMaxHeight, currentHeight);
         ColumnMaxWidth = Math.Max(ColumnMaxWidth, currentWidth);
         switch(ReportDirection) {
         case RD_TopDownLeftRight:
         case RD_TopDownRightLeft:
         case RD_BottomUpLeftRight:
         case RD_BottomUpRightLeft:
            if(CurrentRow >= NumberPerDirection-1) {
               CurrentRow = 0;
               CurrentColumn++;
               // The wrap clears the maxima to double.MinValue, so Math.Max on the next call takes
               // that form's size as the new maximum.
               var newPt = new Point3d(basePt.X, lastPt.Y + DirectionFactorColumn * ReportYOffset + DirectionFactorColumn * RowMaxHeight, basePt.Z);
               RowMaxHeight = double.MinValue;
               ColumnMaxWidth = double.MinValue;
               return newPt;
            } else {
               CurrentRow++;
               return new Point3d(lastPt.X + DirectionFactorRow * currentWidth + DirectionFactorRow * ReportXOffset, lastPt.Y, basePt.Z);
            }
         // Column-first directions step Y by currentHeight plus ReportYOffset and wrap on X by the
         // widest form in the finished column.
         case RD_LeftRightTopDown:
         case RD_LeftRightBottomUp:
         case RD_RightLeftTopDown:
         case RD_RightLeftBottomUp:
            if(CurrentColumn >= NumberPerDirection-1) {
               CurrentColumn = 0;
               CurrentRow++;
               var newPt = new Point3d(lastPt.X + DirectionFactorRow * ReportXOffset + DirectionFactorRow * ColumnMaxWidth, basePt.Y, basePt.Z);
               RowMaxHeight = double.MinValue;
               ColumnMaxWidth = double.MinValue;
               return newPt;
            } else {
               CurrentColumn++;
               return new Point3d(lastPt.X, lastPt.Y + DirectionFactorColumn * currentHeight + DirectionFactorColumn * ReportYOffset, basePt.Z);
            }
         // An unknown direction returns basePt and leaves the counters as they are.
         default:
            return basePt;
         }
      }

      /// <summary>
      /// structureNum is a zero-based position in Order, so 1 picks the location with the
      /// second-lowest Order.
      /// </summary>
      public Point3d GetStructureBlockLocation(Point3d formInsertPt, int structureNum) {
         var sl = StructureLocations.OrderBy(x => x.Order).Skip(structureNum).FirstOrDefault();
         if(sl == null) {
            // Logs the miss and falls back to the form's own insert point, so the block is still
            // placed.
            ReportWriter.WriteMessage("Unable to find structure location information: " + structureNum);
            return formInsertPt;
         }
         return new Point3d(formInsertPt.X + sl.XOffset, formInsertPt.Y + sl.YOffset, formInsertPt.Z);
      }

      /// <summary>
      /// StructureLocations are saved in collection order. The placement cursor and the maxima are
      /// not saved.
      /// </summary>
      public override SettingsSRPlacements ToSetting() {
         return new SettingsSRPlacements() {
            NumberOfStructuresPerReport = NumberOfStructuresPerReport,
            CreateLayouts = CreateLayouts,
            PaddingTop = PaddingTop,
            PaddingBottom = PaddingBottom,
            PaddingLeft = PaddingLeft,
            PaddingRight = PaddingRight,
            LayoutTab = LayoutTab?.ToSetting(),
            ReportDirection = ReportDirection,
            DirectionString = DirectionString,
            NumberPerDirection = NumberPerDirection,
            ReportXOffset = ReportXOffset,
            ReportYOffset = ReportYOffset,
            StructureLocations = StructureLocations.Select(x => x.ToSetting()).ToArray()
         };
      }

      public override void ApplySettings(SettingsSRPlacements setting) {
         if(setting is null) {
            return;
         }
         // Setting the count first sizes the collection. The saved array is then truncated or
         // padded with nulls to that length, and this changes the passed setting object.
         NumberOfStructuresPerReport = setting.NumberOfStructuresPerReport;
         if(setting.StructureLocations.Length != NumberOfStructuresPerReport) {
            var structureLocations = setting.StructureLocations;
            Array.Resize(ref structureLocations, NumberOfStructuresPerReport);
            setting.StructureLocations = structureLocations;
         }
         int i = 0;
         // Entries are matched by position: the i-th array entry goes to the i-th location, and a
         // new location is added only where the collection is shorter than the array.
         foreach(var sl in setting.StructureLocations.OrderBy(sl => sl?.Order)) {
            if(i < StructureLocations.Count) {
               StructureLocations[i].ApplySettings(setting.StructureLocations[i]);
            } else {
               StructureLocations.Add(new VmStructureLocation(this, setting.StructureLocations[i]));
            }
            i++;
         }
         PaddingTop = setting.PaddingTop;
         PaddingBottom = setting.PaddingBottom;
         PaddingLeft = setting.PaddingLeft;
         PaddingRight = setting.PaddingRight;
         // Goes through the setter, so the label and factors follow the loaded direction. Text not
         // in the list falls back to the first direction.
         ReportDirection = ReportDirections.FirstOrDefault(x => x == setting.ReportDirection) ?? ReportDirections.FirstOrDefault() ?? string.Empty;
         // Matches the saved layout by name, ignoring case, else takes the first layout, or null
         // if the drawing has none.
         LayoutTab = LayoutTabs.FirstOrDefault(l => l.Name.Equals(setting.LayoutTab?.Name, StringComparison.OrdinalIgnoreCase)) ?? LayoutTabs.FirstOrDefault();
         ReportXOffset = setting.ReportXOffset;
         ReportYOffset = setting.ReportYOffset;
      }
   }
}
