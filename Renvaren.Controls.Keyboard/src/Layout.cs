namespace Renvaren.Controls.Keyboard
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Globalization;
	using System.Windows.Forms;

	/// <summary>
	/// One page of keys (letters, digits...) with the look they are drawn in.
	/// </summary>
	public class Layout : IDisposable
	{
		/// <summary>
		/// When true, the Copy, Paste, Cut and Backspace icons fill the whole key; otherwise they
		/// are drawn at their own size in the key's centre. Shared by all layouts.
		/// </summary>
		internal static bool m_StretchImage;
		/// <summary>
		/// When true, a rectangle is drawn around every key's Bounds. Shared by all layouts.
		/// </summary>
		internal static bool DebugMode;

		internal Keyboard m_Owner;
		private string m_Name;
		private int m_Width;
		private int m_Height;
		private List<KeyDescriptor> m_KeyDescriptors = new List<KeyDescriptor>();
		private KeyDescriptor m_PressedKey;

		private Bitmap m_BackspaceImage;
		private Bitmap m_CopyImage;
		private Bitmap m_PasteImage;
		private Bitmap m_CutImage;
		private Color m_KeyColor = Color.Gainsboro;
		private Color m_PressedKeyColor = Color.DimGray;
		private Color m_BorderColor = Color.Black;
		private Color m_TextColor = Color.Black;
		private Font m_Font = new Font(FontFamily.GenericSansSerif, 8f, FontStyle.Regular);

		/// <summary>
		/// Gets or sets the name of the layout.
		/// </summary>
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		/// <summary>
		/// Gets or sets the width in control pixels. LoadXml scales the layout file's width by the
		/// VGA offset.
		/// </summary>
		public int Width
		{
			get { return m_Width; }
			set
			{
				m_Width = value;
				if (m_Owner != null)
					m_Owner.OnResizeRequired();
			}
		}

		/// <summary>
		/// Gets or sets the height, in the same units as Width.
		/// </summary>
		public int Height
		{
			get { return m_Height; }
			set
			{
				m_Height = value;
				if (m_Owner != null)
					m_Owner.OnResizeRequired();
			}
		}

		/// <summary>
		/// Gets the keys of the layout.
		/// </summary>
		public List<KeyDescriptor> KeyDescriptors
		{
			get { return m_KeyDescriptors; }
		}

		/// <summary>
		/// Gets or sets the icon of a Backspace key ({BACKSPACE}, {BS}, {BKSP} or Keys.Back).
		/// </summary>
		public Bitmap BackspaceImage
		{
			get { return m_BackspaceImage; }
			set { m_BackspaceImage = value; }
		}

		/// <summary>
		/// Gets or sets the icon of a {COPY} key.
		/// </summary>
		public Bitmap CopyImage
		{
			get { return m_CopyImage; }
			set { m_CopyImage = value; }
		}

		/// <summary>
		/// Gets or sets the icon of a {PASTE} key.
		/// </summary>
		public Bitmap PasteImage
		{
			get { return m_PasteImage; }
			set { m_PasteImage = value; }
		}

		/// <summary>
		/// Gets or sets the icon of a {CUT} key.
		/// </summary>
		public Bitmap CutImage
		{
			get { return m_CutImage; }
			set { m_CutImage = value; }
		}

		/// <summary>
		/// Gets or sets the face colour of a key that is not pressed.
		/// </summary>
		public Color KeyColor
		{
			get { return m_KeyColor; }
			set { m_KeyColor = value; }
		}

		/// <summary>
		/// Gets or sets the face colour of a pressed key.
		/// </summary>
		public Color PressedKeyColor
		{
			get { return m_PressedKeyColor; }
			set { m_PressedKeyColor = value; }
		}

		/// <summary>
		/// Gets or sets the colour of the key outlines.
		/// </summary>
		public Color BorderColor
		{
			get { return m_BorderColor; }
			set { m_BorderColor = value; }
		}

		/// <summary>
		/// Gets or sets the colour of the key text.
		/// </summary>
		public Color TextColor
		{
			get { return m_TextColor; }
			set { m_TextColor = value; }
		}

		/// <summary>
		/// Gets or sets the font of the key text.
		/// </summary>
		public Font Font
		{
			get { return m_Font; }
			set { m_Font = value; }
		}

		/// <summary>
		/// Draws every key when changedKeys is empty, else only those keys. The caller has
		/// already cleared what is drawn over.
		/// </summary>
		public void Draw(Graphics gr, Rectangle aRect, List<KeyDescriptor> changedKeys)
		{
			List<KeyDescriptor> keys = changedKeys.Count == 0 ? m_KeyDescriptors : changedKeys;
			for (int i = 0, c = keys.Count; i < c; i++)
				DrawKey(gr, keys[i]);
		}

		private void DrawKey(Graphics gr, KeyDescriptor aKey)
		{
			Rectangle r = aKey.Bounds;
			if (r.Width < 3 || r.Height < 3)
				return;

			// The face, an outline without its corner pixels and one pixel inside each corner
			// give the key rounded corners.
			gr.FillRectangle(CustomKeyboard.GetBrush(aKey.Pressed ? m_PressedKeyColor : m_KeyColor),
				r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);
			Pen p = CustomKeyboard.GetPen(m_BorderColor);
			gr.DrawLine(p, r.Left + 2, r.Top, r.Right - 3, r.Top);
			gr.DrawLine(p, r.Left + 2, r.Bottom - 1, r.Right - 3, r.Bottom - 1);
			gr.DrawLine(p, r.Left, r.Top + 2, r.Left, r.Bottom - 3);
			gr.DrawLine(p, r.Right - 1, r.Top + 2, r.Right - 1, r.Bottom - 3);
			CustomKeyboard.DrawPixel(gr, m_BorderColor, r.Left + 1, r.Top + 1);
			CustomKeyboard.DrawPixel(gr, m_BorderColor, r.Right - 2, r.Top + 1);
			CustomKeyboard.DrawPixel(gr, m_BorderColor, r.Left + 1, r.Bottom - 2);
			CustomKeyboard.DrawPixel(gr, m_BorderColor, r.Right - 2, r.Bottom - 2);

			Bitmap img = KeyImage(aKey);
			if (img != null)
			{
				if (m_StretchImage)
					gr.DrawImage(img, r, new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
				else
					gr.DrawImage(img, r.X + (r.Width - img.Width) / 2, r.Y + (r.Height - img.Height) / 2);
			}
			else if (aKey.KeyText.Length > 0)
			{
				SizeF s = gr.MeasureString(aKey.KeyText, m_Font);
				gr.DrawString(aKey.KeyText, m_Font, CustomKeyboard.GetBrush(m_TextColor),
					r.X + (r.Width - s.Width) / 2, r.Y + (r.Height - s.Height) / 2);
			}

			if (DebugMode)
				gr.DrawRectangle(CustomKeyboard.GetPen(Color.Red), r.X, r.Y, r.Width - 1, r.Height - 1);
		}

		/// <summary>
		/// The icon a special key shows instead of its text, or null.
		/// </summary>
		private Bitmap KeyImage(KeyDescriptor aKey)
		{
			if (aKey.KeyValueSource == KeyValueSourceType.Keys)
				return aKey.Keys == Keys.Back ? m_BackspaceImage : null;

			switch (aKey.KeyText.ToUpper(CultureInfo.InvariantCulture))
			{
				case "{BACKSPACE}":
				case "{BS}":
				case "{BKSP}":
					return m_BackspaceImage;
				case "{COPY}":
					return m_CopyImage;
				case "{PASTE}":
					return m_PasteImage;
				case "{CUT}":
					return m_CutImage;
			}
			return null;
		}

		/// <summary>
		/// Returns the key under the mouse, marked pressed and remembered for OnMouseUp, or null.
		/// </summary>
		public KeyDescriptor OnMouseDown(MouseEventArgs e)
		{
			m_PressedKey = null;
			for (int i = 0, c = m_KeyDescriptors.Count; i < c; i++)
			{
				if (m_KeyDescriptors[i].Bounds.Contains(e.X, e.Y))
				{
					m_PressedKey = m_KeyDescriptors[i];
					m_PressedKey.Pressed = true;
					break;
				}
			}
			return m_PressedKey;
		}

		/// <summary>
		/// Returns the key pressed at OnMouseDown, or null, and forgets it.
		/// </summary>
		public KeyDescriptor OnMouseUp(MouseEventArgs e)
		{
			KeyDescriptor aKey = m_PressedKey;
			m_PressedKey = null;
			return aKey;
		}

		/// <summary>
		/// Disposes the images and the font.
		/// </summary>
		public void Dispose()
		{
			if (m_BackspaceImage != null) m_BackspaceImage.Dispose();
			if (m_CopyImage != null) m_CopyImage.Dispose();
			if (m_PasteImage != null) m_PasteImage.Dispose();
			if (m_CutImage != null) m_CutImage.Dispose();
			m_BackspaceImage = m_CopyImage = m_PasteImage = m_CutImage = null;
			if (m_Font != null) m_Font.Dispose();
			m_Font = null;
		}
	}
}
