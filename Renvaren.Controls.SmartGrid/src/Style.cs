using System;
using System.ComponentModel;
using System.Drawing;

namespace Renvaren.Controls.SmartGrid
{
	/// <summary>
	/// Defines style for smart grid or column cells.
	/// </summary>
	public class Style : Component
	{
		#region Events
		/// <summary>
		/// Raised by every property setter only when the stored value actually changes; a setter
		/// that assigns an equal value raises nothing.
		/// </summary>
		internal event EventHandler Changed;
		#endregion

		#region Defaults

		/// <summary>
		/// Default name of the style returned by style's Name property if the name is not specified in the designer.
		/// </summary>
		public const string DefaultName = "";

		#endregion

		#region Variables


		/// <summary>
		/// Null means no format string is set: the getter reports "{0}" and Format falls back to
		/// Convert.ToString.
		/// </summary>
		private string m_FormatString = null;
		private string m_Name = DefaultName;
		private ImagePosition m_ImagePosition = ImagePosition.None;
		private Color	m_CheckBoxBackColor = Color.White;
		private Color	m_CheckBoxForeColor = Color.Black;
		private Color	m_BackColor = Color.Transparent;
		private Color	m_ForeColor = Color.Transparent;
		private Color	m_DisabledColor = Color.Transparent;
		private System.Drawing.Font m_Font = SmartGrid.DefaultFont;
		private System.Drawing.Font m_designTimeFont = SmartGrid.DefaultFont;
		private Alignment m_TextAlignment = Alignment.Default;
		private Color	m_TransparentColor = Color.Transparent;
		bool m_AutoTransparent = false;
		bool m_AutoResize = false;
		private Alignment m_ImageAlignment = Alignment.Default;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new style object.
		/// </summary>
		public Style()
		{
		}

		/// <summary>
		/// Initializes a new style object from another style.
		/// </summary>
		/// <param name="style">Style to be used as a source</param>
		public Style(Style style)
		{
			m_FormatString = style.m_FormatString;
			// The copy never takes the source's name, so a clone starts unnamed and cannot clash
			// with the source when looked up by name.
			m_Name = DefaultName;
			m_ImagePosition = style.m_ImagePosition;
			m_BackColor = style.m_BackColor;
			m_ForeColor = style.m_ForeColor;
			m_DisabledColor = style.m_DisabledColor;
			// The font reference is shared with the source, not duplicated.
			m_Font = style.m_Font;
			m_TextAlignment = style.m_TextAlignment;
			m_TransparentColor = style.m_TransparentColor;
			m_AutoTransparent = style.m_AutoTransparent;
			m_AutoResize = style.m_AutoResize;
			m_ImageAlignment = style.m_ImageAlignment;
			m_CheckBoxBackColor = style.m_CheckBoxBackColor;
			m_CheckBoxForeColor = style.m_CheckBoxForeColor;
		}

		/// <summary>
		/// Creates new instance of the <see cref="Style"/> class which is a copy of this instance of the <see cref="Style"/>.
		/// </summary>
		public virtual Style Clone()
		{
			return new Style(this);
		}

		#endregion

