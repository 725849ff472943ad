using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Renvaren.Controls.SmartGrid
{
	public partial class SmartGrid : UserControl
	{
		public delegate object DesignTimeCallback( object o, object o2 );

		#region Public Fields

		/// <summary>
		/// The default width of the horizontal and vertical scrollbars.
		/// </summary> 
		public const int DefaultScrollWidth = 12;
		/// <summary>
		/// The default height of the column header if visible.
		/// </summary> 
		public const int DefaultColumnHeaderHeight = 20;
		/// <summary>
		/// The default width of the header column if visible.
		/// </summary> 
		public const int DefaultRowHeaderWidth = 12;

		internal const PlatformID SYMBIAN_OS = (PlatformID)192;
	
		[Obsolete( "This is not used anymore. Use Column directly." )]
		public static bool AutoColumns = false;
		[Obsolete( "This is not used anymore. Use Column directly." )]
		public static bool AutoColumnWidth = false;
		/// <summary>
		/// The default header font.
		/// </summary> 
		public static System.Drawing.Font DefaultHeaderFont = new System.Drawing.Font( "Tahoma", 8, FontStyle.Bold );
		/// <summary>
		/// Specifies the default edit mode that is used for every column.
		/// </summary> 
		public static EditMode DefaultEditMode = EditMode.None;

		/// <summary>
		/// The default font.
		/// </summary> 
		public static System.Drawing.Font DefaultFont = new System.Drawing.Font( "Tahoma", 8, FontStyle.Regular );
		/// <summary>
		/// Specifies the default ForeColor.
		/// </summary>
		public static Color DefaultForeColor = SystemColors.WindowText;
		/// <summary>
		/// Specifies the default BackColor.
		/// </summary>
		public static Color DefaultBackColor = SystemColors.Window;
		/// <summary>
		/// The scale factor applied by the last scaling of the control.
		/// </summary> 
		internal static SizeF ScaleFactor = new SizeF( 1, 1 );
		/// <summary>
		/// The default height of each row.
		/// </summary> 
		public static int DefaultRowHeight = 16;
		/// <summary>
		/// The default width of each column.
		/// </summary> 
		public static int DefaultColumnWidth = 75;
		/// <summary>
		/// The default minimum width of each column.
		/// </summary> 
		public static int DefaultColumnMinimumWidth = 5;
		/// <summary>
		/// The default width used by the SmartGrid ToolTip.
		/// </summary>
		public static int DefaultTooltipWidth = 8;
		/// <summary>
		/// Specifies whether the SmartGrid acquires focus after activating a cell.
		/// </summary>
		public static bool AutoFocus = true;

		#endregion

		#region Private Fields

		static SolidBrush													s_Brush = null; 
		static Pen															s_Pen = null;
		static Bitmap														s_Pixel = null;
		static int															s_nScrollHSmallChange = 16;

		// settings
		private Timer														m_Timer;
		private DrawState													m_drawState;
	
		private int															m_activeRowIndex = -1; // the index of the current row ( directly - though showing may be scrolled )
		private int															m_activeColumnIndex = -1; // the index of the current column
		private int															m_scrollDifV;	// total of the rows scrolled since the last redraw, used in FastScroll
		private int															m_scrollDifH;	// total of the columns scrolled since the last redraw, used in FastScroll
		
		// data and querying
		private DataConnector												m_dbConnector;

		// scrolls
		private ScrollBars													m_scrollBars;
		private ScrollbarWrapper											m_hScrollBar;
		private ScrollbarWrapper											m_vScrollBar;
		private Control														m_hScrollBarRenvaren;
		private Control														m_vScrollBarRenvaren;
		private bool														m_vScrollVisible;
		private bool														m_hScrollVisible;
		private bool														m_scrollVFullPage;			// whether we should fully scroll to the last one or not ( large change )
		private int															m_scrollVLargeChange;		// large change of horizontal and vertical scrollbars ( zero means auto settings )
		private int															m_iScrollWidth;				// The width of the scrollbar
		private int															m_iScrollHeight;			// The height of the scrollbar
		private int															m_cDockedCols;				// If cDockedCols is 0 then all the columns are scrolled else leftmost ones are not scrolled
		private int															m_cDockedRows;				// If cDockedRows is 0 then all the rows are scrolled else topmost ones are not..., topmostRowIndex must be 0
		private int															m_lastHMaximum;
		private int															m_scrollLastH;
	
		// collections
		private ColumnCollection											m_colColumns;
		private RowCollection												m_colRows;
		private CellCollection												m_colCells;
		private int															m_cxFreeSpaceWidth = 0;		// free space on the right of the grid

		// appearance settings
		private int															m_nRowHeight;
		private bool														m_nRowHeightChanged;
		private StyleCollection												m_colStyles;	// styles
		private bool														m_bGridLines;
		private bool														m_bAllowResize;
		private bool														m_bFullRowSelect;
		private bool														m_bAllowColumnDrag;
		private bool														m_bCanColumnDrag;
		private int															m_columnResizeSensitivity;
		private bool														m_rightToLeft;
		private Style														m_DefaultStyle;				// default style
		private Style														m_DefaultHeaderStyle;		// default header style
		private bool														m_bColumnHeadersVisible;
		private bool														m_bRowHeadersVisible;
		private AutoSizeColumnsMode											m_autoSizeColumnsMode;
		private bool														m_autoSizeColumnSet;
		private bool														m_bIsAutoResizing = false;
	
		// images
		internal System.Drawing.Image										imgChecked;						// check mark image
		internal System.Drawing.Image										imgUnchecked;					// uncheck mark image
		internal Hashtable													m_htCheckBoxesChecked;			// hash of resized checked images
		internal Hashtable													m_htCheckBoxesUnchecked;		// hash of resized unchecked images
		
		// editing
		private TextBox														m_tb;							// the editing text box
		private bool														m_bIsInEditMode;				// Indicates the state whether any cell is edited ( textbox, checkbox )
		private int															m_nEditedRow;					// Indicate the saved information about edited cell ( because it should
		private int															m_nEditedColumn;				// ... survive scrolling and virtual drawing )
		private bool														m_bHScrollBarNeedsUpdating;		// whether hscrollbar needs update
		private bool														m_bVScrollBarNeedsUpdating;		// whether vscrollbar needs update
	
		// others
		private bool														m_bKeyNavigation;
		private bool														m_bCancelingEdit;
		private bool														m_bIsInit;						// if the grid is not initializing
		private int															m_nTopmostRowIndex;				// the index of topmost visible row
		
		// Data source
		private object														m_dataSource;
		private CurrencyManager												m_listManager;
		
		// other data
		private Mapping														m_mapLast;
		private bool														m_bDelayLoad;
		private int															m_scrollLastV;
		private int															m_nMyOwnScrollDifV;
		private bool														m_bCountTopMostRowIndex;
		private bool														m_headerVistaStyle;
		private bool														m_selectionVistaStyle;
		private bool														m_doubleBuffered = true;

		private int															m_nOldHeight;					// Old height for painting optimizing
		private int															m_nOldWidth;					// Old width for painting optimizing
		private bool														m_bIsPainted;					// for resizing optimization
		private int															m_iRepaintsNeeded;				// for resizing with virtual drawing

		private Point														m_MousePosition = new Point( 0, 0 );
		private int															m_iInsertIndex = -1;
		private bool														m_bLayoutChanged;				// for rect optimization

		// Colors
		private Color[]														m_Colors;

		// Row loading
		private int															m_nRowsLoaded;					// Used in bound mode to know how many rows are loaded
		private bool														m_bManualDataLoading;			// whether we are in AddRow mode
	
		private CustomizeCellMode											m_customizeCellMode;

		// ToolTips
		private bool														m_showToolTips;					// Whether ToolTips are shown
		private bool														m_bShowingToolTip;
		private List<TooltipArea>											m_alTooltips = new List<TooltipArea>();		// A cache of areas defined to display tooltips ( TooltipArea )
		private ToolTip														m_ToolTip;						// The ToolTipControl

		// TouchScrolling
		private uint														m_TouchTime0;
		private uint														m_TouchTime1;
		private Timer														m_TouchScrollingTimer;
		private bool														m_bTouchScrolling;
		private bool														m_bEnableTouchScrolling;
		private int															m_TouchScrollDiffX;
		private int															m_TouchScrollDiffY;
		private int															m_TouchAutoScrollDiffX;
		private int															m_TouchAutoScrollDiffY;
		private bool														m_TouchScrollVertical;
		private int															m_touchSensitivity = 15;
		private TouchScrollDirection										m_touchScrollDirection = TouchScrollDirection.Inverse;

		// events
		private RowAddingEventHandler										RowAddingEvent;
		private ColumnResizeHandler											ColumnResizeEvent;
		private RowResizeHandler											RowResizeEvent;
		private ColumnDragHandler											ColumnDragEvent;
		private ScrollEventHandler											ScrollEvent;
		private ScrollEventHandler											ScrollVisibleChangedEvent;
		private CustomizeCellHandler										CustomizeCellEvent;
		private CellClickHandler											CellClickEvent;
		private CellClickHandler											HeaderClickEvent;
		private TextBoxEditHandler											TextBoxEditEvent;
		private CheckBoxEditHandler											CheckBoxEditEvent;
		private CustomEditHandler											BeforeCustomEditEvent;
		private CustomEditHandler											AfterCustomEditEvent;
		private System.EventHandler											SelectionChangedEvent;
		private SelectionChangingHandler									SelectionChangingEvent;

		// context menus
		private ContextMenu													m_ContextMenu;
		private Point														m_contextMenuDisplayPosition;
		
		// others
		private clsDragDrop													m_dragDrop;
		private clsDragDropColumn											m_dragDropColumn;
		
		// For Conversion
		private Conversion													m_conversion;
		private DesignTimeCallback											_designTimeCallback;

		// For internal purposes
		private CellEventArgs												CellArgs = new CellEventArgs();

		#endregion

		#region Drawing helpers

		/// <summary>
		/// One brush, pen and pixel bitmap are shared by all grids and recoloured on each call.
		/// Callers must use the result before the next call.
		/// </summary>
		internal static Brush GetBrush( Color c )
		{
			if ( s_Brush == null )
			{
				return s_Brush = new SolidBrush( c );
			}
			s_Brush.Color = c;
			return s_Brush;
		}

		internal static Pen GetPen( Color c )
		{
			if ( s_Pen == null )
			{
				return s_Pen = new Pen( c );
			}
			s_Pen.Color = c;
			return s_Pen;
		}

		/// <summary>
		/// Draws one pixel by blitting a 1x1 bitmap.
		/// </summary>
		internal static void DrawPixel( Graphics gr, Color c, int x, int y )
		{
			if ( s_Pixel == null )
			{
				s_Pixel = new Bitmap( 1, 1 );
			}
			s_Pixel.SetPixel( 0, 0, c );
			gr.DrawImage( s_Pixel, x, y );
		}

		private int GetTickCount()
		{
			return Environment.TickCount;
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Scaling to the screen DPI must run before RowHeight is set, so the default row height is
		/// already scaled.
		/// </summary>
		public SmartGrid()
		{
			// The shared back buffer is reference counted. Each grid holds one reference while
			// double buffered, and it is released in Dispose and in the DoubleBuffered setter.
			BackBufferManager.AddRef();

			// initializing attributes
			m_drawState = DrawState.Empty;
			m_scrollBars = ScrollBars.Both;
			m_scrollVFullPage = false;
			m_scrollVLargeChange = 0;
			m_scrollDifV = 0;
			m_scrollDifH = 0;
			m_hScrollBar = null;
			m_vScrollBar = null;
			m_vScrollBarRenvaren = null;
			m_hScrollBarRenvaren = null;
			m_iScrollWidth = DefaultScrollWidth;
			m_iScrollHeight = DefaultScrollWidth;
			m_vScrollVisible = false;
			m_hScrollVisible = false;
			m_cDockedCols = 0;
			m_cDockedRows = 0;
			m_cxFreeSpaceWidth = 0;

			m_colColumns = new ColumnCollection( this );
			m_colRows = new RowCollection( this );
			m_colCells = new CellCollection( this );

			m_colStyles = new StyleCollection( this );
			m_bGridLines = true;
			m_bAllowResize = true;
			m_bFullRowSelect = false;
			m_bAllowColumnDrag = false;
			m_bCanColumnDrag = true;
			m_columnResizeSensitivity = 2;
			m_autoSizeColumnsMode = AutoSizeColumnsMode.None;
			m_autoSizeColumnSet = false;

			BorderStyle = BorderStyle.FixedSingle;

			m_dbConnector = new DataConnector();
			// m_Colors index map: 0 back, 1 alternating back, 2 selection back, 3 header back, 4
			// fore, 5 alternating fore, 6 selection fore, 7 header fore, 8 background, 9 grid
			// lines, 10 gray text.
			m_Colors = new Color[11];
			m_Colors[0] = SystemColors.Window;
			m_Colors[1] = SystemColors.Window;
			m_Colors[2] = SystemColors.Highlight;
			m_Colors[3] = SystemColors.Control;
			m_Colors[4] = SystemColors.WindowText;
			m_Colors[5] = SystemColors.WindowText;
			m_Colors[7] = SystemColors.ControlText;
			m_Colors[6] = SystemColors.HighlightText;
			m_Colors[9] = Color.Gray;
			m_Colors[8] = SystemColors.AppWorkspace;
			m_Colors[10] = SystemColors.GrayText;

			m_DefaultStyle = new Style();
			m_DefaultHeaderStyle = new Style();
			m_DefaultHeaderStyle.Font = DefaultHeaderFont;
			m_DefaultStyle.Changed += new System.EventHandler( OnStyleChanged );
			m_DefaultHeaderStyle.Changed += new System.EventHandler( OnStyleChanged );
			m_bColumnHeadersVisible = true;
			m_bRowHeadersVisible = false;
			m_customizeCellMode = CustomizeCellMode.Change;
			imgChecked = null;
			imgUnchecked = null;
			m_htCheckBoxesChecked = new Hashtable();
			m_htCheckBoxesUnchecked = new Hashtable();
		
			Graphics g = CreateGraphics();
			ScaleSettings( g.DpiX, g.DpiY );
			g.Dispose();
			RowHeight = DefaultRowHeight;
			m_nRowHeightChanged = false;
			m_tb = null;
			m_bIsInEditMode = false;
			m_nEditedRow = m_nEditedColumn = -1;
			m_nTopmostRowIndex = -1;
			m_Timer = new Timer();
			m_Timer.Enabled = false;
			m_Timer.Interval = 500;
			m_Timer.Tick += new System.EventHandler( OnTimerTick );
			m_bHScrollBarNeedsUpdating = true;
			m_bVScrollBarNeedsUpdating = true;
			m_bCountTopMostRowIndex = true;
			m_headerVistaStyle = false;
			m_selectionVistaStyle = false;
			m_bIsPainted = false;
			m_nOldHeight = Height;
			m_nOldWidth = Width;
			m_iRepaintsNeeded = 0;
			m_bLayoutChanged = false;
			m_nRowsLoaded = 0;
			m_bManualDataLoading = false;

			// Touch Scrolling
			m_TouchScrollingTimer = new Timer();
			m_TouchScrollingTimer.Enabled = false;
			m_TouchScrollingTimer.Interval = 50;
			m_TouchScrollingTimer.Tick += new EventHandler( OnTouchScrollingTimerTick );
			m_bTouchScrolling = false;
			m_bEnableTouchScrolling = false;
			m_TouchScrollDiffX = 0;
			m_TouchScrollDiffY = 0;
			m_TouchAutoScrollDiffX = 0;
			m_TouchAutoScrollDiffY = 0;
		}

		/// <summary>
		/// The static drawing helpers and the global image cache are cleared here, so disposing one
		/// grid also clears them for any other grid still alive. They are recreated lazily.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( m_ToolTip != null )
				{
					m_ToolTip.Dispose();
				}

				if ( DbConnector != null )
				{
					DbConnector.Dispose();
				}
			}
			m_ToolTip = null;
			m_dbConnector = null;

			if ( m_TouchScrollingTimer != null )
			{
				m_TouchScrollingTimer.Dispose();
				m_TouchScrollingTimer = null;
			}

			if ( m_Timer != null )
			{
				m_Timer.Dispose();
				m_Timer = null;
			}

			if ( m_doubleBuffered )
			{
				BackBufferManager.Release();
			}

			if ( imgChecked != null )
			{
				imgChecked.Dispose();
				imgChecked = null;
			}

			if ( imgUnchecked != null )
			{
				imgUnchecked.Dispose();
				imgUnchecked = null;
			}

			ImageCache.GlobalCache.Clear();

			if ( m_colRows != null )
			{
				m_colRows.SetParent( null );
				m_colRows.Clear();
			}
			m_colRows = null;
			if ( m_colColumns != null )
			{
				m_colColumns.Dispose();
				m_colColumns.Clear();
			}
			m_colColumns = null;
			if ( m_colStyles != null )
			{
				m_colStyles.Dispose();
				m_colStyles.Clear();
			}
			m_colStyles = null;
			if ( m_colCells != null )
			{
				m_colCells.SetParent( null );
			}
			m_colCells = null;

			if ( s_Brush != null )
			{
				s_Brush.Dispose();
			}
			s_Brush = null;
			if ( s_Pen != null )
			{
				s_Pen.Dispose();
			}
			s_Pen = null;
			if ( s_Pixel != null )
			{
				s_Pixel.Dispose();
			}
			s_Pixel = null;
			
			base.Dispose( disposing );
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the height of rows in the SmartGrid. The change of the height will apply to all newly 
		/// created rows. If it is necessary to change a height of all rows, use the Rows.SetHeight( int ) method. 
		/// </summary>
		[
		Description( "SmartGrid_props_RowHeight" ),
		DefaultValue( 16 ),
		Category( "Appearance" )
		]
		public int RowHeight
		{
			// Setting RowHeight resizes every existing row as well as future ones.
			get { return m_nRowHeight; }
			set
			{
				m_nRowHeight = value;
				m_nRowHeightChanged = true;
				Rows.SetHeight( m_nRowHeight );
			}
		}

		/// <summary>
		/// Gets or sets whether the key navigation is enabled. Bear in mind that if the key navigation is enabled,
		/// then the EditingTextBox.KeyDown method is invoked each time when a key is pressed. 
		/// </summary>
		[
		Description( "SmartGrid_props_KeyNavigation" ),
		DefaultValue( false ),
		Category( "Behavior" )
		]
		public bool KeyNavigation
		{
			get { return m_bKeyNavigation; }
			set
			{
				// A handler is added or removed on every set. It is taken off before it is added,
				// so setting true twice attaches the key handler once.
				m_bKeyNavigation = value;
				
				if ( m_bKeyNavigation )
				{
					EditingTextBox.KeyDown -= new KeyEventHandler( m_tb_KeyDown );
					EditingTextBox.KeyDown += new KeyEventHandler( m_tb_KeyDown );
				}
				else
				{
					EditingTextBox.KeyDown -= new KeyEventHandler( m_tb_KeyDown );
				}
			}
		}

		/// <summary>
		/// Gets the TextBox that is used when the cell is edited.
		/// </summary>
		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public System.Windows.Forms.TextBox EditingTextBox
		{
			// The text box is created lazily and parked off-screen, left of the control, and
			// hidden until an edit needs it.
			get
			{
				if ( m_tb != null ) return m_tb;
				
				m_tb = new TextBox();
				m_tb.Font = new System.Drawing.Font( "Tahoma", 8, FontStyle.Regular );
				Controls.Add( m_tb );
				m_tb.Left = -m_tb.Width;
				m_tb.Hide();

				return m_tb;
			}
		}

		/// <summary>
		/// Moves to a neighbour cell while editing. Left and Right leave the cell only when the
		/// caret is at the text's start or end. Down may go past the loaded rows while a connector
		/// is open, because ActiveRowIndex loads more.
		/// </summary>
		private void m_tb_KeyDown( object sender, System.Windows.Forms.KeyEventArgs e )
		{
			if ( !e.Handled )
			{
				Cell EditedCell = SelectedCell;
				if ( EditedCell.Column.EditMode != EditMode.None )
				{
					switch ( e.KeyData )
					{
						case System.Windows.Forms.Keys.Up:
							if ( ActiveRowIndex > 0 )
							{
								ActiveRowIndex--;
								e.Handled = true;
								Column activeColumn = Columns[ m_activeColumnIndex ];
								if ( ( activeColumn.CellEdit == CellEditType.TextBox || activeColumn.CellEdit == CellEditType.Custom ) && activeColumn.EditMode == EditMode.Auto )
								{
									EditSelectedCell( true, false );
								}
							}
							break;
						
						case System.Windows.Forms.Keys.Down:
							if ( ( ActiveRowIndex < m_colRows.Count - 1 ) || m_dbConnector.IsOpen )
							{
								ActiveRowIndex++;
								e.Handled = true;
								Column activeColumn = Columns[ m_activeColumnIndex ];
								if ( ( activeColumn.CellEdit == CellEditType.TextBox || activeColumn.CellEdit == CellEditType.Custom ) && activeColumn.EditMode == EditMode.Auto )
								{
									EditSelectedCell( true, false );
								}
							}
							break;
						
						case System.Windows.Forms.Keys.Left:
							if ( ( m_tb.SelectionStart + m_tb.SelectionLength == 0 ) && ActiveColumnIndex > 0 )
							{
								ActiveColumnIndex--;
								e.Handled = true;
								Column activeColumn = Columns[ m_activeColumnIndex ];
								if ( ( activeColumn.CellEdit == CellEditType.TextBox || activeColumn.CellEdit == CellEditType.Custom ) && activeColumn.EditMode == EditMode.Auto )
								{
									EditSelectedCell( true, false );
								}
							}
							break;
						
						case System.Windows.Forms.Keys.Right:
							if ( ( m_tb.SelectionStart + m_tb.SelectionLength == m_tb.Text.Length ) && ( ActiveColumnIndex < Columns.Count - 1 ) )
							{
								ActiveColumnIndex++;
								e.Handled = true;
								Column activeColumn = Columns[ m_activeColumnIndex ];
								if ( activeColumn.CellEdit == CellEditType.TextBox || activeColumn.CellEdit == CellEditType.Custom )
								{
									if ( activeColumn.EditMode == EditMode.Auto )
									{
										EditSelectedCell( true, false );
									}
								}
							}
							break;
					}
				}
				if ( EditedCell.Column.EditMode == EditMode.OnEnter && e.KeyData == System.Windows.Forms.Keys.Return )
				{
					EndEdit();
				}
			}
		}

		/// <summary>
		/// Gets or sets the width of the row header if visible. The change applies to all rows.
		/// </summary> 
		[
		Description( "SmartGrid_props_RowHeaderWidth" ),
		DefaultValue( DefaultRowHeaderWidth ),
		Category( "Appearance" )
		]
		public int RowHeaderWidth
		{
			get
			{
				if ( m_colColumns != null )
				{
					return m_colColumns.HeaderColumn.Width;
				}
				return DefaultRowHeaderWidth;
			}
			set { m_colColumns.HeaderColumn.Width = value; }
		}
		
		/// <summary>
		/// Gets or sets the height of the column header if visible.
		/// </summary> 
		[
		Description( "SmartGrid_props_ColumnHeaderHeight" ),
		DefaultValue( DefaultColumnHeaderHeight ),
		Category( "Appearance" )
		]
		public int ColumnHeaderHeight
		{
			get
			{
				if ( m_colRows != null )
				{
					return m_colRows.HeaderRow.Height;
				}
				return DefaultColumnHeaderHeight;
			}
			set
			{
				if ( m_colRows != null )
				{
					m_colRows.HeaderRow.Height = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		///	Identifies the DataConnector object used by the SmartGrid.
		/// </summary>
		[
		Description( "SmartGrid_props_DbConnector" ),
		Category( "Behavior" ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
		]
		public DataConnector DbConnector
		{
			get { return m_dbConnector; }
		}

		/// <summary>
		/// Gets or sets a value indicating the number of columns that are docked. Docked columns are always visible
		/// and they don't scroll with other unfixed row. If it is set to 0 then all columns are not fixed ( default ).
		/// </summary> 
		[
		Description( "SmartGrid_props_DockedColumns" ),
		DefaultValue( 0 ),
		Category( "Appearance" )
		]
		public int DockedColumns
		{
			get { return m_cDockedCols; }
			set
			{
				if ( value < 0 )
				{
					value = 0;
				}
				if ( m_cDockedCols != value )
				{
					m_cDockedCols = value;
					m_bHScrollBarNeedsUpdating = true;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the number of rows that are docked. Docked rows are always visible
		/// and they don't scroll with other unfixed rows. If it is set to 0 then all rows are not fixed ( default ).
		/// </summary> 
		[
		Description( "SmartGrid_props_DockedRows" ),
		DefaultValue( 0 ),
		Category( "Appearance" )
		]
		public int DockedRows
		{
			get { return m_cDockedRows; }
			set
			{
				if ( value < 0 )
				{
					value = 0;
				}
				if ( m_cDockedRows != value )
				{
					int nOldDockedRows = m_cDockedRows;
					m_cDockedRows = value;
					RecalculateTopmostRowIndex( nOldDockedRows, value );
					m_bVScrollBarNeedsUpdating = true;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets a collection of styles that is used to define alternating appearance of cells.
		/// </summary>
		[
		Description( "SmartGrid_props_Styles" ),
		Category( "Appearance" ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
		Editor( "Renvaren.Controls.SmartGrid.IListEditor, Renvaren.Controls.SmartGrid", "System.Drawing.Design.UITypeEditor" )
		]
		public StyleCollection Styles
		{
			get { return m_colStyles; }
		}

		/// <summary>
		/// Gets a collection of columns of the SmartGrid.
		/// </summary>
		[
		Description( "SmartGrid_props_Columns" ),
		Category( "Data" ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
		Editor( "Renvaren.Controls.SmartGrid.IListEditor, Renvaren.Controls.SmartGrid", "System.Drawing.Design.UITypeEditor" )
		]
		public ColumnCollection Columns
		{
			get { return m_colColumns; }
		}

		/// <summary>
		/// Gets a collection of rows of the SmartGrid.
		/// </summary>
		[
		Description( "SmartGrid_props_Rows" ),
		Category( "Data" ),
		Browsable( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
		]
		public RowCollection Rows
		{
			get { return m_colRows; }
		}

		/// <summary>
		/// Gets a collection of cells that are created to show data.
		/// </summary>
		[
		Description( "SmartGrid_props_Cells" ),
		Category( "Data" ),
		Browsable( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
		]
		public CellCollection Cells
		{
			get { return m_colCells; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the column headers are visible.
		/// </summary> 
		[
		Description( "SmartGrid_props_ColumnHeadersVisible" ),
		DefaultValue( true ),
		Category( "Appearance" )
		]
		public bool ColumnHeadersVisible
		{
			get { return m_bColumnHeadersVisible; }
			set
			{
				if ( m_bColumnHeadersVisible != value )
				{
					m_bColumnHeadersVisible = value;
					UpdateLayout();
					m_bVScrollBarNeedsUpdating = true;
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether columns widths are determined automatically.
		/// </summary>
		[
		Description( "SmartGrid_props_AutoSizeColumnsMode" ),
		DefaultValue( AutoSizeColumnsMode.None ),
		Category( "Appearance" ),
		Browsable( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
		]
		public AutoSizeColumnsMode AutoSizeColumnsMode
		{
			get
			{
				return m_autoSizeColumnsMode;
			}
			set
			{
				if ( m_autoSizeColumnsMode != value )
				{
					m_autoSizeColumnsMode = value;
					UpdateAutoColumns();
					AutoResizeColumns();
				}
			}
		}

		protected virtual bool ShouldSerializeAutoSizeColumnsMode()
		{
			return ( m_autoSizeColumnsMode != AutoSizeColumnsMode.None );
		}

		/// <summary>
		/// Gets or sets a value indicating whether the grid lines are visible.
		/// </summary> 
		[
		Description( "SmartGrid_props_GridLines" ),
		DefaultValue( true ),
		Category( "Appearance" )
		]
		public bool GridLines
		{
			get { return m_bGridLines; }
			set
			{
				if ( m_bGridLines != value )
				{
					m_bGridLines = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the column width can be modified with pen.
		/// </summary> 
		[
		Description( "SmartGrid_props_AllowResize" ),
		DefaultValue( true ),
		Category( "Behavior" )
		]
		public bool AllowResize
		{
			get { return m_bAllowResize; }
			set { m_bAllowResize = value; }
		}


		/// <summary>
		/// Gets or sets a value indicating whether the column can be repositioned with pen.
		/// </summary> 
		[
		Description( "SmartGrid_props_AllowColumnDrag" ),
		DefaultValue( false ),
		Category( "Behavior" )
		]
		public bool AllowColumnDrag
		{
			get { return m_bAllowColumnDrag; }
			set { m_bAllowColumnDrag = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating the sensitivity of the pen for the resizing of columns. 
		/// </summary> 
		[
		Description( "SmartGrid_props_ColumnResizeSensitivity" ),
		DefaultValue( 2 ),
		Category( "Appearance" )
		]
		public int ColumnResizeSensitivity
		{
			get { return m_columnResizeSensitivity; }
			set { m_columnResizeSensitivity = value; }
		}

		/// <summary>
		/// Gets or sets the font that is used by default.
		/// </summary>
		[
		Description( "SmartGrid_props_Font" ),
		Category( "Appearance" ),
		DefaultValue( typeof( Font ), "Tahoma, 8pt" )
		]
		public override Font Font
		{
			get { return m_DefaultStyle.Font; }
			set
			{
				if ( value == null )
				{
					value = DefaultFont;
				}
				if ( m_DefaultStyle.Font.Equals( value ) == false )
				{
					m_DefaultStyle.Font = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the font that is used for headers of rows and columns.
		/// </summary>
		[
		Description( "SmartGrid_props_HeaderFont" ),
		Category( "Appearance" ),
		DefaultValue( typeof( Font ), "Tahoma, 8pt" )
		]
		public Font HeaderFont
		{
			get { return m_DefaultHeaderStyle.Font; }
			set
			{
				if ( value == null )
				{
					value = DefaultHeaderFont;
				}
				if ( m_DefaultHeaderStyle.Font.Equals( value ) == false )
				{
					m_DefaultHeaderStyle.Font = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the header column is visible.
		/// </summary> 
		[
		Description( "SmartGrid_props_RowHeadersVisible" ),
		DefaultValue( false ),
		Category( "Appearance" )
		]
		public bool RowHeadersVisible
		{
			get { return m_bRowHeadersVisible; }
			set
			{
				if ( m_bRowHeadersVisible != value )
				{
					m_bRowHeadersVisible = value;
					Columns.UpdateColumnDistances();
					m_bHScrollBarNeedsUpdating = true;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the border is visible. This property is useful if the border is hidden
		/// only on some sides. For borders hidden on all sides use the BorderStyle property, set it to FixedSingle to make it visible
		/// and to None to hide it ( default value ). 
		/// </summary> 
		[
		Description( "SmartGrid_props_Border" ),
		DefaultValue( true ),
		Category( "Appearance" ),
		Browsable( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
		EditorBrowsable( EditorBrowsableState.Never )
		]
		public bool Border
		{
			get
			{
				return ( BorderStyle != BorderStyle.None );
			}
			set
			{
				BorderStyle = value ? BorderStyle.FixedSingle : BorderStyle.None;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the autoselect works by rows.
		/// </summary> 
		[
		Description( "SmartGrid_props_FullRowSelect" ),
		DefaultValue( false ),
		Category( "Behavior" )
		]
		public bool FullRowSelect
		{
			get { return m_bFullRowSelect; }
			set
			{
				if ( value != m_bFullRowSelect )
				{
					m_bFullRowSelect = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the width of the free space to the right of the SmartGrid (i.e. apart of the last column). If it is zero,
		/// the last column is usually as wide as there is free space, so the effect of this property appears when the
		/// last column is explicitly set to be wider only as long as the free space.
		/// </summary> 
		[
		Description( "SmartGrid_props_FreeSpaceWidth" ),
		DefaultValue( 0 ),
		Category( "Behavior" )
		]
		public int FreeSpaceWidth
		{
			get
			{
				return m_cxFreeSpaceWidth;
			}
			set
			{
				if ( value < 0 )
				{
					m_cxFreeSpaceWidth = 0;
				}
				else
					m_cxFreeSpaceWidth = value;
				m_bHScrollBarNeedsUpdating = true;
				ComputeScrollVisibility();
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the content of the columns is displayed from right to left.
		/// </summary> 
		[
		Description( "SmartGrid_props_RightToLeft" ),
		DefaultValue( false ),
		Category( "Appearance" )
		]
		public bool RightToLeft
		{
			get { return m_rightToLeft; }
			set
			{
				if ( m_rightToLeft != value )
				{
					m_rightToLeft = value;
					if ( ScrollVVisible )
					{
						ScrollVSetBounds();		// .. because of the left aligned scrollbar
						m_bVScrollBarNeedsUpdating = true;
						m_bHScrollBarNeedsUpdating = true;
					}
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether ToolTips are shown.
		/// </summary>
		[
		Description( "SmartGrid_props_ShowToolTips" ),
		DefaultValue( false ),
		Category( "Behavior" )
		]
		public bool ShowToolTips
		{
			get { return m_showToolTips; }
			set
			{
				if ( value != m_showToolTips )
				{
					m_showToolTips = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Identifies the way the SmartGrid redraws custom cells.
		/// </summary>
		[
		Description( "SmartGrid_props_CustomizeCellMode" ),
		DefaultValue( CustomizeCellMode.Change ),
		Category( "Behavior" )
		]
		public CustomizeCellMode CustomizeCellMode
		{
			get { return m_customizeCellMode; }
			set
			{
				if ( value != m_customizeCellMode )
				{
					m_customizeCellMode = value;
					UpdateLayout();
				}
			}
		}

		protected virtual bool ShouldSerializeCustomizeCellMode()
		{
			return m_customizeCellMode != CustomizeCellMode.Change;
		}

		/// <summary>
		/// Gets or sets the background color of alternated even rows.
		/// </summary>
		[
		Description( "SmartGrid_props_AlternatingBackColor" ),
		Category( "Appearance" )
		]
		public Color AlternatingBackColor
		{
			get { return m_Colors[1]; }
			set
			{
				if ( m_Colors[1] != value )
				{
					m_Colors[1] = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the background color of odd rows, it doesn't have effect if not all its rows are visible.
		/// </summary>
		[
		Description( "SmartGrid_props_BackColor" ),
		Category( "Appearance" )
		]
		public Color BackColor
		{
			get { return m_Colors[0]; }
			set
			{
				if ( m_Colors[0] != value )
				{
					m_Colors[0] = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the background color of the headers.
		/// </summary>
		[
		Description( "SmartGrid_props_HeaderBackColor" ),
		Category( "Appearance" )
		]
		public Color HeaderBackColor
		{
			get { return m_Colors[3]; }
			set
			{
				if ( m_Colors[3] != value )
				{
					m_Colors[3] = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the background color of the selected cell.
		/// </summary>
		[
		Description( "SmartGrid_props_SelectionBackColor" ),
		Category( "Appearance" )
		]
		public Color SelectionBackColor
		{
			get { return m_Colors[2]; }
			set
			{
				if ( m_Colors[2] != value )
				{
					m_Colors[2] = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the foreground color of alternated even rows.
		/// </summary>
		[
		Description( "SmartGrid_props_AlternatingForeColor" ),
		Category( "Appearance" )
		]
		public Color AlternatingForeColor
		{
			get { return m_Colors[5]; }
			set
			{
				if ( m_Colors[5] != value )
				{
					m_Colors[5] = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the foreground color of odd rows, it doesn't have effect if not all its rows are visible.
		/// </summary>
		[
		Description( "SmartGrid_props_ForeColor" ),
		Category( "Appearance" )
		]
		public Color ForeColor
		{
			get { return m_Colors[4]; }
			set
			{
				if ( m_Colors[4] != value )
				{
					m_Colors[4] = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the foreground color of the headers.
		/// </summary>
		[
		Description( "SmartGrid_props_HeaderForeColor" ),
		Category( "Appearance" ),
		]
		public Color HeaderForeColor
		{
			get { return m_Colors[7]; }
			set
			{
				if ( m_Colors[7] != value )
				{
					m_Colors[7] = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the foreground color of the selected cell.
		/// </summary>
		[
		Description( "SmartGrid_props_SelectionForeColor" ),
		Category( "Appearance" )
		]
		public Color SelectionForeColor
		{
			get { return m_Colors[6]; }
			set
			{
				if ( m_Colors[6] != value )
				{
					m_Colors[6] = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the background color of free space in area of grid. It should be visible if there is some free
		/// space in grid area ( in bottom right corner ).
		/// </summary>
		[
		Description( "SmartGrid_props_BackgroundColor" ),
		Category( "Appearance" ),
		DefaultValue( typeof( Color ), "ControlDark" )
		]
		public Color BackgroundColor
		{
			get { return m_Colors[8]; }
			set
			{
				if ( m_Colors[8] != value )
				{
					m_Colors[8] = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the lines separating the cells.
		/// </summary>
		[
		Description( "SmartGrid_props_GridLineColor" ),
		Category( "Appearance" )
		]
		public Color GridLineColor
		{
			get { return m_Colors[9]; }
			set
			{
				if ( m_Colors[9] != value )
				{
					m_Colors[9] = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the visual representation of the header cells. This behaviour can be simulated by NON Vista style.
		/// </summary>
		[
		Description( "SmartGrid_props_HeaderVistaStyle" ),
		Category( "Appearance" ),
		DefaultValue( false )
		]
		public bool HeaderVistaStyle
		{
			get
			{
				return m_headerVistaStyle;
			}
			set
			{
				if ( m_headerVistaStyle != value )
				{
					m_headerVistaStyle = value;
					UpdateLayout();
				}
			}

		}

		/// <summary>
		/// Gets or sets the visual representation of the selected cell. This behaviour can be simulated by NON Vista style.
		/// </summary>
		[
		Description( "SmartGrid_props_SelectionVistaStyle" ),
		Category( "Appearance" ),
		DefaultValue( false )
		]
		public bool SelectionVistaStyle
		{
			get
			{
				return m_selectionVistaStyle;
			}
			set
			{
				if ( m_selectionVistaStyle != value )
				{
					m_selectionVistaStyle = value;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the drawing is done in double buffered memory.
		/// </summary>
		[
		DefaultValue( true ),
		Description( "SmartGrid_props_DoubleBuffered" ),
		Category( "Appearance" )
		]
		public bool DoubleBuffered
		{
			get { return m_doubleBuffered; }
			set
			{
				// The double-buffer toggle keeps the back-buffer reference count balanced, one
				// AddRef per enabled grid.
				if ( m_doubleBuffered != value )
				{
					m_doubleBuffered = value;

					if ( value )
					{
						BackBufferManager.AddRef();
					}
					else
					{
						BackBufferManager.Release();
					}
					Invalidate();
				}
			}
		}

		#endregion

		#region Public Methods
	
		/// <summary>
		/// Resets the connector and all image cache and reloads all rows and columns from the current dataset.
		/// </summary> 
		public void Reload()
		{
			LoadData( false );
		}

		/// <summary>
		/// Returns the rectangle the grid uses as its client area. It is virtual to enable other platforms
		/// to change it according to their needs.
		/// </summary>
		/// <returns>The client rectangle used in drawing procedures.</returns>
		protected internal virtual Rectangle CalculateClientRect()
		{
			return ClientRectangle;
		}

		/// <summary>
		/// Loads data from the connector. The content of the data source is added to the end of the already existing data
		/// and columns are created if it is demanded.
		/// </summary> 
		public void LoadData( bool bCreateColumns )
		{
			m_colRows.Clear();
			try
			{
				CloseConnector();
				if ( !m_dbConnector.Open() )
				{
					return;
				}

				m_mapLast = m_dbConnector.Mapping;
				m_iInsertIndex = -1;
				// m_iInsertIndex was just set to -1, so the inner condition is always false and
				// bDelay reduces to DelayLoad.
				if ( LoadDataChunk( DelayLoad && !( m_iInsertIndex > m_colRows.Count ) ) )
				{
					CloseConnector();
				}
				else
				{
					if ( LoadDataChunk( DelayLoad && !( m_iInsertIndex > m_colRows.Count ) ) )
					{
						CloseConnector();
					}
				}
			}
			catch ( Exception e )
			{
				CloseConnector();
				throw e;
			}
			finally
			{
				GC.Collect();
			}

			if ( bCreateColumns )
			{
				foreach ( String field in m_mapLast.Names )
				{
					m_colColumns.Add( new Column( DefaultColumnWidth, field, field ) );
				}
			}
		}

		/// <summary>
		/// Returns true when the handler cancels, which stops the loop in LoadDataManually. A null
		/// row without cancel adds nothing but keeps the loop going.
		/// </summary>
		private bool AddRowManually()
		{
			int i = m_colRows.Count;
			RowAddingEventArgs args = new RowAddingEventArgs( i );
			OnRowAdding( args );
			if ( args.Row != null && !args.Cancel )
			{
				m_colRows.Add( args.Row );
			}
			return args.Cancel;
		}
			
		/// <summary>
		/// This method retrieves chunks of data that were not read because of the DelayLoad mode was on. It is convenient
		/// to use it after the user returned from displaying detail data and so on.
		/// </summary> 
		public void LoadDataManually()
		{
			if ( RowAddingEvent == null )
			{
				throw new InvalidOperationException( "RowAdding event does not have a handler." );
			}
			
			// With DelayLoad on, this only switches to manual mode. Rows are requested during
			// painting, when DoDelayLoad runs after a redraw that did not fit.
			if ( DelayLoad )
			{
				// Load the first row
				m_bManualDataLoading = true;
				UpdateLayout();
			}
			else
			{
				BeginInit();
				while ( !AddRowManually() )
				{
				}
				EndInit();
			}
		}

		/// <summary>
		/// Closes the connector if it is open.
		/// </summary> 
		public void CloseConnector()
		{
			if ( m_dbConnector.IsOpen )
			{
				m_dbConnector.Close();
			}
		}

		/// <summary>
		/// Gets or sets whether the grid loads only visible records or not. If it is false, number of rows that are
		/// loaded is limited by number of fetched rows from the data set. Default is false.
		/// </summary>
		[
		Description( "Defines whether the data should be loadedum memory at once or when needed only." ),
		DefaultValue( false ),
		Category( "Data" ),
		]
		public bool DelayLoad
		{
			get { return m_bDelayLoad; }
			set
			{
				if ( m_bDelayLoad != value )
				{
					m_bDelayLoad = value;
					// Turning DelayLoad off reads the rest of the open connector at once. Read
					// errors are swallowed, but the connector is always closed.
					if ( !m_bDelayLoad )
					{
						if ( m_dbConnector.IsOpen )
						{
							try
							{
								LoadDataChunk( false );
							}
							catch
							{
							}
							finally
							{
								CloseConnector();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns true when the source is exhausted, so the caller can close the connector. With
		/// bDelay it returns false once roughly one screen of rows is loaded. Example: height 160
		/// with 16 px rows stops after the 11th row, the first one past the bottom.
		/// </summary>
		private bool LoadDataChunk( bool bDelay )
		{
			int iHeight = Height;
			while ( m_dbConnector.MoveNext() )
			{
				Row r = new Row( RowHeight, m_dbConnector.Current, m_mapLast );
				m_colRows.Add( r );
				iHeight -= r.Height;
				if ( bDelay && iHeight < 0 )
				{
					m_bVScrollBarNeedsUpdating = true;
					return false;
				}
			}
			return true;
		}

		internal Style GetStyle( string name, bool header )
		{
			Style s = null;

			if ( name != null )
				s = m_colStyles[ name ];

			if ( s == null )
			{
				if ( header )
				{
					s = m_DefaultHeaderStyle;
				}
				else
				{
					s = m_DefaultStyle;
				}
			}
			else
			{
				// In the designer, when DPI differs from 96, a scaled copy of the style is
				// returned so the shared style's font is never changed.
				if ( Site != null && Site.DesignMode && _DPIy != 96.0f )
				{
					float factory = _DPIy / 96.0f;
					s = new Style( s );
					s.Font = new Font( s.Font.Name, s.Font.Size * factory, s.Font.Style );
				}
			}
			return s;
		}

		/// <summary>
		/// This event must be defined when the grid operates in LoadDataManually mode.
		/// </summary> 
		public event RowAddingEventHandler RowAdding
		{
			add { RowAddingEvent += value; }
			remove { RowAddingEvent -= value; }
		}

		/// <summary>
		/// This event is raised after a column have been resized.
		/// </summary> 
		public event ColumnResizeHandler ColumnResize
		{
			add { ColumnResizeEvent += value; }
			remove { ColumnResizeEvent -= value; }
		}

		/// <summary>
		/// Simulates the ColumnResize event.
		/// </summary>
		protected internal virtual void OnColumnResize( ColumnResizeEventArgs e )
		{
			Columns.UpdateColumnDistances();
			ScrollHUpdate( ScrollHPos );
			m_bHScrollBarNeedsUpdating = m_bVScrollBarNeedsUpdating = true;
			
			if ( ColumnResizeEvent != null )
			{
				ColumnResizeEvent( this, e );
			}

			// While painting, a resize only marks the layout changed so Validate repeats its pass.
			// Outside painting, auto-sizing reruns, guarded against re-entry by m_bIsAutoResizing.
			if ( m_bIsPainted )
			{
				m_bLayoutChanged = true;
			}
			else
			{
				if ( !m_bIsAutoResizing )
				{
					AutoResizeColumns();
					if ( !m_autoSizeColumnSet )
					{
						UpdateLayout();
					}
				}
			}
		}

		/// <summary>
		/// This event is raised after a row have been resized.
		/// </summary> 
		public event RowResizeHandler RowResize
		{
			add { RowResizeEvent += value; }
			remove { RowResizeEvent -= value; }
		}

		/// <summary>
		/// Simulates the RowResize event.
		/// </summary>
		protected internal virtual void OnRowResize( RowResizeEventArgs e )
		{
			m_bVScrollBarNeedsUpdating = true;

			if ( RowResizeEvent != null )
				RowResizeEvent( this, e );
			
			if ( m_bIsPainted )
			{
				m_bLayoutChanged = true;
			}
		}

		/// <summary>
		/// This event is raised after a column have been dragged in the grid.
		/// </summary>
		public event ColumnDragHandler ColumnDrag
		{
			add
			{
				ColumnDragEvent += value;
			}
			remove
			{
				ColumnDragEvent -= value;
			}
		}

		protected internal virtual void OnColumnDrag( ColumnDragEventArgs e )
		{
			if ( ColumnDragEvent != null )
			{
				ColumnDragEvent( this, e );
			}
		}

		/// <summary>
		/// This event is raised on either horizontal or vertical scroll occurence.
		/// </summary>
		public event ScrollEventHandler Scroll
		{
			add { ScrollEvent += value; }
			remove { ScrollEvent -= value; }
		}

		/// <summary>
		/// Simulate the Scroll event.
		/// </summary>
		protected virtual void OnScroll( ScrollEventArgs e )
		{
			if ( ScrollEvent != null )
				ScrollEvent( this, e );
		}

		/// <summary>
		/// This event is raised when the visibility of the vertical or horizontal scrollbar changes.
		/// </summary>
		public event ScrollEventHandler ScrollVisibleChanged
		{
			add { ScrollVisibleChangedEvent += value; }
			remove { ScrollVisibleChangedEvent -= value; }
		}

		/// <summary>
		/// Simulates the ScrollVisibleChanged event.
		/// </summary>
		protected virtual void OnScrollVisibleChanged( ScrollEventArgs e )
		{
			if ( ScrollVisibleChangedEvent != null )
				ScrollVisibleChangedEvent( this, e );
		}

		/// <summary>
		/// This event is raised on redrawing of custom cells per each cell separately.
		/// </summary>
		public event CustomizeCellHandler CustomizeCell
		{
			add { CustomizeCellEvent += value; }
			remove { CustomizeCellEvent -= value; }
		}

		/// <summary>
		/// Simulate the CustomizeCell event.
		/// </summary>
		/// <param name="e">The arguments of the event.</param>
		protected internal virtual void OnCustomizeCell( CustomizeCellEventArgs e )
		{
			if ( CustomizeCellEvent != null )
			{
				CustomizeCellEvent( this, e );
			}
		}

		/// <summary>
		/// This event is raised when the grid operates in LoadDataManually mode and new row is to be added to the grid.
		/// </summary>
		protected virtual void OnRowAdding( RowAddingEventArgs e )
		{
			if ( RowAddingEvent != null )
			{
				RowAddingEvent( this, e );
			}
		}

		/// <summary>
		/// This event is raised after the ordinary cell was clicked.
		/// </summary>
		public event CellClickHandler CellClick
		{
			add { CellClickEvent += value; }
			remove { CellClickEvent -= value; }
		}

		/// <summary>
		/// This event is raised after the header cell was clicked.
		/// </summary>
		public event CellClickHandler HeaderClick
		{
			add { HeaderClickEvent += value; }
			remove { HeaderClickEvent -= value; }
		}

		/// <summary>
		/// This event is raised after the text in the editing textbox has changed.
		/// </summary>
		public event TextBoxEditHandler TextBoxEdit
		{
			add { TextBoxEditEvent += value; }
			remove { TextBoxEditEvent -= value; }
		}

		protected virtual void OnTextBoxEdit( TextBoxEditEventArgs e )
		{
			if ( TextBoxEditEvent != null )
			{
				TextBoxEditEvent( this, e );
			}
		}

		/// <summary>
		/// This event is raised if the user presses on the checkmark in cell with CheckBox cell edit type.
		/// </summary>
		public event CheckBoxEditHandler CheckBoxEdit
		{
			add { CheckBoxEditEvent += value; }
			remove { CheckBoxEditEvent -= value; }
		}

		protected virtual void OnCheckBoxEdit( CheckBoxEditEventArgs e )
		{
			if ( CheckBoxEditEvent != null )
			{
				CheckBoxEditEvent( this, e );
			}
		}

		/// <summary>
		/// This event is raised before the custom control is shown.
		/// </summary>
		public event CustomEditHandler BeforeCustomEdit
		{
			add { BeforeCustomEditEvent += value; }
			remove { BeforeCustomEditEvent -= value; }
		}

		protected virtual void OnBeforeCustomEdit( CustomEditEventArgs e )
		{
			if ( BeforeCustomEditEvent != null )
			{
				BeforeCustomEditEvent( this, e );
			}
		}

		/// <summary>
		/// This event is raised after the custom control is closed.
		/// </summary>
		public event CustomEditHandler AfterCustomEdit
		{
			add { AfterCustomEditEvent += value; }
			remove { AfterCustomEditEvent -= value; }
		}

		protected virtual void OnAfterCustomEdit( CustomEditEventArgs e )
		{
			if ( AfterCustomEditEvent != null )
			{
				AfterCustomEditEvent( this, e );
			}
		}

		internal Color GetColor( int colorIndex )
		{
			return m_Colors[colorIndex];
		}

		/// <summary>
		/// Gets the current cell.
		/// </summary> 
		[
		Browsable( false ),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
		]
		public Cell SelectedCell
		{
			get
			{
				if ( m_colCells != null )
				{
					return m_colCells[m_activeRowIndex, m_activeColumnIndex];
				}
				return null;
			}
		}

		/// <summary>
		/// Identifies the active row inside the grid.
		/// </summary> 
		[
		Description( "SmartGrid_props_ActiveRowIndex" ),
		DefaultValue( -1 ),
		Category( "Behavior" )
		]
		public int ActiveRowIndex
		{
			get { return m_activeRowIndex; }
			// With DelayLoad, rows are loaded until the index exists or the source runs dry. An
			// index still beyond the rows then throws.
			set
			{
				if ( value != m_activeRowIndex )
				{
					if ( DelayLoad )
					{
						while ( value >= m_colRows.Count )
						{
							if ( !DoDelayLoad() )
							{
								break;
							}
						}
					}
					if ( value >= m_colRows.Count )
					{
						throw new ArgumentOutOfRangeException( "value", "There are not so many rows in the collection." );
					}
					ActivateCell( value, m_activeColumnIndex );
				}
			}
		}

		/// <summary>
		/// Identifies the active column inside the grid.
		/// </summary> 
		[
		Description( "SmartGrid_props_ActiveColumnIndex" ),
		DefaultValue( -1 ),
		Category( "Behavior" )
		]
		public int ActiveColumnIndex
		{
			get { return m_activeColumnIndex; }
			set
			{
				ActivateCell( m_activeRowIndex, value );
			}
		}

		/// <summary>
		/// This event is raised after the selection of the cell has been changed.
		/// </summary> 
		public event EventHandler SelectionChanged
		{
			add { SelectionChangedEvent += value; }
			remove { SelectionChangedEvent -= value; }
		}

		/// <summary>
		/// Simulate the SmartGrid.SelectionChanged event.
		/// </summary> 
		protected virtual void OnSelectionChanged( EventArgs e )
		{
			if ( SelectionChangedEvent != null )
			{
				SelectionChangedEvent( this, e );
			}
		}

		/// <summary>
		/// This event is raised before the selection of the cell has been changed.
		/// </summary> 
		public event SelectionChangingHandler SelectionChanging
		{
			add { SelectionChangingEvent += value; }
			remove { SelectionChangingEvent -= value; }
		}

		/// <summary>
		/// Simulate the SmartGrid.SelectionChanging event.
		/// </summary> 
		protected virtual void OnSelectionChanging( SelectionChangingEventArgs e )
		{
			if ( SelectionChangingEvent != null )
			{
				SelectionChangingEvent( this, e );
			}
		}

		private void ActivateCell( Cell cell )
		{
			if ( cell != null )
			{
				ActivateCell( cell.RowIndex, cell.ColumnIndex );
			}
			else
			{
				ActivateCell( -1, -1 );
			}
		}

		/// <summary>
		/// Reads the current state leniently: a number, where non-zero means checked, then a
		/// boolean string, then an int parse. An empty string counts as unchecked. The new value is
		/// converted back to the cell's original type, so an int column stays an int.
		/// </summary>
		private void ToggleCheck( Cell c )
		{
			Column column = c.Column;
			if ( column.CellEdit == CellEditType.CheckBox )
			{
				IEditableObject edit = null;
				if ( DataSource != null && BindingContext.Contains( DataSource ) )
				{
					edit = BindingContext[DataSource].Current as IEditableObject;
				}
				if ( edit != null )
				{
					edit.BeginEdit();
				}
				Boolean b = false;

				string s = Convert.ToString( c.Data );
				try
				{
					if ( s != string.Empty )
					{
						b = Convert.ToInt32( s ) != 0;
					}
				}
				catch
				{
					try
					{
						b = Convert.ToBoolean( s );
					}
					catch
					{
						b = Convert.ToBoolean( int.Parse( s ) );
					}
				}
				CheckBoxEditEventArgs args = new CheckBoxEditEventArgs( b );
				OnCheckBoxEdit( args );
				if ( !args.Cancel )
				{
					try
					{
						Type objectType = c.Data.GetType();
						// ChangeType keeps the stored type, for example an Int32 column gets 0 or
						// 1. If that fails, a plain bool is stored instead.
						c.Data = Convert.ChangeType( !args.OldState, objectType, System.Globalization.CultureInfo.CurrentCulture );
					}
					catch
					{
						c.Data = !args.OldState;
					}
				}
				if ( edit != null )
				{
					edit.EndEdit();
				}
			}
		}

		/// <summary>
		/// Activates the editing of the editing textbox or custom control for the given cell.
		/// </summary>
		public void EditSelectedCell()
		{
			EditSelectedCell( false, false );
		}

		internal void EditSelectedCell( bool isInternal, bool activate )
		{
			Cell cell = SelectedCell;
			if ( isInternal && cell.Column.EditMode == EditMode.None )
			{
				return;
			}
			if ( isInternal && activate && cell.Column.CellEdit == CellEditType.CheckBox )
			{
				return;
			}
			if ( isInternal && activate && cell.Column.EditMode == EditMode.OnEnter && cell.Column.CellEdit != CellEditType.CheckBox )
			{
				return;
			}
			// A cell is opened only when it is not already the edited one. The test uses &&
			// between row and column, so a cell sharing either index with the edited cell is not
			// reopened.
			if ( m_activeRowIndex >= 0 && m_activeColumnIndex >= 0 &&
				m_nEditedColumn != m_activeColumnIndex && m_nEditedRow != m_activeRowIndex )
			{
				if ( cell.Column.CellEdit != CellEditType.None )
				{
					EnsureVisible( m_activeRowIndex, m_activeColumnIndex );
					if ( cell.Column.CellEdit == CellEditType.CheckBox )
					{
						ToggleCheck( cell );
					}
					else
					{
						// A TextBox edit reuses the shared EditingTextBox. Custom edits use the
						// column's own control. The text is cleared first so a BeforeCustomEdit
						// handler can preset text, and the cell data is loaded only if the text is
						// still empty.
						Control IEdit = ( cell.Column.CellEdit == CellEditType.TextBox ) ? EditingTextBox : cell.Column.CellEditCustomControl;
						if ( cell.Column.CellEdit == CellEditType.TextBox )
						{
							IEdit.Text = "";
						}
						CustomEditEventArgs args = new CustomEditEventArgs( cell, IEdit );
						OnBeforeCustomEdit( args );
						if ( !args.Cancel )
						{
							m_nEditedRow = m_activeRowIndex;
							m_nEditedColumn = m_activeColumnIndex;
							m_bIsInEditMode = true;
							if ( cell.Column.CellEdit == CellEditType.TextBox && IEdit.Text == "" )
							{
								EditingTextBox.Text = Convert.ToString( cell.Data );
								EditingTextBox.SelectAll();
							}
						}
						else
						{
							m_bIsInEditMode = false;
						}
						SetChangeLocal( SelectedCell );
					}
				}
			}
		}

		/// <summary>
		/// De-activates the active cell editing and changes the data according to the entered values.
		/// </summary>
		/// <returns>True if editing was ended, otherwise false.</returns>
		public bool EndEdit()
		{
			if ( m_nEditedColumn < 0 || m_nEditedRow < 0 || !m_bIsInEditMode )
			{
				return true;
			}
			Cell c = null;
			IEditableObject edit = null;
			try
			{
				c = Cells[m_nEditedRow, m_nEditedColumn];
				Column o = Columns[m_nEditedColumn];
				if ( DataSource != null && BindingContext.Contains( DataSource ) )
				{
					edit = BindingContext[DataSource].Current as IEditableObject;
				}
				if ( edit != null )
				{
					edit.BeginEdit();
				}
				if ( o.CellEdit == CellEditType.TextBox )
				{
					CustomEditEventArgs argsCustom = new CustomEditEventArgs( c, EditingTextBox );
					OnAfterCustomEdit( argsCustom );
					if ( !argsCustom.Cancel )
					{
						m_bIsInEditMode = false;
						TextBoxEditEventArgs argsTextBox = new TextBoxEditEventArgs( Convert.ToString( c.Data ), EditingTextBox.Text, c );
						OnTextBoxEdit( argsTextBox );
						// Data is written only when the text actually changed, so an unchanged
						// edit never marks a bound row dirty.
						if ( !argsTextBox.Cancel && argsTextBox.NewText != argsTextBox.OldText )
						{
							c.Data = argsTextBox.NewText;
						}
						EditingTextBox.Hide();
						if ( AutoFocus )
						{
							// The text box is out of Controls while the grid takes the focus, so the
							// focus is not handed on to it as the grid's active control.
							Controls.Remove( EditingTextBox );
							Focus();
							Controls.Add( EditingTextBox );
						}
					}
					else
					{
						if ( edit != null )
						{
							edit.CancelEdit();
						}
						m_bCancelingEdit = true;
						return false;
					}
				}
				if ( o.CellEdit == CellEditType.Custom )
				{
					Control ctl = o.CellEditCustomControl;
					if ( ctl != null )
					{
						if ( ctl.Visible || m_bIsInEditMode )
						{
							CustomEditEventArgs argsCustom = new CustomEditEventArgs( c, ctl );
							OnAfterCustomEdit( argsCustom );
							if ( !argsCustom.Cancel )
							{
								m_bIsInEditMode = false;
								ctl.Hide();
								if ( AutoFocus )
								{
									// The control is out of Controls while the grid takes the focus, so the
									// focus is not handed on to it as the grid's active control.
									Controls.Remove( ctl );
									Focus();
									Controls.Add( ctl );
								}
							}
							else
							{
								if ( edit != null )
								{
									edit.CancelEdit();
								}
								m_bCancelingEdit = true;
								return false;
							}
						}
					}
				}
			}
			catch ( RowNotInTableException e )
			{
				throw e;
			}
			m_bIsInEditMode = false;
			m_nEditedColumn = m_nEditedRow = -1;
			if ( edit != null )
			{
				edit.EndEdit();
			}
			return true;
		}

		/// <summary>
		/// Sets the active cell to the specific cell.
		/// </summary> 
		public void ActivateCell( int rowIndex, int columnIndex )
		{
			int oldRow = m_activeRowIndex;
			int oldColumn = m_activeColumnIndex;
			if ( ( columnIndex != oldColumn ) || ( rowIndex != oldRow ) || ( Columns[columnIndex].CellEdit == CellEditType.CheckBox ) )
			{
				SelectionChangingEventArgs args = new SelectionChangingEventArgs( oldRow, oldColumn, rowIndex, columnIndex );
				OnSelectionChanging( args );
				if ( args.Cancel )
				{
					return;
				}
				// EndEdit reports cancellation through m_bCancelingEdit, so the flag is cleared
				// first to avoid acting on a stale value.
				m_bCancelingEdit = false;
				EndEdit();
				if ( m_bCancelingEdit )
				{
					m_bCancelingEdit = false;
					return;
				}
				m_colCells.ChangeActiveCell( oldRow, oldColumn, rowIndex, columnIndex );
				m_activeRowIndex = rowIndex;
				m_activeColumnIndex = columnIndex;
				// The CurrencyManager position follows the grid so that bound controls show the
				// same record. OnListCurrentChanged does the reverse, and the equality check there
				// stops the loop.
				if ( m_listManager != null && m_activeRowIndex != -1 )
				{
					m_listManager.Position = m_activeRowIndex;
				}

				if ( m_activeRowIndex != -1 && m_activeColumnIndex != -1 )
				{
					EditSelectedCell( true, true );
				}
				EnsureVisible( rowIndex, columnIndex );
				OnSelectionChanged( EventArgs.Empty );
			}
			else
			{
				if ( m_activeRowIndex != -1 && m_activeColumnIndex != -1 )
				{
					EditSelectedCell( true, true );
				}
			}
		}

		/// <summary>
		/// Sums the heights of the first DockedRows visible rows. Hidden rows do not count toward
		/// the docked number.
		/// </summary>
		private int GetDockedRowsHeight()
		{
			int cDockedRows = DockedRows;
			if ( cDockedRows <= 0 )
			{
				return 0;
			}
			int height = 0;
			int rHeight = 0;
			for ( int i = 0, cRow = Rows.Count; i < cRow && cDockedRows > 0; ++i )
			{
				rHeight = Rows[i].Height;
				if ( rHeight > 0 )
				{
					height += rHeight;
					--cDockedRows;
				}
			}
			return height;
		}

		private int GetDockedColumnsWidth()
		{
			int width = RowHeadersVisible ? RowHeaderWidth : 0;
			int cDockedColumns = Math.Min( DockedColumns, m_colColumns.Count );
			if ( cDockedColumns <= 0 )
			{
				return width;
			}
			for ( int i = 0; i < cDockedColumns; ++i )
			{
				width += m_colColumns[i].Width;
			}
			return width;
		}

		/// <summary>
		/// Ensures that the cell is visible. This method scrolls the content if it is necessary.
		/// </summary> 
		public void EnsureVisible( int rowIndex, int columnIndex )
		{
			if ( m_colCells == null || Rows == null )
			{
				return;
			}

			// row section
			Row r = Rows[rowIndex];
			// Hidden rows (height 0) and negative indices are not scrolled to.
			if ( rowIndex >= 0 && r != null && r.Height > 0 )
			{
				// When the target is at or above the first visible row, it is scrolled to the top,
				// but only if it lies beyond the docked rows.
				if ( rowIndex <= m_colCells.FirstVisibleRowIndex && Rows.GetVisibleRowsUpTo( rowIndex + 1 ) > DockedRows )
				{
					ScrollVPos = Rows.GetVisibleRowsUpTo( rowIndex ) - DockedRows;
				}
				else
				{
					int height = ClientRectangle.Height;
					if ( ColumnHeadersVisible )
					{
						height -= ColumnHeaderHeight;
					}
					if ( DockedRows > 0 )
					{
						height -= GetDockedRowsHeight();
					}
					if ( ScrollHVisible )
					{
						height -= ScrollHeight;
					}
					int first = ColumnHeadersVisible ? DockedRows + 1 : 0;
					bool bVisible = false;
					int heightAtShow = height;
					// Walks the laid-out cells from the first scrollable row to check whether the
					// target row already fits completely on screen.
					for ( int i = first, length = Cells.GetLength( 0 ) - 1; i < length; ++i )
					{
						Cell c = Cells.GetCell( i, 0 );
						if ( c != null )
						{
							heightAtShow -= c.Height;
							if ( c.RowIndex == rowIndex && heightAtShow >= 0 )
							{
								bVisible = true;
								break;
							}
						}
					}

					if ( !bVisible && height > 0 )
					{
						int nDif = 0;
						// Otherwise, counts how many visible rows lie between the last shown row
						// and the target, then adds more while the accumulated height overflows,
						// so the target row ends fully inside the view.
						for ( int i = ScrollVPos + m_colCells.LastVisibleRowIndex; i < Rows.Count && i < rowIndex; ++i )
						{
							r = Rows[i];
							if ( r != null && r.Height > 0 )
							{
								++nDif;
							}
						}
						int iStart = ScrollVPos + nDif + DockedRows;
						if ( iStart != rowIndex || ( Rows != null && iStart < Rows.Count && Rows[iStart].Height < height ) )
						{
							for ( int i = iStart; i <= rowIndex; ++i )
							{
								r = Rows[i];
								if ( r != null )
								{
									height -= r.Height;
								}
								if ( height < 0 )
								{
									++nDif;
								}
							}
						}
						ScrollVPos += nDif;
					}
				}
			}

			//column section
			if ( columnIndex < DockedColumns )
			{
				return;
			}
			int iScrollWidth;
			if ( m_vScrollBar != null && ScrollVVisible )
			{
				iScrollWidth = m_vScrollBar.Width;
			}
			else
			{
				iScrollWidth = 0;
			}
			int colStart = 0;
			for ( int i = DockedColumns; i < columnIndex; i++ )
			{
				colStart += Columns[i].Width;
			}
			int colEnd = colStart + Columns[columnIndex].Width;
			int iColumnHeader = RowHeadersVisible ? Columns.HeaderColumn.Width : 0;
			for ( int i = 0; i < DockedColumns; i++ )
			{
				iColumnHeader += Columns[i].Width;
			}
			if ( columnIndex >= DockedColumns )
			{
				// The && binds tighter than ||, so a column wider than the grid also scrolls to
				// its start even without a horizontal bar.
				if ( m_hScrollBar != null && colStart <= ( ScrollHPos ) || colEnd - colStart > Width )
				{
					ScrollHPos = colStart;
				}
				else if ( m_hScrollBar != null && colEnd > ScrollHPos + Width - iScrollWidth - iColumnHeader )
				{
					// Scrolls just far enough that the column's right edge meets the visible edge,
					// after subtracting the vertical bar and the fixed left area.
					ScrollHPos = colEnd - Width + iScrollWidth + iColumnHeader;
				}
			}
		}

		/// <summary>
		/// Gets or sets the ContextMenu attached to the SmartGrid. Each time the an right mouse button is clicked the context menu
		/// is shown. However if the OS is Symbian and the Renvaren Pocket PC classes are not available then only
		/// the long pen is supported.
		/// </summary> 
		[Browsable( true )]
		[Description( "Defines the ContextMenu associated with this SmartGrid." )]
		[DefaultValue( "(none)" )]
		[EditorBrowsable( EditorBrowsableState.Always )]
		[Category( "Behavior" )]
		public System.Windows.Forms.ContextMenu ContextMenu
		{
			get { return m_ContextMenu; }
			set { m_ContextMenu = value; }
		}

		#endregion

		#region UI

		/// <summary>
		/// Fires once after a long press to show the context menu. It can run after disposal, so
		/// ObjectDisposedException is ignored.
		/// </summary>
		private void OnTimerTick( object sender, System.EventArgs e )
		{
			try
			{
				m_Timer.Enabled = false;
				if ( ContextMenu != null )
				{
					ContextMenu.Show( this, m_contextMenuDisplayPosition );
				}
			}
			catch ( ObjectDisposedException )
			{
			}
		}

		/// <summary>
		/// Kinetic scrolling: each 50 ms tick moves by the remaining velocity and then decays it by
		/// |v|/20 + 1 toward zero. Example: 100 becomes 94, then 89. The timer stops once both axes
		/// reach 0.
		/// </summary>
		private void OnTouchScrollingTimerTick( object sender, EventArgs e )
		{
			if ( m_TouchScrollVertical )
			{
				// Vertical velocity is kept in pixels but the vertical bar scrolls by rows, so it
				// is divided by RowHeight.
				int nLow = m_TouchAutoScrollDiffY / RowHeight;
				if ( m_vScrollBar != null )
				{
					// The bar value is clamped to the reachable range, 0 to Maximum - LargeChange
					// + 1.
					int nMax = m_vScrollBar.Maximum - m_vScrollBar.LargeChange + 1;
					int nNewValue = m_vScrollBar.Value - ( m_touchScrollDirection == TouchScrollDirection.Inverse ? nLow : ( -nLow ) );
					m_vScrollBar.Value = ( nNewValue > 0 ? ( nNewValue < nMax ? nNewValue : nMax ) : 0 );
				}
			}
			else
			{
				if ( m_hScrollBar != null )
				{

					int nMax = m_hScrollBar.Maximum - m_hScrollBar.LargeChange + 1;
					int nNewValue = m_hScrollBar.Value - m_TouchAutoScrollDiffX;
					m_hScrollBar.Value = ( nNewValue > 0 ? ( nNewValue < nMax ? nNewValue : nMax ) : 0 );
				}
			}

			if ( m_TouchAutoScrollDiffY < 0 )
			{
				m_TouchAutoScrollDiffY += Math.Abs( m_TouchAutoScrollDiffY ) / 20 + 1;
				if ( m_TouchAutoScrollDiffY > 0 )
				{
					m_TouchAutoScrollDiffY = 0;
				}
			}
			else if ( m_TouchAutoScrollDiffY > 0 )
			{
				m_TouchAutoScrollDiffY -= Math.Abs( m_TouchAutoScrollDiffY ) / 20 + 1;
				if ( m_TouchAutoScrollDiffY < 0 )
				{
					m_TouchAutoScrollDiffY = 0;
				}
			}
			else
			{
				m_TouchAutoScrollDiffY = 0;
			}

			if ( m_TouchAutoScrollDiffX < 0 )
			{
				m_TouchAutoScrollDiffX += Math.Abs( m_TouchAutoScrollDiffX ) / 20 + 1;
				if ( m_TouchAutoScrollDiffX > 0 )
				{
					m_TouchAutoScrollDiffX = 0;
				}
			}
			else if ( m_TouchAutoScrollDiffX > 0 )
			{
				m_TouchAutoScrollDiffX -= Math.Abs( m_TouchAutoScrollDiffX ) / 20 + 1;
				if ( m_TouchAutoScrollDiffX < 0 )
				{
					m_TouchAutoScrollDiffX = 0;
				}
			}
			else
			{
				m_TouchAutoScrollDiffX = 0;
			}

			if ( m_TouchAutoScrollDiffY == 0 && m_TouchAutoScrollDiffX == 0 )
			{
				m_TouchScrollingTimer.Enabled = false;
			}
		}

		/// <summary>
		/// A tap that only closed a tooltip or ended a touch scroll is not treated as a click.
		/// </summary>
		protected override void OnClick( EventArgs e )
		{
			if ( m_bShowingToolTip || m_bTouchScrolling )
			{
				return;
			}
			DoOnClick();
			base.OnClick( e );
		}
		
		protected override void OnDoubleClick( EventArgs e )
		{
			DoOnClick();
			base.OnDoubleClick( e );
		}

		private void DoOnClick()
		{
			if ( m_dragDrop == null && m_dragDropColumn == null )
			{
				Point p = PointToClient( Control.MousePosition );
				// even invalid cells
				Cell cellAtPoint = m_colCells.GetCellAtPoint( p.X, p.Y );
				// The row index is bounded because the cell grid can contain cells past the last
				// loaded row.
				if ( cellAtPoint != null && cellAtPoint.Row.Enabled && cellAtPoint.RowIndex < Rows.Count )
				{
					ActivateCell( cellAtPoint );
					CellArgs.m_Cell = cellAtPoint;
					if ( !cellAtPoint.Header )
					{
						if ( ( cellAtPoint.Column.EditMode == EditMode.OnEnter ) && !( cellAtPoint is CheckBoxCell ) )
						{
							EditSelectedCell( true, false );
						}
						if ( ( cellAtPoint.Column.EditMode != EditMode.None ) && ( cellAtPoint is CheckBoxCell ) )
						{
							EditSelectedCell( true, false );
						}
						// outside ActiveCell change so that double
						// clicks outside activate cell doesn't invoke CellClick event - ActiveCell
						// is changed at first click but CellClick is raised only if both clicks are
						// inside the same cell
						OnCellClick( CellArgs );
					}
					else
					{
						OnHeaderClick( CellArgs );
					}
				}
			}
		}

		/// <summary>
		/// Simulate the CellClick event.
		/// </summary>
		/// <param name="e">The arguments of the event.</param>
		protected virtual void OnCellClick( CellEventArgs e )
		{
			if ( CellClickEvent != null )
			{
				CellClickEvent( this, e );
			}
		}

		/// <summary>
		/// Simulate the HeaderClick event.
		/// </summary>
		/// <param name="e">The arguments of the event.</param>
		protected virtual void OnHeaderClick( CellEventArgs e )
		{
			if ( HeaderClickEvent != null )
			{
				HeaderClickEvent( this, e );
			}
		}

		/// <summary>
		/// Skips columns of width 0, which are hidden. The index is unchanged and false is returned
		/// when none is found.
		/// </summary>
		private bool DecrementCellIndex()
		{
			int iPrev = m_activeColumnIndex;
			while ( ( --iPrev ) >= 0 )
			{
				if ( m_colColumns[iPrev].Width > 0 )
					break;
			}
			if ( iPrev < 0 )
			{
				iPrev = m_activeColumnIndex;
			}
			else
			{
				ActiveColumnIndex = iPrev;
				return true;
			}
			return false;
		}

		private bool IncrementCellIndex()
		{
			int iColCount = Columns.Count;
			int iPrev = m_activeColumnIndex;
			while ( ( ++iPrev ) < iColCount )
			{
				if ( m_colColumns[iPrev].Width > 0 )
					break;
			}
			if ( iPrev == iColCount )
			{
				iPrev = m_activeColumnIndex;
			}
			else
			{
				ActiveColumnIndex = iPrev;
				return true;
			}
			return false;
		}

		protected override void OnKeyDown( System.Windows.Forms.KeyEventArgs e )
		{
			base.OnKeyDown( e );

			if ( KeyNavigation && !e.Handled && !m_bIsInEditMode )
			{
				int iNextRowIdx;
				bool bValid = false;
				switch ( e.KeyData )
				{
					case Keys.Left:
						bValid = RightToLeft ? IncrementCellIndex() : DecrementCellIndex();
						break;

					case Keys.Right:
						bValid = RightToLeft ? DecrementCellIndex() : IncrementCellIndex();
						break;

					case Keys.Up:
						iNextRowIdx = ActiveRowIndex;
						while ( iNextRowIdx > 0 )
						{
							--iNextRowIdx;
							if ( Rows[iNextRowIdx].Enabled && Rows[iNextRowIdx].Height > 0 )
							{
								ActiveRowIndex = iNextRowIdx;
								bValid = true;
								break;
							}
						}
						break;

					case Keys.Down:
						iNextRowIdx = ActiveRowIndex;
						while ( iNextRowIdx < Rows.Count - 1 )
						{
							++iNextRowIdx;
							if ( Rows[iNextRowIdx].Enabled && Rows[iNextRowIdx].Height > 0 )
							{
								ActiveRowIndex = iNextRowIdx;
								bValid = true;
								break;
							}
						}
						break;

					case Keys.Return:
						Cell EditedCell = SelectedCell;
						if ( EditedCell != null )
						{
							OnCellClick( new CellEventArgs( EditedCell ) );
							if ( EditedCell.Column.EditMode != EditMode.None )
							{
								EditSelectedCell( true, false );
							}
						}
						break;
				}

				if ( bValid )
				{
					Cell activeCell = SelectedCell;
					if ( activeCell.Column.CellEdit == CellEditType.Custom || activeCell.Column.CellEdit == CellEditType.TextBox )
					{
						if ( activeCell.Column.EditMode == EditMode.Auto )
						{
							EditSelectedCell( true, false );
						}
					}
				}
			}
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			base.OnMouseDown( e );

			m_bCanColumnDrag = true;
			if ( AllowResize && m_colCells.BeginResize( e.X, e.Y ) )
			{
				m_dragDrop = new clsDragDrop( e.X, e.Y );
				Invalidate();
				return;
			}
			m_MousePosition.X = e.X;
			m_MousePosition.Y = e.Y;
			if ( m_bEnableTouchScrolling )
			{
				m_TouchScrollingTimer.Enabled = false;
				m_bTouchScrolling = false;
				m_TouchScrollDiffX = 0;
				m_TouchScrollDiffY = 0;
				m_TouchAutoScrollDiffX = 0;
				m_TouchAutoScrollDiffY = 0;
				m_TouchTime0 = (uint)GetTickCount();
				m_TouchTime1 = m_TouchTime0;
			}

			string tooltip = CheckForTooltip( m_MousePosition );
			if ( tooltip != null )
			{
				ShowToolTip( m_MousePosition, tooltip );
				return;
			}

			if ( m_ContextMenu != null )
			{
				try
				{
					// The context menu opens on a right button or a recognised tap-and-hold
					// gesture. On Symbian, or if gesture support throws, a 500 ms timer shows it
					// instead.
					if ( e.Button == MouseButtons.Right || ContextMenuSupport.RecognizeGesture( Handle, e.X, e.Y ) )
					{
						m_ContextMenu.Show( this, new Point( e.X, e.Y ) );
					}
					else if ( Environment.OSVersion.Platform == SYMBIAN_OS )
					{
						m_contextMenuDisplayPosition = new Point( e.X, e.Y );
						m_Timer.Enabled = true;
					}
				}
				catch
				{
					m_contextMenuDisplayPosition = new Point( e.X, e.Y );
					m_Timer.Enabled = true;
				}
			}
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			base.OnMouseMove( e );

			{
				if ( m_dragDrop != null )
				{
					m_dragDrop.Update( e.X, e.Y );
					Invalidate();
				}
				else if ( m_dragDropColumn != null )
				{
					Cell cellAtPoint = GetCellAtPoint( new Point( e.X, m_dragDropColumn.ys ) );
					if ( cellAtPoint != null && cellAtPoint.Header )
					{
						m_dragDropColumn.Update( cellAtPoint.ColumnIndex < 0 ? 0 : cellAtPoint.ColumnIndex );
						Invalidate();
					}
					else
					{
						if ( e.X < 0 )
						{
							m_dragDropColumn.Update( 0 );
						}
						else
						{
							m_dragDropColumn.Update( m_colColumns.Count );
						}
						Invalidate();
					}
				}
				else
				{
					if ( m_bEnableTouchScrolling || AllowColumnDrag )
					{
						if ( e.Button == MouseButtons.Left )
						{
							int nScrollDiffY = e.Y - m_MousePosition.Y;
							int nScrollDiffX = e.X - m_MousePosition.X;
							m_MousePosition.X = e.X;
							m_MousePosition.Y = e.Y;

							// Vertical scrolling moves only by whole rows crossed. nScrollAfter is
							// the change in the number of rows covered by the accumulated drag.
							int nScrollBefore = m_TouchScrollDiffY / RowHeight;
							m_TouchScrollDiffX += nScrollDiffX;
							m_TouchScrollDiffY += nScrollDiffY;
							m_TouchAutoScrollDiffX += nScrollDiffX;
							m_TouchAutoScrollDiffY += nScrollDiffY;
							int nScrollAfter = nScrollBefore - m_TouchScrollDiffY / RowHeight;
							uint dwCurrTime = (uint)GetTickCount();
							// A pause longer than 200 ms between moves resets the fling velocity,
							// so a slow drag followed by release does not coast.
							if ( dwCurrTime - m_TouchTime1 > 200 )
							{
								m_TouchAutoScrollDiffX = 0;
								m_TouchAutoScrollDiffY = 0;
								m_TouchTime0 = (uint)GetTickCount();
								m_TouchTime1 = m_TouchTime0;
							}
							else
							{
								m_TouchTime1 = (uint)GetTickCount();
							}

							if ( !m_bTouchScrolling )
							{
								// Movement under the sensitivity, scaled by DPI, is treated as a
								// tap. The first real move fixes the axis for the rest of the
								// gesture.
								if ( Math.Abs( m_TouchScrollDiffX ) < m_touchSensitivity * ScaleFactor.Width &&
									Math.Abs( m_TouchScrollDiffY ) < m_touchSensitivity * ScaleFactor.Height )
								{
									return;
								}

								if ( Math.Abs( m_TouchScrollDiffX ) > Math.Abs( m_TouchScrollDiffY ) )
								{
									m_TouchScrollVertical = false;
								}
								else
								{
									m_TouchScrollVertical = true;
								}
							}

							m_Timer.Enabled = false;
							// A horizontal drag that starts on a header begins a column drag
							// instead of scrolling, but only before touch scrolling has started.
							if ( AllowColumnDrag && !m_bTouchScrolling && ColumnHeadersVisible && !m_TouchScrollVertical && m_bCanColumnDrag )
							{
								Cell cellAtPoint = GetCellAtPoint( new Point( e.X, e.Y ) );
								if ( cellAtPoint != null && cellAtPoint.Header && cellAtPoint.ColumnIndex >= 0 )
								{
									m_dragDropColumn = new clsDragDropColumn( cellAtPoint.ColumnIndex, e.Y );
									return;
								}
							}
							m_bCanColumnDrag = false;

							if ( m_bEnableTouchScrolling )
							{
								m_bTouchScrolling = true;
								if ( m_TouchScrollVertical )
								{
									if ( m_vScrollBar != null )
									{
										int nMax = m_vScrollBar.Maximum - m_vScrollBar.LargeChange + 1;
										int nNewValue = m_vScrollBar.Value + ( m_touchScrollDirection == TouchScrollDirection.Inverse ? nScrollAfter : ( -nScrollAfter ) );
										m_vScrollBar.Value = ( nNewValue > 0 ? ( nNewValue < nMax ? nNewValue : nMax ) : 0 );
									}
								}
								else
								{
									if ( m_hScrollBar != null )
									{
										int nMax = m_hScrollBar.Maximum - m_hScrollBar.LargeChange + 1;
										int nNewValue = m_hScrollBar.Value - nScrollDiffX;
										m_hScrollBar.Value = ( nNewValue > 0 ? ( nNewValue < nMax ? nNewValue : nMax ) : 0 );
									}
								}
							}
						}
					}
				}
			}
		}

		protected override void OnMouseUp( MouseEventArgs e )
		{
			base.OnMouseUp( e );
			m_bCanColumnDrag = true;
			if ( m_Timer != null )
				m_Timer.Enabled = false;

			if ( m_bShowingToolTip )
			{
				if ( m_ToolTip != null )
				{
					m_ToolTip.Visible = false;
				}
				m_bShowingToolTip = false;
			}

			if ( m_dragDrop != null )
			{
				m_dragDrop.Update( e.X, e.Y );
				if ( m_colCells.FinishResize( m_dragDrop.dx, m_dragDrop.dy ) )
				{
					UpdateLayout();
					m_bHScrollBarNeedsUpdating = true;
				}
				m_dragDrop = null;
			}
			else if ( m_dragDropColumn != null )
			{
				Cell cellAtPoint = GetCellAtPoint( new Point( e.X, m_dragDropColumn.ys ) );
				if ( cellAtPoint != null && cellAtPoint.Header )
				{
					m_dragDropColumn.Update( cellAtPoint.ColumnIndex < 0 ? 0 : cellAtPoint.ColumnIndex );
					Invalidate();
				}
				else
				{
					if ( e.X < 0 )
					{
						m_dragDropColumn.Update( 0 );
					}
					else
					{
						m_dragDropColumn.Update( m_colColumns.Count );
					}
					Invalidate();
				}
				// Update stores the insertion slot in front of the target column. After removing
				// the dragged column, every later slot shifts down by one.
				if ( m_dragDropColumn.columnIndexStart < m_dragDropColumn.columnIndexEnd )
				{
					m_dragDropColumn.columnIndexEnd--;
				}
				if ( m_dragDropColumn.columnIndexStart != m_dragDropColumn.columnIndexEnd )
				{
					BeginInit();
					Column removed = m_colColumns[m_dragDropColumn.columnIndexStart];
					m_colColumns.RemoveAt( m_dragDropColumn.columnIndexStart );
					m_colColumns.Insert( m_dragDropColumn.columnIndexEnd, removed );
					// Adjusts the active and edited column indices to follow the moved columns.
					// The dragged column goes to its new index, and columns in between shift by
					// one.
					int activeColumnIndex = m_activeColumnIndex;
					if ( activeColumnIndex == m_dragDropColumn.columnIndexStart )
					{
						activeColumnIndex = m_dragDropColumn.columnIndexEnd;
					}
					else if ( activeColumnIndex < m_dragDropColumn.columnIndexStart && activeColumnIndex >= m_dragDropColumn.columnIndexEnd )
					{
						++activeColumnIndex;
					}
					else if ( activeColumnIndex > m_dragDropColumn.columnIndexStart && activeColumnIndex <= m_dragDropColumn.columnIndexEnd )
					{
						--activeColumnIndex;
					}
					m_activeColumnIndex = activeColumnIndex;
					if ( m_bIsInEditMode )
					{
						if ( m_nEditedColumn == m_dragDropColumn.columnIndexStart )
						{
							m_nEditedColumn = m_dragDropColumn.columnIndexEnd;
						}
						else if ( m_nEditedColumn < m_dragDropColumn.columnIndexStart && m_nEditedColumn >= m_dragDropColumn.columnIndexEnd )
						{
							++m_nEditedColumn;
						}
						else if ( m_nEditedColumn > m_dragDropColumn.columnIndexStart && m_nEditedColumn <= m_dragDropColumn.columnIndexEnd )
						{
							--m_nEditedColumn;
						}
					}
					EndInit();
					OnColumnDrag( new ColumnDragEventArgs( removed, m_dragDropColumn.columnIndexStart, m_dragDropColumn.columnIndexEnd ) );
				}
				m_dragDropColumn = null;
			}
			else if ( m_bEnableTouchScrolling && m_bTouchScrolling )
			{
				// At release, velocity is the distance dragged over the last 200 ms window divided
				// by elapsed 50 ms ticks, so the timer continues at a similar speed.
				if ( (uint)( GetTickCount() - (int)m_TouchTime1 ) > 200 )
				{
					m_TouchAutoScrollDiffX = 0;
					m_TouchAutoScrollDiffY = 0;
				}
				uint nDiv = (uint)( GetTickCount() - (int)m_TouchTime0 ) / 50;
				if ( nDiv > 0 )
				{
					m_TouchAutoScrollDiffX /= (int)nDiv;
					m_TouchAutoScrollDiffY /= (int)nDiv;
				}
				m_TouchScrollingTimer.Enabled = true;
				m_bTouchScrolling = false;
			}
		}

		protected override void OnPaintBackground( PaintEventArgs e )
		{
		}
		#endregion

		internal int TopmostRowIndexInternal
		{
			get { return m_nTopmostRowIndex; }
			set { m_nTopmostRowIndex = value; }
		}

		/// <summary>
		/// This method is obsolete. Use LoadDataManually instead.
		/// </summary>
		public int LoadAdditionalRows( int iAmount )
		{
			if ( !DelayLoad )
			{
				return 0;
			}
			int iAmountLoaded = 0;
			if ( m_dbConnector.IsOpen )
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				try
				{
					while ( iAmount - ( iAmountLoaded ) > 0 )
					{
						if ( !m_dbConnector.MoveNext() )
						{
							CloseConnector();
							System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
							return iAmountLoaded;
						}
						Row r = new Row( RowHeight, m_dbConnector.Current, m_mapLast );
						m_colRows.Add( r );
						++iAmountLoaded;
					}
				}
				catch
				{
					CloseConnector();
				}
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				return iAmountLoaded;
			}
			else
			{
				if ( m_dataSource != null && m_nRowsLoaded < m_listManager.List.Count )
				{
					Mapping mapping = new Mapping( m_listManager.GetItemProperties() );
					while ( m_nRowsLoaded < m_listManager.List.Count && iAmount - ( iAmountLoaded ) > 0 )
					{
						Row r = new Row( RowHeight, m_listManager.List[m_nRowsLoaded], mapping );
						m_colRows.Add( r );
						++m_nRowsLoaded;
						++iAmountLoaded;
					}
					return iAmountLoaded;
				}
				else if ( m_bManualDataLoading )
				{
					for ( ; iAmount - ( iAmountLoaded ) > 0; ++iAmountLoaded )
					{
						m_bManualDataLoading = !AddRowManually();
						if ( !m_bManualDataLoading )
							break;
					}
					return iAmountLoaded;
				}
				else
				{
					return iAmountLoaded;
				}
			}
		}

		/// <summary>
		/// Loads roughly one more screen of rows from whichever source is active: the open
		/// connector, the RowAdding handler, or the unloaded rest of the bound list. Returns false
		/// when nothing more can be loaded. ActiveRowIndex loops on it until the target row exists.
		/// </summary>
		private bool DoDelayLoad()
		{
			bool res = true;
			if ( m_dbConnector.IsOpen )
			{
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				try
				{
					if ( LoadDataChunk( true ) )
					{
						CloseConnector();
						res = false;
					}
				}
				catch
				{
					CloseConnector();
					res = false;
				}
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}
			else if ( m_bManualDataLoading || ( m_dataSource != null && m_nRowsLoaded < m_listManager.List.Count ) )
			{
				int heightTotal = ClientRectangle.Height;
				if ( m_bManualDataLoading )
				{
					// In manual mode each RowAdding call adds a row until a handler cancels.
					// Cancelling ends manual loading for good.
					while ( heightTotal > 0 )
					{
						m_bManualDataLoading = !AddRowManually();
						if ( !m_bManualDataLoading )
							break;
						heightTotal -= m_colRows[m_colRows.Count - 1].Height;
					}
				}
				else
				{
					while ( m_nRowsLoaded < m_listManager.List.Count )
					{
						Row r = new Row( RowHeight, m_listManager, m_colRows, m_mapLast );
						m_colRows.Add( r );
						heightTotal -= r.Height;
						if ( heightTotal < 0 )
						{
							++m_nRowsLoaded;
							break;
						}
						++m_nRowsLoaded;
					}
				}
			}
			else
			{
				res = false;
			}
			return res;
		}

		/// <summary>
		/// Draws into the back buffer only when its contents are stale or double buffering is off,
		/// then blits it. Drag feedback is drawn straight onto the screen, above the buffer, so it
		/// never gets baked into the cached image.
		/// </summary>
		protected override void OnPaint( PaintEventArgs e )
		{
			m_bIsPainted = true;
			if ( m_doubleBuffered )
			{
				/* 
				 * BackBufferManager may be reinitialized due to undocumented 
				 * implementation details, so this we have to detect this case
				 */
				m_drawState = BackBufferManager.IsValid( this ) ? m_drawState : DrawState.Empty;
			}

			if ( !m_bIsInit )
			{
				if ( m_drawState != DrawState.Valid || !m_doubleBuffered )
				{
					Graphics gr = m_doubleBuffered ? BackBufferManager.GetBackBufferGraphics( Width, Height ) : e.Graphics;
					bool bValid = RedrawBackBuffer( gr );
					// A redraw that did not fit everything with DelayLoad on triggers the next
					// chunk. The rows appear on a later paint.
					if ( !bValid && DelayLoad )
					{
						if ( m_dbConnector.IsOpen || m_dataSource != null || m_bManualDataLoading )
						{
							DoDelayLoad();
						}
					}
					base.OnPaint( new PaintEventArgs( gr, e.ClipRectangle ) );
				}
			}

			if ( m_doubleBuffered )
			{
				e.Graphics.DrawImage( BackBufferManager.GetBackBufferImage( Width, Height ), 0, 0 );
			}
			if ( m_dragDrop != null )
			{
				m_colCells.DrawDragDrop( e.Graphics, m_dragDrop.dx, m_dragDrop.dy );
			}
			if ( m_dragDropColumn != null )
			{
				m_colCells.DrawDragDropColumn( e.Graphics, m_dragDropColumn.columnIndexEnd );
			}

			m_bIsPainted = false;
		}

		/// <summary>
		/// A resize that arrives while painting only invalidates the grown area and schedules one
		/// repaint. Rebuilding the layout in the middle of a paint is avoided.
		/// </summary>
		protected override void OnResize( EventArgs e )
		{
			if ( m_bIsPainted )
			{
				Rectangle rect = ClientRectangle;
				rect.Width += Width - m_nOldWidth;
				rect.Height += Height - m_nOldHeight;
				Invalidate( rect );
				m_iRepaintsNeeded = 1;
				if ( Height != m_nOldHeight && ScrollVVisible )
				{
					ScrollVSetBounds();
					m_bHScrollBarNeedsUpdating = m_bVScrollBarNeedsUpdating = true;
				}
			}
			else
			{
				base.OnResize( e );
				if ( ScrollVVisible )
				{
					ScrollVSetBounds();
					AdjustVScrollBarAfterResize();
					m_bCountTopMostRowIndex = true;
				}
				if ( ScrollHVisible )
				{
					ScrollHSetBounds();
				}
				m_bHScrollBarNeedsUpdating = m_bVScrollBarNeedsUpdating = true;

				UpdateLayout();
				m_nOldWidth = Width;
				m_nOldHeight = Height;
				AutoResizeColumns();
			}

		}

		/// <summary>
		/// After growing the grid, pulls the scroll position back so the bottom shows as many rows
		/// as fit. This avoids empty space below the last row.
		/// </summary>
		private void AdjustVScrollBarAfterResize()
		{
			int nLastVisRowCnt = GetLastVisibleRowsCount(), nCurrVisCnt = 0;
			if ( TopmostRowIndexInternal >= 0 )
			{
				nCurrVisCnt = Rows.GetVisibleRowsUpFrom( TopmostRowIndexInternal );
			}
			if ( nLastVisRowCnt > nCurrVisCnt )
			{
				ScrollVPos -= ( nLastVisRowCnt - nCurrVisCnt );
			}
		}

		internal bool IsInEditMode( Cell c )
		{
			int iCol = c.ColumnIndex;
			int iRow = c.RowIndex;
			if ( iRow == m_nEditedRow && iCol == m_nEditedColumn && iRow >= 0 && iCol >= 0 )
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the cell at the given location. Locations on the borders of cells returns null.
		/// </summary> 
		public Cell GetCellAtPoint( Point clientCoords )
		{
			return m_colCells.GetCellAtPoint( clientCoords.X, clientCoords.Y );
		}

		internal void DeleteEditingTextBox()
		{
			EditingTextBox.Dispose();
			m_tb = null;
		}
		/// <summary>
		/// Overriden to recalculate the rectangles used to draw parts of the grid, because without this the rectangles 
		/// would need to be recalculated in OnPaint, which occur whenever something is drawn including scrolling.
		/// </summary>
		public override void Refresh()
		{
			m_drawState = DrawState.Empty;
			base.Refresh();
		}

		enum DrawState
		{
			Empty = -1,
			Valid = 0,
			Scrolled = 1,
			Changed = 2
		}

		protected internal bool Dirty
		{
			get
			{
				return ( m_drawState == DrawState.Scrolled || m_drawState == DrawState.Empty );
			}
		}

		/// <summary>
		/// Decides visibility for both bars together, because each bar reduces the space left for
		/// the other. A bar's visibility is only re-evaluated while that bar is at position 0, so a
		/// bar never vanishes while scrolled.
		/// </summary>
		private void ComputeScrollVisibility()
		{
			int iHeight = ClientRectangle.Height, iWidth = ClientRectangle.Width;
			int iHeightMinusScroll = iHeight - ScrollHeight, iWidthMinusScroll = iWidth - ScrollWidth;
			int iGridWidth = m_colCells.GridWidth + m_cxFreeSpaceWidth;
			bool hSmallerWidthMinusScroll = ( iWidthMinusScroll > iGridWidth );
			bool bDocFitsVertHorScroll = ( iHeightMinusScroll > m_colCells.GridHeight );
			bool bDocFitsHorNoScroll = ( (ScrollVPos) == 0 ) ?
				( iWidth > iGridWidth ) : hSmallerWidthMinusScroll;
			bool bDocFitsVert = (ScrollHPos) == 0 ? m_colCells.DocumentFitsVertically : bDocFitsVertHorScroll;
			if ( (ScrollVPos) == 0 )
			{
				// The vertical bar is shown only if the content does not fit even with a
				// horizontal bar subtracted, and either it does not fit vertically or the
				// horizontal overflow forces the horizontal bar, which costs height.
				bool bShowV = !bDocFitsVertHorScroll && ( !bDocFitsVert || !bDocFitsHorNoScroll );
				ShowScrollV( bShowV );
			}
			if ( (ScrollHPos) == 0 )
			{
				// The horizontal bar uses the same rule mirrored: the width is short even without
				// the vertical bar, or the vertical bar takes the width that was needed.
				bool bShowH = !hSmallerWidthMinusScroll && ( !bDocFitsHorNoScroll || !bDocFitsVert );
				ShowScrollH( bShowH );
			}
		}

		/// <summary>
		/// Rebuilds the cell layout only when the state is Empty or Scrolled. The loop runs at most
		/// three times because showing or hiding a scrollbar changes the free area, which can
		/// change whether the other scrollbar is needed. Returns true when everything fits in the
		/// visible area, and always true while initializing.
		/// </summary>
		internal bool Validate()
		{
			if ( m_bIsInit )
				return true;
			bool bResult = true;// everything contained in the visible area
			if ( m_drawState == DrawState.Empty || m_drawState == DrawState.Scrolled )
			{
				int nAttempts = 0;
				m_bLayoutChanged = true;
				// Three passes are enough to settle both scrollbars: one for each bar's visibility
				// flip plus a final check. Capping the count keeps a layout that keeps flipping
				// from looping forever.
				while ( m_bLayoutChanged && nAttempts++ < 3 )
				{					
					m_bLayoutChanged = false;
					bResult = m_colCells.Create();
					ComputeScrollVisibility();
				}

				if ( m_bVScrollBarNeedsUpdating )
				{
					ScrollVUpdate( (ScrollVPos) );
				}
				if ( m_bHScrollBarNeedsUpdating )
				{
					ScrollHUpdate( (ScrollHPos) );
				}

				m_scrollDifH = 0;
				m_scrollDifV = 0;
				m_nMyOwnScrollDifV = 0;
				m_drawState = DrawState.Changed;
			}
			return bResult;
		}

		/// <summary>
		/// Positions the edit box over the cell, or above the top edge when the row is off screen.
		/// It is clipped on the left so it never covers docked columns or the row header.
		/// </summary>
		private void DrawTextBox()
		{
			Cell c = SelectedCell;
			int iFirstUndockedColumn = DockedColumns;
			if ( c.ColumnIndex >= 0 && c.RowIndex >= 0 && ( c.Column.CellEdit == CellEditType.TextBox ) )
			{
				Rectangle rect;
				
				if ( m_nEditedRow > m_colCells.LastVisibleRowIndex ||
					( m_nEditedRow >= DockedRows && m_nEditedRow < m_colCells.FirstVisibleRowIndex ) ||
					( c.Y < 0 && c.X < 0 ) )
				{
					// The rectangle sits at y = -(height + 10), off screen, so the focused box
					// stays alive while its row is scrolled away.
					rect = new Rectangle( 0, -c.Height - 10, c.Width, c.Height );
				}
				else
				{
					rect = new Rectangle( c.X - 1, c.Y - 1, c.Width, c.Height );
					if ( iFirstUndockedColumn > 0 && c.ColumnIndex >= iFirstUndockedColumn )
					{
						Cell cDocked = Cells[c.RowIndex, iFirstUndockedColumn - 1];
						if ( ( cDocked.X + cDocked.Width ) > c.X )
						{
							rect.Width -= cDocked.X + cDocked.Width - rect.X;
							rect.X = cDocked.X + cDocked.Width;
						}
					}
					else if ( RowHeadersVisible )
					{
						Cell cDocked = Cells[c.RowIndex, -1];
						if ( ( cDocked.X + cDocked.Width ) > c.X )
						{
							rect.Width -= cDocked.X + cDocked.Width - rect.X;
							rect.X = cDocked.X + cDocked.Width;
						}
					}
				}

				TextBox Edit = EditingTextBox;
				Edit.Bounds = rect;
				if ( !Edit.Visible )
				{
					Edit.Show();
					Edit.Focus();
					if ( c.Data != null )
					{
						if ( Edit.Text == "" )
						{
							Edit.Text = Convert.ToString( c.Data );
						}
						Edit.SelectAll();
					}
					else
					{
						Edit.Text = "";
					}
				}
			}
			else if ( c.Column.CellEdit == CellEditType.TextBox )
			{
				EditingTextBox.Hide();
			}
		}

		private void DrawControl( Control control )
		{
			Cell c = Cells[m_nEditedRow, m_nEditedColumn];
			int iFirstUndockedColumn = DockedColumns;
			if ( c.ColumnIndex >= 0 && c.RowIndex >= 0 && ( c.Column.CellEdit == CellEditType.Custom ) )
			{
				Rectangle rect;
				
				if ( m_nEditedRow > m_colCells.LastVisibleRowIndex ||
					( m_nEditedRow >= DockedRows && m_nEditedRow < m_colCells.FirstVisibleRowIndex ) ||
					( c.Y < 0 && c.X < 0 ) )
				{
					rect = new Rectangle( 0, -c.Height - 10, c.Width, c.Height );
				}
				else
				{
					rect = new Rectangle( c.X - 1, c.Y - 1, c.Width + 1, c.Height + 1 );
					if ( iFirstUndockedColumn > 0 && c.ColumnIndex >= iFirstUndockedColumn )
					{
						Cell cDocked = Cells[c.RowIndex, iFirstUndockedColumn - 1];
						if ( ( cDocked.X + cDocked.Width ) > c.X )
						{
							rect.Width -= cDocked.X + cDocked.Width - rect.X;
							rect.X = cDocked.X + cDocked.Width;
						}
					}
					else if ( RowHeadersVisible )
					{
						Cell cDocked = Cells[c.RowIndex, -1];
						if ( ( cDocked.X + cDocked.Width ) > c.X )
						{
							rect.Width -= cDocked.X + cDocked.Width - rect.X;
							rect.X = cDocked.X + cDocked.Width;
						}
					}
				}

				control.Bounds = rect;
				if ( !control.Visible )
				{
					control.Show();
					control.Focus();
				}
			}
			else if ( c.Column.CellEdit == CellEditType.Custom && c.Column.CellEditCustomControl != null )
			{
				c.Column.CellEditCustomControl.Hide();
			}
		}

		/// <summary>
		/// Fast redrawing of the content after it was scrolled.
		/// </summary>
		/// <param name="iScrollDifV">The amount of rows scrolled vertically.</param>
		/// <param name="iScrollDifH">The amount of pixels scrolled horizontally.</param>
		/// <param name="iPrevFirstVisibleRowIndex">The first visible row before scrolling.</param>
		/// <param name="iPrevLastVisibleRowIndex">The last visible row before scrolling.</param>
		/// <returns>The amount of rows or columns left to scroll through.</returns>
		private int FastScroll( int iScrollDifV, int iScrollDifH, int iPrevFirstVisibleRowIndex, int iPrevLastVisibleRowIndex )
		{
			// Shifts the existing back buffer by the scrolled amount and returns how many rows or
			// columns still need to be drawn. The sign of the result tells Draw which edge to fill
			// from. Returns 0 when nothing can be reused, which makes Draw repaint everything.
			if ( m_colCells == null )
			{
				return 0;
			}
			if ( iScrollDifV != 0 )//vertical scroll only
			{
				Graphics grNew = BackBufferManager.GetBackBufferGraphics( Width, Height );
				Bitmap bmpOld = BackBufferManager.GetBackBufferImage( Width, Height );
				
				// temp part
				Graphics grTemp = null;
				Bitmap bmpTemp = null;
				// Off Windows CE, the image is copied to a temp buffer before blitting onto
				// itself, because overlapping source and destination in one bitmap would smear. On
				// Windows CE the same bitmap is used directly.
				if ( Environment.OSVersion.Platform != PlatformID.WinCE )
				{
					grTemp = BackBufferManager.GetTempGraphics( Width, Height );
					bmpTemp = BackBufferManager.GetTempImage( Width, Height );
				}
				// end temp part

				int iCntFirstVis = DockedRows;
				int iFirstVis = m_colCells.FirstVisibleRowIndex;

				int iScrollAmount;
				int iRowsHeightOut = 0;

				if ( iPrevLastVisibleRowIndex >= Rows.Count )
				{
					iPrevLastVisibleRowIndex = Rows.Count - 1;
				}

				int iVisibleRowsCount = 0;
				for ( int i = iPrevFirstVisibleRowIndex; i <= iPrevLastVisibleRowIndex; ++i )
				{
					if ( Rows[i].Height > 0 )
					{
						++iVisibleRowsCount;
					}
				}

				// The buffer is reused only when fewer rows scrolled than were visible. For
				// example, with 10 visible rows, scrolling 4 keeps 6 rows of pixels, while
				// scrolling 10 leaves nothing to reuse.
				if ( iVisibleRowsCount > Math.Abs( iScrollDifV ) )
				{
					int iScreenWidth = bmpOld.Width;
					int iCHHeight = ColumnHeadersVisible ? ColumnHeaderHeight : 0;
					int iBrushStart = iCHHeight;

					int iToUse = ColumnHeadersVisible ? 1 : 0;
					// iBrushStart is the y where scrollable rows begin: the header height plus the
					// heights of the docked rows, which stay fixed on screen.
					for ( int i = 0; i < iCntFirstVis; ++i )
					{
						iBrushStart += m_colCells.GetCell( iToUse, 0 ).Height;
						++iToUse;
					}

					// temp part
					if ( Environment.OSVersion.Platform != PlatformID.WinCE )
					{
						grTemp.DrawImage( bmpOld, 0, 0 );
					}
					// end temp part

					if ( iScrollDifV > 0 )
					{
						--iFirstVis;
						for ( int i = 0; i < iScrollDifV; i++ )
						{
							// Rows with height 0 are hidden and take up no pixels, so they are
							// skipped when summing the height that scrolled out.
							while ( Rows[iFirstVis].Height <= 0 )
							{
								--iFirstVis;
							}
							iRowsHeightOut += Rows[iFirstVis].Height;
							--iFirstVis;
						}

						Rectangle SourceRect = new Rectangle( 0, iBrushStart + iRowsHeightOut, iScreenWidth, Height - iBrushStart - iRowsHeightOut );
						Rectangle DestRect = new Rectangle( 0, iBrushStart, iScreenWidth, Height - iBrushStart - iRowsHeightOut );

						if ( Environment.OSVersion.Platform != PlatformID.WinCE )
						{
							grNew.DrawImage( bmpTemp, DestRect, SourceRect, GraphicsUnit.Pixel );
						}
						else
						{
							grNew.DrawImage( bmpOld, DestRect, SourceRect, GraphicsUnit.Pixel );
						}
						// Rows count from the bottom that must be redrawn; hidden rows in the old
						// range are subtracted afterwards.
						iScrollAmount = iPrevLastVisibleRowIndex - iPrevFirstVisibleRowIndex + ( ColumnHeadersVisible ? 1 : 0 ) + iCntFirstVis - iScrollDifV;
					}
					else
					{
						iToUse = iPrevFirstVisibleRowIndex - 1;
						while ( Rows[iToUse].Height <= 0 )
						{
							--iToUse;
						}

						Rectangle SourceRect = new Rectangle( 0, iBrushStart, iScreenWidth, Height - iBrushStart );

						for ( int i = 0; i < -( iScrollDifV ); i++ )
						{
							iRowsHeightOut += Rows[iToUse].Height;
							--iToUse;
							while ( ( i < ( -iScrollDifV - 1 ) ) && ( Rows[iToUse].Height <= 0 ) )
							{
								--iToUse;
							}
						}
						Rectangle DestRect = new Rectangle( 0, iBrushStart + iRowsHeightOut, iScreenWidth, SourceRect.Height );

						if ( Environment.OSVersion.Platform != PlatformID.WinCE )
						{
							grNew.DrawImage( bmpTemp, DestRect, SourceRect, GraphicsUnit.Pixel );
						}
						else
						{
							grNew.DrawImage( bmpOld, DestRect, SourceRect, GraphicsUnit.Pixel );
						}
						iScrollAmount = iScrollDifV - iCntFirstVis - ( ColumnHeadersVisible ? 1 : 0 );
					}

					// Hidden rows inside the previous range were counted in the index span but
					// occupy no screen rows, so each one reduces the amount to draw.
					for ( int i = iPrevFirstVisibleRowIndex; i <= iPrevLastVisibleRowIndex; ++i )
					{
						if ( Rows[i].Height <= 0 )
						{
							--iScrollAmount;
						}
					}

					return iScrollAmount; // now everything is scrolled and prepared to be fast-drawn
				}
			}
			else if ( iScrollDifH != 0 && m_colCells.GetLength( 0 ) > 0 )//horizontal scroll only
			{
				Graphics grNew = BackBufferManager.GetBackBufferGraphics( Width, Height );
				Bitmap bmpOld = BackBufferManager.GetBackBufferImage( Width, Height );

				// temp part
				Graphics grTemp = null;
				Bitmap bmpTemp = null;
				if ( Environment.OSVersion.Platform != PlatformID.WinCE )
				{
					grTemp = BackBufferManager.GetTempGraphics( Width, Height );
					bmpTemp = BackBufferManager.GetTempImage( Width, Height );
				}
				// end temp part

				int iCntFirstVis = DockedColumns;
				if ( iCntFirstVis > Columns.Count )
				{
					iCntFirstVis = Columns.Count;
				}
				// m_ColumnDistances[n] is the x offset after the first n columns, so this is where
				// the scrolling columns begin.
				int iBrushStart = Columns.m_ColumnDistances[iCntFirstVis];
				int iScreenWidth = Width;
				int iColumnsWidthOut = iScreenWidth - iBrushStart;

				if ( !RightToLeft )
				{

					// Only the left-to-right layout gets the horizontal fast path. Right-to-left
					// falls through and returns 0, which causes a full redraw.
					if ( iColumnsWidthOut > Math.Abs( iScrollDifH ) )
					{
						if ( Environment.OSVersion.Platform != PlatformID.WinCE )
						{
							grTemp.DrawImage( bmpOld, 0, 0 );
						}
						if ( iScrollDifH > 0 )
						{

							Rectangle SourceRect = new Rectangle( iBrushStart + iScrollDifH, 0, Width - iBrushStart - iScrollDifH, Height );
							Rectangle DestRect = new Rectangle( iBrushStart, 0, Width - iBrushStart - iScrollDifH, Height );

							if ( Environment.OSVersion.Platform != PlatformID.WinCE )
							{
								grNew.DrawImage( bmpTemp, DestRect, SourceRect, GraphicsUnit.Pixel );
							}
							else
							{
								grNew.DrawImage( bmpOld, DestRect, SourceRect, GraphicsUnit.Pixel );
							}

							// Columns whose right edge passes the width of the strip that was kept
							// must be redrawn. The first such column index is returned.
							int iLimitToDraw = iScreenWidth - iScrollDifH;
							int Count = m_colCells.m_Cells.GetLength( 1 );
							iCntFirstVis += RowHeadersVisible ? 1 : 0;

							for ( int j = iCntFirstVis; j < Count; j++ )
							{
								int iTmp = m_colCells.m_Cells[0, j].X + m_colCells.m_Cells[0, j].Width;
								if ( ( iTmp > iLimitToDraw ) )
								{
									// A column that starts under the docked area cannot be drawn
									// partially, so 0 requests a full redraw.
									if ( iCntFirstVis > 0 && m_colCells.m_Cells[0, j].X < iBrushStart )
									{
										return 0;
									}
									else
									{
										return j;
									}
								}
							}
						}
						else
						{
							Rectangle SourceRect = new Rectangle( iBrushStart, 0, Width - iBrushStart, Height );
							Rectangle DestRect = new Rectangle( iBrushStart - iScrollDifH, 0, Width - iBrushStart, Height );

							if ( Environment.OSVersion.Platform != PlatformID.WinCE )
							{
								grNew.DrawImage( bmpTemp, DestRect, SourceRect, GraphicsUnit.Pixel );
							}
							else
							{
								grNew.DrawImage( bmpOld, DestRect, SourceRect, GraphicsUnit.Pixel );
							}

							int iLimitToDraw = iBrushStart - iScrollDifH;
							int Count = m_colCells.m_Cells.GetLength( 1 );
							iCntFirstVis += RowHeadersVisible ? 1 : 0;

							for ( int j = iCntFirstVis; j < Count; j++ )
							{
								int iTmp = m_colCells.m_Cells[0, j].X + m_colCells.m_Cells[0, j].Width;
								if ( ( iTmp > iLimitToDraw ) )
								{
									// A negative result, -(j+1), marks that columns must be filled
									// from the left edge when scrolling back. The +1 keeps column
									// 0 distinguishable from "nothing to draw".
									return -( j + 1 );
								}
							}
						}
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// The previous first and last visible rows are captured before Validate rebuilds the
		/// cells, because FastScroll needs the old extent to know which pixels can be reused.
		/// </summary>
		private bool RedrawBackBuffer( Graphics gr )
		{
			int iPrevFirstRowIndex = m_colCells.FirstVisibleRowIndex;
			int iPrevLastRowIndex = m_colCells.LastVisibleRowIndex;

			int iScrollDifV = m_scrollDifV;
			int iScrollDifH = m_scrollDifH;
			if ( m_bCountTopMostRowIndex )
			{
				CountTopmostRowIndexFromStart();
			}
			if ( TopmostRowIndexInternal < Rows.Count )
			{
				ResetCache( iScrollDifV * Rows[TopmostRowIndexInternal].Height );
			}
			else
			{
				ResetCache( 0 );
			}
			DrawState dsBefore = m_drawState;
			bool bResult = Validate();
			// The fast path is taken only for a pure vertical or a pure horizontal scroll. When
			// both deltas are non-zero, each argument to FastScroll is zeroed and it returns 0, so
			// everything is redrawn.
			if ( m_doubleBuffered && dsBefore == DrawState.Scrolled )
			{
				int iFastScroll = FastScroll( iScrollDifH == 0 ? iScrollDifV : 0, iScrollDifV == 0 ? iScrollDifH : 0, iPrevFirstRowIndex, iPrevLastRowIndex );
				// A fast-scroll result is trusted only when Validate reported that the grid fits.
				// Otherwise 0 is passed so every cell is drawn.
				m_colCells.Draw( gr, bResult ? iFastScroll : 0, iScrollDifH == 0 );
			}
			else
			{
				m_colCells.Draw( gr, 0, true );
			}

			if ( m_bIsInEditMode )
			{
				Column activeColumn = Columns[m_nEditedColumn];
				if ( activeColumn.CellEdit == CellEditType.TextBox )
				{
					DrawTextBox();
				}
				if ( activeColumn.CellEdit == CellEditType.Custom )
				{
					DrawControl( activeColumn.CellEditCustomControl );
				}
			}

			// After a resize during painting, one extra pass is forced into the Scrolled state so
			// the newly exposed area is redrawn on the next paint.
			if ( m_iRepaintsNeeded > 0 )
			{
				--m_iRepaintsNeeded;
				m_drawState = DrawState.Scrolled;
			}
			else
			{
				m_drawState = DrawState.Valid;
			}
			return bResult;
		}

		/// <summary>
		/// Finds the topmost visible non-docked row by counting ScrollVPos + docked + 1 visible
		/// rows from the start. ScrollVPos counts visible rows only, so hidden rows are skipped
		/// through GetNextVisibleRowIndex.
		/// </summary>
		private void CountTopmostRowIndexFromStart()
		{
			int nDocked = DockedRows;
			TopmostRowIndexInternal = -1;
			int iRow = -1;
			int nTop = ( ScrollVPos ) + nDocked + 1;
			if ( Rows.VisibleCount > nDocked )//this should be always true
			{
				for ( ; nTop > 0; nTop-- )
				{
					iRow = Rows.GetNextVisibleRowIndex( iRow );
				}
				TopmostRowIndexInternal = iRow;
			}
			m_bCountTopMostRowIndex = false;
		}

		/// <summary>
		/// Moves the topmost index incrementally by the grid's own scroll delta, skipping hidden
		/// rows. The backward loop assumes enough visible rows exist above the current one.
		/// </summary>
		private void CountTopmostRowIndex()
		{
			if ( m_nMyOwnScrollDifV > 0 )
			{
				int iScrolled = m_nMyOwnScrollDifV;
				int iPrevTopMostRowIndex = TopmostRowIndexInternal;
				while ( iPrevTopMostRowIndex < Rows.Count - 1 && iScrolled > 0 )
				{
					++iPrevTopMostRowIndex;
					if ( Rows[iPrevTopMostRowIndex].Height > 0 )
					{
						TopmostRowIndexInternal = iPrevTopMostRowIndex;
						--iScrolled;
					}
				}
			}
			if ( m_nMyOwnScrollDifV < 0 )
			{
				int iScrolled = -m_nMyOwnScrollDifV;
				int iPrevTopMostRowIndex = TopmostRowIndexInternal;
				do
				{
					while ( Rows[--iPrevTopMostRowIndex].Height <= 0 );
					TopmostRowIndexInternal = iPrevTopMostRowIndex;
					--iScrolled;
				}
				while ( iScrolled > 0 );
			}
		}

		private int GetScrollableAreaHeight()
		{
			int height = ClientRectangle.Height;
			if ( ColumnHeadersVisible )
			{
				height -= ColumnHeaderHeight;
			}
			if ( ScrollHVisible )
			{
				height -= ScrollHeight;
			}
			height -= GetDockedRowsHeight();

			return height;
		}

		/// <summary>
		/// Keeps the topmost scrollable row consistent when the docked count changes. More docked
		/// rows push it down past that many visible rows. Fewer docked rows pull it up, but not
		/// into the rows that remain docked. It becomes -1 when every visible row would be docked.
		/// </summary>
		private void RecalculateTopmostRowIndex( int nOldDockedRows, int nNewDockedRows )
		{
			if ( nNewDockedRows >= Rows.VisibleCount )
			{
				TopmostRowIndexInternal = -1;
				return;
			}
			int iCnt = Math.Abs( nNewDockedRows - nOldDockedRows );
			int iVis;
			if ( nNewDockedRows > nOldDockedRows )
			{
				iVis = TopmostRowIndexInternal;
				while ( iCnt > 0 )
				{
					++iVis;
					if ( iVis == Rows.Count )
					{
						if ( nNewDockedRows < iVis )
						{
							TopmostRowIndexInternal = iVis - 1;
						}
						else
						{
							TopmostRowIndexInternal = -1;
						}
						return;
					}
					while ( Rows[iVis].Height <= 0 )
					{
						++iVis;
					}
					--iCnt;
				}
			}
			else
			{
				iVis = TopmostRowIndexInternal;
				if ( iVis == -1 )
				{
					iVis = Rows.Count;
				}
				if ( Rows.IsDockedRow( iVis - 1 ) )
				{
					return;
				}
				while ( iCnt > 0 )
				{
					while ( Rows[--iVis].Height <= 0 );
					if ( Rows.IsDockedRow( iVis ) )
					{
						TopmostRowIndexInternal = Rows.GetNextVisibleRowIndex( iVis );
						return;
					}
					--iCnt;
				}
			}
			TopmostRowIndexInternal = iVis;
		}

		/// <summary>
		/// Accumulates scroll deltas between paints so one FastScroll can move the back buffer by
		/// the total. A scroll arriving while the state is Changed forces a full rebuild, because
		/// shifting a buffer with pending local changes would copy stale pixels. Deltas that cancel
		/// out, for example +2 then -2 rows, return the state to Valid.
		/// </summary>
		private void SetChangeScroll( int difH, int difV )
		{
			m_nMyOwnScrollDifV += difV;
			m_bCountTopMostRowIndex = true;

			if ( m_drawState == DrawState.Empty )
			{
				return;
			}
			else if ( m_drawState == DrawState.Changed )
			{
				m_drawState = DrawState.Empty;
				return;
			}
			else
			{
				m_scrollDifH += difH;
				m_scrollDifV += difV;

				if ( m_scrollDifH == 0 && m_scrollDifV == 0 )
				{
					m_drawState = DrawState.Valid;
				}
				else
				{
					m_drawState = DrawState.Scrolled;
				}
			}
		}

		/// <summary>
		/// A local change during a pending scroll drops to Empty, since the shifted buffer and the
		/// changed cells could not both be honoured by the fast path.
		/// </summary>
		internal void SetChangeLocal( Cell cell )
		{
			if ( m_drawState == DrawState.Empty )
			{
				return;
			}
			else if ( m_drawState == DrawState.Scrolled )
			{
				m_drawState = DrawState.Empty;
				return;
			}
			else if ( m_customizeCellMode == CustomizeCellMode.Change && ( cell != null ) && ( cell is CustomCell ) )
			{
				CustomizeCellEventArgs e = new CustomizeCellEventArgs();
				e.Cell = cell;
				OnCustomizeCell( e );
			}
			m_drawState = DrawState.Changed;
			Invalidate();
		}

		/// <summary>
		/// This method should be called every when something in the data is changed.
		/// </summary> 
		public void UpdateLayout()
		{
			if ( Site == null || !Site.DesignMode )
			{
				if ( EditingTextBox != null )
				{
					if ( EditingTextBox.Visible || m_bIsInEditMode )
					{
						Cell c = SelectedCell;
						if ( c.RowIndex >= 0 && c.ColumnIndex >= 0 )//if c is not valid ( not in window )
						{
							EditingTextBox.Bounds = new Rectangle( c.X, c.Y, c.Width, c.Height );
						}
						else
						{
							EditingTextBox.Hide();
						}
					}
				}
				if ( Columns.Count > 0 && Rows.Count > 0 )
				{
					Column c = Columns[m_activeColumnIndex];
					if ( c.CellEditCustomControl != null )
					{
						if ( c.CellEditCustomControl.Visible || m_bIsInEditMode )
						{
							DrawControl( c.CellEditCustomControl );
						}
					}
				}
			}
			m_drawState = DrawState.Empty;
			Invalidate();
		}


		/// <summary>
		/// Gets or sets the width of the vertical scrollbar. It can be set to zero to remove the scrollbar.
		/// </summary> 
		[
		Description( "SmartGrid_props_ScrollWidth" ),
		DefaultValue( DefaultScrollWidth ),
		Category( "Layout" )
		]
		public int ScrollWidth
		{
			get { return m_iScrollWidth; }
			set
			{
				if ( m_iScrollWidth != value )
				{
					m_iScrollWidth = value;
					if ( ScrollVVisible )
					{
						ScrollVSetBounds();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the height of the horizontal scrollbar. It can be set to zero to remove the scrollbar.
		/// </summary> 
		[
		Description( "SmartGrid_props_ScrollHeight" ),
		DefaultValue( DefaultScrollWidth ),
		Category( "Layout" )
		]
		public int ScrollHeight
		{
			get { return m_iScrollHeight; }
			set
			{
				if ( m_iScrollHeight != value )
				{
					m_iScrollHeight = value;
					if ( ScrollHVisible )
					{
						ScrollHSetBounds();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating which scroll bars are visible.
		/// </summary> 
		[
		Description( "SmartGrid_props_ScrollBars" ),
		DefaultValue( ScrollBars.Both ),
		Category( "Behavior" )
		]
		public ScrollBars ScrollBars
		{
			get { return m_scrollBars; }
			set
			{
				if ( m_scrollBars != value )
				{
					m_scrollBars = value;
					m_bHScrollBarNeedsUpdating = m_bVScrollBarNeedsUpdating = true;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether secondary scroll up and down produce only full page scroll. Default is false.
		/// </summary> 
		[
		Description( "SmartGrid_props_ScrollVFullPage" ),
		DefaultValue( false ),
		Category( "Behavior" )
		]
		public bool ScrollVFullPage
		{
			get { return m_scrollVFullPage; }
			set
			{
				if ( m_scrollVFullPage != value )
				{
					m_scrollVFullPage = value;
					m_bHScrollBarNeedsUpdating = m_bVScrollBarNeedsUpdating = true;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating vertical scrollbars large change step.
		/// </summary> 
		[
		Description( "SmartGrid_props_ScrollVLargeChange" ),
		DefaultValue( 0 ),
		Category( "Behavior" )
		]
		public int ScrollVLargeChange
		{
			get { return m_scrollVLargeChange; }
			set
			{
				if ( m_scrollVLargeChange != value )
				{
					m_scrollVLargeChange = value;
					m_bHScrollBarNeedsUpdating = m_bVScrollBarNeedsUpdating = true;
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// This event is simulated when any column that does not have AutoSizeColumnMode set to
		/// AutoSizeColumnMode.NotSet has been added, inserted, removed, its width changed or content changed.
		/// </summary>
		protected internal virtual void OnColumnsChanged( ColumnsChangedEventArgs e )
		{
			// Keeps the active column index on the same column after inserts or removes at or
			// before it, and sets it to -1 when it falls off the end.
			const int nInvalidVal = -1;
			if ( m_bIsInit )
			{
				return;
			}

			if ( e.Type != ChangeType.None && e.Index <= m_activeColumnIndex )
			{
				if ( e.Type == ChangeType.Insert )
				{
					++m_activeColumnIndex;
					if ( e.Index <= m_nEditedColumn )
					{
						++m_nEditedColumn;
					}
				}
				else
				{
					if ( e.Index < m_activeColumnIndex && e.Type == ChangeType.Remove )
					{
						--m_activeColumnIndex;
					}
					if ( e.Index < m_nEditedColumn && e.Type == ChangeType.Remove )
					{
						--m_nEditedColumn;
					}
					if ( m_activeColumnIndex >= m_colColumns.Count )
					{
						m_activeColumnIndex = nInvalidVal;
					}
					ScrollHUpdate( ScrollHPos );
				}
			}

			UpdateLayout();
			m_bHScrollBarNeedsUpdating = true;
			UpdateAutoColumns();
			AutoResizeColumns();
		}

		/// <summary>
		/// Deteremines whether horizontal scrollbar is visible or not.
		/// </summary>
		public bool ScrollHVisible
		{
			get
			{
				if ( m_hScrollBar == null )
				{
					return false;
				}
				return m_hScrollVisible;
			}
		}

		//Call when sizing, dock, ...
		private void ScrollHSetBounds()
		{
			m_hScrollBar.Bounds = new Rectangle( 0, ClientRectangle.Height - m_iScrollHeight, ClientRectangle.Width, m_iScrollHeight );
		}

		/// <summary>
		/// The horizontal bar works in pixels. The range covers the total column width plus free
		/// space, beyond the client width. A maximum that shrinks moves the value back by the same
		/// amount, so the right edge stays in place.
		/// </summary>
		private void ScrollHUpdate( int value )
		{
			if ( m_bIsInit || m_hScrollBar == null )
			{
				return;
			}
			int total = Columns.m_ColumnDistances[Columns.Count];
			int fixedWidth = Columns.m_ColumnDistances[Math.Min( DockedColumns, Columns.Count )];
			int iScrollWidth = ScrollVVisible ? ScrollWidth : 0;
			// The 10 px margin keeps the last column's border inside the visible part of the page.
			int iExtraMargin = 10;//+10 extra margin for cell borders - otherwise there could be 1 pixel line on the right-most col
			int width = Width - fixedWidth - iScrollWidth - iExtraMargin;
			if ( width < 1 )
			{
				width = 1;
			}
			m_hScrollBar.Minimum = 0;
			int max = total + width + iScrollWidth + m_cxFreeSpaceWidth - ClientRectangle.Width - 1;
			if ( max < 0 )
			{
				max = 0;
			}
			// iDif is negative only when content shrank, for example when a column was removed.
			// The position is pulled left by the lost width.
			int iDif = max - m_lastHMaximum;
			if ( iDif < 0 )
			{
				value += iDif;
			}
			m_hScrollBar.Maximum = max;
			m_lastHMaximum = max;
			m_hScrollBar.LargeChange = width;
			if ( value > m_hScrollBar.Maximum )
			{
				value = m_hScrollBar.Maximum;
			}
			if ( value < m_hScrollBar.Minimum )
			{
				value = m_hScrollBar.Minimum;
			}

			ScrollHPos = value;
			m_scrollLastH = m_hScrollBar.Value;
			m_bHScrollBarNeedsUpdating = false;
			// Updating the horizontal range can change whether the horizontal bar is visible,
			// which changes the height available to the vertical bar.
			ScrollVSetBounds();//..because otherwise sometimes the vertical scrollbar would not shrink
		}

		private void ShowScrollH( bool bShow )
		{
			if ( !bShow && ScrollHVisible )
			{
				m_hScrollBar.Visible = false;
				if ( ScrollVVisible )
				{
					ScrollVSetBounds();
				}
				return;
			}

			if ( bShow && !ScrollHVisible )
			{
				if ( m_hScrollBar == null )
				{
					if ( m_hScrollBarRenvaren == null )
					{
						m_hScrollBar = new ScrollbarWrapper( new HScrollBar(), ScrollOrientation.HorizontalScroll );
					}
					else
					{
						m_hScrollBar = new ScrollbarWrapper( m_hScrollBarRenvaren, ScrollOrientation.HorizontalScroll );
					}
					m_hScrollBar.TabStop = false;
					m_hScrollBar.Dock = DockStyle.Bottom;
					ScrollHSetBounds();
					m_hScrollBar.SmallChange = s_nScrollHSmallChange;
					ScrollHUpdate( 0 );
					m_hScrollBar.Attach( this );
					m_hScrollBar.ValueChanged += new System.EventHandler( ScrollHandler );
					m_hScrollBar.Resize += new System.EventHandler( ScrollResize );
					m_hScrollBar.VisibleChanged += new ScrollVisibleEventHandler( ScrollVisible );
					m_hScrollBar.BringToFront();
					if ( m_vScrollBar != null )
					{
						m_vScrollBar.BringToFront();
					}
				}
				else
				{
					ScrollHSetBounds();
					m_bVScrollBarNeedsUpdating = true;
				}
				if ( m_scrollBars == System.Windows.Forms.ScrollBars.Both || m_scrollBars == System.Windows.Forms.ScrollBars.Horizontal )
				{
					m_hScrollBar.Visible = true;
				}
				else
				{
					m_hScrollBar.Visible = false;
				}
				if ( ScrollVVisible )
				{
					ScrollVSetBounds();
				}
			}
		}

		private void OnScrollHorizontal( ScrollEventArgs e )
		{
			int iPos = m_hScrollBar.Value;
			e.Type |= ScrollType.Horizontal;

			if ( iPos <= 0 )
			{
				e.Edge |= ScrollEdge.Left;
			}
			else if ( iPos > m_hScrollBar.Maximum - m_hScrollBar.LargeChange )
			{
				e.Edge |= ScrollEdge.Right;
			}

			SetChangeScroll( ( iPos - m_scrollLastH ), 0 );
			m_scrollLastH = iPos;
		}

		/// <summary>
		/// Sets and returns the current horizotal scroll position. The scrolling is done at pixel level,
		/// so that number of pixels defines new scroll position.
		/// </summary>
		public int ScrollHPos
		{
			// In right-to-left mode the bar is mirrored. Position 0 corresponds to the bar's
			// maximum reachable value, Maximum - LargeChange + 1.
			get
			{
				if ( m_hScrollBar != null )
				{
					if ( RightToLeft )
					{
						return ( m_hScrollBar.Maximum - m_hScrollBar.LargeChange + 1 - m_hScrollBar.Value );
					}
					return m_hScrollBar.Value;
				}
				else
				{
					return 0;
				}
			}
			set
			{
				if ( m_hScrollBar != null )
				{
					if ( RightToLeft )
					{
						// Mirrored values are clamped at 0, because a position beyond the range
						// would give a negative bar value.
						int iNewVal = m_hScrollBar.Maximum - m_hScrollBar.LargeChange + 1 - value;
						m_hScrollBar.Value = iNewVal < 0 ? 0 : iNewVal;
					}
					else
					{
						m_hScrollBar.Value = value;
					}
				}
			}
		}

		/// <summary>
		/// Keeps the active and edited row indices valid after rows are inserted, removed or
		/// cleared. Only changes at or above the active row shift them. An index of -1 means the
		/// whole collection changed, so the selection is dropped.
		/// </summary>
		internal void OnRowsChanged( int index, ChangeType change )
		{
			const int iInvalidVal = -1;
			if ( m_bIsInit )
			{
				return;
			}
			if ( change != ChangeType.None && index <= m_activeRowIndex )
			{
				if ( change == ChangeType.Insert )
				{
					if ( index <= m_activeRowIndex )
					{
						++m_activeRowIndex;
					}
					if ( m_activeRowIndex >= m_colRows.Count || index == iInvalidVal )
					{
						m_activeRowIndex = iInvalidVal;
					}

					if ( index <= m_nEditedRow )
					{
						++m_nEditedRow;
					}
					if ( m_nEditedRow >= m_colRows.Count || index == iInvalidVal )
					{
						m_nEditedRow = m_nEditedColumn = iInvalidVal;
						m_bIsInEditMode = false;
					}
				}
				else if ( change == ChangeType.Clear )
				{
					if ( EditingTextBox != null )
					{
						if ( EditingTextBox.Visible || m_bIsInEditMode )
						{
							EditingTextBox.Hide();
						}
					}
					if ( Columns.Count > 0 )
					{
						Column c = Columns[m_activeColumnIndex];
						if ( c.CellEditCustomControl != null )
						{
							if ( c.CellEditCustomControl.Visible || m_bIsInEditMode )
							{
								c.CellEditCustomControl.Hide();
							}
						}
					}
					m_bIsInEditMode = false;
					m_activeColumnIndex = m_activeRowIndex =
					m_nEditedColumn = m_nEditedRow = iInvalidVal;
				}
				else if ( change == ChangeType.Remove )
				{
					if ( index < m_activeRowIndex )
					{
						--m_activeRowIndex;
					}
					if ( m_activeRowIndex >= m_colRows.Count || index == iInvalidVal )
					{
						m_activeRowIndex = iInvalidVal;
					}

					if ( index < m_nEditedRow )
					{
						--m_nEditedRow;
					}
					if ( m_nEditedRow >= m_colRows.Count || index == iInvalidVal )
					{
						m_nEditedRow = m_nEditedColumn = iInvalidVal;
						m_bIsInEditMode = false;
					}
				}
			}
			//don't change order of these two functions!!!
			ScrollVUpdate( ( ScrollVPos ) );
			UpdateLayout();
		}

		/// <summary>
		/// Deteremines whether vertical scrollbar is visible or not.
		/// </summary>
		public bool ScrollVVisible
		{
			get
			{
				if ( m_vScrollBar == null )
				{
					return false;
				}
				return m_vScrollVisible;
			}
		}

		//Call when sizing, dock, ...
		private void ScrollVSetBounds()
		{
			int iHeight = ClientRectangle.Height;

			if ( m_hScrollBar != null && ScrollHVisible )
			{
				iHeight -= m_iScrollHeight;
			}
			if ( m_vScrollBar != null )
			{
				m_vScrollBar.Dock = RightToLeft ? DockStyle.Left : DockStyle.Right;
				m_vScrollBar.Bounds = new Rectangle( RightToLeft ? 0 : ClientRectangle.Width - m_iScrollWidth, 0, m_iScrollWidth, iHeight );
			}
		}

		/// <summary>
		/// Counts the visible rows from the bottom that fit in the scrollable area, minus 2.
		/// ScrollVUpdate uses this to set how far the last page may scroll. Example: 100 px of free
		/// height with 20 px rows fits 5 rows, so it returns 3. Hidden rows are skipped.
		/// </summary>
		private int GetLastVisibleRowsCount()
		{
			int height = ClientRectangle.Height;
			int res = 0, count;
			int cntDock = DockedRows;

			if ( ColumnHeadersVisible )
			{
				height -= ColumnHeaderHeight;
			}
			if ( ScrollHVisible )
			{
				height -= ScrollHeight;
			}
			if ( cntDock > 0 )
			{
				height -= GetDockedRowsHeight();
			}
			if ( height < 0 )
			{
				return 0;
			}

			count = Rows.Count;
			int h = 0;
			while ( height > 0 && count > -1 )
			{
				--count;
				h = Rows[count].Height;
				if ( h > 0 )
				{
					++res;
					height -= h;
				}
			}
			res -= 2;
			if ( res < 0 )
			{
				res = 0;
			}
			return res;
		}

		/// <summary>
		/// The vertical scrollbar works in visible-row units, not pixels. LargeChange is the number
		/// of scrollable rows on screen unless ScrollVLargeChange overrides it, with a minimum of
		/// 1.
		/// </summary>
		private void ScrollVUpdate( int value )
		{
			if ( m_bIsInit || m_vScrollBar == null )
			{
				return;
			}
			m_vScrollBar.Minimum = 0;
			int iLargeChange = m_scrollVLargeChange > 0 ? m_scrollVLargeChange : ( m_colCells.GetLength( 0 ) - ( ColumnHeadersVisible ? 1 : 0 ) - DockedRows - 1 );
			if ( iLargeChange < 1 )
			{
				iLargeChange = 1;
			}
			m_vScrollBar.LargeChange = iLargeChange;

			// cNotVisible is how many visible rows cannot be shown at once. When it is 0, the bar
			// is hidden and scrolling resets to the top.
			int cNotVisible = m_colRows.VisibleCount - m_cDockedRows - 1 - GetLastVisibleRowsCount();
			if ( cNotVisible == 0 )
			{
				m_vScrollBar.Visible = false;
				ScrollVPos = 0;
				m_bHScrollBarNeedsUpdating = true;
				m_vScrollBar.LargeChange = 0;
				m_vScrollBar.Maximum = 0;
				return;
			}
			// WinForms scrollbars only reach Maximum - LargeChange + 1, so LargeChange - 1 is
			// added so that the last value equals cNotVisible.
			int iMaximum = cNotVisible + iLargeChange - 1;
			if ( iMaximum <= 0 )
			{
				iMaximum = 0;
			}
			else if ( m_scrollVFullPage && ( ( iMaximum + 1 ) % iLargeChange ) != 0 )
			{
				iMaximum += ( iLargeChange - ( iMaximum + 1 ) % iLargeChange );
			}
			m_vScrollBar.Maximum = iMaximum;
			if ( value > cNotVisible )
			{
				value = cNotVisible;
			}
			if ( value < 0 )
			{
				value = 0;
			}
			m_vScrollBar.Value = value;
			// Forcing Scrolled and calling the handler directly keeps m_scrollLastV and the redraw
			// in step even when setting Value raised no change event.
			m_drawState = DrawState.Scrolled;
			ScrollHandler( m_vScrollBar, EventArgs.Empty );
			m_bVScrollBarNeedsUpdating = false;
		}

		private void ShowScrollV( bool bShow )
		{
			if ( !bShow && ScrollVVisible )
			{
				m_vScrollBar.Visible = false;
				ScrollVPos = 0;
				if ( m_hScrollBar != null && ScrollHVisible )
				{
					m_bHScrollBarNeedsUpdating = true;
				}
				return;
			}

			if ( bShow && !ScrollVVisible )
			{
				if ( m_vScrollBar == null )
				{
					if ( m_vScrollBarRenvaren == null )
					{
						m_vScrollBar = new ScrollbarWrapper( new VScrollBar(), ScrollOrientation.VerticalScroll );
					}
					else
					{
						m_vScrollBar = new ScrollbarWrapper( m_vScrollBarRenvaren, ScrollOrientation.VerticalScroll );
					}
					m_vScrollBar.TabStop = false;
					m_vScrollBar.Dock = DockStyle.Right;
					ScrollVSetBounds();
					m_vScrollBar.SmallChange = 1;
					m_bVScrollBarNeedsUpdating = true;
					m_vScrollBar.Attach( this );
					m_vScrollBar.ValueChanged += new System.EventHandler( ScrollHandler );
					m_vScrollBar.Resize += new System.EventHandler( ScrollResize );
					m_vScrollBar.VisibleChanged += new ScrollVisibleEventHandler( ScrollVisible );
					m_vScrollBar.BringToFront();
				}
				else
				{
					ScrollVSetBounds();
				}
				if ( m_scrollBars == System.Windows.Forms.ScrollBars.Both || m_scrollBars == System.Windows.Forms.ScrollBars.Vertical )
				{
					m_vScrollBar.Visible = true;
				}
				else
				{
					m_vScrollBar.Visible = false;
				}
				m_bVScrollBarNeedsUpdating = true;
				if ( m_hScrollBar != null )
				{
					m_bHScrollBarNeedsUpdating = true;
				}
			}
		}

		private void OnScrollVertical( ScrollEventArgs e )
		{
			int iPos = m_vScrollBar.Value;
			e.Type |= ScrollType.Vertical;

			if ( iPos <= 0 )
			{
				e.Edge |= ScrollEdge.Top;
			}
			else if ( iPos > m_vScrollBar.Maximum - m_vScrollBar.LargeChange )
			{
				e.Edge |= ScrollEdge.Bottom;
			}

			SetChangeScroll( 0, iPos - m_scrollLastV );
			m_scrollLastV = iPos;
		}

		/// <summary>
		/// Sets and returns the current vertical scroll position. The scrolling is done by rows,
		/// so that number of visible rows defines new scroll position.
		/// </summary>
		public int ScrollVPos
		{
			get
			{
				if ( m_vScrollBar != null )
				{
					return m_vScrollBar.Value;
				}
				else
				{
					return 0;
				}
			}
			set
			{
				if ( m_vScrollBar != null )
				{
					m_vScrollBar.Value = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the index of the first (i.e. the topmost) visible row excluding dockedrows or -1 if there is no visible row.
		/// </summary>
		public int TopmostRowIndex
		{
			// Setting this converts a row index into the row-count scroll position, counting
			// visible rows before it minus docked rows.
			get { return m_nTopmostRowIndex; }
			set
			{
				if ( m_nTopmostRowIndex != value )
				{
					m_nTopmostRowIndex = value;
					ScrollVPos = Rows.GetVisibleRowsUpTo( m_nTopmostRowIndex ) - DockedRows;
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the grid will support touch scrolling.
		/// </summary>
		[
		Description( "SmartGrid_props_TouchScrolling" ),
		DefaultValue( false ),
		Category( "Behavior" )
		]
		public bool TouchScrolling
		{
			get { return m_bEnableTouchScrolling; }
			set { m_bEnableTouchScrolling = value; }
		}

		/// <summary>
		/// Gets or sets the level of the touch sensitivity.
		/// </summary>
		[
		Description( "SmartGrid_props_TouchSensitivity" ),
		DefaultValue( 15 ),
		Category( "Behavior" )
		]
		public int TouchSensitivity
		{
			get { return m_touchSensitivity; }
			set { m_touchSensitivity = value; }
		}

		/// <summary>
		/// Gets or sets the direction of the touch scrolling.
		/// </summary>
		[
		Description( "SmartGrid_props_TouchScrollDirection" ),
		DefaultValue( TouchScrollDirection.Inverse ),
		Category( "Behavior" )
		]
		public TouchScrollDirection TouchScrollDirection
		{
			get
			{
				return m_touchScrollDirection;
			}
			set
			{
				m_touchScrollDirection = value;
			}
		}

		protected virtual bool ShouldSerializeTouchScrollDirection()
		{
			return ( m_touchScrollDirection != TouchScrollDirection.Inverse );
		}

		/// <summary>
		/// Gets or sets the vertical scrollbar. Use this property if you want to use your custom scrollbar with special behavior.
		/// This is done by creating a new class inherited from ScrollBase and overriding the methods ScrollUp, ScrollDown, 
		/// FullScrollUp and FullScrollDown.
		/// If you want to use the FullPage property, you must override the property ScrollStep as well. If this is not done
		/// then setting this property has no effect.
		/// </summary> 
		[Description( "Defines the custom vertical scrollbar." )]
		[DefaultValue( null )]
		[EditorBrowsable( EditorBrowsableState.Always )]
		[Category( "Behavior" )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[TypeConverter( "Renvaren.Controls.SmartGrid.Compatibility.WindowsControlConverter, Renvaren.Controls.SmartGrid" )]
		[Editor( "Renvaren.Controls.SmartGrid.VScrollBarEditor, Renvaren.Controls.SmartGrid", "System.Drawing.Design.UITypeEditor" )]
		public Control VScrollBar
		{
			get { return m_vScrollBarRenvaren; }
			set
			{
				// Replacing a custom scrollbar detaches the old wrapper and its handlers, then
				// rebuilds the wrapper around the new control.
				if ( m_vScrollBarRenvaren != value )
				{
					ScrollVPos = 0;
					m_vScrollBarRenvaren = value;
					if ( m_vScrollBar != null )
					{
						m_vScrollBar.Detach();
						m_vScrollBar.ValueChanged -= new System.EventHandler( ScrollHandler );
						m_vScrollBar.Resize -= new System.EventHandler( ScrollResize );
						m_vScrollBar.VisibleChanged -= new ScrollVisibleEventHandler( ScrollVisible );
					}
					m_vScrollBar = null;
					m_bVScrollBarNeedsUpdating = true;
					ShowScrollV( true );
					UpdateLayout();
				}
			}
		}

		/// <summary>
		/// Gets or sets the horizontal scrollbar. Use this property if you want to use your custom scrollbar with special behavior.
		/// This is done by creating a new class inherited from ScrollBase and overriding the methods ScrollUp, ScrollDown, 
		/// FullScrollUp and FullScrollDown.
		/// Only step-by-step scrolling is supported.
		/// </summary> 
		[Description( "Defines the custom horizontal scrollbar." )]
		[DefaultValue( null )]
		[EditorBrowsable( EditorBrowsableState.Always )]
		[Category( "Behavior" )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[TypeConverter( "Renvaren.Controls.SmartGrid.Compatibility.WindowsControlConverter, Renvaren.Controls.SmartGrid" )]
		[Editor( "Renvaren.Controls.SmartGrid.HScrollBarEditor, Renvaren.Controls.SmartGrid", "System.Drawing.Design.UITypeEditor" )]
		public Control HScrollBar
		{
			get { return m_hScrollBarRenvaren; }
			set
			{
				if ( m_hScrollBarRenvaren != value )
				{
					ScrollHPos = 0;
					m_hScrollBarRenvaren = value;
					if ( m_hScrollBar != null )
					{
						m_hScrollBar.Detach();
						m_hScrollBar.ValueChanged -= new System.EventHandler( ScrollHandler );
						m_hScrollBar.Resize -= new System.EventHandler( ScrollResize );
						m_hScrollBar.VisibleChanged -= new ScrollVisibleEventHandler( ScrollVisible );
					}
					m_hScrollBar = null;
					m_bHScrollBarNeedsUpdating = true;
					ShowScrollH( true );
					UpdateLayout();
				}
			}
		}

		// Data Source

		/// <summary>
		/// This property informs the grid to use data from the data source. The data is filled in existing columns and
		/// new ones are not created.
		/// </summary>
		[
		Description( "Sets the data source to pull the data from." ),
		Category( "Data" ),
		RefreshProperties( RefreshProperties.All ),
		AttributeProvider( typeof( IListSource ) ),
		TypeConverter( "System.Windows.Forms.Design.DataSourceConverter, System.Design" ),
		Editor( "System.Windows.Forms.Design.DataSourceListEditor, System.Design", "System.Drawing.Design.UITypeEditor" )
		]
		public Object DataSource
		{
			get { return m_dataSource; }
			set
			{
				m_nRowsLoaded = 0;
				BindTo( value );
			}
		}

		protected virtual bool ShouldSerializeDataSource()
		{
			return ( m_dataSource != null );
		}

		private void RemoveActiveHandlers()
		{
			if ( m_listManager != null )
			{
				if ( m_listManager.List is IBindingList )
				{
					( (IBindingList)m_listManager.List ).ListChanged -= new ListChangedEventHandler( OnListChanged );
				}
				m_listManager.CurrentChanged -= new System.EventHandler( OnListCurrentChanged );
			}
		}

		private void SetActiveHandlers()
		{
			if ( m_listManager != null )
			{
				if ( m_listManager.List is IBindingList )
				{
					( (IBindingList)m_listManager.List ).ListChanged += new ListChangedEventHandler( OnListChanged );
				}
				m_listManager.CurrentChanged += new System.EventHandler( OnListCurrentChanged );
			}
		}

		/// <summary>
		/// Clears rows and selection, then rebinds through the CurrencyManager. Without a
		/// BindingContext the source is only stored until one arrives, and OnBindingContextChanged
		/// rebinds then. EndInit in the finally block runs even on the early return.
		/// </summary>
		private void BindTo( Object dataSource )
		{
			try
			{
				OnRowsChanged( -1, ChangeType.Clear );
				BeginInit();
				if ( AutoColumns )
				{
					ActivateCell( -1, -1 );
					m_colColumns.Clear();
				}
				if ( BindingContext != null )
				{
					if ( dataSource == null )
					{
						RemoveActiveHandlers();
						m_listManager = null;
						m_dataSource = null;
						ReloadDataSource();
						return;
					}
					else
					{
						if ( !( dataSource is IList ) && !( dataSource is IListSource ) )
						{
							throw new System.ArgumentException( "Not an IList or IListSource" );
						}
						else
						{
							RemoveActiveHandlers();
							m_dataSource = dataSource;
							m_listManager = (CurrencyManager)BindingContext[dataSource, null];
							m_listManager.Refresh();
							ReloadDataSource();
							SetActiveHandlers();
						}
					}
				}
				else
				{
					m_dataSource = dataSource;
				}

				if ( AutoColumns )
				{
					PropertyDescriptorCollection coll = m_listManager.GetItemProperties();
					for ( int i = 0; i < coll.Count; i++ )
					{
						PropertyDescriptor p = coll[i];
						String text = p.DisplayName;
						int iColumnWidth = DefaultColumnWidth;
						if ( AutoColumnWidth )
						{
							SizeF stringSize = new SizeF( 60, 8 );
							using ( Graphics gr = CreateGraphics() )
							{
								stringSize = gr.MeasureString( text, HeaderFont );
							}
							iColumnWidth = (int)stringSize.Width + 8;
						}
						m_colColumns.Add( new Column( iColumnWidth, coll[i].DisplayName, coll[i].Name ) );
					}
				}
			}
			finally
			{
				EndInit();
			}
		}

		private void ReloadDataSource()
		{
			m_colRows.Clear();
			if ( m_listManager != null )
			{
				m_mapLast = new Mapping( m_listManager.GetItemProperties() );
				if ( !DelayLoad )
				{
					for ( int i = 0; i < m_listManager.List.Count; ++i )
					{
						Row r = new Row( RowHeight, m_listManager, m_colRows, m_mapLast );
						m_colRows.Add( r );
					}
				}
			}
		}

		/// <summary>
		/// ItemAdded appends a row only if the list grew, otherwise it just refreshes. The new row
		/// is appended rather than inserted at index.
		/// </summary>
		private void AddRow( int index )
		{
			if ( m_listManager != null && m_colRows != null )
			{
				if ( m_colRows.Count < m_listManager.Count )
				{
					m_colRows.Reset();
					Row r = new Row( RowHeight, m_listManager, m_colRows, m_mapLast );
					m_colRows.Add( r );
					if ( DataSource != null && DelayLoad )
					{
						++m_nRowsLoaded;
					}
				}
				else
				{
					OnRowsChanged( index, ChangeType.Other );
				}
			}
			else
			{
				ReloadDataSource();
			}
		}

		private void DeleteRow( int index )
		{
			if ( m_listManager != null && m_colRows != null )
			{
				if ( m_colRows.Count > m_listManager.Count )
				{
					m_colRows.Reset();
					m_colRows.RemoveAt( index );
				}
				else
				{
					OnRowsChanged( index, ChangeType.Other );
				}
			}
		}

		internal void OnListChanged( object sender, ListChangedEventArgs args )
		{
			switch ( args.ListChangedType )
			{
				case ListChangedType.Reset:
					try
					{
						BeginInit();
						ReloadDataSource();
					}
					finally
					{
						EndInit();
					}
					break;
				case ListChangedType.ItemAdded:
					AddRow( args.NewIndex );
					break;
				case ListChangedType.ItemDeleted:
					DeleteRow( args.NewIndex );
					break;
				// A move only swaps the two rows. This matches the list only when the move is
				// between adjacent positions.
				case ListChangedType.ItemMoved:
					Row moved = m_colRows[args.NewIndex];
					m_colRows[args.NewIndex] = m_colRows[args.OldIndex];
					m_colRows[args.OldIndex] = moved;
					break;
				case ListChangedType.ItemChanged:
					SetChangeLocal( null );
					AutoResizeColumns();
					break;
				case ListChangedType.PropertyDescriptorAdded:
				case ListChangedType.PropertyDescriptorDeleted:
				case ListChangedType.PropertyDescriptorChanged:
					BindTo( m_dataSource );
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Initializes the grid. This should be called before any large manual change in the grid is to occur.
		/// </summary>
		public void BeginInit()
		{
			m_bIsInit = true;
		}

		/// <summary>
		/// Ends the grid initialization so that allow it to update its content.
		/// </summary>
		public void EndInit()
		{
			m_bIsInit = false;
			if ( m_activeColumnIndex >= m_colColumns.Count )
			{
				m_activeColumnIndex = -1;
			}

			if ( m_activeRowIndex >= m_colRows.Count )
			{
				m_activeRowIndex = -1;
			}

			UpdateLayout();
			m_bHScrollBarNeedsUpdating = m_bVScrollBarNeedsUpdating = true;
			UpdateAutoColumns();
			AutoResizeColumns();
		}

		protected override void OnBindingContextChanged( EventArgs e )
		{
			if ( m_dataSource != null )
			{
				BindTo( m_dataSource );
			}
			base.OnBindingContextChanged( e );
		}

		protected override void OnParentChanged( EventArgs e )
		{
			base.OnParentChanged( e );
			if ( m_dbConnector != null )
			{
				m_dbConnector.IsDesignTime = Site != null;
			}
		}

		private void OnListCurrentChanged( object sender, System.EventArgs e )
		{
			if ( m_activeRowIndex != m_listManager.Position )
			{
				ActivateCell( m_listManager.Position, m_activeColumnIndex );
			}
		}

		/// <summary>
		/// Automatically resizes columns using settings of individual columns. If any column is set to fill mode,
		/// it is grown according to the fill weight property.
		/// </summary>
		public void AutoResizeColumns()
		{
			if ( m_autoSizeColumnSet )
			{
				AutoResizeColumns( this.AutoSizeColumnsMode );
			}
		}

		/// <summary>
		/// Automatically resizes columns according to the chosen setting. If any column is set to fill mode,
		/// it is grown according to the fill weight property.
		/// </summary>
		/// <param name="autoSizeColumnsMode">The mode to use for resizing the cell.</param>
		public void AutoResizeColumns( AutoSizeColumnsMode autoSizeColumnsMode )
		{
			AutoResizeColumnsInternal( autoSizeColumnsMode, -1, AutoSizeColumnMode.NotSet );
		}

		/// <summary>
		/// Overloaded. Resizes a column with the given mode.
		/// </summary> 
		public void AutoResizeColumn( int columnIndex, AutoSizeColumnMode autoSizeColumnMode )
		{
			AutoResizeColumnsInternal( AutoSizeColumnsMode, columnIndex, autoSizeColumnMode );
		}

		/// <summary>
		/// Two passes: fixed-mode columns first consume width, then Fill columns share what remains
		/// by FillWeight. BeginInit suppresses the layout updates that each width change would
		/// trigger.
		/// </summary>
		private void AutoResizeColumnsInternal( AutoSizeColumnsMode autoSizeColumnsMode, int columnIndex, AutoSizeColumnMode autoSizeColumnMode )
		{
			if ( m_bIsAutoResizing )
			{
				return;
			}
			m_bIsAutoResizing = true;
			BeginInit();
			using ( Graphics gr = CreateGraphics() )
			{
				float allFillWeight = 0;
				int width = ClientRectangle.Width - GetDockedColumnsWidth() - ( ScrollVVisible ? ScrollWidth : 0 );
				int iBegin = DockedColumns;
				int iEnd = Columns.Count;
				for ( int i = iBegin; i < iEnd; i++ )
				{
					AutoSizeColumnMode csm = columnIndex == i ? autoSizeColumnMode : Columns[i].AutoSizeColumnMode;
					csm = ( csm == AutoSizeColumnMode.NotSet ) ? (AutoSizeColumnMode)autoSizeColumnsMode : csm;
					if ( csm != AutoSizeColumnMode.Fill )
					{
						AutoResizeColumnInternal( i, gr, csm, ref width, ref allFillWeight );
					}
					else
					{
						allFillWeight += Columns[i].FillWeight;
					}
				}
				for ( int i = iBegin; i < iEnd; i++ )
				{
					AutoSizeColumnMode csm = columnIndex == i ? autoSizeColumnMode : Columns[i].AutoSizeColumnMode;
					csm = ( csm == AutoSizeColumnMode.NotSet ) ? (AutoSizeColumnMode)autoSizeColumnsMode : csm;
					if ( csm == AutoSizeColumnMode.Fill )
					{
						AutoResizeColumnInternal( i, gr, csm, ref width, ref allFillWeight );
					}
				}
			}
			EndInit();
			m_bIsAutoResizing = false;
		}

		private void AutoResizeColumnInternal( int columnIndex, Graphics gr, AutoSizeColumnMode autoSizeColumnMode, ref int width, ref float allFillWeight )
		{
			Column c = Columns[columnIndex];
			if ( c != null )
			{
				int columnWidth = c.GetPreferredWidth( gr, autoSizeColumnMode, ref width, ref allFillWeight );
				c.Width = columnWidth;
			}
		}

		/// <summary>
		/// Caches whether any column auto-sizes, so AutoResizeColumns can skip the work when none
		/// does.
		/// </summary>
		internal void UpdateAutoColumns()
		{
			m_autoSizeColumnSet = ( AutoSizeColumnsMode != AutoSizeColumnsMode.None );
			if ( m_autoSizeColumnSet )
			{
				return;
			}

			int iBegin = DockedColumns;
			int iEnd = Columns.Count;
			for ( int i = iBegin; i < iEnd; i++ )
			{
				AutoSizeColumnMode csm = Columns[i].AutoSizeColumnMode;
				csm = ( csm == AutoSizeColumnMode.NotSet ) ? (AutoSizeColumnMode)AutoSizeColumnsMode : csm;
				m_autoSizeColumnSet |= ( csm != AutoSizeColumnMode.None );
			}
		}

		/// <summary>
		/// During a paint only Invalidate is safe. Otherwise Refresh repaints at once so scrolling
		/// stays responsive.
		/// </summary>
		private void ScrollHandler( object sender, System.EventArgs e )
		{
			ScrollEventArgs args = new ScrollEventArgs();
			if ( sender == m_vScrollBar )
			{
				OnScrollVertical( args );
			}
			else if ( sender == m_hScrollBar )
			{
				OnScrollHorizontal( args );
			}

			if ( m_bIsPainted )
			{
				Invalidate();
			}
			else
			{
				Refresh();
			}
			OnScroll( args );
		}

		private void ScrollResize( object sender, System.EventArgs e )
		{
			if ( sender == m_vScrollBar )
			{
				ScrollWidth = m_vScrollBar.Width;
			}
			else if ( sender == m_hScrollBar )
			{
				ScrollHeight = m_hScrollBar.Height;
			}
		}

		private void ScrollVisible( object sender, ScrollVisibleEventArgs e )
		{
			ScrollEventArgs args = new ScrollEventArgs();
			if ( sender == m_vScrollBar )
			{
				args.Type = ScrollType.Vertical;
				m_vScrollVisible = e.Visible;
			}
			else if ( sender == m_hScrollBar )
			{
				args.Type = ScrollType.Horizontal;
				m_hScrollVisible = e.Visible;
			}
			AutoResizeColumns();
			OnScrollVisibleChanged( args );
		}

		private void OnStyleChanged( object sender, System.EventArgs e )
		{
			UpdateLayout();
		}

		internal void AddTooltipArea( Rectangle bounds, string text )
		{
			m_alTooltips.Add( new TooltipArea( bounds, text ) );
		}

		private string CheckForTooltip( Point p )
		{
			foreach ( TooltipArea ttip in m_alTooltips )
			{
				if ( ttip.Bounds.Contains( p.X, p.Y ) )
				{
					return ttip.Text;
				}
			}
			return null;
		}

		private void ShowToolTip( Point p, string text )
		{
			if ( text != null )
			{
				if ( m_ToolTip == null )
				{
					m_ToolTip = new ToolTip();
					Controls.Add( m_ToolTip );
				}
				m_ToolTip.Text = text;
				m_ToolTip.Show( p );
				m_bShowingToolTip = true;
			}
		}
		
		internal class clsDragDrop
		{
			public int xs, ys, dx, dy;

			public clsDragDrop( int x, int y )
			{
				xs = x;
				ys = y;
			}
			public void Update( int x, int y )
			{
				dx = xs - x;
				dy = ys - y;
			}
		}

		internal class clsDragDropColumn
		{
			public int ys;
			public int columnIndexStart, columnIndexEnd;

			public clsDragDropColumn( int ci, int y )
			{
				columnIndexStart = columnIndexEnd = ci;
				ys = y;
			}
			public void Update( int ci )
			{
				columnIndexEnd = ci;
			}
		}

		// Types
		internal class TooltipArea
		{
			public Rectangle Bounds;
			public System.String Text;

			public TooltipArea( Rectangle bounds, System.String text )
			{
				Text = text;
				Bounds = bounds;
			}
		}

		/// <summary>
		/// Tooltip areas are cached in screen coordinates. A vertical scroll shifts them by the
		/// scrolled pixels and drops those moved under the fixed rows or past the bottom. A delta
		/// of 0 clears the cache.
		/// </summary>
		internal void ResetCache( int vScroll )
		{
			if ( vScroll == 0 )
			{
				m_alTooltips.Clear();
				return;
			}

			// remove ToolTips from the visible area to the scolled hidden one
			int iPos = ColumnHeadersVisible ? ColumnHeaderHeight : 0;
			for ( int i = 0; i < DockedRows; ++i )
			{
				if ( i < Rows.Count )
				{
					iPos += Rows[i].Height;
				}
			}
			for ( int i = m_alTooltips.Count - 1; i >= 0; --i )
			{
				Rectangle r = m_alTooltips[i].Bounds;
				if ( r.Bottom > iPos )
				{
					// Areas in the header or docked rows are left alone, because those rows do not
					// scroll.
					r.Y -= vScroll;
					if ( r.Bottom < iPos || r.Top > Height )
					{
						m_alTooltips.RemoveAt( i );
					}
					else
					{
						m_alTooltips[i].Bounds = r;
					}
				}
			}
		}

	}
}
