using System;
using System.Collections;

namespace Renvaren.Controls.SmartGrid
{
    /// <summary>
    /// Summary description for RowCollection.
    /// </summary>
    public class RowCollection : CollectionBase
    {
        SmartGrid Parent;
        Row m_HeaderRow;
        /// <summary>
        /// Counts only rows with Height &gt; 0; SetHeight and the insert, remove, set and clear
        /// hooks keep it in step.
        /// </summary>
        int m_nVisibleCount;

        /// <summary>
        /// The header row is not stored in the list; the indexer returns it for any negative index.
        /// </summary>
        internal RowCollection(SmartGrid parent)
        {
            Parent = parent;
            m_HeaderRow = new Row(parent.Columns);
            m_HeaderRow.Height = SmartGrid.DefaultColumnHeaderHeight;
            m_nVisibleCount = 0;
        }


        /// <summary>
        /// Gets the visible RowHeader.
        /// </summary>
        public Row HeaderRow
        {
            get
            {
                return m_HeaderRow;
            }
        }



        /// <summary>
        /// Returns the first row after nIndex with Height &gt; 0, or -1 if there is none. Passing
        /// -1 finds the first visible row. With heights [10,0,0,15], from 0 the result is 3, and
        /// from 3 it is -1.
        /// </summary>
        internal int GetNextVisibleRowIndex(int nIndex)
        {
            nIndex++;
            while (nIndex < this.Count && this[nIndex].Height <= 0)
                nIndex++;
            if(nIndex < this.Count)
                return nIndex;
            return -1;
        }


        /// <summary>
        /// Scans backwards from nIndex - 1 and does not test nIndex itself. Index 0 in a non-empty
        /// list returns 0 whatever row 0's height is. With heights [10,0,15], from 2 the result is
        /// 0.
        /// </summary>
        internal int GetPreviousVisibleRowIndex(int nIndex)
        {
            if (nIndex == 0 && Count > 0)
                return 0;
            while (nIndex-- > 0)
                if (this[nIndex].Height > 0)
                    return nIndex;
            return -1;
        }

        /// <summary>
        /// Test whether row whith specified index belongs to a docked rows
        /// </summary>
        /// <param name="nIndex">Index of row tested</param>
        /// <returns>true, if specified row is a docked row</returns>
        internal bool IsDockedRow(int nIndex)
        {
            if (nIndex < 0 || nIndex >= this.Count)
                return false;
            // Docking is counted in visible rows, not indexes. With DockedRows = 2 and heights
            // [10,0,10,10], rows 0 to 2 are docked and row 3 is not.
            return GetVisibleRowsUpTo(nIndex + 1) <= Parent.DockedRows;
        }
        /// <summary>
        /// Goes through InnerList, so no collection hooks or change notifications fire.
        /// </summary>
        internal void Reset()
        {
            int c = 0;
            while (c < this.Count)
            {
                (InnerList[c++] as Row).Reset();
            }
        }

