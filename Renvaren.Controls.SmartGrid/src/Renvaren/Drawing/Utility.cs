/*
 * Static drawing helpers for the grid. DrawImage and DrawCheckBox align an image inside bounds and
 * crop whatever overflows. DrawAlignedText lays out, wraps and clips text, and reports whether all
 * of it fit. Cells use that report to call DrawToolTip, which paints a corner marker and registers
 * its area with the grid. WrapText splits tooltip text into measured lines. DrawImage shares one
 * static ImageAttributes across calls, so it sets or clears the color key on every call.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using Renvaren.Controls.SmartGrid;
using System.Text;
using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;

namespace Renvaren.Drawing
{
	public class Utility
	{
		internal static ImageAttributes sImageAttributes = new ImageAttributes();

		#region DrawImage
		public static void DrawImage(Graphics gr, System.Drawing.Image img, Rectangle bounds, Color transparent, Alignment alignment, bool bResize)
		{
			// A transparent key color means no color keying; otherwise that single color is left
			// undrawn.
			if (transparent == Color.Transparent)
			{
				sImageAttributes.ClearColorKey();
			}
			else
			{
				sImageAttributes.SetColorKey(transparent, transparent);
			}
	
			int dx = 0, dy = 0;
			int bw = bounds.Width, iw = img.Width;
			int bh = bounds.Height, ih = img.Height;

			Rectangle imgRect = new Rectangle(0, 0, iw, ih); 
			
			// When resizing, the whole image is stretched to the bounds. Otherwise, negative
			// offsets crop the source. For bounds 20x20, image 30x10 and MiddleCenter: dx=-5,
			// dy=5, source becomes (5,0,20,10), drawn 20x10 at bounds shifted down 5.
			if(!bResize)
			{
				switch(alignment)
				{
					// TopLeft: no offset
					case Alignment.MiddleLeft:
						dy = bh / 2 - ih / 2;
						break;
					case Alignment.BottomLeft:
						dy = bh - ih;
						break;
					case Alignment.TopCenter:
						dx = bw / 2 - iw / 2;
						break;
					case Alignment.MiddleCenter:
						dx = bw / 2 - iw / 2;
						dy = bh / 2 - ih / 2;
						break;
					case Alignment.BottomCenter:
						dx = bw / 2 - iw / 2;
						dy = bh - ih;
						break;
					case Alignment.TopRight:
						dx = bw - iw;
						break;
					case Alignment.MiddleRight:
						dx = bw - iw;
						dy = bh / 2 - ih / 2;
						break;
					case Alignment.BottomRight:
						dx = bw - iw;
						dy = bh - ih;
						break;
				}

				Rectangle cropRect = new Rectangle(0, 0, bw, bh);
				cropRect.Offset(-dx,-dy);

				imgRect = Rectangle.Intersect(imgRect, cropRect);
				
				// Bounds shrink only on an axis where the image is smaller, so the image is never
				// stretched there.
				if(iw < bw)
					bounds.Width =  imgRect.Width;

				if(ih < bh)
					bounds.Height =  imgRect.Height;
				
				bounds.Offset(dx > 0 ? dx : 0, dy > 0 ? dy : 0);
			}

			gr.DrawImage(img, bounds, imgRect.X, imgRect.Y, imgRect.Width, imgRect.Height, GraphicsUnit.Pixel, sImageAttributes);
		}
		#endregion

		#region DrawAlignedString
		/// <summary>
		/// Returns true when everything was drawn, and also for null text or an empty rectangle.
		/// Returns false when lines were clipped or dropped.
		/// </summary>
		public static bool DrawAlignedText(Graphics gr,
			string text, Font font, Brush foreBrush,
			Rectangle layoutRectangle, Alignment textAlignment)
		{
			if (text == null )
				return true;
			int rectWidth = layoutRectangle.Width;
			if (rectWidth < 1)
				return true;
			int rectHeight = layoutRectangle.Height;
			if (rectHeight < 1)
				return true;

			#region preparations
			bool bWordWrap = true;
			bool bFormatSucceeded = true;
			HorizontalAlignment horzAlign;
			VerticalAlignment vertAlign;

			switch(textAlignment)
			{
				case Alignment.TopCenter:
					horzAlign = HorizontalAlignment.Center;
					vertAlign = VerticalAlignment.Top;
					break;
				case Alignment.MiddleCenter:
					horzAlign = HorizontalAlignment.Center;
					vertAlign = VerticalAlignment.Middle;
					break;
				case Alignment.BottomCenter:
					horzAlign = HorizontalAlignment.Center;
					vertAlign = VerticalAlignment.Bottom;
					break;
				case Alignment.TopLeft:
				default:
					horzAlign = HorizontalAlignment.Left;
					vertAlign = VerticalAlignment.Top;
					break;
				case Alignment.MiddleLeft:
					horzAlign = HorizontalAlignment.Left;
					vertAlign = VerticalAlignment.Middle;
					break;
				case Alignment.BottomLeft:
					horzAlign = HorizontalAlignment.Left;
					vertAlign = VerticalAlignment.Bottom;
					break;
				case Alignment.TopRight:
					horzAlign = HorizontalAlignment.Right;
					vertAlign = VerticalAlignment.Top;
					break;
				case Alignment.MiddleRight:
					horzAlign = HorizontalAlignment.Right;
					vertAlign = VerticalAlignment.Middle;
					break;
				case Alignment.BottomRight:
					horzAlign = HorizontalAlignment.Right;
					vertAlign = VerticalAlignment.Bottom;
					break;
			}

			#endregion preparations

			// The measured width of multi-line text is its widest line. This picks the branch: one
			// fitting line; several lines that each fit; or wrapping.
			SizeF size = gr.MeasureString(text, font);

			float realWidth = size.Width;
			if (realWidth <= rectWidth && text.IndexOf('\n') == -1)
			{
				float realHeight = size.Height;
				float y = layoutRectangle.Y;
				if (vertAlign != VerticalAlignment.Top )
				{
					float diff = rectHeight - realHeight;
					if (vertAlign == VerticalAlignment.Middle)
						diff /= 2;
					y += diff;
				}
				
				float x = layoutRectangle.X;
				if (horzAlign != HorizontalAlignment.Left)
				{
					float diff = rectWidth - realWidth;
					if (horzAlign == HorizontalAlignment.Center)
						diff /= 2.0F;
					x += diff;
				}
				gr.DrawString(text, font, foreBrush, x, y);
			}
			else if (realWidth <= rectWidth)
			{
				string[] parts = text.Replace("\r", "").Split('\n');
				int lines = parts.Length;
				// Splitting "a\n" gives a trailing empty part, which is not counted as a line.
				if (lines > 1 && parts[lines - 1] == "")
					lines--;

				float realHeight = size.Height;
				float lineHeight = realHeight / lines;
				// Line height is the total height divided by the line count. For 45 pixels over 3
				// lines, a height of 32 fits floor(32/15)=2 lines.
				if ( realHeight > rectHeight )
				{
					// fit as many lines as you can into rest space (at least one)

					lines = (int)Math.Floor( rectHeight / lineHeight );
					if ( lines < 1 )
						lines = 1;
					bFormatSucceeded = false;
				}

				float y = layoutRectangle.Y;
				if (vertAlign != VerticalAlignment.Top )
				{
					float diff = rectHeight - lineHeight * lines;
					if (vertAlign == VerticalAlignment.Middle)
						diff /= 2;
					y += diff;
				}

				float x = layoutRectangle.X;

				float xDiff = 0F;
				for (int i=0; i<lines; i++)
				{
					string line = parts[i];

					if (horzAlign != HorizontalAlignment.Left)
					{
						size = gr.MeasureString(line, font);
						xDiff = rectWidth - size.Width;
						if (horzAlign == HorizontalAlignment.Center)
							xDiff /= 2.0F;
					}
					else
					{
						size = gr.MeasureString(line, font); // drawstring may expand if not all were visible
					}
					gr.DrawString(line, font, foreBrush, x + xDiff, y);
					y += lineHeight;
				}
			}
			else
			{
				// Wrapping branch: lines are measured one by one, and too-wide ones are cut into
				// pieces that are stored in parts with their widths.
				string[] textLines = text.Replace("\r", "").Split('\n');
				int lines = textLines.Length;
				if (lines > 1 && textLines[lines - 1] == "")
					lines--;

				float realHeight = size.Height;
				float lineHeight = realHeight / lines;

				// fit as many lines as you can into rest space (at least one)
				int availableLines = (int)Math.Floor( rectHeight / lineHeight );
				if ( availableLines < 1 )
					availableLines = 1;
				string[] parts = new string[availableLines];
				float[] sizes = new float[availableLines];
				int count = 0;
				// After this step, availableLines is the last index allowed in parts; a fitting
				// line continues only while room remains or it is the last line.
				availableLines--; // index of the last available line

				for (int i=0; i < lines; i++)
				{
					string line = textLines[i];
					size = gr.MeasureString(line, font);
					realWidth = size.Width;
					if (realWidth <= rectWidth)
					{
						parts[count] = line;
						sizes[count] = realWidth;
						if (++count <= availableLines || i >= lines - 1)
							continue;
						bFormatSucceeded = false;
						break;
					}

					bFormatSucceeded = false;
					int len = line.Length;
					// First guess of the characters that fit, in proportion to width: 40
					// characters measuring 200 pixels in a 100 pixel rectangle gives 20. The guess
					// is then shrunk or grown by measuring.
					int fit = (int)(len * rectWidth / realWidth);
					if (fit < 1)
					{
						parts[count] = line.Substring(0, 1);
						sizes[count] = rectWidth;
						// When not even one character fits, one character is still drawn per line
						// and the rest goes back into the same line slot for the next pass.
						if (bWordWrap && len > 1)
						{
							bFormatSucceeded = true;
							textLines[i] = line.Substring(1, len - 1);
							i--;
						}
					}
					else
					{
						int start = 0;
						bool fromEnd = !bWordWrap && horzAlign == HorizontalAlignment.Right;
						if (fromEnd)
							start = len - fit;
						StringBuilder sb = new StringBuilder(line.Substring(start, fit));
						size = gr.MeasureString(sb.ToString(), font);
						float partWidth = size.Width;
						if (partWidth > rectWidth)
						{
							do
							{
								fit--;
								if (fit <= 0)
									break;
								sb.Remove(fromEnd ? 0 : fit, 1);
								size = gr.MeasureString(sb.ToString(), font);
								partWidth = size.Width;
							} while (partWidth > rectWidth);
						}
						else
						{
							do
							{
								partWidth = size.Width;
								fit++;
								if (fit >= len)
									break;
								if (fromEnd)
									sb.Insert(0, line.Substring(len - fit, 1));
								else
									sb.Append(line[fit - 1]);
								size = gr.MeasureString(sb.ToString(), font);
							} while (size.Width <= rectWidth);
							// The growth loop ends after adding one character too many, which is
							// removed here unless the whole line was used.
							if (fit != len)
								sb.Remove(fromEnd ? 0 : fit - 1, 1);
						}

						int used = sb.Length;
						// Wrapping is applied only while a later line slot remains; on the last
						// slot the piece is just clipped, and the result stays false.
						if (bWordWrap && count < availableLines)
						{
							bFormatSucceeded = true;
							if (used < len)
							{
								// A whitespace right after the cut is skipped. Otherwise the cut
								// moves back to the last space or tab in the piece, if one exists
								// after index 0.
								if (char.IsWhiteSpace(line[used]))
								{
									used++;
								}
								else
								{
									// break at the last whitespace that fits
									int space = line.LastIndexOfAny(new char[] { ' ', '\t' }, used - 1, used);
									if (space > 0)
									{
										sb.Remove(space, used - space);
										used = space + 1;
									}
								}
							}
							if (used < len)
							{
								// The remainder replaces the current line, and i-- processes it
								// again on the next iteration.
								textLines[i] = line.Substring(used, len - used);
								size = gr.MeasureString(sb.ToString(), font);
								partWidth = size.Width;
								i--;
							}
						}
						parts[count] = sb.ToString();
						sizes[count] = partWidth;
					}
					if (++count > availableLines && i < lines - 1)
					{
						bFormatSucceeded = false;
						break;
					}
				}

				float y = layoutRectangle.Y;
				if (vertAlign != VerticalAlignment.Top)
				{
					// Vertical alignment uses the number of pieces actually stored, and horizontal
					// alignment uses each piece's stored width.
					float diff = rectHeight - lineHeight * count;
					if (vertAlign == VerticalAlignment.Middle)
						diff /= 2;
					y += diff;
				}

				float x = layoutRectangle.X;

				float xDiff = 0F;
				for (int i=0; i<count; i++)
				{
					if (horzAlign != HorizontalAlignment.Left)
					{
						xDiff = rectWidth - sizes[i];
						if (horzAlign == HorizontalAlignment.Center)
							xDiff /= 2.0F;
					}
					gr.DrawString(parts[i], font, foreBrush, x + xDiff, y);
					y += lineHeight;
				}
			}
		
			return bFormatSucceeded;
		}

		#endregion DrawAlignedString

		#region DrawCheckBox
		/// <summary>
		/// Same alignment and cropping as DrawImage, but always unscaled and with no color key.
		/// </summary>
		internal static void DrawCheckBox(Graphics gr, Image img, 
			Rectangle bounds, Alignment alignment)
		{
			int dx = 0, dy = 0;
			int bw = bounds.Width, iw = img.Width;
			int bh = bounds.Height, ih = img.Height;

			Rectangle imgRect = new Rectangle(0, 0, iw, ih); 
			
			switch(alignment)
			{
				// TopLeft: no offset
				case Alignment.MiddleLeft:
					dy = bh / 2 - ih / 2;
					break;
				case Alignment.BottomLeft:
					dy = bh - ih;
					break;
				case Alignment.TopCenter:
					dx = bw / 2 - iw / 2;
					break;
				case Alignment.MiddleCenter:
					dx = bw / 2 - iw / 2;
					dy = bh / 2 - ih / 2;
					break;
				case Alignment.BottomCenter:
					dx = bw / 2 - iw / 2;
					dy = bh - ih;
					break;
				case Alignment.TopRight:
					dx = bw - iw;
					break;
				case Alignment.MiddleRight:
					dx = bw - iw;
					dy = bh / 2 - ih / 2;
					break;
				case Alignment.BottomRight:
					dx = bw - iw;
					dy = bh - ih;
					break;
			}

			Rectangle cropRect = new Rectangle(0, 0, bw, bh);
			cropRect.Offset(-dx,-dy);

			imgRect = Rectangle.Intersect(imgRect, cropRect);
				
			if(iw < bw)
				bounds.Width =  imgRect.Width;

			if(ih < bh)
				bounds.Height =  imgRect.Height;
				
			bounds.Offset(dx > 0 ? dx : 0, dy > 0 ? dy : 0);

			gr.DrawImage(img, bounds, imgRect, GraphicsUnit.Pixel);
		}
		#endregion DrawCheckBox

		#region WrapText
		/// <summary>
		/// Breaks text into lines no wider than width less 8 pixels of padding, at line feeds and
		/// preferably at spaces, for the tooltip.
		/// </summary>
		internal static WrapTextData WrapText(Graphics gr, string text, Font font, int width)
		{
			WrapTextData data = new WrapTextData(text.Length, font, width);
			int maxWidth = width - 8;
			System.Collections.Generic.List<DrawLineData> lines = new System.Collections.Generic.List<DrawLineData>();
			int start = 0;
			// The bound <= Length makes text ending in '\n' produce a final empty line; empty text
			// yields one zero-length line.
			while (start <= text.Length)
			{
				int end = text.IndexOf('\n', start);
				if (end < 0)
					end = text.Length;
				int pos = start;
				do
				{
					int len = end - pos;
					// Shrinks to the last space inside the span, or else by one character. A
					// single character is always accepted, even if too wide, so the loop ends.
					// Example: "ab cd" when only "ab" fits cuts to length 2, then the space is
					// skipped and the next line starts at "cd".
					while (len > 1 && gr.MeasureString(text.Substring(pos, len), font).Width > maxWidth)
					{
						int space = text.LastIndexOf(' ', pos + len - 1, len - 1);
						len = space > pos ? space - pos : len - 1;
					}
					lines.Add(new DrawLineData(pos, len, (int)gr.MeasureString(text.Substring(pos, len), font).Width));
					pos += len;
					while (pos < end && text[pos] == ' ')
						pos++;
				} while (pos < end);
				start = end + 1;
			}
			data.Lines = lines.ToArray();
			// Every line gets the same height, the font height rounded up.
			data.LineHeight = (int)Math.Ceiling(font.GetHeight(gr));
			data.Height = data.Lines.Length * data.LineHeight;
			return data;
		}
		#endregion WrapText

		#region DrawToolTip
		/// <summary>
		/// Fills a right triangle whose legs run along the bottom and right edges of the text
		/// rectangle, mirrored to the left edge in right-to-left layout. With tip size 6, right 100
		/// and bottom 20, the points are (100,20), (100,14), (94,20), and the registered area is
		/// (94,14,7,7).
		/// </summary>
		internal static void DrawToolTip(SmartGrid parent, Graphics gr, Brush foreBrush, Rectangle layoutRectangle, string text)
		{
			int tipSize = SmartGrid.DefaultTooltipWidth;

			Point pTri1 = new Point(0, 0);
			Point pTri2 = new Point(0, -tipSize);
			Point pTri3 = new Point(-tipSize, 0);

			bool rightToLeft = parent != null ? parent.RightToLeft : false;
			if (rightToLeft)
				pTri3.X *= -1;

			int x = (!rightToLeft) ? layoutRectangle.Right : layoutRectangle.Left - 1;
			int y = layoutRectangle.Bottom;

			pTri1.Offset(x, y);
			pTri2.Offset(x, y);
			pTri3.Offset(x, y);

			Point[] p = { pTri1, pTri2, pTri3 };
	
			gr.FillPolygon(foreBrush, p);
			parent.AddTooltipArea(new Rectangle(x - (!rightToLeft ? tipSize : 0), y - tipSize, tipSize + 1, tipSize + 1), text);
		}
		#endregion DrawToolTip
	}
}
