/*
 * Represents one grid cell tied to a row and column of a parent SmartGrid. Data is read from and
 * written to the row, keyed by the column. Style and image come from the column, and Text is the
 * data formatted through the style. Draw paints the cell in layers: background, image, text with
 * an optional tooltip marker, then border. Changes to Selected and Data are reported to the parent
 * through SetChangeLocal. CellTypeIndex picks the palette slot that the parent's GetColor uses for
 * the background and foreground colors.
 */
using System;
using System.Drawing;

namespace Renvaren.Controls.SmartGrid
{
	public class Cell
	{
	#region Data
		protected SmartGrid Parent;
		public readonly int RowIndex;
		public readonly int ColumnIndex;
		public readonly Column Column;
		public readonly Row Row;

		/// <summary>
		/// Drawing origin used by Draw for every rectangle; the short constructor sets both to -1.
		/// </summary>
		private int m_X;
		private int m_Y;
		/// <summary>
		/// Fallback sizes, read by Width and Height only when the Row or Column lookup gave null.
		/// </summary>
		private int m_Width;
		private int m_Height;
		private Style m_Style;
		
		private bool m_bSelected;
		/// <summary>
		/// Draw outlines the cell only while this is set. The border width starts at 0 because no
		/// constructor assigns it.
		/// </summary>
		private bool m_border;
		private Color m_borderColor;
		private int m_borderWidth;
    #endregion Data


	#region Cell constructors
		/// <summary>
		/// Builds an unselected cell with no drawing position (-1, -1).
		/// </summary>
		internal Cell(SmartGrid parent, int rowIndex, int columnIndex)
			: this(parent, rowIndex, columnIndex, -1, -1, false)
		{
		}
		internal Cell(SmartGrid parent, int rowIndex, int columnIndex, 
			int x, int y, bool bSelected)
		{
			RowIndex = rowIndex;
			ColumnIndex = columnIndex;
			Parent = parent;
			
			m_X = x;
			m_Y = y;
			// Row and column are looked up by index in the parent's collections. The width and
			// height fall back to the grid defaults when a lookup yields null.
			Column = parent.Columns[columnIndex];
			Row = parent.Rows[rowIndex];

			m_Width = (this.Column != null) ? this.Column.Width : SmartGrid.DefaultColumnWidth;
			m_Height = (this.Row != null) ? this.Row.Height : SmartGrid.DefaultRowHeight;

            m_Style = Column.GetStyle(this);

			m_bSelected = bSelected;
			m_border = false;
			m_borderColor = Color.Black;
		}

		/// <summary>
		/// Copies the indices, position and selection. Border settings are not copied and return to
		/// their defaults.
		/// </summary>
		internal Cell(Cell cell) : this(cell.Parent, cell.RowIndex, cell.ColumnIndex, cell.X, cell.Y, cell.Selected)
		{
		}
		#endregion Cell constructor

		#region Public Properties
		public virtual bool IsInEditMode
		{
			get
			{
				return Parent.IsInEditMode(this);
			}
		}
		
		public int X
		{
			get
			{
				return m_X;
			}
		}

		public int Y
		{
			get
			{
				return m_Y;
			}
		}


		public bool Alternating
		{
			get
			{
                // Odd row indexes alternate: row 3 gives true, row 4 gives false.
                return (RowIndex & 1) == 1;
            }
		}

		public bool Header
		{
			get
			{
				// A negative index on either axis marks a header cell.
				return ColumnIndex < 0 || RowIndex < 0;
			}
		}

		public bool Selected
		{
			get
			{
				return m_bSelected;
			}
			set
			{
				// The parent is notified only when the value actually changes.
				if (m_bSelected != value)
				{
					m_bSelected = value;
					Parent.SetChangeLocal(this);
				}
			}
		}

		public int Width
		{
			get
			{
				// Reads the column's current width on each call; the width stored at construction
				// is only a fallback.
				if (Column != null)
				{
					return Column.Width;
				}
				return m_Width;
			}
		}

