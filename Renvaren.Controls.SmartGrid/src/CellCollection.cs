/*
 * Builds and paints a grid of Cell objects covering only the part of the parent SmartGrid that is
 * currently on screen, and maps mouse positions and grid indices onto that grid. Create reads the
 * client size, lets GetVisibleColumns choose the scrollable column range, lets
 * CreateListOfVisibleRows collect the displayed rows, then fills m_Cells with one cell per
 * displayed row and column. Draw paints the background outside the grid, then the cells, then the
 * grid lines. A resize goes BeginResize, then DrawDragDrop while dragging, then FinishResize,
 * which share m_resizex and m_resizey. Lookups by grid index pass through RowToDisplay and
 * ColumnToDisplay, which only find rows and columns that Create placed in m_Cells.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using System.Collections.Generic;

namespace Renvaren.Controls.SmartGrid
{
	// ==========================================================================================
	// CellCollection
	// ==========================================================================================
	public class CellCollection
	{
		/// <summary>
		/// Indices into Parent.Columns of the first and last scrollable column on screen, an
		/// inclusive range set by GetVisibleColumns.
		/// </summary>
		private int iFirstVisibleColumn;
		private int iLastVisibleColumn;

		/// <summary>
		/// Indexed [displayed row, displayed column]. Row 0 is the header row when
		/// ColumnHeadersVisible, and column 0 is the row header when RowHeadersVisible. Create sets
		/// it to null when there are no columns.
		/// </summary>
		internal Cell[,] m_Cells;
		/// <summary>
		/// Client width and height, captured at the start of Create.
		/// </summary>
		private int m_width;
		/// <summary>
		/// Right edge, in client pixels, of the last column drawn.
		/// </summary>
		internal int GridWidth;
		private int m_height;
		internal int GridHeight;
		private SmartGrid Parent;
		/// <summary>
		/// True when all collected rows fit within the client height.
		/// </summary>
		internal bool DocumentFitsVertically;
		/// <summary>
		/// Rows in display order, parallel to the first dimension of m_Cells.
		/// </summary>
		private List<Row> m_Rows = new List<Row>();

		/// <summary>
		/// One instance is reused for every OnCustomizeCell call, so a handler must not keep it.
		/// </summary>
		private CustomizeCellEventArgs CustomizeArgs = new CustomizeCellEventArgs();
		/// <summary>
		/// Displayed column or row being resized, or -1. BeginResize sets one of them and clears
		/// the other.
		/// </summary>
		private int m_resizex = -1;
		private int m_resizey = -1;

		internal CellCollection(SmartGrid parent)
		{
			this.Parent = parent;
		}

		internal void SetParent(SmartGrid parent)
		{
			this.Parent = parent;
		}

		/// <summary>
		/// Paints only the client area the grid does not cover, or the whole client area when there
		/// are no cells. For example, with m_width 500 and GridWidth 300 (left to right), the strip
		/// runs from x 301 with width 199. The +1/-1 leaves the grid's last pixel column for its
		/// edge line.
		/// </summary>
		private void DrawBackground(Graphics gr)
		{
			SolidBrush backGround = (SolidBrush)SmartGrid.GetBrush(Parent.BackgroundColor);
			if(m_Cells == null)
			{
				Rectangle bounds = new Rectangle(0, 0, m_width, m_height);
				gr.FillRectangle(backGround, bounds);
			}
			else
			{
				bool RightToLeft = Parent != null ? Parent.RightToLeft : false;
				if(GridWidth < m_width)
				{
					Rectangle bounds = new Rectangle(RightToLeft ? 0 : GridWidth + 1, 0, m_width - GridWidth - 1, GridHeight);
					gr.FillRectangle(backGround, bounds);
				}
				if(GridHeight < m_height)
				{
					Rectangle bounds = new Rectangle(0, GridHeight, m_width, m_height - GridHeight);
					gr.FillRectangle(backGround, bounds);
				}
			}
		}
		/// <summary>
		/// With iIndex &gt;= 0 it draws from row iIndex down (vertical) or from column iIndex
		/// rightward. With a negative iIndex it draws only the first -iIndex rows or columns. A
		/// vertical draw then skips header and docked rows. For example, iIndex -3 with one header
		/// row and no docked rows draws rows 1 and 2. Columns are drawn right to left.
		/// </summary>
		private void DrawCells(Graphics gr, int iIndex, bool bVertical)
		{
			if(m_Cells != null)
			{
				if(iIndex >= 0)
				{
					int nRowCount = m_Cells.GetLength(0);
					int nColumnCount = m_Cells.GetLength(1);
					for(int i = bVertical ? iIndex : 0; i < nRowCount; ++i)
						for(int j = nColumnCount - 1; j >= (bVertical ? 0 : iIndex); --j)
							m_Cells[i, j].Draw(gr);
					return;
				}
				else
				{
					// Counts the header row together with the docked rows.
					int Docked_Rows = Parent.DockedRows + (Parent.ColumnHeadersVisible ? 1 : 0);
					int nRowCount = m_Cells.GetLength(0);
					int nColumnCount = m_Cells.GetLength(1);
					if(bVertical)
						nRowCount = ((-iIndex > nRowCount)? nRowCount: -iIndex);
					else
						nColumnCount = -iIndex > nColumnCount ? nColumnCount : -iIndex;
					for(int i = bVertical ? Docked_Rows : 0; i < nRowCount; ++i)
						for(int j = nColumnCount - 1; j >= 0; --j)
							m_Cells[i, j].Draw(gr);
				}
			}
		}
		/// <summary>
		/// Draws vertical lines per column and horizontal lines per row. The header, row-header and
		/// docked boundaries are drawn in black, and other lines in GridLineColor.
		/// </summary>
		private void DrawGrid(Graphics gr)
		{
			if(m_Cells == null)
				return;

			bool RightToLeft = Parent != null ? Parent.RightToLeft : false;
			int nColumnCount = m_Cells.GetLength(1);
			int nRowCount = m_Rows.Count;
			int Docked_Columns = Parent.DockedColumns;
			int Docked_Rows = Parent.DockedRows;
			int Column_Count = Parent.Columns.Count;
			if(Docked_Columns > Column_Count)
				Docked_Columns = Column_Count;
			int iDistXMaxAfterLastDockedColumn = Parent.Columns.m_ColumnDistances[Docked_Columns];
			if(nColumnCount == 0 || nRowCount == 0)
				return;
			// These hold m_Cells indices or -1. With the header visible and DockedRows 2,
			// nDockRowEnd is 2, so rows 1 and 2 are docked.
			int nColumnHeader = Parent.ColumnHeadersVisible ? 0 : -1; //row number of header row
			int nRowHeader = Parent.RowHeadersVisible ? 0 : -1; //column number of row header
			int nDockRowEnd = Docked_Rows > 0 ? nColumnHeader + Docked_Rows : -1; //number of non scrollable rows
			int nDockColumnEnd = Docked_Columns > 0 ? nRowHeader + Docked_Columns : -1; //number of non scrollable columns
			int xStart = m_Cells[0, 0].X + (RightToLeft ? m_Cells[0, 0].Width - 1 : 0);
			int yStart = m_Cells[0, 0].Y;

			int headerHeight = Parent.ColumnHeadersVisible ? m_Cells[0, 0].Height - 1 : 0;
			int rowHeaderWidth = Parent.RowHeadersVisible ? m_Cells[0, 0].Width - 1 : 0;
			
			for(int j = 0; j < nColumnCount; ++j)
			{
				int x = m_Cells[0, j].X + (RightToLeft ? 0 : m_Cells[0, j].Width - 1);
				if(j != nRowHeader && j != nDockColumnEnd && m_Cells[0, j].Column.GridLine)			//not for row header and last docked column
				{
					if(headerHeight > 0)
						if(j < Docked_Columns || (RightToLeft ? m_width - x : x) > iDistXMaxAfterLastDockedColumn) 
							gr.DrawLine(SmartGrid.GetPen(Color.Black), x, yStart, x, yStart + headerHeight); // line in header
					// A scrollable column whose right edge lies within the docked area is hidden
					// behind the docked columns, so no line is drawn for it.
					if((j >= Parent.DockedColumns && ((RightToLeft ? m_width - x : x) <= iDistXMaxAfterLastDockedColumn)))
						continue;																	   // skip next line
					gr.DrawLine(SmartGrid.GetPen(Parent.GridLineColor), x, yStart + headerHeight, x, GridHeight - 1); // under header
				}
			}
			if(Parent.GridLines)
				for(int i = 0; i < nRowCount; ++i)
				{
					int y = m_Cells[i, 0].Y + m_Cells[i, 0].Height - 1;
					// Header and docked-row boundaries span the whole grid width in black.
					if(i == nColumnHeader || i == nDockRowEnd)
						gr.DrawLine(SmartGrid.GetPen(Color.Black), xStart, y, RightToLeft ? xStart - (GridWidth - 1) : GridWidth - 1, y);
					else
					{
						// In a normal row, the row-header segment is black and the rest uses
						// GridLineColor.
						if(rowHeaderWidth > 0)
							gr.DrawLine(SmartGrid.GetPen(Color.Black), xStart, y, RightToLeft ? xStart - rowHeaderWidth : xStart + rowHeaderWidth, y);
						gr.DrawLine(SmartGrid.GetPen(Parent.GridLineColor), RightToLeft ? xStart - rowHeaderWidth : xStart + rowHeaderWidth, 
							y, RightToLeft ? xStart - (GridWidth - 1) : GridWidth - 1, y);
					}
				}
			else
			{
				if(nColumnHeader >= 0)
				{
					int y = m_Cells[nColumnHeader, 0].Y + m_Cells[nColumnHeader, 0].Height - 1;
					gr.DrawLine(SmartGrid.GetPen(Color.Black), xStart, y, RightToLeft ? xStart - (GridWidth - 1) : GridWidth - 1, y);
				}
				if(nDockRowEnd >= 0)
				{
					int y = m_Cells[nDockRowEnd, 0].Y + m_Cells[nDockRowEnd, 0].Height - 1;
					gr.DrawLine(SmartGrid.GetPen(Color.Black), xStart, y, RightToLeft ? xStart - (GridWidth - 1) : GridWidth - 1, y);
				}
			}
			if(nRowHeader >= 0)
			{
				int x = m_Cells[0, nRowHeader].X + (RightToLeft ? 0 : m_Cells[0, nRowHeader].Width - 1);
				gr.DrawLine(SmartGrid.GetPen(Color.Black), x, yStart, x, GridHeight - 1);
			}
			if(nDockColumnEnd >= 0)
			{
				int x = m_Cells[0, nDockColumnEnd].X + (RightToLeft ? 0 : m_Cells[0, nDockColumnEnd].Width - 1);
				gr.DrawLine(SmartGrid.GetPen(Color.Black), x, yStart, x, GridHeight - 1);
			}
		}
		/// <summary>
		/// Order matters, because each step paints over the previous one and the grid lines must
		/// end up on top of the cells.
		/// </summary>
		internal void Draw(Graphics gr, int iIndex, bool bVertical)
		{
			DrawBackground(gr);
			DrawCells(gr, iIndex, bVertical);
			DrawGrid(gr);
		}
		/// <summary>
		/// Adds the header row first, then any docked rows from index 0. After the docked rows it
		/// jumps to nTopMostRowIndex. Zero-height rows are skipped and are not counted as docked.
		/// The loop stops once offsety passes height, so the last row may be only partly visible.
		/// It returns the accumulated height, including the starting offsety.
		/// </summary>
		private int CreateListOfVisibleRows(List<Row> list, RowCollection rows, int docked, int nTopMostRowIndex, int offsety, int height)
		{	// Fills the list of rows to be displayed on the grid.
			int nRowCount = rows.Count;
			int rows_displayed = 0;
			if(Parent.ColumnHeadersVisible)
			{
				list.Add(Parent.Rows.HeaderRow);
				offsety += Parent.Rows.HeaderRow.Height;
			}
			// With no docked rows, a negative top index is treated as 0.
			for(int i = docked == 0 ? (nTopMostRowIndex <= 0 ? 0 : nTopMostRowIndex) : 0; i < nRowCount; i++)
			{
				int rheight = rows[i].Height;
				if(rheight > 0)
				{
					list.Add(rows[i]);
					offsety += rheight;
					++rows_displayed;
				}
				if(offsety > height)
					break;
				if(docked > 0 && rows_displayed == docked && nTopMostRowIndex > -1)
				{
					// Set to one less because the loop's i++ follows. With DockedRows 2 and top
					// index 10, the rows are 0, 1, 10, 11 and so on. With a top index of -1, no
					// jump happens.
					i = nTopMostRowIndex - 1;
					docked = 0;
				}
			}
			return offsety;
		}

		/// <summary>
		/// Finds the display row by comparing Row references in column 0, and returns -1 when the
		/// row is not on screen.
		/// </summary>
		private int RowToDisplay(int ix)
		{
			Row row = Parent.Rows[ix];

			if(m_Cells == null)
				return -1;

			for(int i = 0; i < m_Rows.Count; i++)
			{
				if(m_Cells[i, 0].Row == row)
					return i;
			}

			return -1;
		}
		/// <summary>
		/// Same search as RowToDisplay, but compares Column references in row 0.
		/// </summary>
		private int ColumnToDisplay(int ix)
		{
			Column column = Parent.Columns[ix];

			if(m_Cells != null && m_Cells.GetLength(0) > 0)
			{
				for(int i = 0; i < m_Cells.GetLength(1); i++)
				{
					if(m_Cells[0, i].Column == column)
						return i;
				}
			}

			return -1;
		}

		internal int GetLength(int nDimension)
		{
			if(m_Cells != null)
				return m_Cells.GetLength(nDimension);

			return 0;
		}
		/// <summary>
		/// iDistXMaxAfterLastDockedColumn becomes the docked columns' width without the row header,
		/// so a column counts as scrolled off once its start plus that width is at or below
		/// ScrollHPos. Take no docked columns, a hidden row header, distances 0/100/200/300/400 and
		/// ScrollHPos 150. The first visible column steps to 2, then back to 1. With width 200 the
		/// limit is 350, so the last visible column is 3.
		/// </summary>
		private void GetVisibleColumns()
		{
			int Column_Count = Parent.Columns.Count;
			int[] Column_Distances = Parent.Columns.m_ColumnDistances;
			int Docked_Columns = Parent.DockedColumns;
			if(Docked_Columns > Column_Count)
				Docked_Columns = Column_Count;
			int iDistXMaxAfterLastDockedColumn = Column_Distances[Docked_Columns];
			if(Parent.RowHeadersVisible)
				iDistXMaxAfterLastDockedColumn -= Column_Distances[0];		//width of RowHeader
			int nGridWidth = Parent.Width;
			iFirstVisibleColumn = Docked_Columns;
			if(Column_Distances[iFirstVisibleColumn] + iDistXMaxAfterLastDockedColumn <= Parent.ScrollHPos)
			{
				while(Column_Distances[iFirstVisibleColumn] + iDistXMaxAfterLastDockedColumn <= Parent.ScrollHPos &&
					iFirstVisibleColumn < Column_Count)
					++iFirstVisibleColumn;
				--iFirstVisibleColumn;
			}
			iLastVisibleColumn = iFirstVisibleColumn;
			while(Column_Distances[iLastVisibleColumn] < Parent.ScrollHPos + nGridWidth && iLastVisibleColumn < Column_Count)
				++iLastVisibleColumn;
			--iLastVisibleColumn;
		}

		/// <summary>
		/// Must run before drawing or lookups, since every other member works on the m_Cells and
		/// m_Rows it builds.
		/// </summary>
		internal bool Create() // returns true if the rows fill the whole grid height
		{	
			bool RightToLeft = Parent != null ? Parent.RightToLeft : false;
			m_width = Parent.ClientRectangle.Width;
			m_height = Parent.ClientRectangle.Height;
			int Column_Count = Parent.Columns.Count;
			if(Column_Count == 0)
			{
				m_Cells = null;
				return false;
			}
			int[] Column_Distances = Parent.Columns.m_ColumnDistances;
			int offsety = 0;
			bool bLastRowAdded = true;
			int Docked_Columns = Parent.DockedColumns;
			if(Docked_Columns > Column_Count)
				Docked_Columns = Column_Count;
			
			GetVisibleColumns();
			// Example: if the last column starts at 300, is 100 wide and ScrollHPos is 150,
			// GridWidth is 249.
			GridWidth = Column_Distances[iLastVisibleColumn] + Parent.Columns[iLastVisibleColumn].Width - Parent.ScrollHPos - 1;
			if(GridWidth < Column_Distances[Docked_Columns])
				GridWidth = Column_Distances[Docked_Columns];	//let it be at least as wide as docked

			m_Rows.Clear();
			int iTotalHeight = CreateListOfVisibleRows(m_Rows, Parent.Rows, Parent.DockedRows, Parent.TopmostRowIndexInternal, offsety, m_height);
			GridHeight = Math.Min(iTotalHeight, m_height);
			DocumentFitsVertically = iTotalHeight <= m_height;
			// Reports whether the rows reach the full client height.
			bLastRowAdded = GridHeight >= m_height;

			// Width is the row header (if shown), plus the docked columns, plus the visible
			// scrollable range.
			m_Cells = new Cell[m_Rows.Count, iLastVisibleColumn - iFirstVisibleColumn + 1 + Docked_Columns + (Parent.RowHeadersVisible ? 1 : 0)];

			int y = offsety =  0;
			for(int i = 0; i < m_Rows.Count; ++i)
			{
				Row r_i = m_Rows[i];
				// An ixRow below 0 keeps the row unselected and prevents checkbox cells.
				int ixRow = Parent.Rows.IndexOf(r_i);
				// Reused as the running x within the row and reset for every row.
				offsety = 0;
				bool bRowSelected = false;
				bRowSelected = ixRow >= 0 && Parent.ActiveRowIndex == ixRow;
				// Shifts scrollable cells by the scroll position. If the first visible column
				// starts at 100 and ScrollHPos is 150, the shift is -50, so that column begins
				// partly off screen.
				int x_offset = Column_Distances[iFirstVisibleColumn] - Parent.ScrollHPos;
				
				int j = 0;
				int ix = 0;

				if(Parent.RowHeadersVisible)
				{
					// The row header cell uses column index -1, and ix then steps to 0 for the
					// first docked column.
					ix = -1;
					bool bSelected = false; // header row not selectable
					if(bRowSelected)
						bSelected = Parent.FullRowSelect || Parent.ActiveColumnIndex == ix;
					m_Cells[i, j] = new RowHeaderCell(Parent, ixRow, 
						ix, (RightToLeft ? m_width - offsety - Parent.RowHeaderWidth : offsety), y, bSelected);
					++j;
					++ix;
					offsety += Parent.RowHeaderWidth;
				}

				// Docked columns do not scroll
			
				while(ix < Docked_Columns)
				{
					bool bSelected = false;
					if(bRowSelected)
						bSelected = Parent.FullRowSelect || Parent.ActiveColumnIndex == ix;
					
					if(Parent.Columns[ix].CustomizeCells)
					{
						CustomizeArgs.Cell = Parent.Columns[ix].CellEdit == CellEditType.CheckBox && ixRow >= 0 ?
							new CheckBoxCell(Parent, ixRow, ix, (RightToLeft ? m_width - offsety - Parent.Columns[ix].Width : offsety), y, bSelected) :
							new CustomCell(Parent, ixRow, ix, (RightToLeft ? m_width - offsety - Parent.Columns[ix].Width : offsety), y, bSelected);
						// The handler may replace CustomizeArgs.Cell, and whatever it holds
						// afterwards is stored.
						Parent.OnCustomizeCell(CustomizeArgs);
						m_Cells[i, j] = CustomizeArgs.Cell; 
					}
					else
						m_Cells[i, j] = ixRow >= 0 && Parent.Columns[ix].CellEdit == CellEditType.CheckBox ? 
							new CheckBoxCell(Parent, ixRow, ix, (RightToLeft ? m_width - offsety - Parent.Columns[ix].Width : offsety), y, bSelected) :
							new Cell(Parent, ixRow, ix, (RightToLeft ? m_width - offsety - Parent.Columns[ix].Width : offsety), y, bSelected); 
					offsety += Parent.Columns[ix].Width;

					++ix;
					++j;	
				}
				// Scrollable x positions restart from x_offset, which already includes the docked
				// width through m_ColumnDistances.
				offsety = 0;
				// Scrollable columns
				for(ix = iFirstVisibleColumn; ix <= iLastVisibleColumn; ++ix)
				{
					bool bSelected = false;
					if(bRowSelected)
						bSelected = Parent.FullRowSelect || Parent.ActiveColumnIndex == ix;
					
					if(Parent.Columns[ix].CustomizeCells)
					{
						CustomizeArgs.Cell = Parent.Columns[ix].CellEdit == CellEditType.CheckBox && ixRow >= 0 ?
							new CheckBoxCell(Parent, ixRow, ix, (RightToLeft ? m_width - offsety - Parent.Columns[ix].Width - x_offset : offsety + x_offset), y, bSelected) :
							new CustomCell(Parent, ixRow, ix, (RightToLeft ? m_width - offsety - Parent.Columns[ix].Width - x_offset : offsety + x_offset), y, bSelected);
						Parent.OnCustomizeCell(CustomizeArgs);
						m_Cells[i, j] = CustomizeArgs.Cell; 
					}
					else
						m_Cells[i, j] = ixRow >= 0 && Parent.Columns[ix].CellEdit == CellEditType.CheckBox ?
							new CheckBoxCell(Parent, ixRow, ix, (RightToLeft ? m_width - offsety - Parent.Columns[ix].Width - x_offset : offsety + x_offset), y, bSelected) :
							new Cell(Parent, ixRow, ix, (RightToLeft ? m_width - offsety - Parent.Columns[ix].Width - x_offset : offsety + x_offset), y, bSelected); 
					offsety += Parent.Columns[ix].Width;
					
					++j;	
				}
				// The header row, when present, is m_Rows[0], so y starts the data rows below it.
				y += r_i.Height;
			}

			return bLastRowAdded;
		}
		/// <summary>
		/// Draws the guide line where the resized edge would land. Width is the old width minus dx
		/// (plus dx in right-to-left), with a minimum of 2. For example, width 80 and dx -20 gives
		/// a line at X+100, clamped inside the client area.
		/// </summary>
		internal void DrawDragDrop(Graphics gr, int dx, int dy)
		{			
			if(m_resizex > -1)
			{
				bool RightToLeft = Parent != null && Parent.RightToLeft;
				int x = m_Cells[0, m_resizex].X;
				int width = m_Cells[0, m_resizex].Width + (RightToLeft ? dx : -dx);
				if(width < 2)
					width = 2;
				if(RightToLeft)
				{
					x += m_Cells[0, m_resizex].Width - width;
					if(x <= 0)
						x = 0;
				}
				else
				{
					x += width;
					if(x >= m_width)
						x = m_width - 1;
				}
				gr.DrawLine(SmartGrid.GetPen(Color.Black), x, 0, x, m_height);
			}
			else if(m_resizey > -1)
			{
				int y = m_Cells[m_resizey, 0].Y;
				int height = m_Cells[m_resizey, 0].Height - dy;
				if(height < 2)
					height = 2;
				y += height;
				if(y >= m_height)
					y = m_height - 1;
				gr.DrawLine(SmartGrid.GetPen(Color.Black), 0, y, m_width, y);
			}
		}
		/// <summary>
		/// Marks the drop position at the left edge of the displayed column with that ColumnIndex.
		/// If that column is not shown, the mark goes at the right edge of the last displayed
		/// column.
		/// </summary>
		internal void DrawDragDropColumn(Graphics gr, int columnIndex)
		{
			if(m_Cells == null || m_Cells.Length < 1)
				return;
			int nColumnCount = m_Cells.GetLength(1);
			Pen p = SmartGrid.GetPen(Color.Black);
			p.Width = 2;
			int ixColumn = 0;
			for(; ixColumn < nColumnCount; ixColumn++)
			{
				if(m_Cells[0, ixColumn].ColumnIndex == columnIndex)
				{
					gr.DrawLine(SmartGrid.GetPen(Color.Black), m_Cells[0, ixColumn].X, 0, m_Cells[0, ixColumn].X, m_height);
					break;
				}
			}
			if(ixColumn == nColumnCount)
				gr.DrawLine(SmartGrid.GetPen(Color.Black), m_Cells[0, ixColumn - 1].X + m_Cells[0, ixColumn - 1].Width, 0, m_Cells[0, ixColumn - 1].X + m_Cells[0, ixColumn - 1].Width, m_height);
			p.Width = 1;
		}

		//It does not edit cells, it only decides
		//if column width or row height change is allowed.
		internal bool BeginResize(int xs, int ys)
		{
			if(m_Cells == null || m_Cells.Length < 1)
				return false;

			bool RightToLeft = Parent != null && Parent.RightToLeft;
			int sens_x = Parent == null ? (int)(2 * SmartGrid.ScaleFactor.Width) : Parent.ColumnResizeSensitivity;
			// The vertical sensitivity also reads ColumnResizeSensitivity when a parent exists.
			int sens_y = Parent == null ? (int)(2 * SmartGrid.ScaleFactor.Height) : Parent.ColumnResizeSensitivity;

			if(Parent.ColumnHeadersVisible && ys < m_Cells[0, 0].Height)
			{
				int nColumnCount = m_Cells.GetLength(1);
				for(int i = 0; i < nColumnCount; ++i)
				{
					if(m_Cells[0, i].X + (RightToLeft ? 0 : m_Cells[0, i].Width) - sens_x <= xs &&
						m_Cells[0, i].X + (RightToLeft ? 0 : m_Cells[0, i].Width) + sens_x >= xs)
					{
						m_resizex = i;
						m_resizey = -1;
						return true;
					}
				}
			}
			else if(Parent.RowHeadersVisible && xs < m_Cells[0, 0].Width)
			{
				for(int i = m_Rows.Count - 1; i >= 0; --i)
				{
					if(m_Cells[i, 0].Y + m_Cells[i, 0].Height - sens_y <= ys &&
						m_Cells[i, 0].Y + m_Cells[i, 0].Height + sens_y >= ys)
					{
						m_resizex = -1;
						m_resizey = i;
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Applies the width or height computed as in DrawDragDrop, clamped to the client area. For
		/// example, a column at x 400 asking for width 150 in a 500-wide client gets 100. It then
		/// clears both resize fields and returns true in every case.
		/// </summary>
		internal bool FinishResize(int dx, int dy)
		{
			if(m_Cells == null)
				return true;

			if(m_resizex > -1 && m_resizex < m_Cells.GetLength(1))
			{
				bool RightToLeft = Parent != null && Parent.RightToLeft;
				int x = m_Cells[0, m_resizex].X;
				int width = m_Cells[0, m_resizex].Width + (RightToLeft ? dx : -dx);
				if(width < 2)
					width = 2;
				if(RightToLeft)
				{
					if(x + m_Cells[0, m_resizex].Width - width <= 0)
						width = x + m_Cells[0, m_resizex].Width;
				}
				else
				{
					if(x + width >= m_width)
						width = m_width - x;
				}
				m_Cells[0, m_resizex].Column.Width = width;
			}
			else if(m_resizey > -1 && m_resizey < m_Cells.GetLength(0))
			{
				int y = m_Cells[m_resizey, 0].Y;
				int height = m_Cells[m_resizey, 0].Height - dy;
				if(height < 2)
					height = 2;
				if(y + height >= m_height)
					height = m_height - y - 1;
				Row r = m_Cells[m_resizey, 0].Row;
				Parent.Rows.SetHeight(Parent.Rows.IndexOf(r), height);
			}
			m_resizex = -1;
			m_resizey = -1;
			return true;
		}
		
		/// <summary>
		/// Validates a pending edit first when Dirty, then moves the Selected flag. Indices are
		/// grid indices, converted to display positions, and rows or columns not on screen are
		/// skipped. FullRowSelect toggles every displayed cell of the row.
		/// </summary>
		internal void ChangeActiveCell(int ixOldRow, int ixOldColumn, int ixNewRow, int ixNewColumn)
		{
			if(Parent.Dirty)
				Parent.Validate();
			
			if(Parent.FullRowSelect)
			{
				ixOldRow = RowToDisplay(ixOldRow);
				if(ixOldRow >= 0)
					for(int i = m_Cells.GetLength(1) - 1; i >= 0; --i)
						m_Cells[ixOldRow, i].Selected = false;
				ixNewRow = RowToDisplay(ixNewRow);
				if(ixNewRow >= 0)
					for(int i = m_Cells.GetLength(1) - 1; i >= 0; --i)
						m_Cells[ixNewRow, i].Selected = true;
			}
			else // can access active cell
			{
				ixOldRow = RowToDisplay(ixOldRow);
				ixOldColumn = ColumnToDisplay(ixOldColumn);
				if(ixOldRow >= 0 && ixOldColumn >= 0)
				{
					m_Cells[ixOldRow, ixOldColumn].Selected = false;
				}
				ixNewRow = RowToDisplay(ixNewRow);
				ixNewColumn = ColumnToDisplay(ixNewColumn);
				if(ixNewRow >= 0 && ixNewColumn >= 0)
				{
					m_Cells[ixNewRow, ixNewColumn].Selected = true;
				}
			}
		}

		/// <summary>
		/// Points past GridWidth (measured from the right in right-to-left) or GridHeight give
		/// null. The row search goes bottom-up to the first row whose Y is at or above y, and stops
		/// at row 0. Within that row, a cell matches when x lies in [X, X+Width).
		/// </summary>
		public Cell GetCellAtPoint(int x, int y) // gets cell on position x, y
		{
			int i = 0;
			int j = 0;
			int nColumnCount = 0;

			if(m_Cells == null)
				return null;
			
			bool RightToLeft = Parent != null ? Parent.RightToLeft : false;
			if((RightToLeft ? m_width - x : x) >= GridWidth || y >= GridHeight)
				return null;
			
			nColumnCount = m_Cells.GetLength(1);
			i = m_Rows.Count - 1;
			for(; i > 0; --i)
				if(m_Cells[i, 0].Y <= y)
					break;
			j = 0;
			for(; j < nColumnCount; ++j)
			{
				int xStart = m_Cells[i, j].X;
				int width = m_Cells[i, j].Width;
				if(xStart <= x && xStart + width > x)
					return m_Cells[i, j];
			}
			return null;
		}

		/// <summary>
		/// Arguments are grid indices. When the cell is not on screen, or the parent is Dirty, it
		/// returns a new Cell built from the indices, and changes to that object do not reach
		/// m_Cells.
		/// </summary>
		public virtual Cell this[int iRow, int iColumn]
		{
			get
			{
				if(!Parent.Dirty)
				{
					int ixRow = RowToDisplay(iRow);
					int ixColumn = ColumnToDisplay(iColumn);
					if(ixRow >= 0 && ixColumn >= 0)
						return m_Cells[ixRow, ixColumn];
				}
				return new Cell(Parent, iRow, iColumn);
			}
		}

		/// <summary>
		/// Returns the grid index of the first row below the header and docked rows, or -1 when
		/// none is displayed.
		/// </summary>
		internal int FirstVisibleRowIndex
		{
			get
			{
				if(m_Cells != null)
				{
					int start = Parent.DockedRows;
					if(Parent.ColumnHeadersVisible)
						++start;
					if(start < m_Cells.GetLength(0))
						return m_Cells[start, 0].RowIndex;
					return -1;
				}
				return -1;
			}
		}
		/// <summary>
		/// When the horizontal scrollbar shows, it walks up from the last displayed row while that
		/// row's top lies below Parent.Height - ScrollHeight. Subtracting the new row's height
		/// keeps iStart at that row's top. Any exception yields -1.
		/// </summary>
		internal int LastVisibleRowIndex
		{
			get
			{
				try
				{
				if(m_Cells != null)
				{
					if(m_Cells.GetLength(0) > 0)
					{
						int i = m_Cells.GetLength(0) - 1;
						Cell c;
						if(Parent != null && Parent.ScrollHVisible)
						{
							c = m_Cells[i, 0];
							int iStart = c.Y;
							int newEnd = Parent.Height - Parent.ScrollHeight;
							while(iStart > newEnd && i > 0)
							{
								i--;
								c = m_Cells[i, 0];
								iStart -= c.Height;
							}
						}
						else
							c = m_Cells[i, 0];
						return c.RowIndex;
					}
					return -1;
				}
				return -1;
				}
				catch
				{
					return -1;
				}
			}
		}

		/// <summary>
		/// Takes raw display indices, [row, column], with no mapping from grid indices.
		/// </summary>
		internal Cell GetCell(int x, int y)
		{
			return m_Cells[x, y];
		}
	}
}
