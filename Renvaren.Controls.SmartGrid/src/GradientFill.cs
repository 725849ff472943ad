using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Renvaren.Controls.SmartGrid
{
	/// <summary>
	/// Fills rectangles with linear gradients: through GDI's GradientFill (coredll) on Windows CE,
	/// elsewhere with a System.Drawing linear gradient brush. Only the given rectangle is painted.
	/// </summary>
	internal static class GradientFill
	{
		/// <summary>
		/// Fills rc from the gradient's start colour to its end colour along its direction.
		/// </summary>
		public static void Fill(Graphics gr, Rectangle rc, GradientColor gradient)
		{
			Fill(gr, rc, gradient.StartColor, gradient.EndColor, gradient.FillDirection);
		}

		/// <summary>
		/// Draws the Vista look: a light band from near white towards the base colour over the first
		/// half, then the base colour brightening again over the second half.
		/// </summary>
		public static void DrawVistaGradient(Graphics gr, Color baseColor, Rectangle rc, FillDirection direction)
		{
			Rectangle first = rc, second = rc;
			if (direction == FillDirection.Vertical)
			{
				first.Height = rc.Height / 2;
				second.Y += first.Height;
				second.Height -= first.Height;
			}
			else
			{
				first.Width = rc.Width / 2;
				second.X += first.Width;
				second.Width -= first.Width;
			}
			Fill(gr, first, Mix(baseColor, 0.2f), Mix(baseColor, 0.5f), direction);
			Fill(gr, second, baseColor, Mix(baseColor, 0.7f), direction);
		}

		/// <summary>
		/// Returns white with the given share of color.
		/// </summary>
		private static Color Mix(Color color, float share)
		{
			return Color.FromArgb(
				(int)(255 + (color.R - 255) * share),
				(int)(255 + (color.G - 255) * share),
				(int)(255 + (color.B - 255) * share));
		}

		private static void Fill(Graphics gr, Rectangle rc, Color start, Color end, FillDirection direction)
		{
			if (rc.Width <= 0 || rc.Height <= 0)
				return;

			if (Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				Win32Helper.TRIVERTEX[] vertices = new Win32Helper.TRIVERTEX[] {
					new Win32Helper.TRIVERTEX(rc.X, rc.Y, start),
					new Win32Helper.TRIVERTEX(rc.Right, rc.Bottom, end) };
				Win32Helper.GRADIENT_RECT[] mesh = new Win32Helper.GRADIENT_RECT[] { new Win32Helper.GRADIENT_RECT(0, 1) };
				IntPtr hdc = gr.GetHdc();
				try
				{
					Win32Helper.GradientFill(hdc, vertices, 2, mesh, 1, (uint)direction);
				}
				finally
				{
					gr.ReleaseHdc(hdc);
				}
				return;
			}

			using (LinearGradientBrush brush = new LinearGradientBrush(rc, start, end,
				direction == FillDirection.Vertical ? LinearGradientMode.Vertical : LinearGradientMode.Horizontal))
			{
				// Flipped tiling keeps the edge rows from taking the far colour.
				brush.WrapMode = WrapMode.TileFlipXY;
				gr.FillRectangle(brush, rc);
			}
		}
	}
}
