using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Renvaren.Controls.SmartGrid
{
    /// <summary>
    /// Gradient fill class
    /// </summary>
    public class GradientColor
    {
        private Color m_startColor;
        private Color m_endColor;

        private FillDirection m_fillDirection = FillDirection.Vertical;
        /// <summary>
        /// Both colors default to white, which the ShouldSerialize methods treat as the default.
        /// </summary>
        public GradientColor()
		{
            m_startColor = m_endColor = Color.White;
		}
        /// <summary>
        /// Initializes a new instance of the <see cref="GradientColor"/> class.
        /// </summary>
        /// <param name="startColor">Start color of gradient</param>
        /// <param name="endColor">Final color of gradient</param>
        public GradientColor(Color startColor, Color endColor)
        {
            m_startColor = startColor;
            m_endColor = endColor;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="GradientColor"/> class.
        /// </summary>
        /// <param name="startColor">Start color of gradient</param>
        /// <param name="endColor">Final color of gradient</param>
        /// <param name="fillDirection">direction of gradient</param>
        public GradientColor(Color startColor, Color endColor, FillDirection fillDirection)
        {
            m_startColor = startColor;
            m_endColor = endColor;
            m_fillDirection = fillDirection;
        }
        /// <summary>
        /// draw gradient to the specified graphics surface and specified area
        /// </summary>
        /// <param name="gr">Graphics of target device</param>
        /// <param name="rc">The rectangle to be filled with color</param>
        public void DrawGradient(Graphics gr, Rectangle rc)
        {
            GradientFill.Fill(gr, rc, this);

        }
        /// <summary>
        /// draw vista white base gradient to the specified graphics surface and specified area
        /// </summary>
        /// <param name="gr">Graphics of target device</param>
        /// <param name="rc">The rectangle to be filled with color</param>
        public void DrawVistaGradient(Graphics gr, Rectangle rc)
        {
            GradientFill.DrawVistaGradient(gr, StartColor, rc, this.FillDirection);
        }
        /// <summary>
        /// Gets or sets the Start color of gradient
        /// </summary>
        public Color StartColor
        {
            get
            {
                return m_startColor;
            }
            set
            {
                // Color.Empty becomes white, so the setter never stores an empty color.
                // PropertyChanged fires on every set, even if the value is unchanged.
                if (value.IsEmpty)
                    value = Color.White;
                m_startColor = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }
        protected virtual bool ShouldSerializeStartColor()
        {
            // Compares ARGB values, so any opaque white counts as the default and is not persisted
            // by the designer.
            return m_startColor.ToArgb() != Color.White.ToArgb();
        }
        /// <summary>
        /// Gets or sets the end color of gradient fill
        /// </summary>
        public Color EndColor
        {
            get
            {
                return m_endColor;
            }
            set
            {
                if (value.IsEmpty)
                    value = Color.White;
                m_endColor = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }
        protected virtual bool ShouldSerializeEndColor()
        {
            return m_endColor.ToArgb() != Color.White.ToArgb();
        }
        /// <summary>
        /// Gets or sets the fill direction of gradient color. 
        /// </summary>
        public FillDirection FillDirection
        {
            get
            {
                return m_fillDirection;
            }
            set
            {
                m_fillDirection = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }
        protected virtual bool ShouldSerializeFillDirection()
        {
            return m_fillDirection != FillDirection.Vertical;
        }
        protected virtual void OnPropertyChanged(EventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        public event EventHandler PropertyChanged;
    }
    /// <summary>
    /// P/Invoke declarations for the GDI GradientFill in coredll.dll on Windows CE.
    /// </summary>
    internal sealed class Win32Helper
    {
        /*   [Declarations and Constants] */
        [StructLayout(LayoutKind.Sequential)]
        public struct TRIVERTEX
        {
            public int x;
            public int y;
            public ushort Red;
            public ushort Green;
            public ushort Blue;
            public ushort Alpha;

            /// <summary>
            /// Color's byte components widen to ushort before the shift.
            /// </summary>
            public TRIVERTEX(int x, int y, Color color)
                : this(x, y, color.R, color.G, color.B, color.A)
            {
            }
            public TRIVERTEX(int x, int y, ushort red, ushort green, ushort blue, ushort alpha)
            {
                this.x = x;
                this.y = y;
                // GDI expects 16-bit channels, so each 8-bit value moves to the high byte. For
                // example, 0xFF becomes 0xFF00 and 0x80 becomes 0x8000.
                this.Red = (ushort)(red << 8);
                this.Green = (ushort)(green << 8);
                this.Blue = (ushort)(blue << 8);
                this.Alpha = (ushort)(alpha << 8);
            }

        }
        /// <summary>
        /// Holds indexes into the vertex array for the upper-left and lower-right corners.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct GRADIENT_RECT
        {
            public uint UpperLeft;
            public uint LowerRight;
            public GRADIENT_RECT(uint ul, uint lr)
            {
                UpperLeft = ul;
                LowerRight = lr;
            }
        }
        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a false return happened. dwMode
        /// selects horizontal or vertical rectangle fill.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool GradientFill(
          IntPtr hdc, // handle to device context
          TRIVERTEX[] pVertex, // triangle-vertex data
          uint dwNumVertex, // number of vertexes
          GRADIENT_RECT[] pMesh, // triangle-mesh data
          uint dwNumMesh, // number of triangles
          uint dwMode   // how to fill color
        );
    }
}
