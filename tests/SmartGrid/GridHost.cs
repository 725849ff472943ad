using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Renvaren.Controls.SmartGrid;

namespace Renvaren.Tests.Grid
{
    // The grid with its protected input handlers reachable, as a form feeds them.
    class TestGrid : SmartGrid
    {
        public void Press(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        public void Drag(int x, int y) { OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x, y, 0)); }
        public void Release(int x, int y) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        public void Key(Keys key) { OnKeyDown(new KeyEventArgs(key)); }
    }

    // A shown form holding one grid.
    sealed class GridHost : IDisposable
    {
        public readonly Form Form = new Form();
        public readonly TestGrid Grid = new TestGrid();

        public GridHost(int width = 300, int height = 200)
        {
            Form.FormBorderStyle = FormBorderStyle.None;
            Form.ClientSize = new Size(width, height);
            Grid.Dock = DockStyle.Fill;
            Form.Controls.Add(Grid);
            Form.Show();
            Pump();
        }

        // Paints the grid, which builds its cells, and runs pending messages.
        public void Pump()
        {
            Grid.Refresh();
            Application.DoEvents();
        }

        // Posts a key's down and up messages to the window that has the focus, through Mono's
        // window system layer (XplatUI), and runs the application's message loop until it is
        // idle, which translates and preprocesses them as it does a key pressed on the keyboard.
        public void PressKey(Keys key)
        {
            Type xplatui = typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUI");
            Type message = typeof(Form).Assembly.GetType("System.Windows.Forms.Msg");
            BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            object focus = xplatui.GetMethod("GetFocus", flags).Invoke(null, null);
            MethodInfo post = xplatui.GetMethod("PostMessage", flags, null, new[] { typeof(IntPtr), message, typeof(IntPtr), typeof(IntPtr) }, null);
            foreach (int keyMessage in new[] { 0x100, 0x101 }) // WM_KEYDOWN, WM_KEYUP
                post.Invoke(null, new object[] { focus, Enum.ToObject(message, keyMessage), (IntPtr)(int)key, (IntPtr)1 });
            ApplicationContext loop = new ApplicationContext();
            EventHandler idle = null;
            idle = (sender, e) => { Application.Idle -= idle; loop.ExitThread(); };
            Application.Idle += idle;
            Application.Run(loop);
        }

        public Bitmap Picture()
        {
            Bitmap bmp = new Bitmap(Grid.Width, Grid.Height);
            Grid.DrawToBitmap(bmp, new Rectangle(0, 0, Grid.Width, Grid.Height));
            return bmp;
        }

        public string Text(int row, int column)
        {
            return Grid.Cells[row, column].Text;
        }

        public void Dispose()
        {
            Form.Dispose();
        }
    }
}
