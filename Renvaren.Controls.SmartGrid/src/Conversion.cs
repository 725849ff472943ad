using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Renvaren.Controls.SmartGrid
{
	/// <summary>
	/// Applies the values of an XML layout: converts the invariant string of a Property element to
	/// the type of the named property and sets it. Image lists are shared by name.
	/// </summary>
	internal class Conversion
	{
		private static SmartGrid.DesignTimeCallback s_designTimeCallback;

		private ISite m_site;
		private Dictionary<string, ImageList> m_imageLists = new Dictionary<string, ImageList>();

		public Conversion(ISite site)
		{
			m_site = site;
		}

		/// <summary>
		/// Sets the callback of the designer that is loading a layout, or null at run time.
		/// </summary>
		public static SmartGrid.DesignTimeCallback DesignTimeCallback
		{
			get { return s_designTimeCallback; }
			set { s_designTimeCallback = value; }
		}

		/// <summary>
		/// Returns the image list of the given name. In a designer it is the component of that name;
		/// at run time a list is made on the first request and the same one is returned later.
		/// </summary>
		public ImageList GetImageList(string name)
		{
			if (name == null)
				return null;
			if (m_site != null && m_site.Container != null)
				return m_site.Container.Components[name] as ImageList;
			ImageList list;
			if (!m_imageLists.TryGetValue(name, out list))
			{
				list = new ImageList();
				m_imageLists[name] = list;
			}
			return list;
		}

		/// <summary>
		/// Parses "width, height"; throws on anything else.
		/// </summary>
		public static Size SizeFromString(string value)
		{
			return (Size)TypeDescriptor.GetConverter(typeof(Size)).ConvertFromInvariantString(value);
		}

		/// <summary>
		/// Sets the named property of target from its invariant string form. A null name is ignored.
		/// </summary>
		public void SetProperty(object target, string name, string value)
		{
			if (name == null)
				return;
			PropertyDescriptor pd = TypeDescriptor.GetProperties(target)[name];
			if (pd == null)
				throw new ArgumentException("No property " + name + " on " + target.GetType().Name, "name");

			object converted;
			if (pd.PropertyType == typeof(ImageList))
				converted = GetImageList(value);
			else if (pd.PropertyType == typeof(string))
				converted = value;
			else if (typeof(Component).IsAssignableFrom(pd.PropertyType))
			{
				// Other components (a custom edit control) can only be found in a designer's container.
				converted = (m_site != null && m_site.Container != null) ? m_site.Container.Components[value] : null;
				if (converted == null)
					throw new ArgumentException("No component named " + value, "value");
			}
			else
				converted = pd.Converter.ConvertFromInvariantString(value);
			pd.SetValue(target, converted);
		}
	}
}