        /// <summary>
        /// Sets height of specific row
        /// </summary>
        /// <param name="index">row's index</param>
        /// <param name="height">height of row in pixels</param>
        public void SetHeight(int index, int height)
        {
            Row row;
            // Index -1 means the header row only while column headers are visible. Any other index
            // must be in range, because InnerList is indexed directly. The header row is not in the
            // list, so the visible count and the topmost row are left alone for it.
            if (index == -1 && Parent.ColumnHeadersVisible)
                row = Parent.Rows.HeaderRow;
            else
                row = InnerList[index] as Row;

            // This runs before row.Height changes, so IsDockedRow still counts the row as visible.
            // Hiding a docked row pulls the next visible row into the docked region, so the
            // topmost row moves on by one visible row.
            if (row.Height > 0 && height == 0 && index >= 0)
            {
                m_nVisibleCount--;
                if (Parent.TopmostRowIndexInternal == index)
                    Parent.TopmostRowIndexInternal = GetNextVisibleRowIndex(index);
                else if (IsDockedRow(index))
                    Parent.TopmostRowIndexInternal = GetNextVisibleRowIndex(Parent.TopmostRowIndexInternal);
                if (Parent.ActiveRowIndex == index)
                    Parent.ActiveRowIndex = -1;
            }
            else if (row.Height == 0 && height > 0 && index >= 0)
                m_nVisibleCount++;

            // Kept for the RowResize event and for the show-row check below.
            int oldHeight = row.Height;
            row.Height = height;
            // Runs after the new height is set, so the row just shown can become the new topmost
            // row.
            if (oldHeight == 0 && height > 0 && index >= 0 && Parent.TopmostRowIndexInternal > index)
                Parent.TopmostRowIndexInternal = GetPreviousVisibleRowIndex(Parent.TopmostRowIndexInternal);
            // The resize event fires before the general rows-changed notification.
            Parent.OnRowResize(new RowResizeEventArgs(row, oldHeight));
            Parent.OnRowsChanged(index, ChangeType.Other);
        }
        /// <summary>
        /// Sets the height of all rows.
        /// </summary>
        /// <param name="height">Height of all rows.</param>
        public void SetHeight(int height)
        {
            // Writes heights through InnerList, so the per-row hooks do not run and the count and
            // topmost row are fixed up here.
            foreach (Row row in this.InnerList)
                row.Height = height;
            if (height == 0)
            {
                m_nVisibleCount = 0;
                Parent.TopmostRowIndexInternal = -1;
            }
            // When every row is visible, the first non-docked row is at index DockedRows. With 5
            // rows and DockedRows = 2, topmost becomes 2. If there are no more rows than
            // DockedRows, topmost becomes -1. When all rows were already visible, topmost is left
            // alone.
            if (m_nVisibleCount < this.Count && height > 0)
            {
                m_nVisibleCount = Count;
                Parent.TopmostRowIndexInternal = Parent.DockedRows;
                if (Parent.TopmostRowIndexInternal >= Count)
                    Parent.TopmostRowIndexInternal = -1;
            }
            Parent.OnRowsChanged(0, ChangeType.Other);
        }

        /// <summary>
        /// Adds a row to the end of the collection.
        /// </summary>
        /// <param name="row">Row object to be added.</param>
        /// <returns>The zero based index of the newly added row.</returns>
        public int Add(Row row)
        {
            // Goes through List so that OnInsertComplete updates the visible count and topmost
            // row.
            return List.Add(row);
        }

        /// <summary>
        /// Removes a row from collection.
        /// </summary>
        /// <param name="row">Row object to be removed.</param>
        public void Remove(Row row)
        {
            List.Remove(row);
        }

        /// <summary>
        /// Gets the row at the specified index.
        /// </summary>
        public Row this[int index]
        {
            get
            {
                // Negative indexes return the header row, and indexes past the end return null
                // instead of throwing.
                if (index < 0)
                    return m_HeaderRow;
                if (index >= InnerList.Count)
                    return null;
                return (Row)InnerList[index];
            }
            set
            {
                // The setter goes through List, so an out-of-range index throws and OnSetComplete
                // runs.
                this.List[index] = value;
            }
        }

        /// <summary>
        /// Returns the index of the row specified.
        /// </summary>
        /// <param name="row">Row object.</param>
        /// <returns>The zero based index of the specified row. If the object is not
        /// currently a member of the collection, it returns -1.</returns>
        public int IndexOf(Row row)
        {
            return this.InnerList.IndexOf(row);
        }

        /// <summary>
        /// Inserts a row into the collection at the specified index.
        /// </summary>
        /// <param name="index">The zero based index where to insert the row.</param>
        /// <param name="row">The row to be inserted.</param>
        public void Insert(int index, Row row)
        {
            List.Insert(index, row);
        }


        internal void SetParent(SmartGrid parent)
        {
            Parent = parent;
        }
        /// <summary>
        /// Parent is null-checked here, while the other hooks assume it is set.
        /// </summary>
        protected override void OnClearComplete()
        {
            base.OnClearComplete();
            if (Parent != null)
                Parent.TopmostRowIndexInternal = -1;
            m_nVisibleCount = 0;
            if (Parent != null)
            {
                Parent.ScrollVPos = 0;
                Parent.OnRowsChanged(-1, ChangeType.Clear);
                Parent.ResetCache(0);
            }
        }


