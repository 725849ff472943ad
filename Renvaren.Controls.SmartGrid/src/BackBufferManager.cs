using System;
using System.Drawing;
using System.Windows.Forms;

namespace Renvaren.Controls.SmartGrid
{
	/// <summary>
	/// One back buffer, and one temporary buffer for scrolling, shared by all grids and reference
	/// counted. The bitmaps grow when a grid asks for more than they hold; each keeps one Graphics,
	/// which callers do not dispose.
	/// </summary>
	internal static class BackBufferManager
	{
		private static int s_refCount;
		private static Bitmap s_backImage;
		private static Graphics s_backGraphics;
		private static Bitmap s_tempImage;
		private static Graphics s_tempGraphics;
		private static Control s_owner;
		private static int s_generation;
		private static int s_ownerGeneration;

		public static void AddRef()
		{
			++s_refCount;
		}

		/// <summary>
		/// Frees the buffers when the last reference is released.
		/// </summary>
		public static void Release()
		{
			if (--s_refCount > 0)
				return;
			s_refCount = 0;
			Free(ref s_backImage, ref s_backGraphics);
			Free(ref s_tempImage, ref s_tempGraphics);
			s_owner = null;
		}

		/// <summary>
		/// True when control was the last one drawn into the back buffer and the buffer was not
		/// made anew since; control is then recorded as the one drawing into it.
		/// </summary>
		public static bool IsValid(Control control)
		{
			bool valid = s_owner == control && s_ownerGeneration == s_generation && s_backImage != null;
			s_owner = control;
			s_ownerGeneration = s_generation;
			return valid;
		}

		public static Graphics GetBackBufferGraphics(int width, int height)
		{
			Ensure(ref s_backImage, ref s_backGraphics, width, height, true);
			return s_backGraphics;
		}

		public static Bitmap GetBackBufferImage(int width, int height)
		{
			Ensure(ref s_backImage, ref s_backGraphics, width, height, true);
			return s_backImage;
		}

		public static Graphics GetTempGraphics(int width, int height)
		{
			Ensure(ref s_tempImage, ref s_tempGraphics, width, height, false);
			return s_tempGraphics;
		}

		public static Bitmap GetTempImage(int width, int height)
		{
			Ensure(ref s_tempImage, ref s_tempGraphics, width, height, false);
			return s_tempImage;
		}

		private static void Ensure(ref Bitmap image, ref Graphics graphics, int width, int height, bool back)
		{
			if (image != null && image.Width >= width && image.Height >= height)
				return;
			int w = Math.Max(1, width);
			int h = Math.Max(1, height);
			if (image != null)
			{
				w = Math.Max(w, image.Width);
				h = Math.Max(h, image.Height);
			}
			Free(ref image, ref graphics);
			image = new Bitmap(w, h);
			graphics = Graphics.FromImage(image);
			if (back)
				++s_generation;
		}

		private static void Free(ref Bitmap image, ref Graphics graphics)
		{
			if (graphics != null)
				graphics.Dispose();
			if (image != null)
				image.Dispose();
			graphics = null;
			image = null;
		}
	}
}
