using System;
using System.ComponentModel;

namespace Renvaren.Controls.SmartGrid
{
    /// <summary>
    /// Used by CustomizeCell event.
    /// </summary>
    public class CustomizeCellEventArgs : EventArgs
    {


        private Cell m_Cell;
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomizeCellEventArgs"/> class.
        /// </summary>
        /// <param name="cell">Cell object.</param>
        public CustomizeCellEventArgs(Cell cell)
        {
            //create copy of cell
            m_Cell = new CustomCell(cell);
        }

        /// <summary>
        /// Leaves Cell null; the setter lets an instance be given its cell later.
        /// </summary>
        internal CustomizeCellEventArgs()
        {
            m_Cell = null;
        }

        /// <summary>
        /// Gets Cell object to be customized. The following properties of Cell object can be specified :
        /// 
        /// Value, ImageIndex, MergeFrom, MergeSize, MultiLineText. The style properties of
        /// Cell and editable Cell can be also specified.
        /// 
        /// </summary>
        public Cell Cell
        {
            get
            {
                return m_Cell;
            }
            set
            {
                m_Cell = value;
            }
        }
    }

    /// <summary>
    /// Used by CellClick and CellDoubleClick events.
    /// </summary>
    public class CellEventArgs : EventArgs
    {
        /// <summary>
        /// The field is internal so code in this assembly can point an existing instance at another
        /// cell.
        /// </summary>
        internal Cell m_Cell;
        /// <summary>
        /// Initializes a new instance of the <see cref="CellEventArgs"/> class.
        /// </summary>
        /// <param name="cell">Cell object.</param>
        public CellEventArgs(Cell cell)
        {
            m_Cell = cell;
        }

        internal CellEventArgs()
        {
            m_Cell = null;
        }

        /// <summary>
        /// Gets Cell.
        /// </summary>
        public Cell Cell
        {
            get
            {
                return m_Cell;
            }
        }
    }

    /// <summary>
    /// Used by ColumnResize event. 
    /// </summary>
    public class ColumnResizeEventArgs : EventArgs
    {
        internal Column m_Column;
        internal int m_oldWidth;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnResizeEventArgs"/> class.
        /// </summary>
        /// <param name="c">Column.</param>
        /// <param name="nOldWidth">Old column width.</param>
        public ColumnResizeEventArgs(Column c, int nOldWidth)
        {
            m_Column = c;
            m_oldWidth = nOldWidth;
        }

        /// <summary>
        /// Leaves the column null and the old width 0.
        /// </summary>
        internal ColumnResizeEventArgs()
        {
            m_Column = null;
        }
        /// <summary>
        /// Gets the column specified.
        /// </summary>
        public Column Column
        {
            get
            {
                return m_Column;
            }
        }
        /// <summary>
        /// Gets width of the column specified.
        /// </summary>
        public int OldWidth
        {
            get
            {
                return m_oldWidth;
            }
        }


    }

    /// <summary>
    /// Used by RowResize event. 
    /// </summary>
    public class RowResizeEventArgs : EventArgs
    {
        internal Row m_Row;
        /// <summary>
        /// SetHeight passes the height from before the change, which is 0 when a hidden row is
        /// shown.
        /// </summary>
        internal int m_oldHeight;

        /// <summary>
        /// Initializes a new instance of the <see cref="RowResizeEventArgs"/> class.
        /// </summary>
        /// <param name="r">Row of resize</param>
        /// <param name="nOldHeight">Old height of resize row</param>
        public RowResizeEventArgs(Row r, int nOldHeight)
        {
            m_Row = r;
            m_oldHeight = nOldHeight;
        }

        /// <summary>
        /// Leaves the row null and the old height 0.
        /// </summary>
        internal RowResizeEventArgs()
        {
            m_Row = null;
        }
        /// <summary>
        /// Gets row, which is resized.
        /// </summary>
        public Row Row
        {
            get
            {
                return m_Row;
            }
        }
        /// <summary>
        /// Gets old height of row before resize.
        /// </summary>
        public int OldHeight
        {
            get
            {
                return m_oldHeight;
            }
        }
    }