		public int Height
		{
			get
			{
				if (Row != null)
				{
					return Row.Height;
				}
				return m_Height;
			}
		}

		
		public virtual Image Image
		{
			get
			{
				return Column.GetImage(this);
			}
			set
			{
			}
		}


		/// <summary>
		/// Values are stored in the row, keyed by column. Setting a value always notifies the
		/// parent, even when it is unchanged.
		/// </summary>
		public object Data
		{
			get
			{
				return Row[Column];
			}
			set
			{
				Row[Column] = value;
				Parent.SetChangeLocal(this);
			}
		}

		/// <summary>
		/// The base setter ignores the value, so only overrides such as CustomCell can replace the
		/// formatted text.
		/// </summary>
		public virtual string Text
		{
			get
			{
				return this.Style.Format(Data);
			}
			set
			{
			}
		}

		public virtual Style Style
		{
			get
			{
				return Column.GetStyle(this);
			}
			set
			{
			}
		}

		public bool Border
		{
			get
			{
				return m_border;
			}
			set
			{
				if (m_border != value)
				{
					m_border = value;
				}
			}
		}
		public Color BorderColor
		{
			get
			{
				return m_borderColor;
			}
			set
			{
				m_borderColor = value;
			}
		}
		public int BorderWidth
		{
			get
			{
				return m_borderWidth;
			}
			set
			{
				m_borderWidth = value;
			}
		}
		#endregion Public Properties

		/// <summary>
		/// Palette slot for GetColor, by precedence: header 3, selected 2, alternating 1, otherwise
		/// 0. A selected odd row yields 2, and its text color slot is 4+2=6.
		/// </summary>
		internal int CellTypeIndex
		{
			get
			{
				if (Header)
					return 3;
				if (Selected)
					return 2;
				if (Alternating)
					return 1;
				return 0;
			}
		}
		
