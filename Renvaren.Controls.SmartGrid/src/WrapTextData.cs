namespace Renvaren.Controls.SmartGrid
{
	using System;
	using System.Drawing;
		
	//*******************************************************
	/// <summary>
	/// DrawLineData - stores information about text to be drawn
	/// </summary>
	public class DrawLineData
	{
	/// <summary>
	/// index of first character
	/// </summary>
	public int Index;
	/// <summary>
	/// number of characters that fit in the line
	/// </summary>
	public int Length;
	/// <summary>
	/// width of line
	/// </summary>
	public int Width;
		/// <summary>
		/// number of character that have to be cut from end
		/// </summary>
		public int CutLength;

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="index">index of first character</param>
		/// <param name="length">number of characters that fit in the line</param>
		/// <param name="width">width of line</param>
		public DrawLineData(int index, int length, int width)
		{
			Index = index;
			Length = length;
			Width = width;
			// CutLength starts equal to the full line length, so nothing is treated as cut until
			// this value is changed.
			CutLength = length;
		}
	}
        
	//*******************************************************
	/// <summary>
	/// WrapTextData - stores data for wrapping text
	/// </summary>
	public class WrapTextData
	{
	/// <summary>
	/// text length
	/// </summary>
	public int			TextLength; 
	/// <summary>
	/// font of text of the object
	/// </summary>
	public Font			Font;
	/// <summary>
	/// width of the object
	/// </summary>
	public int			Width;		
	/// <summary>
	/// computed height of whole text
	/// </summary>
	public int			Height;		
	/// <summary>
	/// computed height of a text line
	/// </summary>
	public int			LineHeight;	
	/// <summary>
	/// lines of text
	/// </summary>
	public DrawLineData[] Lines;

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="textLength">text length</param>
		/// <param name="font">font of text of the object</param>
		/// <param name="width">width of the object</param>
		public WrapTextData(int textLength, Font font, int width)
		{
			TextLength = textLength;
			Font = font;
			Width = width;
			// Height and LineHeight start at zero and Lines at null. A null Lines means no line
			// data has been stored for this text yet.
			Height = 0;
			LineHeight = 0;
			Lines = null;
		}
	}
}