    /// <summary>
    /// Used by ColumnDrag event.
    /// </summary>
    public class ColumnDragEventArgs : EventArgs
    {
        internal Column m_Column;
        internal int m_newIndex;
        internal int m_oldIndex;
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnDragEventArgs"/> class.
        /// </summary>
        /// <param name="c">Column of drag operation.</param>
        /// <param name="nOldIdnex">Old index of column.</param>
        /// <param name="nNewIndex">New index of column.</param>
        public ColumnDragEventArgs(Column c, int nOldIdnex, int nNewIndex)
        {
            m_Column = c;
            m_oldIndex = nOldIdnex;
            m_newIndex = nNewIndex;
        }
        /// <summary>
        /// Gets column of the drag operation.
        /// </summary>
        public Column Column
        {
            get
            {
                return m_Column;
            }
        }
        /// <summary>
        /// Gets old index of column.
        /// </summary>
        public int OldIndex
        {
            get
            {
                return m_oldIndex;
            }
        }
        /// <summary>
        /// Gets new index of column.
        /// </summary>
        public int NewIndex
        {
            get
            {
                return m_newIndex;
            }
        }
    }

    /// <summary>
    /// Used by ColumnsChanged event.
    /// </summary>
    public class ColumnsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// For a Clear change the column is null and the index is -1, so handlers must allow for
        /// both.
        /// </summary>
        internal Column m_Column;
        internal int m_Index;

