namespace Renvaren.Controls.Keyboard
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Reflection;

	/// <summary>
	/// Sets the properties named in a keyboard XML file on the control, its layouts and keys.
	/// </summary>
	internal class CustKeybConversion
	{
		private ISite m_Site;
		private CustomKeyboard.DesignTimeCallback m_DesignTimeCallback;

		public CustKeybConversion(ISite site, CustomKeyboard.DesignTimeCallback dtc)
		{
			m_Site = site;
			m_DesignTimeCallback = dtc;
		}

		/// <summary>
		/// Sets the public property aName of aTarget. A string is converted to the property's type
		/// as an invariant string by the type's converter, e.g. "0, 0, 24, 24", "Red", "Back" or
		/// "true"; any other value is set as it is. Throws when the property is missing or the
		/// value does not convert.
		/// </summary>
		public void SetProperty(object aTarget, string aName, object aValue)
		{
			PropertyInfo pi = FindProperty(aTarget.GetType(), aName);
			string s = aValue as string;
			if (s != null && pi.PropertyType != typeof(string))
				aValue = TypeDescriptor.GetConverter(pi.PropertyType).ConvertFromInvariantString(s);

			// In the designer the change goes through the property descriptor, so that the
			// designer sees it.
			if (m_Site != null && m_Site.DesignMode)
				TypeDescriptor.GetProperties(aTarget)[aName].SetValue(aTarget, aValue);
			else
				pi.SetValue(aTarget, aValue, null);
		}

		/// <summary>
		/// The most derived public property of that name, so that a property hidden with new
		/// (CustomKeyboard.Size) is found once.
		/// </summary>
		private static PropertyInfo FindProperty(Type aType, string aName)
		{
			for (Type t = aType; t != null; t = t.BaseType)
			{
				PropertyInfo pi = t.GetProperty(aName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (pi != null && pi.CanWrite)
					return pi;
			}
			throw new MissingMemberException(aType.Name, aName);
		}

		/// <summary>
		/// Decodes an image stored as Base64 of its file.
		/// </summary>
		public static Bitmap ImageFromString(string aData)
		{
			return new Bitmap(new MemoryStream(Convert.FromBase64String(aData)));
		}
	}
}
