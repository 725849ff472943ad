using System;
using System.Windows.Forms;
using System.Collections;
using System.Data;

namespace Renvaren.Controls.SmartGrid
{
	/// <summary>
	/// Represents a row of the grid.
	/// </summary>
	public class Row
	{
		/// <summary>
		/// Creates a row bound to the specified data
		/// </summary>
		/// <param name="data">data connected to the row</param>
		/// <returns>a new dynamic row</returns>
		public static Row BindTo(object data)
		{
			// No mapping is passed, so name lookups on this row use the data object's own
			// properties.
			return new Row(SmartGrid.DefaultRowHeight, data, null);
		}

		/// <summary>
		/// Creates non dynamic row with default row height. 
		/// </summary>
		public Row() : this((IList) null) {}
		/// <summary>
		/// Creates non dynamic row with the specified row height and items. 
		/// </summary>
		/// <param name="height">row height</param>
		/// <param name="list">list of all items for given row</param>
		public Row(int height, IList list) : this(height, list, null) {}

		private int m_height;
		private bool m_enabled = true;
		private object m_data;
		private Mapping m_map;

		/// <summary>
		/// A row either holds its data directly or holds a manager and collection to fetch the data
		/// from on first read.
		/// </summary>
		private CurrencyManager m_manager;
		private RowCollection m_rowCollection;

		internal Row(int height, object data, Mapping map)
		{
			m_height = height;
			m_data = data;
			m_map = map;

			m_manager = null;
			m_rowCollection = null;
		}

		/// <summary>
		/// m_data stays null here, so the first read of Data loads the item at this row's position
		/// in the manager's list.
		/// </summary>
		internal Row(int height, CurrencyManager manager, RowCollection collection, Mapping map)
		{
			m_height = height;
			m_data = null;
			m_map = map;

			m_manager = manager;
			m_rowCollection = collection;
		}

		//*****************************************


		/// <summary>
		/// Creates non dynamic row with default row height and specified count of items
		/// </summary>
		/// <param name="count">count of data items</param>
		public Row(int count) : this(SmartGrid.DefaultRowHeight, new Object[count], null) {}

		/// <summary>
		/// Creates non dynamic row with default row height 
		/// and specified data bound to it
		/// </summary>
		/// <param name="list">data bound to row</param>
		public Row(IList list) : this(SmartGrid.DefaultRowHeight, list, null) {}

		/// <summary>
		///  Creates non dynamic row with default row height 
		///  and specified data bound to it
		/// </summary>
		/// <param name="list">data bound to row</param>
		/// <param name="map">`mapping of db fields and data gridcolumns</param>
		public Row(IList list, Mapping map) : this(SmartGrid.DefaultRowHeight, list, map) {}

		/// <summary>
		/// Creates non dynamic row with default row height and one item for each mapped field
		/// </summary>
		/// <param name="map">mapping for data row</param>
		public Row(Mapping map) : this(SmartGrid.DefaultRowHeight, new Object[map.FieldCount], map) {}

		//*****************************************
		/// <summary>
		/// Gets the underlying data object associated with data row
		/// </summary>
		public object Data
		{
			get 
			{
				if(m_data == null && m_manager != null && m_rowCollection != null)
				{
					// The row's position in the collection selects the list item. The result is
					// cached in m_data until Reset clears it.
					int sp = m_rowCollection.IndexOf(this);
					m_data = m_manager.List[sp];
				}
				return m_data;	
			}
		}

		internal void Reset()
		{
			// On a manager-backed row, the next Data read fetches the item again. A row built with
			// a data object and no manager keeps null from here on.
			m_data = null;
		}

		/// <summary>
		/// Gets or sets the underlying data object as an string array, if Row.Data
		/// is null the empty array is returned, if data object associated with row
		/// is not an string array, than null is returned
		/// </summary>
		public string[] StringData
		{
			get 
			{
				if (Data is string[]) 
					return (string[]) Data;
				else if (Data == null) 
					return new string[0];

				return null;
			}
			set 
			{
				// This stores any array, including null, directly. On a manager-backed row, null
				// makes the next read fetch from the list again.
				m_data = value;
			}
		}

