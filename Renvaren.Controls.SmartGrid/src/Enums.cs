using System;

namespace Renvaren.Controls.SmartGrid
{
	/// <summary>
	/// Position of text or an image inside a cell. Default means "use the column's alignment".
	/// </summary>
	public enum Alignment
	{
		Default,
		TopLeft,
		TopCenter,
		TopRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight
	}

	/// <summary>
	/// How a single column sizes itself. AllCells and DisplayedCells include the ColumnHeader flag;
	/// NotSet means the grid's AutoSizeColumnsMode applies.
	/// </summary>
	public enum AutoSizeColumnMode
	{
		NotSet = 0,
		None = 1,
		ColumnHeader = 2,
		AllCellsExceptHeader = 4,
		AllCells = 6,
		DisplayedCellsExceptHeader = 8,
		DisplayedCells = 10,
		Fill = 16
	}

	/// <summary>
	/// How the grid sizes its columns; the values are those of <see cref="AutoSizeColumnMode"/>.
	/// </summary>
	public enum AutoSizeColumnsMode
	{
		None = 1,
		ColumnHeader = 2,
		AllCellsExceptHeader = 4,
		AllCells = 6,
		DisplayedCellsExceptHeader = 8,
		DisplayedCells = 10,
		Fill = 16
	}

	/// <summary>
	/// How the cells of a column are edited.
	/// </summary>
	public enum CellEditType
	{
		None,
		TextBox,
		CheckBox,
		Custom
	}

	/// <summary>
	/// When editing starts: never from the grid itself (None), on a click or Return (OnEnter), or as
	/// soon as the cell is activated (Auto).
	/// </summary>
	public enum EditMode
	{
		None,
		OnEnter,
		Auto
	}

	/// <summary>
	/// Kind of change made to the column or row collection.
	/// </summary>
	public enum ChangeType
	{
		None,
		Insert,
		Remove,
		Clear,
		Other
	}

	/// <summary>
	/// Axis of a gradient; the values are GDI's GRADIENT_FILL_RECT_H and GRADIENT_FILL_RECT_V.
	/// </summary>
	public enum FillDirection
	{
		Horizontal = 0,
		Vertical = 1
	}

	/// <summary>
	/// When the CustomizeCell event is raised: only when cells are built (Create), or also when a
	/// custom cell changes locally (Change).
	/// </summary>
	public enum CustomizeCellMode
	{
		Create,
		Change
	}

	/// <summary>
	/// Inverse: the content follows the finger. Direct: vertical touch scrolling moves the other way.
	/// </summary>
	public enum TouchScrollDirection
	{
		Inverse,
		Direct
	}

	/// <summary>
	/// Which scroll bar a scroll event concerns.
	/// </summary>
	[Flags]
	public enum ScrollType
	{
		None = 0,
		Horizontal = 1,
		Vertical = 2
	}

	/// <summary>
	/// Which edge a scroll reached.
	/// </summary>
	[Flags]
	public enum ScrollEdge
	{
		None = 0,
		Left = 1,
		Right = 2,
		Top = 4,
		Bottom = 8
	}

	/// <summary>
	/// Where a cell's image goes: none, beside the text (Left, Right), under the text (Background)
	/// or alone without the text (Foreground).
	/// </summary>
	public enum ImagePosition
	{
		None,
		Left,
		Right,
		Background,
		Foreground
	}

	public delegate void RowAddingEventHandler(object sender, RowAddingEventArgs e);
	public delegate void ColumnResizeHandler(object sender, ColumnResizeEventArgs e);
	public delegate void RowResizeHandler(object sender, RowResizeEventArgs e);
	public delegate void ColumnDragHandler(object sender, ColumnDragEventArgs e);
	public delegate void ScrollEventHandler(object sender, ScrollEventArgs e);
	public delegate void CustomizeCellHandler(object sender, CustomizeCellEventArgs e);
	public delegate void CellClickHandler(object sender, CellEventArgs e);
	public delegate void TextBoxEditHandler(object sender, TextBoxEditEventArgs e);
	public delegate void CheckBoxEditHandler(object sender, CheckBoxEditEventArgs e);
	public delegate void CustomEditHandler(object sender, CustomEditEventArgs e);
	public delegate void SelectionChangingHandler(object sender, SelectionChangingEventArgs e);
	internal delegate void ScrollVisibleEventHandler(object sender, ScrollVisibleEventArgs e);
}

namespace Renvaren.Drawing
{
	/// <summary>
	/// Vertical part of an <see cref="Renvaren.Controls.SmartGrid.Alignment"/>.
	/// </summary>
	internal enum VerticalAlignment
	{
		Top,
		Middle,
		Bottom
	}
}
