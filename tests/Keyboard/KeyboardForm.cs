/*
 * Test fixtures for the keyboard. KeyboardForm puts a TestKeyboard next to a focused TextBox on a
 * shown form and, by default, loads Keyboard/layouts.xml from the test output folder. Key finds a
 * key by name in the active layout, and Dispose resets the shared static switches. TestKeyboard
 * exposes the protected mouse, message and paint handlers, so tests can press keys by point or by
 * window message and render the keyboard to a bitmap.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Renvaren.Controls.Keyboard;

namespace Renvaren.Tests.Keyboard
{
    /// <summary>A keyboard as a program hosts it: on a shown form, next to a focused TextBox.</summary>
    sealed class KeyboardForm : IDisposable
    {
        public static readonly string Layouts =
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Keyboard", "layouts.xml");

        public readonly Form Form = new Form();
        public readonly TextBox TextBox = new TextBox();
        public readonly TestKeyboard Keyboard = new TestKeyboard();

        public KeyboardForm(bool load = true)
        {
            Keyboard.Top = 40;
            Form.Controls.Add(TextBox);
            Form.Controls.Add(Keyboard);
            Form.Show();
            TextBox.Focus();
            // DoEvents lets the show and the focus take effect before any keys are sent.
            Application.DoEvents();
            if (load)
                Keyboard.LoadXml(Layouts);
        }

        public KeyDescriptor Key(string name)
        {
            Layout layout = Keyboard.KeyboardLayouts[Keyboard.ActiveLayoutIndex];
            // Returns null when the active layout has no key of that name.
            return layout.KeyDescriptors.Find(k => k.Name == name);
        }

        public static Point Centre(KeyDescriptor key)
        {
            Rectangle r = key.Bounds;
            // Uses integer halving: a key at (0, 0, 40, 30) gives the centre (20, 15).
            return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        public void Dispose()
        {
            // The look and VGA switches are static and shared by every keyboard.
            Keyboard.DebugMode = false;
            Keyboard.StretchImage = false;
            Keyboard.IsVgaDevice = false;
            Form.Dispose();
        }
    }

    class TestKeyboard : CustomKeyboard
    {
        public void Down(Point p) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); }
        public void Up(Point p) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); }

        /// <summary>A click as the window gets it from the mouse.</summary>
        public void Click(Point p)
        {
            // Packs y into the high 16 bits and x into the low ones, so (20, 15) becomes 983060.
            IntPtr at = (IntPtr)((p.Y << 16) | p.X);
            Message down = Message.Create(Handle, 0x0201, (IntPtr)1, at);
            Message up = Message.Create(Handle, 0x0202, IntPtr.Zero, at);
            WndProc(ref down);
            WndProc(ref up);
        }

        /// <summary>What the keyboard paints, as a bitmap.</summary>
        public Bitmap Render()
        {
            Bitmap b = new Bitmap(Width, Height);
            using (Graphics g = Graphics.FromImage(b))
                OnPaint(new PaintEventArgs(g, ClientRectangle));
            return b;
        }
    }
}
