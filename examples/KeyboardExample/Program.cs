using System;
using System.IO;
using System.Windows.Forms;
using Renvaren.Controls.Keyboard;

namespace KeyboardExample
{
    // Usage: KeyboardExample [layout.xml]
    // Tap the keys to type into the text box; "123" and "abc" switch layouts, Shift makes the next
    // letter upper-case. The text is printed whenever it changes.
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string layouts = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "layout.xml");
            var form = new Form { Text = "Keyboard", ClientSize = new System.Drawing.Size(240, 130) };
            var text = new TextBox { Dock = DockStyle.Top };
            var keyboard = new CustomKeyboard { Top = 30 };
            form.Controls.Add(keyboard);
            form.Controls.Add(text);
            keyboard.LoadXml(layouts);

            bool shift = false;
            keyboard.KeyboardKeyUp += delegate (object sender, KeyPressedEventArgs e)
            {
                switch (e.Key.Name)
                {
                    case "switch":
                        e.Handled = true;
                        keyboard.ActiveLayoutIndex = keyboard.ActiveLayoutIndex == 0 ? 1 : 0;
                        break;
                    case "shift":
                        e.Handled = true;
                        shift = !shift;
                        if (shift)
                            CustomKeyboard.ShiftTurnOn();
                        else
                            CustomKeyboard.ShiftTurnOff();
                        break;
                    default:
                        // A letter typed as a key press while Shift is held comes out upper-case.
                        if (shift && e.Key.KeyText.Length == 1 && char.IsLetter(e.Key.KeyText[0]))
                        {
                            e.Handled = true;
                            CustomKeyboard.SendKeys(e.Key.KeyText);
                            shift = false;
                            CustomKeyboard.ShiftTurnOff();
                        }
                        break;
                }
            };
            form.Shown += delegate { text.Focus(); };
            text.TextChanged += delegate { Console.WriteLine("Text: " + text.Text); };
            Application.Run(form);
        }
    }
}