		#region Inner cell drawing
		protected internal virtual void Draw(Graphics gr)
		{
			bool rightToLeft = Parent != null ? Parent.RightToLeft : false;

			Style s = Style;
			int width = Width;
			int height = Height;

			int ct = CellTypeIndex;

			Color backColor = s.BackColor;
			// A transparent style background means the grid palette color for this cell type is
			// used.
			if (backColor == Color.Transparent)
			{
				backColor = Parent.GetColor(ct);
			}
		
			bool gridMargin = Parent != null && Parent.GridLines;
			bool columnMargin = this.Column != null && this.Column.GridLine;
			// Leaves one pixel for the column grid line, on the left in right-to-left layout. The
			// plain fill also keeps the bottom pixel free for a header or grid line.
			if (Header && Parent != null && Parent.HeaderVistaStyle || 
				Selected && Parent != null && Parent.SelectionVistaStyle)
			{
				GradientFill.DrawVistaGradient(gr, backColor, new Rectangle(m_X + ((rightToLeft) ? (columnMargin ? 1 : 0) : 0), m_Y, width - (columnMargin ? 1 : 0), height - 1), FillDirection.Vertical);
			}
			else
			{
				gr.FillRectangle(SmartGrid.GetBrush(backColor), m_X + ((rightToLeft) ? (columnMargin ? 1 : 0) : 0), m_Y, width - (columnMargin ? 1 : 0), height - (((Header || gridMargin) ? 1 : 0) ));
			}

			string text;
			Image img;
			Rectangle textRect, imageRect;
		
			ImagePosition imagePosition = s.ImagePosition;
			// A Foreground image replaces the text and None drops the image. Background and
			// Foreground images cover the whole cell, with text inset by 2 pixels.
			if (imagePosition == ImagePosition.Foreground)
				text = null;
			else
				text = Text;

			if (imagePosition == ImagePosition.None)
				img = null;
			else
				img = Image;

			if ( imagePosition == ImagePosition.Background || 
				 imagePosition == ImagePosition.Foreground	 
				)
			{
				imageRect = new Rectangle(m_X, m_Y, width, height);
				textRect = new Rectangle(m_X + 2, m_Y + 1, width - 3, height - 2);
			}
			else if (img != null)
			{
				int pictWidth = img.Width;

				// The image width scales with the grid and is capped at the cell width. A 16 pixel
				// image at scale 1.5 becomes 24, capped to 20 in a 20 pixel cell; the text width
				// is then 20-20-3=-3, so the text is dropped.
				if (s.AutoResize && SmartGrid.ScaleFactor.Width != 1)
				{
					pictWidth = (int)(SmartGrid.ScaleFactor.Width * pictWidth);
				}
				pictWidth = System.Math.Min(pictWidth, width);

				if (imagePosition == ImagePosition.Left)
				{
					imageRect = new Rectangle(m_X, m_Y, pictWidth, height);
					textRect = new Rectangle(m_X + pictWidth + 2, m_Y + 1, width - pictWidth - 3, height - 2);
					if (textRect.Width <= 0)
						text = null;
				}
				else
				{
					imageRect = new Rectangle(m_X + width - pictWidth, m_Y, pictWidth, height);
					if (imageRect.X < 0)
						imageRect.X = 0;

					textRect = new Rectangle(m_X + 2, m_Y + 1, width - pictWidth - 3, height - 2);
					if (textRect.Width <= 0)
						text = null;
				}
			}
			else // no images
			{
				imageRect = Rectangle.Empty;
				textRect = new Rectangle(m_X + 2, m_Y + 1, width - 3, height - 2);
			}

			if (img != null)
			{
				Alignment imgAlignment = s.ImageAlignment;
				if (imgAlignment == Alignment.Default)
					imgAlignment = Column.Alignment;
				Color transparent = s.TransparentColor;
				// Auto transparency keys on the image's top-left pixel.
				if( s.AutoTransparent )
					transparent = ((Bitmap)img).GetPixel(0, 0);

				Renvaren.Drawing.Utility.DrawImage(gr, img, imageRect, transparent, imgAlignment, s.AutoResize);
			}

			if (text != null)
			{
				Color foreColor = s.ForeColor;
				// Disabled rows use the style's disabled color, or palette slot 10. A color that
				// is still transparent falls back to slot 4 plus the cell type.
				if (!Row.Enabled)
				{
					foreColor = s.DisabledColor;
					if (foreColor == Color.Transparent)
						foreColor = Parent.GetColor(10);
				}
				if (foreColor == Color.Transparent)
					foreColor = Parent.GetColor(4 + ct);	

				Alignment horzAlignment = s.TextAlignment;
				if (horzAlignment == Alignment.Default)
					horzAlignment = Column.Alignment;

				bool noToolTip = Renvaren.Drawing.Utility.DrawAlignedText(gr, text, s.Font, SmartGrid.GetBrush(foreColor), textRect, horzAlignment);
				// A false result means the text did not fit, so a tooltip marker is added when the
				// grid shows tooltips.
				if (!noToolTip && Parent != null && Parent.ShowToolTips)
					Renvaren.Drawing.Utility.DrawToolTip(Parent, gr, SmartGrid.GetBrush(foreColor), textRect, text);
			}
			
			if(m_border)
			{
				// The pen width is changed for this outline and set back to 1 afterwards. The
				// rectangle is inset by half the width: a width of 4 gives an inset of 2 and a
				// size reduced by 2+4.
				Pen cellPen = SmartGrid.GetPen(m_borderColor);
				cellPen.Width = m_borderWidth;
				Rectangle cellRect = new Rectangle(m_X + m_borderWidth / 2, m_Y + m_borderWidth / 2, width - 2 - m_borderWidth / 2 * 2, height - 2 - m_borderWidth / 2 * 2);
				gr.DrawRectangle(cellPen, cellRect);
				cellPen.Width = 1;
			}
		}
        #endregion Inner cell drawing
	}
}