		#region Internal methods
		/// <summary>
		/// Called when the style changes
		/// </summary>
		protected void OnStyleChanged()
		{
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		#endregion

		#region Public methods and properties

		/// <summary>
		/// Gets or sets name of the style.
		/// </summary>
		public string Name
		{
			get
			{
				// In the designer the site name is the style's name; at run time the stored field
				// is used.
				if (this.Site != null && this.Site.DesignMode)
					return this.Site.Name;
				else
					return m_Name;
			}
			set
			{
				// Null is turned into DefaultName, so Name never holds null.
				if (value == null)
					value = Style.DefaultName;
				m_Name = value;
				if (this.Site != null && this.Site.DesignMode)
					this.Site.Name = value;
			}
		}

		/// <summary>
		/// Gets of sets formatting string used to display cell's value.
		/// </summary>
		public string FormatString
		{
			get
			{
				return m_FormatString == null ? "{0}" : m_FormatString;
			}
			set
			{
				// Setting "{0}" is stored as null, so it and an unset format compare equal and
				// "{0}" is never serialized as an explicit value.
				if (value == "{0}")
					value = null;

				if (m_FormatString != value)
				{
					m_FormatString = value;
					OnStyleChanged();
				}
			}
		}

		/// <summary>
		/// Gets or setst position of the image.
		/// </summary>
		public ImagePosition ImagePosition
		{
			get
			{
				return m_ImagePosition;
			}
			set
			{
				if (value != m_ImagePosition)
				{
					m_ImagePosition = value;
					OnStyleChanged();
				}
			}
		}
		/// <summary>
		/// Return true if Designer should serialize ImagePosition; otherwise false.
		/// </summary>
		/// <returns>True if Designer should serialize ImagePosition; otherwise false.</returns>
		protected virtual bool ShouldSerializeImagePosition()
		{
			if (this.Site != null && this.Site.DesignMode)
			{
				// When the designer reports the component as localizable, the value is always
				// serialized, even if it is the default.
				object result = ReflectionHelper.InvokeStaticMethod("Design.StyleDesigner", "IsLocalizable", new object[] { this.Site });
				if (result is bool && (bool)result == true)
					return true;
			}

			// Outside localization only a non-default position is serialized.
			return m_ImagePosition != ImagePosition.None;
		}

		/// <summary>
		/// Gets or setst color of the background.
		/// </summary>
		public Color BackColor
		{
			get
			{
				return m_BackColor;
			}
			set
			{
				if (value != m_BackColor)
				{
					m_BackColor = value;
					OnStyleChanged();
				}
			}
		}
		/// <summary>
		/// Gets or setst color of the foreground.
		/// </summary>
		public Color ForeColor
		{
			get
			{
				return m_ForeColor;
			}
			set
			{
				if (value != m_ForeColor)
				{
					m_ForeColor = value;
					OnStyleChanged();
				}
			}
		}

		/// <summary>
		/// Gets or setst color of the disabled cells.
		/// </summary>
		public Color DisabledColor
		{
			get
			{
				return m_DisabledColor;
			}
			set
			{
				if (value != m_DisabledColor)
				{
					m_DisabledColor = value;
					OnStyleChanged();
				}
			}
		}
		/// <summary>
		/// Gets or setst font of the text.
		/// </summary>
		public System.Drawing.Font Font
		{
			get
			{
				return m_Font;
			}
			set
			{
				// A null font is ignored and the current font is kept, so m_Font is never null and
				// Equals below cannot throw.
				if (value == null)
					return;
				if (!m_Font.Equals(value))
				{
					m_Font = value;
					OnStyleChanged();
				}
			}
		}
		/// <summary>
		/// Return true if Designer should serialize Font; otherwise false.
		/// </summary>
		/// <returns>True if Designer should serialize Font; otherwise false.</returns>
		protected virtual bool ShouldSerializeFont()
		{
			// Compared by value with the grid default, so an equal font built separately is not
			// serialized.
			return !m_Font.Equals(SmartGrid.DefaultFont);
		}

		/// <summary>
		/// Gets or setst alignment of the text.
		/// </summary>
		public Alignment TextAlignment
		{
			get
			{
				return m_TextAlignment;
			}
			set
			{
				if (value != m_TextAlignment)
				{
					m_TextAlignment = value;
					OnStyleChanged();
				}
			}
		}
		/// <summary>
		/// Return true if Designer should serialize TextAlignment; otherwise false.
		/// </summary>
		/// <returns>True if Designer should serialize TextAlignment; otherwise false.</returns>
		protected virtual bool ShouldSerializeTextAlignment()
		{
			if (this.Site != null && this.Site.DesignMode)
			{
				object result = ReflectionHelper.InvokeStaticMethod("Design.StyleDesigner", "IsLocalizable", new object[] { this.Site });
				if (result is bool && (bool)result == true)
					return true;
			}

			return m_TextAlignment != Alignment.Default;
		}

		/// <summary>
		/// Gets or setst transparent color of this style.
		/// </summary>
		public Color TransparentColor
		{
			get
			{
				return m_TransparentColor;
			}
			set
			{
				if (value != m_TransparentColor)
				{
					m_TransparentColor = value;
					OnStyleChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the background of the image with the same color as the top-left pixel in the image should be drawn transparent.
		/// </summary>
		public bool AutoTransparent
		{
			get
			{
				return m_AutoTransparent;
			}
			set
			{
				if (value != m_AutoTransparent)
				{
					m_AutoTransparent = value;
					OnStyleChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the cell should be resized if an image would not fit it.
		/// </summary>
		public bool AutoResize
		{
			get
			{
				return m_AutoResize;
			}
			set
			{
				if (value != m_AutoResize)
				{
					m_AutoResize = value;
					OnStyleChanged();
				}
			}
		}

		/// <summary>
		/// Gets or setst alignment of the image.
		/// </summary>
		public Alignment ImageAlignment
		{
			get
			{
				return m_ImageAlignment;
			}
			set
			{
				if (value != m_ImageAlignment)
				{
					m_ImageAlignment = value;
					OnStyleChanged();
				}
			}
		}
		/// <summary>
		/// Return true if Designer should serialize ImageAlignment; otherwise false.
		/// </summary>
		/// <returns>True if Designer should serialize ImageAlignment; otherwise false.</returns>
		protected virtual bool ShouldSerializeImageAlignment()
		{
			if (this.Site != null && this.Site.DesignMode)
			{
				object result = ReflectionHelper.InvokeStaticMethod("Design.StyleDesigner", "IsLocalizable", new object[] { this.Site });
				if (result is bool && (bool)result == true)
					return true;
			}
			return m_ImageAlignment != Alignment.Default;
		}

		/// <summary>
		/// Gets or sets style's CheckBox BackColor.
		/// </summary>
		public Color CheckBoxBackColor 
		{
			get
			{
				return m_CheckBoxBackColor;
			}
			set
			{
				if (value != m_CheckBoxBackColor)
				{
					m_CheckBoxBackColor = value;
					OnStyleChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets style's CheckBox ForeColor.
		/// </summary>
		public Color CheckBoxForeColor 
		{
			get
			{
				return m_CheckBoxForeColor;
			}
			set
			{
				if (value != m_CheckBoxForeColor)
				{
					m_CheckBoxForeColor = value;
					OnStyleChanged();
				}
			}
		}

		#endregion

		/// <summary>
		/// Formats specified data using FormatString from this style.
		/// </summary>
		/// <param name="data">Data to format.</param>
		/// <returns>Formatted data.</returns>
		internal protected virtual string Format(object data)
		{
			// With no format string, Convert.ToString gives an empty string for null data; with
			// one, data fills placeholder {0}, e.g. "{0:N2}" with 3.5 gives "3.50" under an
			// English culture.
			if (m_FormatString == null)
				return Convert.ToString(data);
			else
				return string.Format(m_FormatString, data);
		}
	}
}
