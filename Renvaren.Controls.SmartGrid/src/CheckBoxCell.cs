/*
 * Draws a grid cell as a check box image whose state comes from the cell's data and whose colours
 * come from its style. Draw fills the background, reads Checked, then looks up a recoloured image
 * in one of two tables on the parent grid, keyed by the fore and back colours. On a miss,
 * GetCheckBoxImage builds the image and it is stored for later draws. GetCheckBoxImage treats the
 * source images as black lines on white and repaints them with colour-keyed draws.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using Renvaren.Drawing;

namespace Renvaren.Controls.SmartGrid
{
	public class CheckBoxCell : CustomCell
	{
		public CheckBoxCell(Cell c)
			: base(c)
		{ }

		/// <exclude/>
		internal CheckBoxCell(SmartGrid parent, int rowIndex, int columnIndex, int x, int y, 
			bool bSelected) : base(parent, rowIndex, columnIndex, x, y, bSelected)
		{
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether the cell is checked.
		/// </summary>
		public bool Checked
		{
			get
			{
				object data = this.Data;
				// Booleans are read directly and small integer types count as true when nonzero.
				// Anything else is formatted as a string: an empty string, which includes a null
				// Data, reads false, and otherwise the value must convert to an integer, so "1"
				// gives true.
				try
				{
					if(data is bool) 
					{
						return Convert.ToBoolean(data);
					} 
					else if(data is int || data is short || data is byte) 
					{
						return Convert.ToInt32(data) != 0;
					} 
					else 
					{
						if(Convert.ToString(data) == string.Empty) 
							return false;
						else
							return Convert.ToInt32(data) != 0;
					}
				}
				catch
				{
					// If the integer conversion throws, for example on "True", the value is tried
					// as a Boolean and then parsed as an integer. A failure in that last step
					// propagates out of the getter.
					try
					{
						return Convert.ToBoolean(data);
					}
					catch
					{
						return Convert.ToBoolean(int.Parse(Convert.ToString(data)));
					}
				}
			}
		}

		protected internal override void Draw(Graphics gr)
		{		
			Rectangle cbrect;
			Image cb;
			Style s = this.Style;
			int w = this.Width;
			int h = this.Height;
			int x = this.X;
			int y = this.Y;
			int i = CellTypeIndex;
		
			// A transparent style back colour falls back to the grid's colour for this cell type
			// index, and a transparent check box back colour then falls back to that result.
			Color bColor = s.BackColor;
			if(bColor == Color.Transparent)
				bColor = this.Parent.GetColor(i);
		
			Color cbBackColor = s.CheckBoxBackColor;
			if(cbBackColor == Color.Transparent)
				cbBackColor = bColor;

			Color cbForeColor = s.CheckBoxForeColor;

			// Fill background
			gr.FillRectangle(SmartGrid.GetBrush(bColor), X, Y, Width - ((this.Column != null && this.Column.GridLine) ? 1 : 0), Height - ((this.Parent != null && this.Parent.GridLines) ? 1 : 0));
			
			// Checked or not
			bool bChecked = Checked;
			string key = GetHashKey(cbForeColor, cbBackColor);
			// Checked and unchecked images are kept in separate tables because the same colour key
			// maps to a different image in each state.
			Hashtable htDest = bChecked ? this.Parent.m_htCheckBoxesChecked : this.Parent.m_htCheckBoxesUnchecked;
			if(htDest.Contains(key))
				cb = (Image)htDest[key];
			else
			{
				Image cbAdapted = this.GetCheckBoxImage(bChecked ? this.Parent.imgChecked : this.Parent.imgUnchecked, cbForeColor, cbBackColor);
				htDest[key] = cbAdapted;
				cb = cbAdapted;
			}
			
			cbrect = new Rectangle(x, y, Width - 1, Height - 1);

			// A Default image alignment in the style defers to the column's alignment.
			Alignment alignment = this.Style.ImageAlignment;
			if(alignment == Alignment.Default)
				alignment = this.Column.Alignment;

			Utility.DrawCheckBox(gr, cb, cbrect, alignment);
		}
        
		protected virtual Image GetCheckBoxImage(Image original, Color foreColor, Color backColor)
		{	
			// Black on white is returned as the source image itself, so that shared image is what
			// gets cached.
			if(foreColor  == Color.Black && backColor == Color.White)
				return original;
			
			Image newImage = null;
			ImageAttributes attrs = new ImageAttributes();
			Rectangle rc = new Rectangle(0, 0, original.Width, original.Height);

			if(backColor == Color.Black && foreColor == Color.White)
			{ //wrong colors, correcting

				Image transparentImage = new Bitmap(original.Width, original.Height);//violet transparency
				Image colorableImage = new Bitmap(original.Width, original.Height);
				Graphics gTransparentImage = Graphics.FromImage(transparentImage);
				Graphics gColorableImage = Graphics.FromImage(colorableImage);
			
				// Black pixels of the original are keyed out over violet, so they become violet
				// while white stays white.
				gTransparentImage.FillRectangle(SmartGrid.GetBrush(Color.Violet), rc);
				attrs.SetColorKey(Color.Black, Color.Black);

				//draw pixels outside checkbox
				gTransparentImage.DrawImage(original, rc, rc.X, rc.Y, rc.Width, rc.Height, GraphicsUnit.Pixel, attrs);

				// Over black with white keyed out, the former white turns black and the violet
				// marks the former black.
				gColorableImage.FillRectangle(SmartGrid.GetBrush(Color.Black), rc);
				attrs.SetColorKey(Color.White, Color.White);

				//draw checkbox lines
				gColorableImage.DrawImage(transparentImage, rc, rc.X, rc.Y, rc.Width, rc.Height, GraphicsUnit.Pixel, attrs); 


				// Over white with violet keyed out, the violet turns white, so the original ends
				// up with black and white swapped.
				gTransparentImage.FillRectangle(SmartGrid.GetBrush(Color.White), rc);
				attrs.SetColorKey(Color.Violet, Color.Violet);

				//draw pixels inside checkbox
				gTransparentImage.DrawImage(colorableImage, rc, rc.X, rc.Y, rc.Width, rc.Height, GraphicsUnit.Pixel, attrs);

				gTransparentImage.Dispose();
				gColorableImage.Dispose();
				colorableImage.Dispose();
				attrs.Dispose();
				return transparentImage;
			}else
			if(backColor == Color.Black && foreColor != Color.Black)
			{
				newImage = new Bitmap(original.Width, original.Height);
				// Black lines are keyed out over a foreColor fill; the second pass keys out the
				// white interior over black.
				attrs.SetColorKey(Color.Black, Color.Black);

				Graphics gr = Graphics.FromImage(newImage);

				if(foreColor != Color.White)
					gr.FillRectangle(SmartGrid.GetBrush(foreColor), rc);

				gr.DrawImage(original, rc, rc.X, rc.Y, rc.Width, rc.Height, GraphicsUnit.Pixel, attrs);

				Image finalImg = new Bitmap(newImage.Width, newImage.Height);
				Graphics gr1 = Graphics.FromImage(finalImg);
				gr1.FillRectangle(SmartGrid.GetBrush(Color.Black), rc);

				attrs.SetColorKey(Color.White, Color.White);

				gr1.DrawImage(newImage, rc, rc.X, rc.Y, rc.Width, rc.Height, GraphicsUnit.Pixel, attrs);

				gr.Dispose();
				gr1.Dispose();
				newImage.Dispose();
				attrs.Dispose();
				return finalImg;
			}
			else
			{
				// Otherwise white is replaced with backColor first and then black with foreColor.
				// For example, black on yellow keys white over yellow, and because foreColor is
				// black that image is returned. newImage is null only when backColor is white.
				if(backColor != Color.White)
				{
					newImage = new Bitmap(original.Width, original.Height);
					attrs.SetColorKey(Color.White, Color.White);

					Graphics gr = Graphics.FromImage(newImage);

					gr.FillRectangle(SmartGrid.GetBrush(backColor), rc);
					gr.DrawImage(original, rc, rc.X, rc.Y, rc.Width, rc.Height, GraphicsUnit.Pixel, attrs);
					gr.Dispose();
				}

				if(foreColor != Color.Black)
				{
					attrs.SetColorKey(Color.Black, Color.Black);
					
					Image finalImage = new Bitmap(original.Width, original.Height);
					Graphics gr = Graphics.FromImage(finalImage);
					gr.FillRectangle(SmartGrid.GetBrush(foreColor), rc);
					// The second pass redraws the first pass's result when there is one, otherwise
					// the original.
					gr.DrawImage(newImage != null ? newImage : original, rc, rc.X, rc.Y, rc.Width, rc.Height, GraphicsUnit.Pixel, attrs);

					gr.Dispose();
					if(newImage != null)
						newImage.Dispose();
					attrs.Dispose();
					return finalImage;
				}
				else
				{
					attrs.Dispose();
					return newImage;
				}
			}
		}
		
		/// <summary>
		/// Components are joined with separators and the string itself is the key, so every
		/// colour pair has its own key.
		/// </summary>
		private string GetHashKey(Color foreColor, Color backColor)
		{
			// For example, opaque black on opaque white gives "255,0,0,0,255,255,255,255".
			return foreColor.A.ToString() + "," +
				foreColor.R.ToString() + "," + 
				foreColor.G.ToString() + "," + 
				foreColor.B.ToString() + "," +
				backColor.A.ToString() + "," +
				backColor.R.ToString() + "," + 
				backColor.G.ToString() + "," + 
				backColor.B.ToString();
		}
	}
}
