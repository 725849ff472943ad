/*
 * Tests that keyboard output reaches the focused TextBox of a KeyboardForm. It covers clicks sent
 * as window messages on string, backspace and Keys keys, plus the static helpers: SendKeys with
 * braced tokens, cut and paste, backspace and shift. The last test only checks that the SIP calls
 * return without throwing.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Renvaren.Controls.Keyboard;
using Xunit;

namespace Renvaren.Tests.Keyboard
{
    public class SendKeysTests
    {
        [Fact]
        public void ClickedKeysTypeIntoTheTextBoxAndTheFocusStaysThere()
        {
            using (var f = new KeyboardForm())
            {
                // Clicks go through the keyboard's message handler like real mouse input and must
                // not take the focus from the TextBox.
                f.Keyboard.Click(KeyboardForm.Centre(f.Key("k_a")));
                f.Keyboard.Click(KeyboardForm.Centre(f.Key("k_b")));
                f.Keyboard.Click(KeyboardForm.Centre(f.Key("k_c")));
                Assert.Equal("abc", f.TextBox.Text);
                Assert.True(f.TextBox.Focused);

                f.Keyboard.Click(KeyboardForm.Centre(f.Key("k_bs")));
                Assert.Equal("ab", f.TextBox.Text);
            }
        }

        [Fact]
        public void KeysKeysSendTheirCodeAndFunctionKeysNoCharacter()
        {
            using (var f = new KeyboardForm())
            {
                var keyUps = new List<Keys>();
                f.TextBox.KeyUp += (s, e) => keyUps.Add(e.KeyCode);
                f.TextBox.Text = "xyz";
                // With the caret at the start, Delete removes the x.
                f.TextBox.Select(0, 0);
                f.Keyboard.Click(KeyboardForm.Centre(f.Key("k_del")));
                Assert.Equal("yz", f.TextBox.Text);
                // k_keys_a sends Keys.A, which types a lower-case a; the KeyUp list shows each key
                // arriving as its key code.
                f.Keyboard.Click(KeyboardForm.Centre(f.Key("k_keys_a")));
                Assert.Equal("ayz", f.TextBox.Text);
                Assert.Equal(new[] { Keys.Delete, Keys.A }, keyUps.ToArray());
            }
        }

        [Fact]
        public void SendKeysTypesTextAndTokens()
        {
            using (var f = new KeyboardForm())
            {
                CustomKeyboard.SendKeys("ab{BACKSPACE}c");
                Assert.Equal("ac", f.TextBox.Text);
                // Traced from "ac": {LEFT} moves before c, {BS} deletes a, x is typed, {END} moves
                // after c, and {}} types a literal closing brace.
                CustomKeyboard.SendKeys("{LEFT}{BS}x{END}!{}}");
                Assert.Equal("xc!}", f.TextBox.Text);
            }
        }

        [Fact]
        public void ControlXThenControlVMovesTheSelection()
        {
            using (var f = new KeyboardForm())
            {
                f.TextBox.Text = "hello world";
                f.TextBox.Select(0, 6);
                // Cutting "hello " leaves "world", and pasting at its end appends the cut text.
                CustomKeyboard.SendControlX();
                Assert.Equal("world", f.TextBox.Text);
                f.TextBox.Select(5, 0);
                CustomKeyboard.SendControlV();
                Assert.Equal("worldhello ", f.TextBox.Text);
                CustomKeyboard.SendBackspace();
                Assert.Equal("worldhello", f.TextBox.Text);
            }
        }

        [Fact]
        public void LettersAfterShiftTurnOnAreUpperCaseUntilShiftTurnOff()
        {
            using (var f = new KeyboardForm())
            {
                // Shift stays on across SendKeys calls until it is turned off.
                CustomKeyboard.ShiftTurnOn();
                CustomKeyboard.SendKeys("ab");
                CustomKeyboard.ShiftTurnOff();
                CustomKeyboard.SendKeys("c");
                Assert.Equal("ABc", f.TextBox.Text);
            }
        }

        [Fact]
        public void SipKeyboardCallsRun()
        {
            using (var f = new KeyboardForm(false))
            {
                f.Keyboard.HideSipKeyboard(f.Form);
                f.Keyboard.ShowSipKeyboard(f.Form);
            }
        }
    }
}
