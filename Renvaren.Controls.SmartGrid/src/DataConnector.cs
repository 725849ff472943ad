using System;
using System.ComponentModel;
using System.Data;

namespace Renvaren.Controls.SmartGrid
{
	/// <summary>
	/// The grid's forward-only query source. It runs an ADO.NET command, so any provider serves,
	/// and hands the records on one at a time, each as a new object array in field order.
	/// </summary>
	public class DataConnector : IDisposable
	{
		private IDbCommand m_command;
		private IDataReader m_reader;
		private Mapping m_mapping;
		private object[] m_current;
		private bool m_closeConnection;
		private bool m_isDesignTime;

		/// <summary>
		/// Gets or sets the command whose records are loaded. The caller sets its Connection; a
		/// closed connection is opened by Open and closed again by Close.
		/// </summary>
		[DefaultValue(null)]
		public IDbCommand Command
		{
			get { return m_command; }
			set { m_command = value; }
		}

		/// <summary>
		/// Gets the mapping of the fields of the last query. It stays valid after Close.
		/// </summary>
		[Browsable(false)]
		public Mapping Mapping
		{
			get { return m_mapping; }
		}

		/// <summary>
		/// Gets the record read by the last successful MoveNext.
		/// </summary>
		[Browsable(false)]
		public object Current
		{
			get { return m_current; }
		}

		/// <summary>
		/// Gets whether a query is open.
		/// </summary>
		[Browsable(false)]
		public bool IsOpen
		{
			get { return m_reader != null; }
		}

		/// <summary>
		/// Gets or sets whether the grid is in a designer; then Open touches no database.
		/// </summary>
		[Browsable(false), DefaultValue(false)]
		public bool IsDesignTime
		{
			get { return m_isDesignTime; }
			set { m_isDesignTime = value; }
		}

		/// <summary>
		/// Starts the query from its first record and builds the mapping from the reader's fields.
		/// Returns false when there is no command or at design time.
		/// </summary>
		public bool Open()
		{
			Close();
			if (m_isDesignTime || m_command == null)
				return false;

			if (m_command.Connection.State == ConnectionState.Closed)
			{
				m_command.Connection.Open();
				m_closeConnection = true;
			}
			try
			{
				m_reader = m_command.ExecuteReader();
			}
			catch
			{
				Close();
				throw;
			}

			string[] names = new string[m_reader.FieldCount];
			Type[] types = new Type[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				names[i] = m_reader.GetName(i);
				types[i] = m_reader.GetFieldType(i);
			}
			m_mapping = new Mapping(names, types);
			return true;
		}

		/// <summary>
		/// Reads the next record into a new Current. Returns false at the end.
		/// </summary>
		public bool MoveNext()
		{
			if (m_reader == null || !m_reader.Read())
				return false;
			m_current = new object[m_reader.FieldCount];
			m_reader.GetValues(m_current);
			return true;
		}

		/// <summary>
		/// Ends the query; the connection is closed if Open opened it. Safe to call again.
		/// </summary>
		public void Close()
		{
			if (m_reader != null)
			{
				m_reader.Close();
				m_reader = null;
			}
			if (m_closeConnection)
			{
				m_closeConnection = false;
				m_command.Connection.Close();
			}
			m_current = null;
		}

		/// <summary>
		/// Closes the query.
		/// </summary>
		public void Dispose()
		{
			Close();
		}
	}
}