        internal ChangeType m_Type;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnsChangedEventArgs"/> class.
        /// </summary>
        /// <param name="c">Column of the change.</param>
        /// <param name="nIdnex">Index of the column.</param>
        /// <param name="type">Change type <see cref="ChangeType"/></param>
        public ColumnsChangedEventArgs(Column c, int nIdnex, ChangeType type)
        {
            m_Column = c;
            m_Index = nIdnex;
            m_Type = type;
        }
        /// <summary>
        /// Gets the instance of the column which changed.
        /// </summary>
        public Column Column
        {
            get
            {
                return m_Column;
            }
        }
        /// <summary>
        /// Gets the index of the column which changed.
        /// </summary>
        public int Index
        {
            get
            {
                return m_Index;
            }
        }
        /// <summary>
        /// Gets the type of the column changes.
        /// </summary>
        public ChangeType Type
        {
            get
            {
                return m_Type;
            }
        }
    }

    /// <summary>
    /// Used by TextBoxEdit event.
    /// </summary>
    public class TextBoxEditEventArgs : CancelEventArgs
    {
        private string m_sOldText;
        private string m_sNewText;
        private Cell m_Cell;
        /// <summary>
        /// Leaves both texts and the cell null.
        /// </summary>
        internal TextBoxEditEventArgs()
        {
            m_sOldText = m_sNewText = null;
        }
        internal TextBoxEditEventArgs(string sOldText, string sNewText, Cell cell)
        {
            m_sOldText = sOldText;
            m_sNewText = sNewText;
            m_Cell = cell;
        }

        /// <summary>
        /// Gets the old text object.
        /// </summary>
        public string OldText
        {
            get
            {
                return m_sOldText;
            }
        }
        /// <summary>
        /// Gets or sets new text.
        /// </summary>
        public string NewText
        {
            get
            {
                return m_sNewText;
            }
            // A handler may replace the text that will be applied, or set Cancel instead.
            set
            {
                m_sNewText = value;
            }
        }

        /// <summary>
        /// Gets cell, that activates textbox edit.
        /// </summary>
        public Cell Cell
        {
            get
            {
                return m_Cell;
            }
        }
    }

    /// <summary>
    /// Used by CheckBoxEdit event.
    /// </summary>
    public class CheckBoxEditEventArgs : CancelEventArgs
    {
        private bool m_bOldState;
        /// <summary>
        /// The old state defaults to false.
        /// </summary>
        internal CheckBoxEditEventArgs()
        {
            m_bOldState = false;
        }
        internal CheckBoxEditEventArgs(bool bOldState)
        {
            m_bOldState = bOldState;
        }

        /// <summary>
        /// Gets the old CheckBox state.
        /// </summary>
        public bool OldState
        {
            get
            {
                return m_bOldState;
            }
        }
    }

    /// <summary>
    /// Used by SelectionChanging event.
    /// </summary>
    public class SelectionChangingEventArgs : CancelEventArgs
    {
        private int m_iOldActiveRowIndex;
        private int m_iNewActiveRowIndex;
        private int m_iOldActiveColumnIndex;
        private int m_iNewActiveColumnIndex;

        /// <summary>
        /// The parameters run old row, old column, new row, new column; this differs from the field
        /// order.
        /// </summary>
        internal SelectionChangingEventArgs(int oldActiveRowIndex, int oldActiveColumnIndex, int newActiveRowIndex, int newActiveColumnIndex)
        {
            m_iOldActiveRowIndex = oldActiveRowIndex;
            m_iNewActiveRowIndex = newActiveRowIndex;
            m_iOldActiveColumnIndex = oldActiveColumnIndex;
            m_iNewActiveColumnIndex = newActiveColumnIndex;
        }

        /// <summary>
        /// Gets old active row index.
        /// </summary>
        public int OldActiveRowIndex
        {
            get
            {
                return m_iOldActiveRowIndex;
            }
        }
        /// <summary>
        /// Gets new active row index.
        /// </summary>
        public int NewActiveRowIndex
        {
            get
            {
                return m_iNewActiveRowIndex;
            }
        }
        /// <summary>
        /// Gets old active column index.
        /// </summary>
        public int OldActiveColumnIndex
        {
            get
            {
                return m_iOldActiveColumnIndex;
            }
        }
        /// <summary>
        /// Gets new active column index.
        /// </summary>
        public int NewActiveColumnIndex
        {
            get
            {
                return m_iNewActiveColumnIndex;
            }
        }
    }
    /// <summary>
    /// Used by CustomEdit events.
    /// </summary>
    public class CustomEditEventArgs : CancelEventArgs
    {
        System.Windows.Forms.Control m_Control;
        Cell m_cell;
        /// <summary>
        /// Leaves the control and the cell null.
        /// </summary>
        internal CustomEditEventArgs()
        {
            m_Control = null;
        }
        internal CustomEditEventArgs(Cell cell, System.Windows.Forms.Control control)
        {
            m_Control = control;
            m_cell = cell;
        }
        /// <summary>
        /// Gets custom edit control object.
        /// </summary>
        public System.Windows.Forms.Control Control
        {
            get
            {
                return m_Control;
            }
        }

        /// <summary>
        /// Gets the cell.
        /// </summary>
        public Cell Cell
        {
            get
            {
                return m_cell;
            }
        }
    }

    /// <summary>
    /// Used by RowAdding event.
    /// </summary>
    public class RowAddingEventArgs : CancelEventArgs
    {
        private Row m_row;
        private int m_nRowIndex;
        /// <summary>
        /// Initializes a new instance of the <see cref="RowAddingEventArgs"/> class.
        /// </summary>
        /// <param name="rowIndex">Index of row which is accessed.</param>
        public RowAddingEventArgs(int rowIndex)
        {
            m_nRowIndex = rowIndex;
            m_row = null;
        }
        /// <summary>
        /// Gets or sets row to be added.
        /// </summary>
        public Row Row
        {
            get
            {
                return m_row;
            }
            set
            {
                m_row = value;
            }
        }
        /// <summary>
        /// Gets index of row, which is accessed.
        /// </summary>
        public int RowIndex
        {
            get
            {
                return m_nRowIndex;
            }
        }

    }


    /// <summary>
    /// Used by Scroll event.
    /// </summary>
    public class ScrollEventArgs : EventArgs
    {
        ScrollType m_type;
        ScrollEdge m_edge;
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ScrollEventArgs()
        {
        }
        /// <summary>
        /// Gets or sets scrolling type.
        /// </summary>
        public ScrollType Type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }
        /// <summary>
        /// Gets which edge (top, bottom, left, right) is going to be scrolled.
        /// </summary>
        public ScrollEdge Edge
        {
            get
            {
                return m_edge;
            }
            set
            {
                m_edge = value;
            }
        }
    }

    /// <summary>
    /// Used by ScrollVisible event.
    /// </summary>
    class ScrollVisibleEventArgs : EventArgs
    {
        private bool m_visible;
        /// <summary>
        /// Initializes a new instance of the <see cref="ScrollVisibleEventArgs"/> class.
        /// </summary>
        /// <param name="visible">Is set scrollbar is visible.</param>
        public ScrollVisibleEventArgs(bool visible)
        {
            m_visible = visible;
        }

        /// <summary>
        /// Indicates wheter scrollbar is visible.
        /// </summary>
        public bool Visible
        {
            get
            {
                return m_visible;
            }
        }
    }
}
