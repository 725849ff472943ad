/*
 * Checks the grid's geometry and painting: dragging header borders, moving columns, weighted fill
 * auto-size, loading a layout from XML, shaded headers with cell images, scroll bars, and the tip
 * for cut-off text. Press, Drag and Release take client coordinates, and y = ColumnHeaderHeight /
 * 2 aims them at the middle of the header. AddColumns makes every column 60 wide, so x = 60 is the
 * border between the first two columns and each 60-pixel band is one column. The pixel tests pump
 * first, then take a bitmap of the host with Picture and sample fixed points in it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Renvaren.Controls.SmartGrid;
using Xunit;

namespace Renvaren.Tests.Grid
{
    public class LayoutTests
    {
        /// <summary>
        /// Adds one row of nulls, one value per column, so the grid has a data row to lay out.
        /// </summary>
        static void AddColumns(SmartGrid grid, params string[] names)
        {
            foreach (string name in names)
                grid.Columns.Add(new Column { Width = 60, HeaderText = name });
            grid.Rows.Add(new Row(new object[names.Length]));
        }

        [Fact]
        public void DraggingAHeaderBorderResizesTheColumn()
        {
            using (GridHost host = new GridHost())
            {
                AddColumns(host.Grid, "A", "B");
                host.Pump();
                int y = host.Grid.ColumnHeaderHeight / 2;
                int resized = 0;
                host.Grid.ColumnResize += (s, e) => resized++;

                // Pressing on the border at 60 and releasing at 100 widens A to 100, and B keeps
                // its 60.
                host.Grid.Press(60, y);
                host.Grid.Drag(100, y);
                host.Grid.Release(100, y);

                Assert.Equal(100, host.Grid.Columns[0].Width);
                Assert.Equal(60, host.Grid.Columns[1].Width);
            }
        }

        [Fact]
        public void DraggingAHeaderMovesTheColumn()
        {
            using (GridHost host = new GridHost())
            {
                // Columns can only be moved by dragging when AllowColumnDrag is set.
                host.Grid.AllowColumnDrag = true;
                AddColumns(host.Grid, "A", "B", "C");
                host.Pump();
                int y = host.Grid.ColumnHeaderHeight / 2;
                int dragged = 0;
                host.Grid.ColumnDrag += (s, e) => dragged++;

                // The press at 110 grabs B, which spans 60 to 120. The small move to 85 starts the
                // drag, and the release at 20 drops B on A's slot. That gives B A C, and
                // ColumnDrag fires once for the drop.
                host.Grid.Press(110, y);
                host.Grid.Drag(85, y);
                host.Grid.Release(20, y);

                Assert.Equal("BAC", host.Grid.Columns[0].HeaderText + host.Grid.Columns[1].HeaderText + host.Grid.Columns[2].HeaderText);
                Assert.Equal(1, dragged);
            }
        }

        [Fact]
        public void AutoResizeFillsByWeightAndFitsAllCells()
        {
            using (GridHost host = new GridHost(400, 200))
            {
                SmartGrid grid = host.Grid;
                // AllCells sizes column 0 to its widest cell. The other two columns share what is
                // left of the client width in the ratio 100 to 300.
                grid.Columns.Add(new Column { HeaderText = "Text", AutoSizeColumnMode = AutoSizeColumnMode.AllCells });
                grid.Columns.Add(new Column { HeaderText = "One", FillWeight = 100 });
                grid.Columns.Add(new Column { HeaderText = "Three", FillWeight = 300 });
                grid.Rows.Add(new Row(new object[] { "short", "", "" }));
                grid.Rows.Add(new Row(new object[] { "a much longer text than the others", "", "" }));
                grid.AutoSizeColumnsMode = AutoSizeColumnsMode.Fill;
                host.Pump();

                int textWidth;
                using (Graphics g = grid.CreateGraphics())
                    textWidth = (int)g.MeasureString("a much longer text than the others", grid.Font).Width + 8;
                Assert.Equal(textWidth, grid.Columns[0].Width);
                int rest = grid.ClientRectangle.Width - textWidth;
                // Weight 100 of 400 gives column 1 rest / 4, and the last column takes the
                // remainder, so no pixel is lost to rounding: with rest 203 the widths are 50 and
                // 153.
                Assert.Equal(new[] { rest / 4, rest - rest / 4 }, new[] { grid.Columns[1].Width, grid.Columns[2].Width });
            }
        }

        [Fact]
        public void LoadXmlAppliesStylesColumnsAndImageLists()
        {
            using (GridHost host = new GridHost())
            {
                SmartGrid grid = host.Grid;
                // The layout file is resolved from the test output folder; the asserts below are
                // what it must produce.
                grid.LoadXml(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SmartGrid", "Data", "layout.xml"));

                Assert.False(grid.GridLines);
                Assert.Equal(Color.Navy, grid.HeaderBackColor);
                Style warm = grid.Styles["Warm"];
                Assert.Equal(Color.FromArgb(255, 200, 0), warm.BackColor);
                Assert.Equal(ImagePosition.Left, warm.ImagePosition);
                Assert.True(warm.Font.Bold);
                Assert.Equal(2, grid.Columns.Count);
                Column fruit = grid.Columns[0], icon = grid.Columns[1];
                Assert.Equal(new object[] { "Fruit", "name", 90, "Warm" }, new object[] { fruit.HeaderText, fruit.DataMember, fruit.Width, fruit.Style });
                Assert.Equal(CellEditType.CheckBox, icon.CellEdit);
                Assert.Equal(Alignment.MiddleCenter, icon.Alignment);
                Assert.Equal(3, icon.ImageList.Images.Count);
                // The colours are compared with ToArgb because Color equality also compares how a
                // colour was named, and a pixel read back never equals a named colour such as
                // Color.Red.
                Assert.Equal(new[] { Color.Red.ToArgb(), Color.Lime.ToArgb(), Color.Blue.ToArgb() },
                    new[] { ((Bitmap)icon.ImageList.Images[0]).GetPixel(0, 0).ToArgb(), ((Bitmap)icon.ImageList.Images[1]).GetPixel(0, 0).ToArgb(), ((Bitmap)icon.ImageList.Images[2]).GetPixel(0, 0).ToArgb() });
                Assert.Equal(new Size(6, 6), icon.ImageList.ImageSize);
            }
        }

        [Fact]
        public void VistaHeadersAndCellImagesArePainted()
        {
            using (GridHost host = new GridHost())
            {
                SmartGrid grid = host.Grid;
                // The header is painted shaded in HeaderBackColor, and this is checked by sampling
                // below.
                grid.HeaderVistaStyle = true;
                grid.SelectionVistaStyle = true;
                grid.HeaderBackColor = Color.Blue;
                ImageList images = new ImageList();
                images.ImageSize = new Size(8, 8);
                Bitmap red = new Bitmap(8, 8);
                using (Graphics g = Graphics.FromImage(red))
                    g.Clear(Color.Red);
                images.Images.Add(red);
                Style picture = new Style();
                picture.Name = "Picture";
                picture.ImagePosition = ImagePosition.Left;
                grid.Styles.Add(picture);
                grid.Columns.Add(new Column { Width = 80, HeaderText = "Name", Style = "Picture", ImageList = images, ImageMember = "Icon" });
                // A null type array leaves the mapping untyped. Icon holds image index 0, the red
                // bitmap, and the column reads it through ImageMember.
                Mapping map = new Mapping(new[] { "Name", "Icon" }, null);
                grid.Rows.Add(new Row(new object[] { "Apples", 0 }, map));
                grid.Rows.Add(new Row(new object[] { "Pears", 0 }, map));
                // Row 1 is the active row, so row 0, which is sampled below, is not the selected
                // one.
                grid.ActivateCell(1, 0);
                host.Pump();

                using (Bitmap shot = host.Picture())
                {
                    int h = grid.ColumnHeaderHeight;
                    // The header must be pale at its top (red high as well as blue) and strong
                    // blue near its bottom, so it is shaded and not painted flat.
                    Color top = shot.GetPixel(40, 2), bottom = shot.GetPixel(40, h - 3);
                    Assert.True(top.R > 150 && top.B > 200, "header top " + top);
                    Assert.True(bottom.B > 200 && bottom.R < 120, "header bottom " + bottom);
                    // This point, 4 pixels right and 4 below the header, falls inside the 8 by 8
                    // image drawn at the left of row 0's cell.
                    Color icon = shot.GetPixel(4, h + 4);
                    Assert.Equal(Color.Red.ToArgb(), icon.ToArgb());
                }
            }
        }

        [Fact]
        public void ScrollBarsShowAndScrollTheRows()
        {
            using (GridHost host = new GridHost(200, 120))
            {
                SmartGrid grid = host.Grid;
                // Two columns of 150 make 300 pixels in a host 200 wide, which needs a horizontal
                // bar; 40 rows overflow the 120-pixel height.
                grid.Columns.Add(new Column(150, "A", ""));
                grid.Columns.Add(new Column(150, "B", ""));
                for (int i = 0; i < 40; i++)
                    grid.Rows.Add(new Row(new object[] { "a" + i, "b" + i }));
                host.Pump();
                host.Pump();
                Assert.True(grid.ScrollVVisible);
                Assert.True(grid.ScrollHVisible);
                int scrolled = 0;
                grid.Scroll += (s, e) => scrolled += e.Type == ScrollType.Vertical ? 1 : 0;
                int top = grid.ColumnHeaderHeight + 2;

                // Row 10 must be at the top, and exactly one vertical Scroll event must have
                // fired.
                grid.ScrollVPos = 10;
                host.Pump();
                Assert.Equal(10, grid.GetCellAtPoint(new Point(5, top)).RowIndex);
                Assert.Equal(1, scrolled);

                // Showing row 39 scrolls to the bottom, where the fifth visible row (top + 4 rows)
                // is 39. Column B spans 150 to 300, past the 200-pixel width, so showing it also
                // scrolls horizontally.
                grid.EnsureVisible(39, 1);
                host.Pump();
                Assert.Equal(39, grid.GetCellAtPoint(new Point(100, top + 4 * grid.RowHeight)).RowIndex);
                Assert.True(grid.ScrollHPos > 0);

                // The last value set, -5, must be clamped to 0, which puts row 0 back at the top.
                grid.ScrollVPos = 1000;
                grid.ScrollVPos = -5;
                host.Pump();
                Assert.Equal(0, grid.GetCellAtPoint(new Point(5, top)).RowIndex);
            }
        }

        [Fact]
        public void TappingTheMarkOfCutTextShowsItWrappedInATip()
        {
            using (GridHost host = new GridHost(200, 120))
            {
                TestGrid grid = host.Grid;
                grid.ShowToolTips = true;
                grid.Columns.Add(new Column(60, "A", ""));
                string text = "a text far too long for its cell, shown in a tip on several lines";
                grid.Rows.Add(new Row(new object[] { text }));
                host.Pump();

                // bottom is the last pixel row of the first data row. The press at x 56, 3 pixels
                // above it, lands in the lower right corner of the 60-wide cell, where the mark
                // for cut text is tapped.
                int bottom = grid.ColumnHeaderHeight + grid.RowHeight - 1;
                grid.Press(56, bottom - 3);
                Control tip = null;
                // The tip is found as a visible child control whose text is the whole, uncut text.
                foreach (Control c in grid.Controls)
                    if (c.Visible && c.Text == text)
                        tip = c;
                Assert.NotNull(tip);
                // A tip more than two font lines tall shows the text was wrapped, not shown on a
                // single line.
                Assert.True(tip.Height > 2 * grid.Font.Height, "height " + tip.Height);
                grid.Release(56, bottom - 3);
                Assert.False(tip.Visible);
            }
        }
    }
}