        /// <summary>
        /// Counts visible rows with an index below index, excluding index itself. With heights
        /// [10,0,10], index 3 gives 2.
        /// </summary>
        internal int GetVisibleRowsUpTo(int index)
        {
            int nVisibleRows = 0;
            for (int iRow = 0; iRow < Count && iRow < index; iRow++)
                if (this[iRow].Height > 0)
                    nVisibleRows++;
            return nVisibleRows;
        }

        /// <summary>
        /// Counts visible rows strictly after index.
        /// </summary>
        internal int GetVisibleRowsUpFrom(int index)
        {
            int nVisibleRows = 0;
            for (int iRow = index + 1; iRow < Count; iRow++)
                if (this[iRow].Height > 0)
                    nVisibleRows++;
            return nVisibleRows;
        }

        protected override void OnInsertComplete(int index, object value)
        {
            // In design mode a new row takes the grid's RowHeight before it is counted.
            if (Parent.Site != null && Parent.Site.DesignMode)
                this[index].Height = Parent.RowHeight;
            base.OnInsertComplete(index, value);

            if ((value as Row).Height > 0)
                m_nVisibleCount++;
            if (Parent.TopmostRowIndexInternal == -1 && (value as Row).Height > 0 && !IsDockedRow(index))
                Parent.TopmostRowIndexInternal = index;
            // Inserting a hidden row at or before topmost shifts the index so it still points to
            // the same row.
            if (index <= Parent.TopmostRowIndexInternal && (value as Row).Height <= 0)
                Parent.TopmostRowIndexInternal++;
            // When topmost is -1 the indexer returns the header row, so this check then looks at
            // the header's height.
            if (this[Parent.TopmostRowIndexInternal].Height <= 0)
                Parent.TopmostRowIndexInternal = GetPreviousVisibleRowIndex(Parent.TopmostRowIndexInternal);
            Parent.OnRowsChanged(index, ChangeType.Insert);
        }
        protected override void OnRemoveComplete(int index, object value)
        {
            // The row is already gone, so IsDockedRow(index) now tests the row that moved into its
            // place.
            base.OnRemoveComplete(index, value);
            if ((value as Row).Height > 0)
                m_nVisibleCount--;
            if (IsDockedRow(index) && (value as Row).Height <= 0)
                Parent.TopmostRowIndexInternal = GetPreviousVisibleRowIndex(Parent.TopmostRowIndexInternal);
            int nIndex = Parent.TopmostRowIndexInternal;
            // Removing the topmost row at index 0 leaves topmost at 0, which is the following row.
            // At a higher index, topmost steps back, or becomes -1 if that row is docked.
            if (index == nIndex && index > 0)
            {
                nIndex = GetPreviousVisibleRowIndex(nIndex);
                if (IsDockedRow(nIndex))
                    nIndex = -1;
                Parent.TopmostRowIndexInternal = nIndex;
            }

            Parent.OnRowsChanged(index, ChangeType.Remove);
        }
        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            base.OnSetComplete(index, oldValue, newValue);
            // Only the visible count changes here; topmost is not recalculated.
            if ((oldValue as Row).Height > 0 && (newValue as Row).Height <= 0)
                m_nVisibleCount--;
            else if ((oldValue as Row).Height <= 0 && (newValue as Row).Height > 0)
                m_nVisibleCount++;
            Parent.OnRowsChanged(index, ChangeType.Other);
        }


        internal void Scale(float scaleFactor)
        {
            // Heights are truncated, so 15 * 1.5 gives 22. The header row is scaled too, and then
            // the layout is rebuilt.
            foreach (Row r in InnerList)
                r.Height = (int)(r.Height * scaleFactor);
            m_HeaderRow.Height = (int)(m_HeaderRow.Height * scaleFactor);
            Parent.UpdateLayout();
        }


        internal int VisibleCount
        {
            get
            {
                return m_nVisibleCount;
            }
        }

    }
}
