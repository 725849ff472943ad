/*
 * Shows wrapped text in a black-framed box above a point in its parent grid. Show measures and
 * wraps the current Text with Utility.WrapText, then sizes, places and reveals the control. It
 * keeps the wrap result for OnPaint, so Show must run after Text is set and before any paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Renvaren.Drawing;

namespace Renvaren.Controls.SmartGrid
{
	/// <summary>
	/// ToolTip control
	/// </summary>
	internal class ToolTip : System.Windows.Forms.Control
	{
		private WrapTextData m_wrapper;

		/// <summary>
		/// Initializes a new instance of the <see cref="ToolTip"/> class.
		/// </summary>
		public ToolTip()
		{
			this.Visible = false;
			this.BackColor = SystemColors.Info;
			this.ForeColor = Color.Black;
			this.Text = "";
		}

		/// <summary>
		/// Disposes this control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			m_wrapper = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Paints this control.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Rectangle rc = ClientRectangle;
			// DrawRectangle draws one pixel wider and taller than its size, so shrinking by one
			// keeps the right and bottom edges visible.
			rc.Width -= 1;
			rc.Height -= 1;
			using (Pen pen = new Pen(Color.Black))
				e.Graphics.DrawRectangle(pen, rc);

			rc.X += 4;
			rc.Y += 2;
			rc.Width -= 4;
			rc.Height -= 2;
			
			SolidBrush textBrush = new SolidBrush(this.ForeColor);
			
			for (int i = 0; i < m_wrapper.Lines.Length; i++)
			{
				DrawLineData dld = m_wrapper.Lines[i];
				string s = Text.Substring(dld.Index, dld.Length);
				e.Graphics.DrawString(s, Font, textBrush, rc.X, rc.Y);
				rc.Y += m_wrapper.LineHeight;
				dld = null;
			}

			textBrush.Dispose();
		}

		/// <summary>
		/// Shows the control.
		/// </summary>
		/// <param name="pt">Coordinates relative to the parent (the grid).</param>
		public void Show(Point pt)
		{
			int maxWidth = Parent.Width - 20;

			Graphics g = CreateGraphics();

			int h = 6;
			int w = 8;

			SizeF s = g.MeasureString(this.Text, Font);
			// Width is text width, at least 8 and capped at maxWidth, plus 8; text measuring 50
			// with maxWidth 300 gives 58.
			w = (int)Math.Min(maxWidth, Math.Max(s.Width, w)) + 8;

			m_wrapper = Utility.WrapText(g, this.Text, this.Font, w);
			w = m_wrapper.Width;
			h += m_wrapper.Height;

			// Sets the box's bottom at the point, moving it down to 0 if it would go above the
			// parent.
			pt.Y -= h;
			
			if (pt.Y < 0)
				pt.Y = 0;
			
			// Centers the box on the point, then shifts it left so its right edge stays at or
			// inside maxWidth.
			pt.X -= w / 2;
			if (pt.X + w > maxWidth)
				pt.X -= (pt.X + w) - maxWidth;

			if (pt.X <= 0)
				pt.X = 10;

			g.Dispose();

			this.Height = h;
			this.Width = w;
			this.Location = pt;
			this.Visible = true;

			BringToFront();
		}

	}

}
