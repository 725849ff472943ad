/*
 * Provides a cell whose text, image and style can be set per instance. While a stored value is
 * null, each getter falls back to the value Cell derives from the column.
 */
using System.Drawing;

namespace Renvaren.Controls.SmartGrid
{
	public class CustomCell : Cell
	{
	#region Private Data
		private string m_Text;
		private Image m_Image;
		private Style m_Style;
	#endregion Private Data

		public CustomCell(Cell cell) : base(cell)
		{
		}
		
		internal CustomCell(SmartGrid parent, int rowIndex, int columnIndex, 
			int x, int y, bool bSelected) 
			: base(parent, rowIndex, columnIndex, x, y, bSelected)
		{
		}

	#region Public Properties
		public override string Text
		{
			get
			{
				// Assigning null restores the column-derived formatted text.
				if (m_Text == null)
					return base.Text;

				return m_Text;
			}
			set
			{
				m_Text = value;
			}
		}

		public override Image Image
		{
			get
			{
				if (m_Image == null)
					return base.Image;
				
				return m_Image;
			}
			set
			{
				m_Image = value;
			}
		}

		public override Style Style
		{
			get
			{
				if (m_Style == null)
					return base.Style;
				
				return m_Style;
			}
			set
			{	
				m_Style = value;
			}
		}
	#endregion Public Properties
	}
}
