/*
 * Tests CustomKeyboard against the two-layout test file. They cover loading with and without a
 * callback, sizing from layouts built in code, switching layouts, key events, painting and the
 * pressed colour, stretched images and debug outlines, VGA doubling, and repainting when a key
 * changes. Each test uses a fresh KeyboardForm, and tests that set IsVgaDevice or pass a callback
 * turn its loading off and load the file themselves.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Renvaren.Controls.Keyboard;
using Xunit;

namespace Renvaren.Tests.Keyboard
{
    public class KeyboardTests
    {
        [Fact]
        public void LoadXmlGivesTheLayoutsKeysAndSize()
        {
            using (var f = new KeyboardForm())
            {
                var keyboard = f.Keyboard;
                Assert.Equal(2, keyboard.KeyboardLayouts.Count);
                Layout letters = keyboard.KeyboardLayouts[0];
                Assert.Equal("letters", letters.Name);
                Assert.Equal("digits", keyboard.KeyboardLayouts[1].Name);
                Assert.Equal(6, letters.KeyDescriptors.Count);
                // The keyboard takes the size of the active layout, which is 160 by 60 for
                // letters.
                Assert.Equal(new Size(160, 60), keyboard.Size);
                // Colours are compared by ARGB value because Color equality also compares names.
                Assert.Equal(Color.White.ToArgb(), keyboard.BackColor.ToArgb());
                Assert.Equal(Color.Navy.ToArgb(), letters.PressedKeyColor.ToArgb());
                Assert.Equal(new Size(8, 8), letters.BackspaceImage.Size);

                KeyDescriptor a = f.Key("k_a");
                Assert.Equal(new Rectangle(0, 0, 40, 30), a.Bounds);
                Assert.Equal(KeyValueSourceType.String, a.KeyValueSource);
                Assert.Equal(new uint[] { 'a' }, a.Value);
                KeyDescriptor del = f.Key("k_del");
                Assert.Equal(KeyValueSourceType.Keys, del.KeyValueSource);
                Assert.Equal(Keys.Delete, del.Keys);
                // "Keys = NoSuchKey" is skipped; the properties after it still load.
                KeyDescriptor c = f.Key("k_c");
                Assert.Equal(KeyValueSourceType.String, c.KeyValueSource);
                Assert.Equal("c", c.KeyText);
            }
        }

        [Fact]
        public void LoadXmlWithCallbackHandsOnEveryLayoutAndKey()
        {
            using (var f = new KeyboardForm(false))
            {
                var seen = new List<object>();
                f.Keyboard.LoadXml(KeyboardForm.Layouts, (o, o2) => seen.Add(o));
                // Layouts are counted apart from keys: there are two layouts and 14 key calls,
                // which at two per key makes seven keys, six of them in letters.
                Assert.Equal(2, seen.FindAll(o => o is Layout).Count);
                // Each key twice: when made and once its properties are read.
                Assert.Equal(14, seen.FindAll(o => o is KeyDescriptor).Count);
                Assert.Equal(2, f.Keyboard.KeyboardLayouts.Count);
            }
        }

        [Fact]
        public void LayoutsBuiltInCodeSizeTheKeyboard()
        {
            using (var f = new KeyboardForm(false))
            {
                // A layout added in code sizes the keyboard to 100 by 20, and the keyboard follows
                // a later height change to 25.
                var layout = new Layout { Width = 100, Height = 20 };
                layout.KeyDescriptors.Add(new KeyDescriptor { Name = "x", Bounds = new Rectangle(0, 0, 50, 20) });
                f.Keyboard.KeyboardLayouts.Add(layout);
                Assert.Equal(new Size(100, 20), f.Keyboard.Size);
                layout.Height = 25;
                Assert.Equal(new Size(100, 25), f.Keyboard.Size);
            }
        }

        [Fact]
        public void ActiveLayoutIndexSwitchesAndResizesAndOutOfRangeDrawsBlank()
        {
            using (var f = new KeyboardForm())
            {
                f.Keyboard.ActiveLayoutIndex = 1;
                Assert.Equal(new Size(80, 30), f.Keyboard.Size);
                Assert.Equal("k_1", f.Key("k_1").Name);

                // Index 2 is past the last layout, so the size stays 80 by 30 and Render paints
                // only the white back colour.
                f.Keyboard.ActiveLayoutIndex = 2;
                Assert.Equal(new Size(80, 30), f.Keyboard.Size);
                using (Bitmap b = f.Keyboard.Render())
                    for (int x = 0; x < b.Width; x++)
                        for (int y = 0; y < b.Height; y++)
                            Assert.Equal(Color.White.ToArgb(), b.GetPixel(x, y).ToArgb());
            }
        }

        [Fact]
        public void TapRaisesKeyDownThenKeyUpWithTheKeyAndHandledSendsNothing()
        {
            using (var f = new KeyboardForm())
            {
                var events = new List<string>();
                // Marking both events handled stops the key from typing, which the empty TextBox
                // confirms.
                f.Keyboard.KeyboardKeyDown += (s, e) => { events.Add("down " + e.Key.Name); e.Handled = true; };
                f.Keyboard.KeyboardKeyUp += (s, e) => { events.Add("up " + e.Key.Name); e.Handled = true; };
                Point a = KeyboardForm.Centre(f.Key("k_a"));
                f.Keyboard.Down(a);
                f.Keyboard.Up(a);
                Assert.Equal(new[] { "down k_a", "up k_a" }, events);
                Assert.False(f.Key("k_a").Pressed);
                Assert.Equal("", f.TextBox.Text);

                events.Clear();
                // A tap at (120, 45) raises no events; the test relies on no letters key covering
                // that point.
                f.Keyboard.Down(new Point(120, 45));
                f.Keyboard.Up(new Point(120, 45));
                Assert.Empty(events);
            }
        }

        /// <summary>
        /// Skips 3 pixels in from each edge of the rectangle and looks for any pixel with
        /// brightness below 0.3.
        /// </summary>
        static bool HasDarkPixel(Bitmap b, Rectangle r)
        {
            for (int x = r.Left + 3; x < r.Right - 3; x++)
                for (int y = r.Top + 3; y < r.Bottom - 3; y++)
                    if (b.GetPixel(x, y).GetBrightness() < 0.3f)
                        return true;
            return false;
        }

        [Fact]
        public void PaintDrawsKeyTextAndPressedKeysLookDifferent()
        {
            using (var f = new KeyboardForm())
            {
                KeyDescriptor a = f.Key("k_a");
                Rectangle r = a.Bounds;
                // KeyDown is marked handled so that Down only changes how the key looks.
                f.Keyboard.KeyboardKeyDown += (s, e) => e.Handled = true;
                using (Bitmap b = f.Keyboard.Render())
                {
                    Assert.True(HasDarkPixel(b, r));
                    // Unpressed, the key is Gainsboro just inside its corner; after Down it turns
                    // the layout's Navy pressed colour.
                    Assert.Equal(Color.Gainsboro.ToArgb(), b.GetPixel(r.X + 3, r.Y + 3).ToArgb());
                }
                f.Keyboard.Down(KeyboardForm.Centre(a));
                using (Bitmap b = f.Keyboard.Render())
                    Assert.Equal(Color.Navy.ToArgb(), b.GetPixel(r.X + 3, r.Y + 3).ToArgb());
            }
        }

        [Fact]
        public void StretchImageFillsTheKeyAndDebugModeOutlinesIt()
        {
            using (var f = new KeyboardForm())
            {
                // Unstretched, the red image shows only at the centre of k_bs, while its corner
                // stays Gainsboro.
                Rectangle r = f.Key("k_bs").Bounds;
                using (Bitmap b = f.Keyboard.Render())
                {
                    Assert.Equal(Color.Gainsboro.ToArgb(), b.GetPixel(r.X + 3, r.Y + 3).ToArgb());
                    Assert.Equal(Color.Red.ToArgb(), b.GetPixel(r.X + r.Width / 2, r.Y + r.Height / 2).ToArgb());
                    Assert.NotEqual(Color.Red.ToArgb(), b.GetPixel(r.X, r.Y + 10).ToArgb());
                }
                f.Keyboard.StretchImage = true;
                // KeyboardForm.Dispose resets these static switches so that later tests start from
                // the default look.
                f.Keyboard.DebugMode = true;
                using (Bitmap b = f.Keyboard.Render())
                {
                    // Stretched, the image reaches the key's inner corner; DebugMode adds red at
                    // (0, 10) on the keyboard's left edge.
                    Assert.Equal(Color.Red.ToArgb(), b.GetPixel(r.X + 3, r.Y + 3).ToArgb());
                    Assert.Equal(Color.Red.ToArgb(), f.Keyboard.Render().GetPixel(0, 10).ToArgb());
                }
            }
        }

        [Fact]
        public void VgaDeviceDoublesTheKeysAndTheKeyboard()
        {
            using (var f = new KeyboardForm(false))
            {
                // Set before LoadXml so that coordinates are doubled as they load: k_b's 40 by 30
                // becomes (80, 0, 80, 60), and 160 by 60 becomes 320 by 120.
                f.Keyboard.IsVgaDevice = true;
                f.Keyboard.LoadXml(KeyboardForm.Layouts);
                Assert.Equal(new Rectangle(80, 0, 80, 60), f.Key("k_b").Bounds);
                Assert.Equal(new Size(320, 120), f.Keyboard.Size);
            }
        }

        [Fact]
        public void SizeSetOnAVgaDeviceStaysThatSize()
        {
            using (var f = new KeyboardForm(false))
            {
                f.Keyboard.IsVgaDevice = true;
                f.Keyboard.LoadXml(KeyboardForm.Layouts);
                // A size set after loading is kept as given and not doubled again.
                f.Keyboard.Size = new Size(300, 100);
                Assert.Equal(new Size(300, 100), f.Keyboard.Size);
            }
        }

        [Fact]
        public void ChangingAKeyOfTheShownLayoutRepaintsTheKeyboard()
        {
            using (var f = new KeyboardForm())
            {
                int paints = 0;
                f.Keyboard.Paint += (s, e) => paints++;
                // Each change to a key of the shown layout, whether text or bounds, causes exactly
                // one paint, counted at once.
                f.Key("k_a").KeyText = "z";
                Assert.Equal(1, paints);
                f.Key("k_a").Bounds = new Rectangle(0, 0, 30, 30);
                Assert.Equal(2, paints);
            }
        }
    }
}
