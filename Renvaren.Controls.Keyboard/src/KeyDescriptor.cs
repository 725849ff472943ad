namespace Renvaren.Controls.Keyboard
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Describes one key of a layout: where it is, how it is labelled and what it sends.
	/// </summary>
	public class KeyDescriptor
	{
		/// <summary>
		/// 2 on a VGA device, else 1. Key geometry is stored as the layout file gives it and
		/// multiplied by this offset.
		/// </summary>
		internal static int m_VgaOffset = 1;
		/// <summary>
		/// The factor ScaleControl last got while AutoCorrectForVgaDevice was on.
		/// </summary>
		internal static SizeF m_ScaleFactor = new SizeF(1, 1);

		/// <summary>
		/// The layout the key is in, set when that layout is added to a Keyboard.
		/// </summary>
		internal Layout m_Owner;
		private string m_Name;
		private Rectangle m_Bounds;
		private bool m_Pressed;
		private string m_KeyText = "";
		private Keys m_Keys;
		private KeyValueSourceType m_KeyValueSource = KeyValueSourceType.Keys;

		/// <summary>
		/// Gets or sets the name of the key.
		/// </summary>
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		/// <summary>
		/// Gets or sets the key's rectangle in control pixels. It is set as the layout file
		/// gives it and read scaled by the VGA offset.
		/// </summary>
		public Rectangle Bounds
		{
			get
			{
				return new Rectangle(m_Bounds.X * m_VgaOffset, m_Bounds.Y * m_VgaOffset,
					m_Bounds.Width * m_VgaOffset, m_Bounds.Height * m_VgaOffset);
			}
			set
			{
				m_Bounds = value;
				if (m_Owner != null && m_Owner.m_Owner != null)
					m_Owner.m_Owner.OnRefreshKeyRequired(this);
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates if the key is held down.
		/// </summary>
		public bool Pressed
		{
			get { return m_Pressed; }
			set { m_Pressed = value; }
		}

		/// <summary>
		/// Gets or sets the label of the key, which a String key also sends. Text in braces is
		/// sent as SendKeys tokens, e.g. {BACKSPACE}.
		/// </summary>
		public string KeyText
		{
			get { return m_KeyText; }
			set
			{
				m_KeyText = value == null ? "" : value;
				if (m_Owner != null && m_Owner.m_Owner != null)
					m_Owner.m_Owner.OnRefreshKeyRequired(this);
			}
		}

		/// <summary>
		/// Gets the codes a String key sends, one per character of KeyText.
		/// </summary>
		public uint[] Value
		{
			get
			{
				uint[] aValue = new uint[m_KeyText.Length];
				for (int i = 0; i < aValue.Length; i++)
					aValue[i] = m_KeyText[i];
				return aValue;
			}
		}

		/// <summary>
		/// Gets or sets the key code a Keys key sends.
		/// </summary>
		public Keys Keys
		{
			get { return m_Keys; }
			set { m_Keys = value; }
		}

		/// <summary>
		/// Gets or sets whether the key sends its Keys code or its KeyText.
		/// </summary>
		public KeyValueSourceType KeyValueSource
		{
			get { return m_KeyValueSource; }
			set { m_KeyValueSource = value; }
		}
	}
}
