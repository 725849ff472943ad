/*
 * Drives the grid's row model, data binding, editing and keyboard handling through a GridHost,
 * whose Grid, Pump, Text(row, column) and PressKey work the control and read it back. Each test
 * adds its columns first, then hand-built rows or a DataSource, and pumps messages before it reads
 * cells, so layout and binding have run. Stock and StockColumns give the bound tests the same
 * two-row table and three matching columns, so indexes mean the same thing in each test: row 0 is
 * Apples and row 1 is Pears; column 0 is Item, 1 is Quantity and 2 is Ordered.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Renvaren.Controls.SmartGrid;
using Xunit;

namespace Renvaren.Tests.Grid
{
    public class GridTests
    {
        /// <summary>
        /// Plain object for Row.BindTo; its property names match the Name and Qty data members, so
        /// the bound row fills both cells.
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
            public int Qty { get; set; }
        }

        /// <summary>
        /// Builds two rows: Apples, 12, ordered, and Pears, 7, not ordered. AcceptChanges marks
        /// both rows unchanged, so a later Delete on one of them leaves it in table.Rows in the
        /// Deleted state, and the grid has to drop that row by itself.
        /// </summary>
        static DataTable Stock()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Item", typeof(string));
            table.Columns.Add("Quantity", typeof(int));
            table.Columns.Add("Ordered", typeof(bool));
            table.Rows.Add("Apples", 12, true);
            table.Rows.Add("Pears", 7, false);
            table.AcceptChanges();
            return table;
        }

        static void StockColumns(SmartGrid grid)
        {
            // Ordered edits as a check box, so EditSelectedCell on it toggles the value and opens
            // no text box, as the editing tests expect.
            grid.Columns.Add(new Column { HeaderText = "Item", DataMember = "Item", CellEdit = CellEditType.TextBox, EditMode = EditMode.OnEnter });
            grid.Columns.Add(new Column { HeaderText = "Quantity", DataMember = "Quantity", CellEdit = CellEditType.TextBox, EditMode = EditMode.OnEnter });
            grid.Columns.Add(new Column { HeaderText = "Ordered", DataMember = "Ordered", CellEdit = CellEditType.CheckBox, EditMode = EditMode.OnEnter });
        }

        [Fact]
        public void HandBuiltRowsShowTheirValues()
        {
            using (GridHost host = new GridHost())
            {
                SmartGrid grid = host.Grid;
                grid.Columns.Add(new Column(80, "Name", "Name"));
                grid.Columns.Add(new Column(60, "Qty", "Qty"));
                // The Mapping names each positional value and gives it a type; the int type for
                // Qty is why the string "30" set below reads back as the int 30.
                Mapping map = new Mapping(new[] { "Name", "Qty" }, new[] { typeof(string), typeof(int) });
                grid.Rows.Add(new Row(new object[] { "Apples", 12 }, map));
                // BindTo takes the cell values from the object's properties, not from a positional
                // array.
                grid.Rows.Add(Row.BindTo(new Item { Name = "Pears", Qty = 7 }));
                Row manual = new Row(map);
                manual["Name"] = "Plums";
                manual["Qty"] = "30";
                grid.Rows.Add(manual);
                host.Pump();

                Assert.Equal(new[] { "Apples", "12", "Pears", "7", "Plums", "30" },
                    new[] { host.Text(0, 0), host.Text(0, 1), host.Text(1, 0), host.Text(1, 1), host.Text(2, 0), host.Text(2, 1) });
                Assert.Equal(30, manual["Qty"]);
                // Column 0 covers x 0 to 80 and column 1 covers 80 to 140, so x 100 is in column
                // 1; y is 2 pixels into the second data row under the header, so the hit is row 1,
                // column 1.
                Cell hit = grid.GetCellAtPoint(new Point(100, grid.ColumnHeaderHeight + grid.RowHeight + 2));
                Assert.Equal(1, hit.RowIndex);
                Assert.Equal(1, hit.ColumnIndex);
            }
        }

        [Fact]
        public void BoundDataTableIsFollowed()
        {
            using (GridHost host = new GridHost())
            {
                DataTable table = Stock();
                StockColumns(host.Grid);
                host.Grid.DataSource = table;
                host.Pump();
                Assert.Equal(2, host.Grid.Rows.Count);
                Assert.Equal("Pears", host.Text(1, 0));

                // The row is added to the table only, so the grid has to pick it up through the
                // binding.
                table.Rows.Add("Plums", 30, false);
                host.Pump();
                Assert.Equal(3, host.Grid.Rows.Count);
                Assert.Equal("Plums", host.Text(2, 0));

                // Apples becomes Deleted, so Pears moves to index 0 and Plums, quantity 30, to
                // index 1.
                table.Rows[0].Delete();
                host.Pump();
                Assert.Equal(2, host.Grid.Rows.Count);
                Assert.Equal("Pears", host.Text(0, 0));
                Assert.Equal("30", host.Text(1, 1));
            }
        }

        [Fact]
        public void TextEditAndCheckBoxToggleWriteIntoTheDataRow()
        {
            using (GridHost host = new GridHost())
            {
                DataTable table = Stock();
                StockColumns(host.Grid);
                host.Grid.DataSource = table;
                host.Pump();

                // Row 0, column 1 is Apples' quantity, 12. The editor starts with the cell's text,
                // and EndEdit turns "42" into the int the column holds.
                host.Grid.ActivateCell(0, 1);
                host.Grid.EditSelectedCell();
                Assert.Equal("12", host.Grid.EditingTextBox.Text);
                host.Grid.EditingTextBox.Text = "42";
                Assert.True(host.Grid.EndEdit());
                Assert.Equal(42, table.Rows[0]["Quantity"]);

                // Pears' Ordered starts false; the check box toggle writes true straight into the
                // data row, with no EndEdit.
                host.Grid.ActivateCell(1, 2);
                host.Pump();
                host.Grid.EditSelectedCell();
                Assert.Equal(true, table.Rows[1]["Ordered"]);
            }
        }

        [Fact]
        public void AfterAnEditEndedWithReturnTheGridTakesTheKeys()
        {
            using (GridHost host = new GridHost())
            {
                DataTable table = Stock();
                StockColumns(host.Grid);
                // KeyNavigation lets the grid act on keys such as Return itself.
                host.Grid.KeyNavigation = true;
                host.Grid.DataSource = table;
                host.Grid.ActivateCell(1, 1);
                host.Grid.EditSelectedCell();
                host.Pump();

                // The edit starts on Pears' quantity, 7, and the assert on 9 shows that the typed
                // digit replaces the 7. Return commits the edit. The later Return on the check box
                // toggles Ordered, which shows that the key reached the grid and not a leftover
                // editor.
                host.PressKey(Keys.D9);
                host.PressKey(Keys.Return);
                host.Grid.ActivateCell(1, 2);
                host.PressKey(Keys.Return);

                Assert.Equal(9, table.Rows[1]["Quantity"]);
                Assert.Equal(true, table.Rows[1]["Ordered"]);
            }
        }

        [Fact]
        public void AfterACustomControlEditEndedTheGridTakesTheKeys()
        {
            using (GridHost host = new GridHost())
            {
                DataTable table = Stock();
                StockColumns(host.Grid);
                ComboBox names = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                names.Items.AddRange(new object[] { "Apples", "Pears", "Plums" });
                host.Grid.Columns[0].CellEdit = CellEditType.Custom;
                host.Grid.Columns[0].CellEditCustomControl = names;
                // The handlers copy the cell value into the combo box before the edit and back out
                // after it; Down moves the combo box from Pears to Plums.
                host.Grid.BeforeCustomEdit += (s, e) => names.SelectedItem = e.Cell.Data;
                host.Grid.AfterCustomEdit += (s, e) => e.Cell.Data = names.SelectedItem;
                host.Grid.KeyNavigation = true;
                host.Grid.DataSource = table;
                host.Grid.ActivateCell(1, 0);
                host.Grid.EditSelectedCell();
                host.Pump();

                host.PressKey(Keys.Down);
                // Moving to another cell ends the custom edit, which writes Plums. The Return that
                // follows toggles the check box.
                host.Grid.ActivateCell(1, 2);
                host.PressKey(Keys.Return);

                Assert.Equal("Plums", table.Rows[1]["Item"]);
                Assert.Equal(true, table.Rows[1]["Ordered"]);
            }
        }

        [Fact]
        public void SelectionChangingCanCancelAMove()
        {
            using (GridHost host = new GridHost())
            {
                StockColumns(host.Grid);
                host.Grid.DataSource = Stock();
                host.Pump();
                int changed = 0;
                host.Grid.SelectionChanged += (s, e) => changed++;
                // Every move to row 1 is cancelled. The first activation counts one change; the
                // second is refused, so row 0 stays active and the count stays at 1.
                host.Grid.SelectionChanging += (s, e) => e.Cancel = e.NewActiveRowIndex == 1;

                host.Grid.ActivateCell(0, 0);
                host.Grid.ActivateCell(1, 0);

                Assert.Equal(0, host.Grid.ActiveRowIndex);
                Assert.Equal(1, changed);
            }
        }

        [Fact]
        public void ArrowKeysMoveTheSelectionPastHiddenAndDisabledRows()
        {
            using (GridHost host = new GridHost())
            {
                SmartGrid grid = host.Grid;
                grid.KeyNavigation = true;
                grid.Columns.Add(new Column(80, "A", ""));
                // A width of 0 hides this column. Below, row 1 is disabled and row 2 gets height
                // 0, so the arrow keys must skip all three.
                grid.Columns.Add(new Column(0, "Hidden", ""));
                grid.Columns.Add(new Column(80, "C", ""));
                for (int i = 0; i < 5; i++)
                    grid.Rows.Add(new Row(new object[] { "a" + i, "b" + i, "c" + i }));
                grid.Rows[1].Enabled = false;
                grid.Rows.SetHeight(2, 0);
                host.Pump();
                grid.ActivateCell(0, 0);

                // Down from row 0 passes disabled row 1 and zero-height row 2 and stops on row 3.
                // Right passes hidden column 1 and stops on column 2. Up and Left skip the same
                // row and column on the way back to 0, 0.
                host.Grid.Key(Keys.Down);
                Assert.Equal(3, grid.ActiveRowIndex);
                host.Grid.Key(Keys.Right);
                Assert.Equal(2, grid.ActiveColumnIndex);
                host.Grid.Key(Keys.Up);
                host.Grid.Key(Keys.Left);
                Assert.Equal(new[] { 0, 0 }, new[] { grid.ActiveRowIndex, grid.ActiveColumnIndex });
            }
        }
    }
}
