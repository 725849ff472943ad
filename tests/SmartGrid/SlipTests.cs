/*
 * Each test sets up one corner case of the grid or of Column and checks the single outcome that
 * case must keep. Letters builds the common fixture: a 400 by 300 host, text box columns 60 pixels
 * wide, and cells holding the column name plus the row index ("B3" is row 3, column B), so asserts
 * can name cells by their content. Tests that drag use the same geometry as the layout tests: one
 * column per 60 pixels, pressed in the middle of the header. Data comes from hand-built rows, from
 * DataTables, and once from an in-memory SQLite query through DbConnector.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Renvaren.Controls.SmartGrid;
using Xunit;

namespace Renvaren.Tests.Grid
{
    // Selection, column moves and inserts, row loading, header values, auto-size, check boxes, header row
    // height, replaced styles and disposal.
    public class SlipTests
    {
        /// <summary>
        /// The host is returned undisposed; each caller owns it and disposes it with using.
        /// </summary>
        static GridHost Letters(int rows, params string[] columns)
        {
            GridHost host = new GridHost(400, 300);
            foreach (string name in columns)
                host.Grid.Columns.Add(new Column(60, name, "") { CellEdit = CellEditType.TextBox, EditMode = EditMode.OnEnter });
            for (int i = 0; i < rows; i++)
            {
                object[] values = new object[columns.Length];
                for (int j = 0; j < columns.Length; j++)
                    values[j] = columns[j] + i;
                host.Grid.Rows.Add(new Row(values));
            }
            host.Pump();
            return host;
        }

        [Fact]
        public void RowAndColumnChangesKeepTheSelectionOnItsCell()
        {
            using (GridHost host = Letters(8, "A", "B", "C", "D"))
            {
                SmartGrid grid = host.Grid;
                grid.ActivateCell(5, 2);
                // A row height change, a new RowHeight, a replaced row and a replaced column
                // (through the IList indexer) leave the row and column counts as they were. The
                // active cell must therefore stay at 5, 2.
                grid.Rows.SetHeight(2, 30);
                grid.RowHeight = 18;
                grid.Rows[3] = new Row(new object[] { "x", "x", "x", "x" });
                ((IList)grid.Columns)[1] = new Column(60, "B2", "");
                Assert.Equal(new[] { 5, 2 }, new[] { grid.ActiveRowIndex, grid.ActiveColumnIndex });

                // An insert at the active row moves the selection down with its row.
                grid.Rows.Insert(5, new Row(new object[] { "new", "new", "new", "new" }));
                // After the insert, the row that held A5 is at index 6, and the active index must
                // follow it there.
                Assert.Equal("A5", grid.Rows[grid.ActiveRowIndex][0]);
            }
        }

        [Fact]
        public void AColumnInsertedDuringAnEditLeavesTheEditInItsColumn()
        {
            using (GridHost host = new GridHost())
            {
                DataTable table = new DataTable();
                table.Columns.Add("A", typeof(string));
                table.Columns.Add("B", typeof(string));
                table.Rows.Add("a", "b");
                SmartGrid grid = host.Grid;
                grid.Columns.Add(new Column(60, "A", "A") { CellEdit = CellEditType.TextBox });
                grid.Columns.Add(new Column(60, "B", "B") { CellEdit = CellEditType.TextBox });
                grid.DataSource = table;
                host.Pump();
                grid.ActivateCell(0, 1);
                grid.EditSelectedCell();
                grid.EditingTextBox.Text = "edited";
                // The insert at 0 shifts the edited column from index 1 to index 2. EndEdit must
                // still write into B and leave A as "a".
                grid.Columns.Insert(0, new Column(60, "New", ""));
                grid.EndEdit();
                Assert.Equal(new object[] { "a", "edited" }, table.Rows[0].ItemArray);
            }
        }

        /// <summary>
        /// from is the column dragged, toSlot is the column whose area receives the drop, active is
        /// the active column before the drag and expected is the active column after it.
        /// </summary>
        [Theory]
        [InlineData(1, 0, 3, 3)]   // drag B to the front: D keeps its index
        [InlineData(1, 0, 0, 1)]   // A moves right by one
        [InlineData(0, 2, 3, 3)]   // drag A behind B: D keeps its index
        [InlineData(0, 2, 1, 0)]   // B moves left by one
        public void AColumnDragMovesOnlyTheColumnsBetween(int from, int toSlot, int active, int expected)
        {
            using (GridHost host = Letters(2, "A", "B", "C", "D"))
            {
                TestGrid grid = host.Grid;
                grid.AllowColumnDrag = true;
                grid.ActivateCell(0, active);
                int y = grid.ColumnHeaderHeight / 2;
                // The press is at the centre of column from and the short move inside it starts
                // the drag. The release is 20 pixels into slot toSlot, which drops the column
                // before that slot. Example for from 0 and toSlot 2: press at 30, move to 12,
                // release at 140 inside C, which gives B A C D.
                grid.Press(from * 60 + 30, y);
                grid.Drag(from * 60 + 12, y);
                grid.Release(toSlot * 60 + 20, y);
                Assert.Equal(expected, grid.ActiveColumnIndex);
            }
        }

        [Fact]
        public void LoadAdditionalRowsLoadsAndReportsTheRowsAdded()
        {
            using (GridHost host = new GridHost(300, 160))
            {
                DataTable table = new DataTable();
                table.Columns.Add("n", typeof(int));
                for (int i = 0; i < 60; i++)
                    table.Rows.Add(i);
                host.Grid.Columns.Add(new Column(60, "n", "n"));
                // DelayLoad makes rows load on demand, and before records whatever the first
                // layout loaded.
                host.Grid.DelayLoad = true;
                host.Grid.DataSource = table;
                host.Pump();
                int before = host.Grid.Rows.Count;
#pragma warning disable 618
                Assert.Equal(5, host.Grid.LoadAdditionalRows(5));
#pragma warning restore 618
                Assert.Equal(before + 5, host.Grid.Rows.Count);
            }
        }

        [Fact]
        public void LoadAdditionalRowsFromTheConnectorReportsTheRowsAdded()
        {
            using (Mono.Data.Sqlite.SqliteConnection connection = new Mono.Data.Sqlite.SqliteConnection("Data Source=:memory:"))
            using (GridHost host = new GridHost(300, 160))
            {
                IDbCommand query = connection.CreateCommand();
                // The recursive query yields 0 to 59, which is 60 rows, without any table.
                query.CommandText = "WITH RECURSIVE n(i) AS (SELECT 0 UNION ALL SELECT i + 1 FROM n WHERE i < 59) SELECT i FROM n";
                host.Grid.DelayLoad = true;
                host.Grid.DbConnector.Command = query;
                host.Grid.LoadData(true);
                int before = host.Grid.Rows.Count;
#pragma warning disable 618
                // Asking for 100 rows when only 60 - before remain returns just the remainder, and
                // loading stops at 60.
                Assert.Equal(60 - before, host.Grid.LoadAdditionalRows(100));
#pragma warning restore 618
                Assert.Equal(60, host.Grid.Rows.Count);
            }
        }

        [Fact]
        public void SettingAHeaderRowValueSetsTheHeaderText()
        {
            using (GridHost host = new GridHost())
            {
                Column bound = new Column(60, "Bound", "Name"), positional = new Column(60, "Positional", "");
                host.Grid.Columns.Add(bound);
                host.Grid.Columns.Add(positional);
                Row header = host.Grid.Rows.HeaderRow;
                // A value written through the header row for a column becomes that column's
                // HeaderText, whether or not the column has a data member.
                header[bound] = "First";
                header[positional] = "Second";
                Assert.Equal(new[] { "First", "Second" }, new[] { bound.HeaderText, positional.HeaderText });
            }
        }

        [Fact]
        public void DisplayedCellsAutoSizeMeasuresTheLastDisplayedRow()
        {
            using (GridHost host = Letters(3, "A"))
            {
                SmartGrid grid = host.Grid;
                string longText = "the longest text of all, in the last row";
                grid.Rows[2][0] = longText;
                // All 3 rows are displayed in the 300-pixel host. The width must come from row 2,
                // the last displayed row, plus 8 pixels.
                grid.AutoResizeColumn(0, AutoSizeColumnMode.DisplayedCellsExceptHeader);
                using (Graphics g = grid.CreateGraphics())
                    Assert.Equal((int)g.MeasureString(longText, grid.Font).Width + 8, grid.Columns[0].Width);
            }
        }

        [Fact]
        public void ACheckBoxToggleWaitingForARedrawIsNotLost()
        {
            using (GridHost host = new GridHost())
            {
                DataTable table = new DataTable();
                table.Columns.Add("Ordered", typeof(bool));
                table.Rows.Add(false);
                host.Grid.Columns.Add(new Column(60, "Ordered", "Ordered") { CellEdit = CellEditType.CheckBox, EditMode = EditMode.OnEnter });
                host.Grid.DataSource = table;
                host.Pump();
                host.Grid.ActivateCell(0, 0);
                // UpdateLayout runs without a pump before the toggle, so the toggle comes while
                // the grid still waits for its redraw; it must still reach the data row.
                host.Grid.UpdateLayout();
                host.Grid.EditSelectedCell();
                Assert.Equal(true, table.Rows[0]["Ordered"]);
            }
        }

        [Fact]
        public void MoreDockedColumnsThanColumnsPaintAndAutoSize()
        {
            using (GridHost host = Letters(3, "A", "B", "C"))
            {
                SmartGrid grid = host.Grid;
                // Three columns of 200 overflow the 400-pixel host. DockedColumns 5 asks for more
                // docked columns than exist, and painting and AllCells sizing must cope with that.
                foreach (Column c in grid.Columns)
                    c.Width = 200;
                grid.DockedColumns = 5;
                host.Pump();
                grid.AutoResizeColumns(AutoSizeColumnsMode.AllCells);
                host.Pump();
                Assert.Equal("B1", host.Text(1, 1));
            }
        }

        [Fact]
        public void WithNoActiveRowTheHeaderIsNotSelected()
        {
            using (GridHost host = Letters(2, "A", "B"))
            {
                host.Grid.FullRowSelect = true;
                // Row -1 is the header row. With full row select on, activating it must select
                // none of its cells.
                host.Grid.ActivateCell(-1, 1);
                host.Pump();
                Assert.False(host.Grid.Cells[-1, 0].Selected);
                Assert.False(host.Grid.Cells[-1, 1].Selected);
            }
        }

        [Fact]
        public void ColumnConstructorsAndCloneKeepWidthsWeightsAndSettings()
        {
            Column made = new Column(80, "Made", "m");
            // Boxed values compare by type as well as value, so 100f and 250f are written as
            // floats to match FillWeight.
            Assert.Equal(new object[] { SmartGrid.DefaultColumnMinimumWidth, 100f }, new object[] { made.MinimumWidth, made.FillWeight });

            Column source = new Column { Width = 90, HeaderText = "Source", CellEdit = CellEditType.CheckBox, EditMode = EditMode.Auto,
                Name = "src", Alignment = Alignment.MiddleRight, GridLine = false, MinimumWidth = 30, FillWeight = 250 };
            // Clone and the copy constructor must both carry over the same set of settings.
            foreach (Column copy in new[] { source.Clone(), new Column(source) })
                Assert.Equal(new object[] { 90, "Source", CellEditType.CheckBox, EditMode.Auto, "src", Alignment.MiddleRight, false, 30, 250f },
                    new object[] { copy.Width, copy.HeaderText, copy.CellEdit, copy.EditMode, copy.Name, copy.Alignment, copy.GridLine, copy.MinimumWidth, copy.FillWeight });
        }

        [Fact]
        public void WithTheHeaderRowHiddenACutOffLastRowCanBeScrolledTo()
        {
            // 19 rows of 16 pixels overflow the 300 pixels of the grid without its header.
            using (GridHost host = Letters(300 / 16 + 1, "A"))
            {
                // Precondition for the row arithmetic above: 19 rows of 16 pixels are 304, more
                // than 300.
                Assert.Equal(16, host.Grid.RowHeight);
                // Height 0 for row -1 hides the header row.
                host.Grid.Rows.SetHeight(-1, 0);
                host.Pump();
                Assert.True(host.Grid.ScrollVVisible);
            }
        }

        [Fact]
        public void AStyleSetByIndexRedrawsTheGridWhenItChanges()
        {
            using (GridHost host = Letters(1, "A"))
            {
                host.Grid.Styles.Add(new Style { Name = "Plain" });
                host.Grid.Columns[0].Style = "Plain";
                Style replacement = new Style { Name = "Plain" };
                // The style is replaced by index with a new one of the same name. The grid must
                // redraw on changes to the replacement, not keep watching the old style.
                host.Grid.Styles[0] = replacement;
                host.Pump();
                replacement.BackColor = Color.Blue;
                // Invalidate and DoEvents paint the new colour before the picture is taken; the
                // point at (50, header + 2) is inside column A's first row.
                host.Grid.Invalidate();
                Application.DoEvents();
                using (Bitmap shot = host.Picture())
                    Assert.Equal(Color.Blue.ToArgb(), shot.GetPixel(50, host.Grid.ColumnHeaderHeight + 2).ToArgb());
            }
        }

        [Fact]
        public void DisposingAGridWithoutDoubleBufferingKeepsTheSharedBuffer()
        {
            using (GridHost host = new GridHost())
            {
                // CustomizeCells makes every cell build raise CustomizeCell, so the handler below
                // counts rebuilds.
                host.Grid.Columns.Add(new Column(60, "A", "") { CustomizeCells = true });
                host.Grid.Rows.Add(new Row(new object[] { "a" }));
                SmartGrid other = new SmartGrid();
                other.DoubleBuffered = false;
                // Cells are built anew (and customised) only when the back buffer has to be redrawn.
                int built = 0;
                host.Grid.CustomizeCell += (s, e) => built++;
                // Invalidate, Update and DoEvents force a full paint before the delegate returns.
                Action repaint = () => { host.Grid.Invalidate(); host.Grid.Update(); Application.DoEvents(); };
                host.Pump();
                // The two repaints before the reset let the first build and any follow-up finish,
                // so built counts only what happens after the Dispose.
                repaint();
                repaint();
                built = 0;

                other.Dispose();
                repaint();
                // Disposing the other grid must not throw away this grid's buffer. If it did, the
                // repaint would build the cell again and built would be above 0.
                Assert.Equal(0, built);
            }
        }
    }
}