		//*****************************************
		/// <summary>
		/// Gets or sets row height - if row creates dynamic row
		/// </summary>
		public int Height
		{
			get { return m_height; }
			set 
			{
				// No range check is made, so zero or negative heights are stored as given.
				if(m_height != value) {

					m_height = value;

				}		
			}
		}

		//*****************************************
		/// <summary>
		/// True if the this row is the header row, otherwise false
		/// </summary>
		public bool IsHeader
		{
			// A header row carries the grid's ColumnCollection as its data.
			get { return Data is ColumnCollection; }
		}

		//*****************************************
		/// <summary>
		/// Gets or sets data item of underlying data object at given index,
		/// it only works if underlying data object is IList. If the Row.Data
		/// is not an IList or if index is invalid null is returned
		/// </summary>
		public object this[int index]
		{
			get 
			{
				// Non-list data or an out-of-range index gives null, and the setter then does
				// nothing.
				if(Data is IList && index >= 0 && index < ((IList) Data).Count) 
					return ((IList) Data)[index];
				return null;
			}
			set
			{
				if(Data is IList && index >= 0 && index < ((IList) Data).Count)
					((IList) Data)[index] = value;
			}
		}

		/// <summary>
		/// Gets or sets value of selected property of underlying row data object,
		/// if property with specified does not exists, null is returned on getter
		/// and nothing is done on setter
		/// </summary>
		public object this[string name]
		{
			get 
			{
				System.ComponentModel.PropertyDescriptorCollection pdc = null;
				System.ComponentModel.PropertyDescriptor pd = null;

				// A mapping takes precedence over the data object's own properties when a name is
				// resolved.
				if (m_map != null)
					pdc = m_map.GetPropertyDescriptors();
				else if (Data != null) 
					pdc = System.ComponentModel.TypeDescriptor.GetProperties(Data);

				if(pdc != null)
					pd = pdc[name];

				if(pd != null) 
					return pd.GetValue(Data);

				return null;
			}
			set
			{
				System.ComponentModel.PropertyDescriptorCollection pdc = null;
				System.ComponentModel.PropertyDescriptor pd = null;

				if (m_map != null)
					pdc = m_map.GetPropertyDescriptors();
				else if (Data != null) 
					pdc = System.ComponentModel.TypeDescriptor.GetProperties(Data);

				if(pdc != null)  
					pd = pdc[name];

				if(pd != null) 
				{
					// The value is first stored as given. If that throws, it is converted to the
					// property type with the current culture and stored again, so "42" becomes 42
					// for an int property. A failed conversion or a second failure is thrown to
					// the caller.
					try  
					{
						pd.SetValue(Data, value);
					} 
					catch 
					{
						pd.SetValue(Data, Convert.ChangeType(value, pd.PropertyType, System.Globalization.CultureInfo.CurrentCulture));
					}
				}
			}
		}

		/// <summary>
		/// Gets of sets value of underlying data based on the Column setting, if the specified
		/// column is mapped to selected data, the data is changed/returned, if the specified 
		/// column is grid header (Row.Data is ColumnCollection), the HeaderText of the specified
		/// column is returned/changed
		/// </summary>
		public object this[Column column]
		{
			get 
			{					
				if(Data == null) 
					return null;
				// Header rows are checked before DataMember, so they always return the column
				// title.
				if(Data is ColumnCollection) 
					return column.HeaderText;
				// An empty DataMember means the value is reached by the column's position.
				if(column.DataMember == "")
					return this[column.Index];
				return this[column.DataMember];
			}
			set 
			{
				if(Data is ColumnCollection)
					column.HeaderText = Convert.ToString(value);
				else if(column.DataMember == "")
					this[column.Index] = value;
				else
					this[column.DataMember] = value;
			}
		}

		//*****************************************
		/// <summary>
		/// Gets or sets the value indicating wheteher the current row is enabled. 
		/// Setting this property to false disables all of the cells in the current row.
		/// </summary>
		public bool Enabled
		{
			get { return m_enabled; }
			set 
			{
				if(m_enabled != value) {
					m_enabled = value;
				}
			}
		}
	}
}
