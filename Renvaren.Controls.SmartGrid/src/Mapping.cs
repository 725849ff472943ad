using System;
using System.Collections;
using System.ComponentModel;

namespace Renvaren.Controls.SmartGrid
{
	/// <summary>
	/// Maps field names to the values of a row's data. It either wraps the property descriptors of
	/// a bound list, or maps names to positions in a row held as an object array (rows read by the
	/// DataConnector and rows made by hand).
	/// </summary>
	public class Mapping
	{
		private PropertyDescriptorCollection m_descriptors;
		private string[] m_names;

		/// <summary>
		/// Creates a mapping over the property descriptors of a bound list's items.
		/// </summary>
		/// <param name="descriptors">descriptors of the list items</param>
		public Mapping(PropertyDescriptorCollection descriptors)
		{
			m_descriptors = descriptors;
			m_names = new string[descriptors.Count];
			for (int i = 0; i < m_names.Length; i++)
				m_names[i] = descriptors[i].Name;
		}

		/// <summary>
		/// Creates a mapping over rows held as object arrays, where field i is item i.
		/// </summary>
		/// <param name="names">field names in field order</param>
		/// <param name="types">field types in field order, or null when they are not known</param>
		public Mapping(string[] names, Type[] types)
		{
			m_names = names;
			PropertyDescriptor[] fields = new PropertyDescriptor[names.Length];
			for (int i = 0; i < names.Length; i++)
				fields[i] = new FieldDescriptor(names[i], i, types != null && types[i] != null ? types[i] : typeof(object));
			m_descriptors = new PropertyDescriptorCollection(fields, true);
		}

		/// <summary>
		/// Gets the number of fields.
		/// </summary>
		public int FieldCount
		{
			get { return m_names.Length; }
		}

		/// <summary>
		/// Gets the field names in field order.
		/// </summary>
		public string[] Names
		{
			get { return m_names; }
		}

		/// <summary>
		/// Returns the descriptors that read and write the fields of a row's data.
		/// </summary>
		public PropertyDescriptorCollection GetPropertyDescriptors()
		{
			return m_descriptors;
		}

		/// <summary>
		/// Reads and writes one position of a row's list. A value of another type than the field's
		/// is refused, so that Row converts it to the field type first.
		/// </summary>
		private class FieldDescriptor : PropertyDescriptor
		{
			private int m_ordinal;
			private Type m_type;

			public FieldDescriptor(string name, int ordinal, Type type) : base(name, null)
			{
				m_ordinal = ordinal;
				m_type = type;
			}

			public override Type ComponentType
			{
				get { return typeof(IList); }
			}

			public override bool IsReadOnly
			{
				get { return false; }
			}

			public override Type PropertyType
			{
				get { return m_type; }
			}

			public override object GetValue(object component)
			{
				return ((IList)component)[m_ordinal];
			}

			public override void SetValue(object component, object value)
			{
				if (value != null && value != DBNull.Value && !m_type.IsInstanceOfType(value))
					throw new ArgumentException("The value is not of the field's type.", "value");
				((IList)component)[m_ordinal] = value;
				OnValueChanged(component, EventArgs.Empty);
			}

			public override bool CanResetValue(object component)
			{
				return false;
			}

			public override void ResetValue(object component)
			{
			}

			public override bool ShouldSerializeValue(object component)
			{
				return false;
			}
		}
	}
}
