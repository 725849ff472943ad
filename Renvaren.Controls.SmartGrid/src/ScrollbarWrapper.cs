using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Renvaren.Controls.SmartGrid
{
	/// <summary>
	/// Drives the grid's scroll bar: a Windows Forms HScrollBar/VScrollBar or a custom control with
	/// the same int properties (Value, Minimum, Maximum, LargeChange, SmallChange) and a ValueChanged
	/// event, reached by name. Events are raised with the wrapper as sender. The orientation is
	/// given by the control itself.
	/// </summary>
	internal class ScrollbarWrapper
	{
		private Control m_control;
		private Control m_grid;
		private bool m_visible;

		public event EventHandler ValueChanged;
		public event EventHandler Resize;
		public event ScrollVisibleEventHandler VisibleChanged;

		public ScrollbarWrapper(Control control, ScrollOrientation orientation)
		{
			m_control = control;
			// Hidden until the grid shows it, so the first Visible = true reports a change.
			m_control.Visible = false;
		}

		private int GetInt(string name)
		{
			return (int)m_control.GetType().GetProperty(name).GetValue(m_control, null);
		}

		private void SetInt(string name, int value)
		{
			m_control.GetType().GetProperty(name).SetValue(m_control, value, null);
		}

		public int Minimum
		{
			get { return GetInt("Minimum"); }
			set { SetInt("Minimum", value); }
		}

		public int Maximum
		{
			get { return GetInt("Maximum"); }
			set { SetInt("Maximum", value); }
		}

		public int LargeChange
		{
			get { return GetInt("LargeChange"); }
			set { SetInt("LargeChange", value); }
		}

		public int SmallChange
		{
			set { SetInt("SmallChange", value); }
		}

		/// <summary>
		/// Gets or sets the position; a value outside Minimum..Maximum is clamped.
		/// </summary>
		public int Value
		{
			get { return GetInt("Value"); }
			set { SetInt("Value", Math.Max(Minimum, Math.Min(Maximum, value))); }
		}

		/// <summary>
		/// Raises VisibleChanged at once whenever the value changes, even while the grid is hidden.
		/// </summary>
		public bool Visible
		{
			set
			{
				m_control.Visible = value;
				if (m_visible != value)
				{
					m_visible = value;
					if (VisibleChanged != null)
						VisibleChanged(this, new ScrollVisibleEventArgs(value));
				}
			}
		}

		public bool TabStop
		{
			set { m_control.TabStop = value; }
		}

		public DockStyle Dock
		{
			set { m_control.Dock = value; }
		}

		public Rectangle Bounds
		{
			set { m_control.Bounds = value; }
		}

		public int Width
		{
			get { return m_control.Width; }
		}

		public int Height
		{
			get { return m_control.Height; }
		}

		public void BringToFront()
		{
			m_control.BringToFront();
		}

		/// <summary>
		/// Adds the control to the grid and forwards its events.
		/// </summary>
		public void Attach(Control grid)
		{
			m_grid = grid;
			m_grid.Controls.Add(m_control);
			m_control.GetType().GetEvent("ValueChanged").AddEventHandler(m_control, new EventHandler(OnValueChanged));
			m_control.Resize += new EventHandler(OnResize);
		}

		/// <summary>
		/// Removes the control from the grid and stops forwarding its events.
		/// </summary>
		public void Detach()
		{
			m_control.GetType().GetEvent("ValueChanged").RemoveEventHandler(m_control, new EventHandler(OnValueChanged));
			m_control.Resize -= new EventHandler(OnResize);
			if (m_grid != null)
				m_grid.Controls.Remove(m_control);
			m_grid = null;
		}

		private void OnValueChanged(object sender, EventArgs e)
		{
			if (ValueChanged != null)
				ValueChanged(this, e);
		}

		private void OnResize(object sender, EventArgs e)
		{
			if (Resize != null)
				Resize(this, e);
		}
	}
}
