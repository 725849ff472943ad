/*
 * Draws a row header cell: the background, and for the grid's active row, a small filled triangle
 * pointing toward the row's cells, mirrored in right-to-left layout.
 */
using System.Drawing;

namespace Renvaren.Controls.SmartGrid
{
	#region RowHeaderCell
	internal class RowHeaderCell : Cell
	{
		internal RowHeaderCell(SmartGrid parent, int rowIndex, int columnIndex, 
			int x, int y, bool bSelected) : base(parent, rowIndex, columnIndex, x, y, bSelected)
		{
		}
		
		/// <summary>
		/// Hides the base flag: true only for the grid's active row. Cell code such as
		/// CellTypeIndex still reads the base Selected, so colors follow that flag while the arrow
		/// follows the active row.
		/// </summary>
		public new bool Selected
		{
			get
			{
				int idx = Parent.ActiveRowIndex;
				if (idx == RowIndex && idx != -1)
					return true;
				return false;
			}
		}

		protected internal override void Draw(Graphics gr)
		{
			bool rightToLeft = Parent != null ? Parent.RightToLeft : false;
			int width = Width;
			int height = Height;

			Color backColor = base.Style.BackColor;
			if (backColor == Color.Transparent)
			{
				backColor = Parent.GetColor(CellTypeIndex);
			}
			gr.FillRectangle(SmartGrid.GetBrush(backColor), X + ((rightToLeft) ? 1 : 0), Y, width - 1, height - ((Parent != null && Parent.GridLines) ? 1 : 0));
			
			if (Selected)
			{
				Point[] p = new Point[3];
				// Arrow sizes scale with the device DPI relative to 96. At 144 DPI the factor is
				// 1.5, giving indent 4, margin 3, and width and height 7.
				float dpiX = gr.DpiX / 96;
				float dpiY = gr.DpiY / 96;
				int indent = (int)(3 * dpiX );
				int marg = (int)(2 * dpiY);
				int w = (int)(5 * dpiX);
				int h = (int)(5 * dpiY);
				int x = X + indent;
				int y = Y + marg;
				if (rightToLeft)
				{
					p[0].X = x + w;
					p[1].X = x + w;
					p[2].X = x;

					p[1].Y = y;
					y += h;
					p[2].Y = y;
					y += h;
					p[0].Y = y;
				}
				else
				{
					// Points (x,y), (x,y+2h) and (x+w,y+h) form a triangle pointing right.
					p[0].X = x;
					p[1].X = x;
					p[2].X = x + w;

					p[0].Y = y;
					y += h;
					p[2].Y = y;
					y += h;
					p[1].Y = y;
				}
				
				Color foreColor = base.Style.ForeColor;
				if( foreColor == Color.Transparent)
				{
					foreColor = Parent.GetColor(4 + CellTypeIndex);
				}

				gr.FillPolygon( SmartGrid.GetBrush( foreColor ), p );
			}
		}
	}
	#endregion RowHeaderCell
}
