/*
 * Keeps a drawn crossing-label table in step with its saved state. The constructor reads key/value
 * pairs, and ToXRecord writes the same keys back, with handles as hex text. CrossingLabels turns
 * the saved handles into live labels. Cells turns those labels and the style's columns into a grid
 * of strings. CreateTable draws a new table from that grid and stores its handle, while
 * UpdateTable and ConvertTableToStyle reopen that table through the handle and rewrite it. The
 * style is looked up by name on every use, so if no style of that name exists, every table
 * operation stops early.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CysaVia;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using PipeNetworkTools.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using AutoCAD = PipeNetworkToolsCore.Classes.AutoCAD;

namespace PipeNetworkToolsCore.Objects.Labels
{
    /// <summary>
    /// A table listing crossing labels: a title row, a header row and one row per label, each
    /// cell the column's text worked out for that label.
    /// </summary>
    public class PipeCrossingTable : CollectibleBase, IPipeCrossingTable
    {
        public long TableHandle { get; set; }

        /// <summary>
        /// Only the style's name is kept; the style object itself comes from the TableStyle getter.
        /// </summary>
        private string styleName = "Standard";
        /// <summary>
        /// Kept in the order stored; the table's row order is set later in Cells.
        /// </summary>
        private List<long> labelHandles = new List<long>();

        /// <summary>
        /// Keys not listed below are ignored, and a missing key leaves its default. Table and
        /// Labels are parsed in base 16 to match ToXRecord's "X" format, so "1A2F" becomes 6703. A
        /// null or malformed ID or handle throws.
        /// </summary>
        public PipeCrossingTable(List<KeyValuePair<string, object>> data)
        {
            foreach (var entry in data)
            {
                string value = entry.Value?.ToString() ?? "";
                switch (entry.Key)
                {
                    case "ID": ID = long.Parse(value); break;
                    case "Name": Name = value; break;
                    case "Table": TableHandle = Convert.ToInt64(value, 16); break;
                    case "Style": styleName = value; break;
                    // "1A;2B;" gives [26, 43]; RemoveEmptyEntries drops the empty piece after the
                    // last ';'.
                    case "Labels": labelHandles = value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(h => Convert.ToInt64(h, 16)).ToList(); break;
                }
            }
            // Reset last so that a table just loaded from saved data counts as unchanged.
            IsModified = false;
        }

        /// <summary>
        /// One ASCII string per key, written as "Key=value" with the same keys the constructor
        /// reads; the label handles are joined by ';'.
        /// </summary>
        public override object ToXRecord()
        {
            return new Xrecord
            {
                Data = new ResultBuffer(
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "ID=" + ID),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Name=" + Name),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Table=" + TableHandle.ToString("X")),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Style=" + styleName),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Labels=" + string.Join(";", labelHandles.Select(h => h.ToString("X")))))
            };
        }

        public ITableStyle TableStyle
        {
            // Searched by name each time; gives null when no crossing table style has that name.
            get { return StylesCollections.CrossingTableStylesCollection.OfType<ITableStyle>().FirstOrDefault(s => s.Name == styleName); }
            // Assigning null keeps the current name but still marks the object modified.
            set { styleName = value?.Name ?? styleName; OnModified(); }
        }

        /// <summary>
        /// The listed labels that still exist on a crossing of the drawing.
        /// </summary>
        public IList<IPipeCrossingLabel> CrossingLabels
        {
            get
            {
                // Collects the labels of every crossing in the drawing.
                var labels = CysaVia.CysaVia.CrossingsCollection.OfType<IPipeCrossing>().SelectMany(c => c.CrossingLabels).ToList();
                // Saved handles with no matching label ID are left out here, but labelHandles
                // keeps them, so ToXRecord still writes them.
                return labelHandles.Select(h => labels.FirstOrDefault(l => l.ID == h)).Where(l => l != null).ToList();
            }
            set
            {
                // Replaces the saved handles outright with the IDs of the given labels, in their
                // given order.
                labelHandles = value.Select(l => l.ID).ToList();
                OnModified();
            }
        }

        /// <summary>
        /// Gives null when the handle resolves to a null or erased id, or to an object that is not
        /// a Table. GetObject opens through the current top transaction, so callers need one open.
        /// </summary>
        private Table Table(OpenMode mode)
        {
            ObjectId id = AutoCAD.GetObjectId(TableHandle);
            return id.IsNull || id.IsErased ? null : id.GetObject(mode) as Table;
        }

        private Point3d insertionPoint = Point3d.Origin;

        /// <summary>
        /// Where the drawn table stands; the point set is where CreateTable draws a new one.
        /// </summary>
        public IPoint InsertionPoint
        {
            get
            {
                // Uses the drawn table's position if the table exists; otherwise it uses the point
                // set last.
                Point3d at = Table(OpenMode.ForRead)?.Position ?? insertionPoint;
                return new PointLocation(at.X, at.Y, at.Z, false);
            }
            // Only stores the point; an already drawn table is not moved.
            set { insertionPoint = new Point3d(value.X, value.Y, value.Z); }
        }

        /// <summary>
        /// Rows are the label count plus 2, and there is at least one column, so a style with no
        /// columns still yields a grid holding the title. With 3 columns and 4 labels the grid is 6
        /// by 3: row 0 has only the title in its first cell, row 1 holds the headers, and rows 2 to
        /// 5 hold the labels.
        /// </summary>
        private string[,] Cells(ITableStyle style)
        {
            var columns = style.Columns.OrderBy(c => c.ColumnOrder).ToList();
            // Label rows follow CrossingNumber, not the order in which the labels were stored.
            var labels = CrossingLabels.OrderBy(l => l.CrossingNumber).ToList();
            var cells = new string[labels.Count + 2, Math.Max(columns.Count, 1)];
            cells[0, 0] = style.TableHeader;
            for (int c = 0; c < columns.Count; c++)
            {
                cells[1, c] = columns[c].HeaderText;
                for (int r = 0; r < labels.Count; r++)
                {
                    // Every "???" in the label's processed text is replaced by the column's
                    // InvalidText.
                    cells[r + 2, c] = labels[r].ProcessLabelContentString(columns[c].ColumnText).Replace("???", columns[c].InvalidText);
                }
            }
            return cells;
        }

        /// <summary>
        /// Does nothing without a drawn table and a style; otherwise it applies the style's table
        /// style and layer, then rewrites all the cells.
        /// </summary>
        public void ConvertTableToStyle()
        {
            var table = Table(OpenMode.ForWrite);
            var style = TableStyle;
            if (table == null || style == null) return;
            table.TableStyle = GenACADFunctions.GetTableStyleID(style.AcadTableStyleName);
            table.Layer = style.AcadTableLayerName;
            UpdateTable();
        }

        public bool CreateTable()
        {
            var style = TableStyle;
            if (style == null) return false;
            // The insertion point comes from InsertionPoint, which prefers an existing table's
            // position, and its Z is forced to 0.
            ObjectId id = GenACADFunctions.CreateTable(new Point3d(InsertionPoint.X, InsertionPoint.Y, 0), new List<string[,]> { Cells(style) }, GenACADFunctions.GetTableStyleID(style.AcadTableStyleName), style.AcadTableLayerName);
            TableHandle = id.Handle.Value;
            OnModified();
            return !id.IsNull;
        }

        /// <summary>
        /// Rewrites every cell of the drawn table; false when the table or its style is gone.
        /// </summary>
        public bool UpdateTable()
        {
            var table = Table(OpenMode.ForWrite);
            var style = TableStyle;
            if (table == null || style == null) return false;
            var cells = Cells(style);
            // The table is resized first so that added or removed labels fit; grid cells left null
            // are written as empty text.
            table.SetSize(cells.GetLength(0), cells.GetLength(1));
            for (int r = 0; r < cells.GetLength(0); r++)
                for (int c = 0; c < cells.GetLength(1); c++)
                    table.Cells[r, c].TextString = cells[r, c] ?? "";
            return true;
        }
    }
}
