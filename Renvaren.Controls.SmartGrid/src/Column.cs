using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;

namespace Renvaren.Controls.SmartGrid
{
	/// <summary>
	/// Column objcet defines a column in the SmartGrid.
	/// </summary>
	public class Column : Component
	{
		/// <summary>
		/// Parent SmartGrid that this Column belong to.
		/// </summary>
		public SmartGrid Parent;

		#region Variables

		private int		m_width;
		private int		m_minimumWidth;
		private float	m_fillWeight;
		private string	m_HeaderText;
		private string	m_DataMember;
		private string	m_ImageMember;
		private ImageList m_ImageList = null;
		private string	m_Style = null;
		private string	m_HeaderStyle = null;
		private string	m_AlternatingStyle = null;
		private string	m_SelectionStyle = null;
		private bool	m_bCustomizeCells = false;
		private bool	m_bGridLine = true;
		private Alignment	m_Alignment = Alignment.TopLeft;

		private string	m_name = null;
		private CellEditType m_cellEdit = CellEditType.None;
		private EditMode m_editMode = SmartGrid.DefaultEditMode;
		private Control m_EditingControl = null;

		private AutoSizeColumnMode m_autoSizeColumnMode = AutoSizeColumnMode.NotSet;
		private int m_autoSizeHeaderWidth = 0;
		private bool m_autoSizeHeaderRecalculate = true;
		#endregion

		#region Constructors


		/// <summary>
		/// Initializes a new column object.
		/// </summary>
		public Column()
		{
			m_width = SmartGrid.DefaultColumnWidth;
			m_minimumWidth = SmartGrid.DefaultColumnMinimumWidth;
			m_fillWeight = 100.0f;
			m_HeaderText = "";
			m_DataMember = "";
			m_ImageMember = "";
		}

		/// <summary>
		/// Initializes a new column object.
		/// </summary>
		/// <param name="width">Width of the column.</param>
		/// <param name="headerText">Text of the column header.</param>
		/// <param name="dataMember">Data member for the column.</param>
		public Column(int width, string headerText, string dataMember)
		{
			m_width = width;
			m_minimumWidth = SmartGrid.DefaultColumnMinimumWidth;
			m_fillWeight = 100.0f;
			m_HeaderText = headerText;
			m_DataMember = dataMember;
			m_ImageMember = "";
		}

		/// <summary>
		/// Initializes a new column object.
		/// </summary>
		/// <param name="column"></param>
		public Column(Column column)
		{
			m_width = column.m_width;
			m_HeaderText = column.m_HeaderText;
			m_DataMember = column.m_DataMember;
			m_ImageMember = column.m_ImageMember;
			m_ImageList = column.m_ImageList;
			// Set through the properties, which raise OnColumnChanged; Parent is still null here,
			// so no layout update follows.
			this.Style = column.Style;
			this.HeaderStyle = column.HeaderStyle;
			this.AlternatingStyle = column.AlternatingStyle;
			this.SelectionStyle = column.SelectionStyle;
			m_bCustomizeCells = column.CustomizeCells;
			m_bGridLine = column.m_bGridLine;
			m_Alignment = column.m_Alignment;
			m_autoSizeColumnMode = column.AutoSizeColumnMode;
			m_minimumWidth = column.m_minimumWidth;
			m_fillWeight = column.m_fillWeight;
			m_cellEdit = column.m_cellEdit;
			m_editMode = column.m_editMode;
			m_name = column.m_name;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Releases the resources used by the component.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			this.Parent = null;
			// The image list and the editing control may outlive the column, so its handlers
			// are taken off them.
			if (m_ImageList != null)
				m_ImageList.Disposed -= new EventHandler(OnDetachImageList);
			if (m_EditingControl != null)
				m_EditingControl.KeyDown -= new KeyEventHandler(CustomControl_KeyDown);
			base.Dispose(disposing);
		}

		/// <summary>
		///  Gets or sets the cell edit type.
		/// </summary>
		public CellEditType CellEdit
		{
			get
			{
				return m_cellEdit;
			}
			set
			{
				m_cellEdit = value;
			}
		}

