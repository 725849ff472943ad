using System;
using System.Collections;
using System.Windows.Forms;

namespace Renvaren.Controls.SmartGrid
{
    /// <summary>
    /// Represents a collection of columns.
    /// </summary>
    public class ColumnCollection : CollectionBase, IDisposable
    {
        SmartGrid Parent;
        Column m_HeaderColumn;
        /// <summary>
        /// Entry c is the x offset of column c's left edge, after the row header when it is
        /// visible. The last entry is the total width, so the array holds Count + 1 entries.
        /// </summary>
        internal int[] m_ColumnDistances;
        /// <summary>
        /// Updates the array of distances between columns.
        /// </summary>
        internal void UpdateColumnDistances()
        {
            // With a visible header 12 wide and columns 50 and 30 wide, the result is [12, 62,
            // 92].
            m_ColumnDistances = new int[Parent.Columns.Count + 1];
            if (Parent.RowHeadersVisible)
                m_ColumnDistances[0] = m_HeaderColumn.Width;
            else
                m_ColumnDistances[0] = 0;
            for (int c = 1; c <= Count; c++)
                m_ColumnDistances[c] = m_ColumnDistances[c - 1] + this[c - 1].Width;
        }

        internal ColumnCollection(SmartGrid parent)
		{
            Parent = parent;
            m_HeaderColumn = new Column(SmartGrid.DefaultRowHeaderWidth, "", "");
            // Before any column exists, the single entry is the header width or 0.
            if (Parent.RowHeadersVisible)
                m_ColumnDistances = new int[1] { m_HeaderColumn.Width };
            else
                m_ColumnDistances = new int[1];
            m_HeaderColumn.Parent = parent;
        }

        /// <summary>
        /// Disposes all columns.
        /// </summary>
        public void Dispose()
        {
            // Parent is cleared last, so the collection's hooks cannot be used after Dispose.
            if (m_HeaderColumn != null)
                m_HeaderColumn.Dispose();
            m_HeaderColumn = null;

            foreach (Column c in this)
                c.Dispose();

            Parent = null;
        }

        /// <summary>
        /// Gets visible headerColumn.
        /// </summary>
        public Column HeaderColumn
        {
            get
            {
                return m_HeaderColumn;
            }
        }
        /// <summary>
        /// Returns the index of the specified column.
        /// </summary>
        /// <param name="column">Column object.</param>
        /// <returns>The zero based index of the specified column. If the object is not
        /// currently a member of the collection, it returns -1.</returns>
        public int IndexOf(Column column)
        {
            return this.InnerList.IndexOf(column);
        }
        /// <summary>
        /// Removes a specified column from collection.
        /// </summary>
        /// <param name="column">Column object to be removed.</param>
        public void Remove(Column column)
        {
            List.Remove(column);
        }
        /// <summary>
        /// Adds a column to the end of the collection.
        /// </summary>
        /// <param name="column">Column object to be added.</param>
        /// <returns>The zero based index of the newly added column.</returns>
        public int Add(Column column)
        {
            return List.Add(column);
        }
        /// <summary>
        /// Inserts a column into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero based index where to insert the column.</param>
        /// <param name="column">The column to be inserted.</param>
        public void Insert(int index, Column column)
        {
            List.Insert(index, column);
        }

        /// <summary>
        /// Gets the column at the specified index.
        /// </summary>
        public Column this[int index]
        {
            get
            {
                // Negative indexes return the header column. Indexes past the end throw from the
                // ArrayList; unlike RowCollection, null is not returned.
                if (index < 0) // headerColumn index
                    return m_HeaderColumn;
                return (Column)InnerList[index];
            }
        }

        /// <summary>
        /// Gets column with specified name.
        /// </summary>
        /// <returns>Column object.</returns>
        public Column this[string name]
        {
            // Linear search with case-sensitive string equality. The first match wins when names
            // repeat, and null is returned when none matches.
            get
            {
                Column column = null;
                for (int nColumn = 0; nColumn < Count; nColumn++)
                {
                    column = (Column)this.InnerList[nColumn];
                    if (column.Name == name)
                        return column;
                }
                return null;
            }
        }

        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsertComplete(index, value);
            ((Column)value).Parent = this.Parent;
            // Offsets are rebuilt before the notification, so handlers see the new layout.
            UpdateColumnDistances();
            Parent.OnColumnsChanged(new ColumnsChangedEventArgs((Column)value, index, ChangeType.Insert));
        }
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            ((Column)oldValue).Parent = null;
            ((Column)newValue).Parent = this.Parent;
            Parent.OnColumnsChanged(new ColumnsChangedEventArgs((Column)newValue, index, ChangeType.Other));
        }

        /// <summary>
        /// Hides and detaches the column's custom edit control. For a TextBox-edited column it also
        /// removes the grid's shared editing text box, then detaches the column.
        /// </summary>
        private void CancelControl(Column c)
		{
			if( c != null )
			{
                if (this.Parent != null)
                {
                    SmartGrid parent = this.Parent;
					Control ctrl = c.CellEditCustomControl;
					if( ctrl != null )
					{
                        ctrl.Hide();
						parent.Controls.Remove( ctrl );
					}
                    if (c.CellEdit == CellEditType.TextBox && parent.EditingTextBox != null)
                    {
                        parent.Controls.Remove(parent.EditingTextBox);
                        parent.DeleteEditingTextBox();
                    }
				}
				c.Parent = null;
			}
		}

        protected override void OnRemove(int index, object value)
        {
            // Runs before the ArrayList removal, so the column is still in the list while its
            // editors are torn down.
            CancelControl(value as Column);
            base.OnRemove(index, value);
        }


		protected override void OnRemoveComplete(int index,object value)
		{
			base.OnRemoveComplete(index,value);
            // Handlers are notified before the offsets are rebuilt, so they see the previous
            // distances.
            Parent.OnColumnsChanged(new ColumnsChangedEventArgs((Column)value,index,ChangeType.Remove));
            UpdateColumnDistances();
		}

        protected override void OnClear()
        {
            // Editors are torn down while the columns are still in the list.
            foreach (Column c in this.InnerList)
                CancelControl(c);
            base.OnClear();
        }

        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            if (Parent != null)
            {
                // A clear reports a null column and index -1.
                Parent.OnColumnsChanged(new ColumnsChangedEventArgs(null, -1, ChangeType.Clear));
            }
        }
        /// <summary>
        /// Scale columns widths and height.
        /// </summary>
        internal void Scale(float scaleFactor)
        {
            foreach (Column c in InnerList)
            {
                // Values still at the grid defaults are not scaled, so only widths set explicitly
                // change. For example, 40 * 1.5 gives 60. The header width is always scaled.
                if (c.MinimumWidth != SmartGrid.DefaultColumnMinimumWidth)
                    c.MinimumWidth = (int)(c.MinimumWidth * scaleFactor);
                if (c.Width != SmartGrid.DefaultColumnWidth)
                    c.Width = (int)(c.Width * scaleFactor);
            }
            m_HeaderColumn.Width = (int)(m_HeaderColumn.Width * scaleFactor);
            Parent.UpdateLayout();
        }

    }
}
