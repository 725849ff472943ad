/*
 * Loads a grid layout from XML and rescales the grid's sizes to the screen DPI. The LoadXml
 * overloads open a reader and bracket the pass with BeginInit/EndInit. They create the Conversion
 * object that the Read helpers use to resolve image lists and to set properties by name. The
 * design-time callback lives in a field only for the duration of the callback overload.
 * ReadSmartGrid first scales the grid down to 96 DPI, then reads styles, columns and properties,
 * and on the closing SmartGrid tag scales from the file's recorded DPI to the current one.
 * ScaleDefaults, ScaleSettings and ScaleControl cover, in turn, the static default sizes, the
 * checkbox bitmaps and the instance sizes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Collections;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Reflection;

namespace Renvaren.Controls.SmartGrid
{
	public partial class SmartGrid
	{
		#region XML read from file
		
		public void LoadXml( string location )
		{
			XmlTextReader reader = null;
			try
			{
				reader = new XmlTextReader( location );
				// A null resolver keeps the reader from fetching external resources such as DTDs.
				reader.XmlResolver = null;
				// Whitespace nodes are skipped, so the Name switches below see only markup nodes.
				reader.WhitespaceHandling = WhitespaceHandling.None;
				LoadXml( reader );
			}
			finally
			{
				if ( reader != null )
				{
					reader.Close();
				}
				reader = null;
			}
		}

		public void LoadXml( string location, DesignTimeCallback dtc )
		{
			XmlTextReader reader = null;
			// Stored in a field because the Read helpers consult it, and cleared in finally so
			// that a later load without a callback never invokes it.
			_designTimeCallback = dtc;
			try
			{
				reader = new XmlTextReader( location );
				reader.XmlResolver = null;
				reader.WhitespaceHandling = WhitespaceHandling.None;
				LoadXml( reader );
			}
			finally
			{
				if ( reader != null )
				{
					reader.Close();
				}
				reader = null;
				_designTimeCallback = null;
			}
		}
		
		#endregion

		#region Loading of SmartGrid and its children from XML

		public void LoadXml( XmlReader reader )
		{
			try
			{
				// While initializing, layout and scrollbar updates are skipped as children are
				// added. EndInit in finally resets the flag and lays out even if reading throws.
				BeginInit();
				// The Read helpers rely on this object, so they only work inside this call.
				m_conversion = new Conversion( Site );
				Conversion.DesignTimeCallback = _designTimeCallback;
				while ( reader.Read() )
				{
					switch ( reader.Name )
					{
						case "ImageList":
							ReadImageList( reader );
							break;
						case "SmartGrid":
							ReadSmartGrid( reader );
							break;
					}
				}
				m_conversion = null;
			}
			finally
			{
				EndInit();
			}
		}


		private void ReadImageList( XmlReader reader )
		{
			try
			{
				string name = reader["Name"];
				string imgSize = reader["ImageSize"];
				// An unknown list name returns without consuming children; the caller's loop
				// matches only ImageList and SmartGrid, so the Data nodes are passed over.
				ImageList im = m_conversion.GetImageList( name );
				if ( im == null )
				{
					return;
				}
				Size s;
				try
				{
					s = Conversion.SizeFromString( imgSize );
					im.ImageSize = s;
				}
				catch
				{
					// A missing or malformed ImageSize falls back to 16x16.
					im.ImageSize = new Size( 16, 16 );
				}

				// Existing images are removed so the file's images replace them rather than
				// append.
				if ( im.Images.Count > 0 )
				{
					PropertyDescriptor pd = TypeDescriptor.GetProperties( im )["Images"];
					if ( pd != null )
					{
						IList list = (IList)pd.GetValue( im );
						list.Clear();
					}
				}
				if ( reader.IsEmptyElement )
				{
					return;
				}

				while ( reader.Read() )
				{
					if ( reader.Name == "Data" )
					{
						try
						{
							// ReadString stops on the Data end tag, which the next Read steps past.
							MemoryStream ms = new MemoryStream( Convert.FromBase64String( reader.ReadString() ) );

							Bitmap bmp = new Bitmap( ms );
							// At design time the bitmap and list go to the callback instead of
							// being added directly. A Data payload that fails to decode is dropped
							// by the empty catch.
							if ( _designTimeCallback != null )
							{
								_designTimeCallback.Invoke( bmp, im );
							}
							else
							{
								im.Images.Add( bmp );
							}
						}
						catch
						{
						}
					}
					if ( reader.NodeType == XmlNodeType.EndElement && reader.Name == "ImageList" )
						// break on end element of current level
						break;
				}
			}
			catch
			{
			}
		}
		
		private void ReadSmartGrid( XmlReader reader )
		{
			//Reset parameters and stop drawing for fastercreation
			if ( _designTimeCallback != null ) // then we are in Design Time
			{
				// The callback gets the grid with a code before each collection is cleared.
				_designTimeCallback.Invoke( 2, this );
			}
			Styles.Clear();
			if ( _designTimeCallback != null ) // then we are in Design Time
			{
				_designTimeCallback.Invoke( 1, this );
			}
			Columns.Clear();

			if ( reader.IsEmptyElement )
			{
				return;
			}

			// The device DPI is used, or at design time the Size the callback returns for "DPI".
			Graphics g = CreateGraphics();
			float fx = g.DpiX;
			float fy = g.DpiY;
			if ( _designTimeCallback != null )
			{
				Size s = (Size)_designTimeCallback.Invoke( null, "DPI" );
				fx = s.Width;
				fy = s.Height;
			}
			int iDpix = (int)fx;
			int iDpiy = (int)fy;
			if ( g != null )
			{
				g.Dispose();
			}
			g = null;

			// At 120 DPI the factor is 96/120 = 0.8, so current sizes shrink to their 96-DPI
			// values before the file's values are applied.
			SizeF newFactor = new SizeF( ( 96.0f / fx ), ( 96.0f / fy ) );
			ScaleDefaults( 96, 96 );
			Scale( newFactor );

			// The dpix and dpiy attributes record the DPI the file was saved at. If they are
			// absent they default to the current DPI, and malformed values are ignored.
			if ( reader.HasAttributes )
			{
				while ( reader.MoveToNextAttribute() )
				{
					try
					{
						if ( reader.Name.ToLower() == "dpix" )
						{
							iDpix = Convert.ToInt32( reader.Value );
						}
						if ( reader.Name.ToLower() == "dpiy" )
						{
							iDpiy = Convert.ToInt32( reader.Value );
						}
					}
					catch
					{
					}
				}
				// Returns from the attributes to the element so that Read continues with its
				// children.
				reader.MoveToElement();
			}
			while ( reader.Read() )
			{
				try
				{
					switch ( reader.Name )
					{
						case "":
							// ignore whitespace context
							continue;

						case "Style":
							Style style = ReadStyle( reader );
							if ( style != null )
							{
								Styles.Add( style );
							}
							break;

						case "SmartGrid":
							// Scales by current DPI over file DPI: a file saved at 96 shown at 120
							// grows by 1.25, undoing the earlier 0.8. A file saved at 120 on a 120
							// screen keeps its values.
							SizeF oldFactor = new SizeF( ( fx / iDpix ), ( fy / iDpiy ) );
							ScaleDefaults( fx, fy );
							Scale( oldFactor );
							if ( ScrollHVisible )
							{
								ScrollHSetBounds();
							}
							if ( ScrollVVisible )
							{
								ScrollVSetBounds();
							}
							UpdateLayout();
							// Returning here leaves the caller's loop positioned after the end
							// tag.
							return;
						case "Column":
							Column c = ReadColumn( reader );
							if ( c != null )
							{
								Columns.Add( c );
							}
							break;
						case "Property":
							// A property that fails to convert or set is swallowed by the catch,
							// so the rest of the file still loads.
							m_conversion.SetProperty( this, reader["Name"], reader["Value"] );
							break;
						default:
							continue;
					}
				}
				catch
				{
				}
			}
		}

		private Style ReadStyle( XmlReader reader )
		{
			// An empty Style element yields null and is not added, whereas an empty Column yields
			// a default column.
			if ( reader.IsEmptyElement )
			{
				return null;
			}
			string name = reader["Name"];
			Style s = new Style();
			if ( _designTimeCallback != null )
			{
				_designTimeCallback.Invoke( s, null );
			}
			s.Name = name;
			while ( reader.Read() )
			{
				try
				{
					switch ( reader.Name )
					{
						case "":
							// ignore whitespace context
							continue;
						// The next node named Style, normally the end tag, finishes this style.
						case "Style":
							// break on end element of current level
							// set style to appropriate styles collection
							if ( _designTimeCallback != null ) // then we are in Design Time
							{
								_designTimeCallback.Invoke( 0, s );
							}
							return s;
						case "Property":
							m_conversion.SetProperty( s, reader["Name"], reader["Value"] );
							break;
						default:
							continue;
					}
				}
				catch
				{
				}
			}
			// If input ends without an end tag, the partly filled style is still returned.
			return s;
		}

		private Column ReadColumn( XmlReader reader )
		{
			if ( reader.IsEmptyElement )
			{
				return new Column();
			}
			Column c = new Column();
			while ( reader.Read() )
			{
				try
				{
					switch ( reader.Name )
					{
						case "":
							// ignore whitespace
							continue;
						case "Column":
							// break on end element
							if ( _designTimeCallback != null ) // then we are in Design Time
							{
								_designTimeCallback.Invoke( 0, c );
							}
							return c;
						case "Property":
							m_conversion.SetProperty( c, reader["Name"], reader["Value"] );
							break;
						default:
							continue;
					}
				}
				catch
				{
				}
			}
			return c;
		}

		/// <summary>
		/// Sizes truncate: a 13x13 image at factor 1.25 becomes 16x16. The result is 24bpp RGB and
		/// has no alpha channel.
		/// </summary>
		private Image ScaleImage( Image imgPhoto, float factorx, float factory )
		{
			int sourceWidth = imgPhoto.Width;
			int sourceHeight = imgPhoto.Height;
			int sourceX = 0;
			int sourceY = 0;

			int destX = 0;
			int destY = 0;

			int destWidth = (int)( sourceWidth * factorx );
			int destHeight = (int)( sourceHeight * factory );

			Bitmap bmPhoto = new Bitmap( destWidth, destHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb );

			Graphics grPhoto = Graphics.FromImage( bmPhoto );
			grPhoto.DrawImage( imgPhoto,
				new Rectangle( destX, destY, destWidth, destHeight ),
				new Rectangle( sourceX, sourceY, sourceWidth, sourceHeight ),
				GraphicsUnit.Pixel );

			grPhoto.Dispose();
			return bmPhoto;
		}

		#endregion

		/// <summary>
		/// Static, so shared by every grid; records the DPI the static defaults were last scaled
		/// to.
		/// </summary>
		private static float _DPIx = 96.0f;
		private static float _DPIy = 96.0f;

		private void ScaleDefaults( float dpix, float dpiy )
		{
			// Scaling is relative to the last DPI, so repeating a DPI does not compound. For
			// example, row height 16 goes to 24 at 144 DPI and back to 16 at 96, with int casts
			// truncating.
			if ( dpix == _DPIx && dpiy == _DPIy )
			{
				return;
			}
			float scaleX = dpix / _DPIx;
			float scaleY = dpiy / _DPIy;

			DefaultRowHeight = (int)( DefaultRowHeight * scaleY );

			DefaultColumnMinimumWidth = (int)( DefaultColumnMinimumWidth * scaleX );
			DefaultColumnWidth = (int)( DefaultColumnWidth * scaleX );
			DefaultTooltipWidth = (int)( DefaultTooltipWidth * scaleX );

			_DPIx = dpix;
			_DPIy = dpiy;
		}

		private void ScaleSettings( float dpix, float dpiy )
		{
			// Cached resized images derive from the old bitmaps, so they are disposed and dropped.
			foreach ( Image img in m_htCheckBoxesChecked.Values )
			{
				img.Dispose();
			}
			m_htCheckBoxesChecked.Clear();

			foreach ( Image img in m_htCheckBoxesUnchecked.Values )
			{
				img.Dispose();
			}
			m_htCheckBoxesUnchecked.Clear();

			if ( imgChecked != null )
			{
				imgChecked.Dispose();
			}
			imgChecked = null;

			if ( imgUnchecked != null )
			{
				imgUnchecked.Dispose();
			}
			imgUnchecked = null;

			Assembly a = Assembly.GetExecutingAssembly();
			imgChecked = new Bitmap( a.GetManifestResourceStream( "Renvaren.Controls.SmartGrid.Bitmaps.cb_check.bmp" ) );
			imgUnchecked = new Bitmap( a.GetManifestResourceStream( "Renvaren.Controls.SmartGrid.Bitmaps.cb_uncheck.bmp" ) );

			// The unscaled bitmaps are disposed only after ScaleImage has drawn from them.
			if ( dpix != 96 || dpiy != 96 )
			{
				Image unscaledChecked = imgChecked, unscaledUnchecked = imgUnchecked;
				imgChecked = ScaleImage( imgChecked, ( dpix / 96.0f ), ( dpiy / 96.0f ) );
				imgUnchecked = ScaleImage( imgUnchecked, ( dpix / 96.0f ), ( dpiy / 96.0f ) );
				unscaledChecked.Dispose();
				unscaledUnchecked.Dispose();
			}

			ScaleDefaults( dpix, dpiy );
		}

		protected override void ScaleControl( System.Drawing.SizeF factor, BoundsSpecified specified )
		{
			// Recorded statically; the touch-scroll threshold in OnMouseMove multiplies by it.
			ScaleFactor = factor;
			float scalex = factor.Width;
			float scaley = factor.Height;
			if ( scalex != 1 )
			{
				ColumnResizeSensitivity = (int)( ColumnResizeSensitivity * scalex );
				// Scrollbar size is scaled only when no custom scrollbar control is set.
				if ( m_vScrollBarRenvaren == null )
				{
					ScrollWidth = (int)( ScrollWidth * scalex );
				}
				Columns.Scale( scalex );
			}
			if ( scaley != 1 )
			{
				if ( m_hScrollBarRenvaren == null )
				{
					ScrollHeight = (int)( ScrollHeight * scaley );
				}
				Rows.Scale( scaley );
				if ( m_nRowHeightChanged )
				{
					// Only an explicitly set RowHeight is rescaled. The field is written directly
					// because RowHeight's setter would call Rows.SetHeight on rows already scaled
					// above.
					m_nRowHeight = (int)( RowHeight * scaley );
				}
			}
			base.ScaleControl( factor, specified );
		}
	}
}