		/// <summary>
		/// Gets or sets the edit mode to be used when custom edit control is used for editing.
		/// </summary>
		public EditMode EditMode
		{
			get
			{
				return m_editMode;
			}
			set
			{
				m_editMode = value;
				// Auto mode hooks the custom control's KeyDown for arrow-key navigation; any other
				// mode unhooks it. The handler is taken off first, so it is never added twice.
				if(value == EditMode.Auto)
				{
					if(CellEditCustomControl != null)
					{
						CellEditCustomControl.KeyDown -= new KeyEventHandler(CustomControl_KeyDown);
						CellEditCustomControl.KeyDown += new KeyEventHandler(CustomControl_KeyDown);
					}
				}
				else
				{
					if(CellEditCustomControl != null)
					{
						CellEditCustomControl.KeyDown -= new KeyEventHandler(CustomControl_KeyDown);
					}
				}
			}
		}
		/// <summary>
		/// Return true if Designer should serialize CellEdit; otherwise false.
		/// </summary>
		/// <returns>True if Designer should serialize CellEdit; otherwise false.</returns>
		protected virtual bool ShouldSerializeCellEdit()
		{
			return m_cellEdit != CellEditType.None;
		}

		/// <summary>
		/// Return true if Designer should serialize EditMode; otherwise false.
		/// </summary>
		/// <returns>True if Designer should serialize EditMode; otherwise false.</returns>
		protected virtual bool ShouldSerializeEditMode()
		{
			return m_editMode != SmartGrid.DefaultEditMode;
		}

		/// <summary>
		/// Gets or sets custom control used for editing.
		/// </summary>
		public Control CellEditCustomControl
		{
			get
			{
				// Reading the property adds the editing control to the parent grid's controls if
				// it is not already there.
				if (Parent != null && !Parent.Controls.Contains(m_EditingControl))
					Parent.Controls.Add(m_EditingControl);
				return m_EditingControl;
			}
			set
			{
				Control ctrl = m_EditingControl;
				// A replaced control is removed from the grid and unhooked; the new one is hidden
				// until editing starts and is hooked for keys when the mode is Auto.
				if (ctrl != value)
				{
					m_EditingControl = value;
					if (ctrl != null && Parent != null)
						Parent.Controls.Remove(ctrl);
					if (ctrl != null)
						ctrl.KeyDown -= new KeyEventHandler(CustomControl_KeyDown);

					if (value != null)
					{
						value.Hide();
						if(EditMode == EditMode.Auto)
						{
							value.KeyDown += new KeyEventHandler(CustomControl_KeyDown);
						}
					}

				}
			}
		}
		/// <summary>
		/// Return true if Designer should serialize CellEditCustomControl; otherwise false.
		/// </summary>
		/// <returns>True if Designer should serialize CellEditCustomControl; otherwise false.</returns>
		protected virtual bool ShouldSerializeCellEditCustomControl()
		{
			return m_EditingControl != null;
		}

