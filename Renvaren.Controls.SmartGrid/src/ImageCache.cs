using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Renvaren.Controls.SmartGrid
{
	/// <summary>
	/// Keeps the images taken from image lists, because ImageList.Images[i] makes a new image on
	/// every access.
	/// </summary>
	internal class ImageCache
	{
		/// <summary>
		/// The cache shared by all grids.
		/// </summary>
		public static readonly ImageCache GlobalCache = new ImageCache();

		private Dictionary<ImageList, Image[]> m_images = new Dictionary<ImageList, Image[]>();

		/// <summary>
		/// Returns image index of list; the caller keeps index within the list.
		/// </summary>
		public Image this[ImageList list, int index]
		{
			get
			{
				Image[] images;
				if (!m_images.TryGetValue(list, out images) || images.Length != list.Images.Count)
				{
					Clear(list);
					images = new Image[list.Images.Count];
					m_images[list] = images;
				}
				if (images[index] == null)
					images[index] = list.Images[index];
				return images[index];
			}
		}

		/// <summary>
		/// Drops the images kept for list.
		/// </summary>
		public void Clear(ImageList list)
		{
			Image[] images;
			if (m_images.TryGetValue(list, out images))
			{
				Dispose(images);
				m_images.Remove(list);
			}
		}

		/// <summary>
		/// Drops all kept images.
		/// </summary>
		public void Clear()
		{
			foreach (Image[] images in m_images.Values)
				Dispose(images);
			m_images.Clear();
		}

		private static void Dispose(Image[] images)
		{
			foreach (Image image in images)
				if (image != null)
					image.Dispose();
		}
	}
}