		/// <summary>
		/// Gets or sets name of style that is used to display cells in this column.
		/// </summary>
		public string Style
		{
			get
			{
				return m_Style == null ? "" : m_Style;
			}
			set
			{
				// Compared through the getter, so null and "" count as the same; "" is stored as
				// null.
				if (this.Style != value)
				{
					if (value == "")
						value = null;

					m_Style = value;
					OnColumnChanged();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets name of style that is used to display header cell in this column.
		/// </summary>
		public string HeaderStyle
		{
			get
			{
				return m_HeaderStyle == null ? "" : m_HeaderStyle;
			}
			set
			{
				if (HeaderStyle != value)
				{
					if (value == "")
						value = null;

					m_HeaderStyle = value;
					OnColumnChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets name of style that is used to display alternating cells in this column.
		/// </summary>
		public string AlternatingStyle
		{
			get
			{
				return m_AlternatingStyle == null ? "" : m_AlternatingStyle;
			}
			set
			{
				if (AlternatingStyle != value)
				{
					if (value == "")
						value = null;

					m_AlternatingStyle = value;
					OnColumnChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets name of style that is used to display selected cells in this column.
		/// </summary>
		public string SelectionStyle
		{
			get
			{
				return m_SelectionStyle == null ? "" : m_SelectionStyle;
			}
			set
			{
				if (SelectionStyle != value)
				{
					if (value == "")
						value = null;

					m_SelectionStyle = value;
					OnColumnChanged();
				}
			}
		}

		/// <summary>
		/// Gets or sets width of the column.
		/// </summary>
		public int Width
		{
			get
			{
				return m_width;
			}
			set
			{
				if (m_width != value)
				{
					// Negative widths are clamped to 0; the grid gets the old width so it can
					// relayout.
					if (value < 0)
						value = 0;
					int oldWidth = m_width;
					m_width = value;
					if (Parent != null)
						Parent.OnColumnResize(new ColumnResizeEventArgs(this, oldWidth));
				}
			}
		}
		
		/// <summary>
		/// Gets or sets minimum width this column.
		/// </summary>
		public int MinimumWidth
		{
			get
			{
				return m_minimumWidth;
			}
			set
			{
				if (m_minimumWidth != value)
					m_minimumWidth = value;
			}
		}
		
		/// <summary>
		/// Gets or sets relative width of this column within collection of columns that have 
		/// <see cref="AutoSizeColumnMode"/> set to <see cref="AutoSizeColumnMode.Fill"/>.
		/// Width of the fill column is in proportion to the width of a grid divided by sum of all fill weights.
		/// </summary>
		public float FillWeight
		{
			get
			{
				return m_fillWeight;
			}
			set
			{
				if (m_fillWeight != value)
				{
					// Zero or negative weights throw, which keeps the fill division in
					// GetPreferredWidth from dividing by zero when this column is the only fill
					// column.
					if (value <= 0)
						throw new ArgumentOutOfRangeException("FillWeight", string.Format("Value of '{1}' is not valid for '{0}'. '{0}' must be greater than {2}", "FillWeight", value.ToString(CultureInfo.CurrentCulture), (0.0f).ToString(CultureInfo.CurrentCulture)));

					m_fillWeight = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets auto size mode of this colmn.
		/// </summary>
		/// <example>
		/// <code>
		/// 
		/// // This sample shows how to create auto sizing columns. 
		/// 
		/// // The first column has HeaderText "Col1". 
		/// // The second column has HeaderText "Col2". 
		/// // The third column has HeaderText "Col3" and is sized to accommodate the header text.
		/// // The fourth column will use the remaining space. 
		/// Column col = sg.Columns.Add("Col1", "Col1");
		/// col.AutoSizeColumnMode = AutoSizeColumnMode.DisplayedCells;
		/// 
		/// col = sg.Columns.Add("Col2", "Col2");
		/// col.AutoSizeColumnMode = AutoSizeColumnMode.AllCells;
		/// 
		/// col = sg.Columns.Add("Col3", "Col3");
		/// col.AutoSizeColumnMode = AutoSizeColumnMode.ColumnHeader;
		/// 
		/// col = sg.Columns.Add("Col4", "Col4");
		/// col.AutoSizeColumnMode = AutoSizeColumnMode.Fill;
		/// 
		/// for (int i = 0; i &lt; 20; i++)
		/// {
		///		sg.Columns.Add("Column" + i.ToString());
		///	}
		/// </code>
		/// </example>
		public AutoSizeColumnMode AutoSizeColumnMode
		{
			get
			{
				return m_autoSizeColumnMode;
			}
			set
			{
				if (m_autoSizeColumnMode != value)
				{
					m_autoSizeColumnMode = value;
					if (Parent != null)
					{
						// Auto columns are updated before they are resized.
						Parent.UpdateAutoColumns();
						Parent.AutoResizeColumns();
					}
						
				}
			}
		}
		/// <summary>
		/// Return true if Designer should serialize AutoSizeColumnMode; otherwise false.
		/// </summary>
		/// <returns>True if Designer should serialize AutoSizeColumnMode; otherwise false.</returns>
		protected virtual bool ShouldSerializeAutoSizeColumnMode()
		{
			return m_autoSizeColumnMode != AutoSizeColumnMode.NotSet;
		}

		/// <summary>
		/// Gets or sets alignment of the text in this column
		/// </summary>
		public Alignment Alignment
		{
			get
			{
				return m_Alignment;
			}
			set
			{
				// Default is stored as TopLeft, so the column always has a concrete alignment.
				if (value == Alignment.Default)
					value = Alignment.TopLeft;
				if (value != m_Alignment)
				{
					m_Alignment = value;
					OnColumnChanged();
				}
			}
		}
		/// <summary>
		/// Return true if Designer should serialize Alignment; otherwise false.
		/// </summary>
		/// <returns>True if Designer should serialize Alignment; otherwise false.</returns>
		protected virtual bool ShouldSerializeAlignment()
		{
			if (this.Site != null && this.Site.DesignMode)
			{
				object result = ReflectionHelper.InvokeStaticMethod("Design.ColumnDesigner", "IsLocalizable", new object[] { this.Site });
				if (result is bool && (bool)result == true)
					return true;
			}
			return m_Alignment != Alignment.TopLeft;
		}

		/// <summary>
		/// Gets or sets text of header of this column.
		/// </summary>
		public string HeaderText
		{
			get
			{
				return m_HeaderText;
			}
			set
			{
				if (m_HeaderText != value)
				{
					m_HeaderText = value;
					OnColumnChanged();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets name of the DataTable column that is used to fill this column.
		/// </summary>
		public string DataMember
		{
			get
			{
				return m_DataMember;
			}
			set
			{
				if (m_DataMember != value)
				{
					m_DataMember = value;
					OnColumnChanged();
				}
			}
		}
		/// <summary>
		/// Gets or sets name of the DataTable column that is used to select images in the <see cref="ImageList"/> for this column.
		/// </summary>
		public string ImageMember
		{
			get
			{
				return m_ImageMember;
			}
			set
			{
				if (m_ImageMember != value)
				{
					m_ImageMember = value;
					OnColumnChanged();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets ImageList that is used to select images specified with <see cref="ImageMember"/>.
		/// </summary>
		public ImageList ImageList
		{
			get
			{
				return m_ImageList;
			}
			set
			{
				if (value != m_ImageList)

				{
					if (m_ImageList != null)
					{
						// Images cached for the old list are cleared before the list is replaced.
						ImageCache.GlobalCache.Clear(m_ImageList);
					}		

					// A new delegate for the same instance method compares equal, so the -= below
					// removes the handler added earlier.
					EventHandler _handler = new EventHandler(OnDetachImageList);
					if (m_ImageList != null)
						m_ImageList.Disposed -= _handler; 

					m_ImageList = value;

					if(value != null)
						value.Disposed += _handler;

				}
				// Raised even when the same list is assigned again, so reassigning forces a
				// relayout.
				OnColumnChanged();//calling always
			}
		}

		/// <summary>
		/// event handler when ImageList is disposed, updates ImageList
		/// </summary>
		void OnDetachImageList(object sender, EventArgs e)
		{
			// When the image list is disposed, the column drops it through the setter, which
			// clears the cache and unhooks the handler.
			this.ImageList = null;
		}
		/// <summary>
		/// Return true if Designer should serialize ImageList; otherwise false.
		/// </summary>
		/// <returns>True if Designer should serialize ImageList; otherwise false.</returns>
		protected virtual bool ShouldSerializeImageList()
		{
			return m_ImageList != null;
		}
		/// <summary>
		/// Gets or sets if cells of this column will be customized by <see cref="SmartGrid.CustomizeCells"/> event.
		/// </summary>
		public bool CustomizeCells
		{
			get
			{
				return m_bCustomizeCells;
			}
			set
			{
				if (m_bCustomizeCells != value)	
				{
					m_bCustomizeCells = value;
					OnColumnChanged();
				}
			}
		}

		/// <summary>
		/// Gets index of the column. If the column has no parent, -1 is returned.
		/// </summary>
		public int Index
		{
			get
			{
				if (Parent == null)
					return -1;
				return Parent.Columns.IndexOf(this);
			}
		}

		/// <summary>
		/// Gets or sets if a grid line is drawn after this column.
		/// </summary>
		public bool GridLine
		{
			get
			{
				return m_bGridLine;
			}
			set
			{
				if (m_bGridLine != value)
				{
					m_bGridLine = value;
					OnColumnChanged();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets name of the column.
		/// </summary>
		public string Name
		{
			get
			{
				return m_name == null ? "" : m_name;
			}
			set
			{
				// Null and "" are both stored as null and read back as "".
				m_name = (value == null || value.Length == 0) ? null : value;
			}
		}
		

		private void CustomControl_KeyDown(object sender, KeyEventArgs e)
		{
			if(!e.Handled && Parent != null)
			{
				// Taken before moving, so the edit checks below use the column of the cell that
				// had focus before the move.
				Cell cell = Parent.SelectedCell;
				if(EditMode != EditMode.Auto)
					return;
				switch(e.KeyData)
				{
					case Keys.Up:
					{
						if (Parent.ActiveRowIndex > 0)
						{
							Parent.ActiveRowIndex--;
							if(cell.Column.CellEdit == CellEditType.Custom && cell.Column.EditMode == EditMode.Auto)
							{
								e.Handled = true;
								Parent.EditSelectedCell(true, false);
							}
						}
						break;
					}
					case Keys.Down:
					{
						// Down may move past the last loaded row while the data connector is open,
						// so more rows can be fetched.
						if(Parent.ActiveRowIndex < Parent.Rows.Count-1 || Parent.DbConnector.IsOpen)
						{
							Parent.ActiveRowIndex++;
							if(cell.Column.CellEdit == CellEditType.Custom && cell.Column.EditMode == EditMode.Auto)
							{
								e.Handled = true;
								Parent.EditSelectedCell(true, false);
							}
						}
						break;
					}
					case Keys.Left:
					{
						if (Parent.ActiveColumnIndex > 0)
						{
							Parent.ActiveColumnIndex--;
							if(cell.Column.CellEdit == CellEditType.Custom && cell.Column.EditMode == EditMode.Auto)
							{
								e.Handled = true;
								Parent.EditSelectedCell(true, false);
							}
						}
						break;
					}
					case Keys.Right:
					{
						if (Parent.ActiveColumnIndex < Parent.Columns.Count - 1)
						{
							Parent.ActiveColumnIndex++;
							if(cell.Column.CellEdit == CellEditType.Custom && cell.Column.EditMode == EditMode.Auto)
							{
								e.Handled = true;
								Parent.EditSelectedCell(true, false);
							}
						}
						break;
					}
				}
			}
		}

		
		/// <summary>
		/// Gets string representation of the column.
		/// </summary>
		/// <returns>Header text of the column.</returns>
		public override string ToString()
		{
			return m_HeaderText;
		}

		/// <summary>
		/// Gets clone of this column.
		/// </summary>
		/// <returns>New instance of the <see cref="Column"/> class with same properties as this instance.</returns>
		public virtual Column Clone()
		{
			return new Column(this);
		}

		#endregion

		#region Internal methods (ADM)

		internal Image GetImage(Cell cell)
		{
			Image image = null;
			object obj = null;
			// An ImageMember selects the data column holding the image index; otherwise this
			// column's own value is used.
			if (m_ImageMember != "")
				obj = cell.Row[m_ImageMember];
			else
				obj = cell.Row[this];

			if (m_ImageList != null)
			{
				try
				{
					// Values that cannot convert to an int, or fall outside the list, give no
					// image instead of an exception.
					int imageIdx = Convert.ToInt32(obj);
					if (imageIdx >= 0 && imageIdx < m_ImageList.Images.Count)
						return ImageCache.GlobalCache[m_ImageList, imageIdx];
				}
				catch
				{}
			}
			return image;
		}

		internal Style GetStyle(bool header, bool selected, bool alternating)
		{
			string style;
			// Header wins over selection, and selection over alternating, when more than one flag
			// is set.
			if (header)
				style = m_HeaderStyle;
			else if (selected)
				style = m_SelectionStyle;
			else if (alternating)
				style = m_AlternatingStyle;
			else
				style = m_Style;

			if (Parent != null)
				return Parent.GetStyle(style, header);
			else
				return new Style();
		}

		/// <summary>
		/// Gets style of a cell 
		/// </summary>
		/// <param name="cell">Cell</param>
		/// <returns>Style of a cell</returns>
		internal Style GetStyle(Cell cell)
		{
			if (cell != null)
				return GetStyle(cell.Header, cell.Selected, cell.Alternating);
			else
				return GetStyle(true, false, false);
		}

		internal int GetPreferredWidth(Graphics gr, AutoSizeColumnMode autoSizeColumnMode, ref int width, ref float allFillWeight)
		{
			int preferredWidth = 0;
			switch (autoSizeColumnMode)
			{
				
				case AutoSizeColumnMode.AllCellsExceptHeader:
				case AutoSizeColumnMode.AllCells:
					// Each mode name without ExceptHeader includes the ColumnHeader flag, which
					// decides whether the header width is measured.
					preferredWidth = AutoSizeCellsRecalculate(gr, true, preferredWidth, (autoSizeColumnMode & AutoSizeColumnMode.ColumnHeader) == AutoSizeColumnMode.ColumnHeader);
					break;
				case AutoSizeColumnMode.DisplayedCellsExceptHeader:
				case AutoSizeColumnMode.DisplayedCells:
					preferredWidth = AutoSizeCellsRecalculate(gr, false, preferredWidth, (autoSizeColumnMode & AutoSizeColumnMode.ColumnHeader) == AutoSizeColumnMode.ColumnHeader);
					break;
				case AutoSizeColumnMode.ColumnHeader:
					preferredWidth = AutoSizeHeaderRecalculate(gr);
					break;
				case AutoSizeColumnMode.Fill:
					// Share of the remaining width; e.g. weight 50 of total 150 with 300 pixels
					// left gives 100.
					preferredWidth = (int)((this.FillWeight / allFillWeight) * width);
					break;
				case AutoSizeColumnMode.NotSet:
				default:
					preferredWidth= this.Width;
					break;
			}

			// The result never falls below MinimumWidth, even in fill mode.
			preferredWidth = preferredWidth<MinimumWidth ? MinimumWidth : preferredWidth;
			
			// Remaining width and fill weight are passed back so later fill columns share only
			// what is left; the caller must visit columns in order.
			width = width - preferredWidth;
			if (autoSizeColumnMode == AutoSizeColumnMode.Fill)
				allFillWeight = allFillWeight - this.FillWeight;

			return preferredWidth;
		}

		#region Private methods

		private int AutoSizeHeaderRecalculate(Graphics gr)
		{
			// The header width is cached until OnColumnChanged marks it stale.
			if (m_autoSizeHeaderRecalculate)
			{
				SizeF size = gr.MeasureString(this.m_HeaderText, this.GetStyle(true, false, false).Font);
				// Eight pixels of padding are added to the measured text; the cell widths below
				// use the same padding.
				m_autoSizeHeaderWidth = (int)size.Width + 8;

				m_autoSizeHeaderRecalculate = false;
			}
			return m_autoSizeHeaderWidth;
		}

		private int AutoSizeCellsRecalculate(Graphics gr, bool allCells, int width, bool withHeader)
		{
			int result = width;
			if (this.Parent != null && this.Parent.Cells != null)
			{
				int firstRowIndex = allCells ? 0 : Math.Max(0, this.Parent.Cells.FirstVisibleRowIndex);
				// LastVisibleRowIndex is inclusive, so one past it ends the loop below.
				int lastRowIndex = allCells ? this.Parent.Rows.Count : this.Parent.Cells.LastVisibleRowIndex + 1;
				Style std = GetStyle(false, false, false);
				Style sta = GetStyle(false, false, true);

				// With no rows to measure, the header width is used even in ExceptHeader modes.
				if (withHeader || lastRowIndex - firstRowIndex <= 0)
					result = AutoSizeHeaderRecalculate(gr);

				for (int i = firstRowIndex; i < lastRowIndex; i++)
				{
					// Odd rows are measured with the alternating style, even rows with the normal
					// one.
					Style style = (i & 1) == 1 ? sta : std;
					string text = style.Format(this.Parent.Rows[i][this]);
					
					SizeF size = gr.MeasureString(text, style.Font);
					result = (int)size.Width + 8 > result ? (int)size.Width + 8 : result;
				}
			}
			return result;
		}

		#endregion

		private void OnColumnChanged()
		{
			m_autoSizeHeaderRecalculate = true;
			if (Parent != null)
				Parent.UpdateLayout();
		}

		#endregion

	}
}
