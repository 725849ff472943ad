namespace Renvaren.Controls.Keyboard
{
	using System;
	using System.Globalization;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Types keys into the focused window. The Compact Framework has no SendKeys, hence this
	/// class: coredll on Windows CE, user32 elsewhere, like CustomKeyboard's own imports.
	/// </summary>
	internal static class SendMyKeys
	{
		private const byte VK_BACK = 0x08;
		private const byte VK_TAB = 0x09;
		private const byte VK_RETURN = 0x0D;
		private const byte VK_SHIFT = 0x10;
		private const byte VK_CONTROL = 0x11;
		private const byte VK_ESCAPE = 0x1B;
		private const byte VK_END = 0x23;
		private const byte VK_HOME = 0x24;
		private const byte VK_LEFT = 0x25;
		private const byte VK_UP = 0x26;
		private const byte VK_RIGHT = 0x27;
		private const byte VK_DOWN = 0x28;
		private const byte VK_DELETE = 0x2E;
		private const uint KEYEVENTF_KEYUP = 0x0002;
		private const uint KeyStateDownFlag = 0x0080;
		private const uint KeyStatePrevDownFlag = 0x0040;

		[DllImport("coredll.dll", EntryPoint = "keybd_event")]
		private static extern void keybd_eventCE(byte bVk, byte bScan, uint dwFlags, IntPtr dwExtraInfo);

		[DllImport("user32.dll", EntryPoint = "keybd_event")]
		private static extern void keybd_eventWin(byte bVk, byte bScan, uint dwFlags, IntPtr dwExtraInfo);

		[DllImport("coredll.dll")]
		private static extern bool PostKeybdMessage(IntPtr hwnd, uint VKey, uint KeyStateFlags, uint cCharacters, uint[] pShiftStateBuffer, uint[] pCharacterBuffer);

		private static void KeybdEvent(byte aVk, uint aFlags)
		{
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				keybd_eventCE(aVk, 0, aFlags, IntPtr.Zero);
			}
			else
			{
				keybd_eventWin(aVk, 0, aFlags, IntPtr.Zero);
			}
		}

		private static void PressKey(byte aVk)
		{
			KeybdEvent(aVk, 0);
			KeybdEvent(aVk, KEYEVENTF_KEYUP);
		}

		private static void PressControlKey(byte aVk)
		{
			KeybdEvent(VK_CONTROL, 0);
			PressKey(aVk);
			KeybdEvent(VK_CONTROL, KEYEVENTF_KEYUP);
		}

		/// <summary>
		/// Holds Shift down until ShiftTurnOff.
		/// </summary>
		public static void ShiftTurnOn()
		{
			KeybdEvent(VK_SHIFT, 0);
		}

		public static void ShiftTurnOff()
		{
			KeybdEvent(VK_SHIFT, KEYEVENTF_KEYUP);
		}

		public static void SendBackspace()
		{
			PressKey(VK_BACK);
		}

		public static void SendControlC()
		{
			PressControlKey((byte)'C');
		}

		public static void SendControlV()
		{
			PressControlKey((byte)'V');
		}

		public static void SendControlX()
		{
			PressControlKey((byte)'X');
		}

		/// <summary>
		/// Types one character into the focused window, whatever the Shift state.
		/// </summary>
		public static void SendCharUint(uint aChar)
		{
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				// A window handle of -1 posts to the window that has the focus.
				uint[] chars = new uint[] { aChar };
				PostKeybdMessage(new IntPtr(-1), 0, KeyStateDownFlag, 1, new uint[] { KeyStateDownFlag }, chars);
				PostKeybdMessage(new IntPtr(-1), 0, KeyStatePrevDownFlag, 1, new uint[] { KeyStatePrevDownFlag }, chars);
			}
			else
			{
				CustomKeyboard.SendMessage(CustomKeyboard.GetFocus(), CustomKeyboard.WM_CHAR, aChar, 0);
			}
		}

		/// <summary>
		/// Types text in SendKeys syntax: characters and {NAME} tokens ({BACKSPACE}, {BS}, {BKSP},
		/// {ENTER}, {TAB}, {ESC}, {DEL}, {DELETE}, {LEFT}, {RIGHT}, {UP}, {DOWN}, {HOME}, {END},
		/// {COPY}, {PASTE}, {CUT}); {{} and {}} type a brace. Lower-case letters, digits and space
		/// are pressed as keys, so a held Shift applies to them; other characters are typed as
		/// they are.
		/// </summary>
		public static void Send(string aText)
		{
			for (int i = 0; i < aText.Length; i++)
			{
				char c = aText[i];
				if (c == '{')
				{
					int end = i + 2 < aText.Length ? aText.IndexOf('}', i + 2) : -1;
					if (end < 0)
						throw new ArgumentException("Unclosed { in " + aText);
					SendToken(aText.Substring(i + 1, end - i - 1));
					i = end;
				}
				else if ((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == ' ')
				{
					PressKey((byte)char.ToUpper(c, CultureInfo.InvariantCulture));
				}
				else
				{
					SendCharUint(c);
				}
			}
		}

		private static void SendToken(string aToken)
		{
			switch (aToken.ToUpper(CultureInfo.InvariantCulture))
			{
				case "BACKSPACE":
				case "BS":
				case "BKSP":
					PressKey(VK_BACK);
					break;
				case "ENTER":
					PressKey(VK_RETURN);
					break;
				case "TAB":
					PressKey(VK_TAB);
					break;
				case "ESC":
					PressKey(VK_ESCAPE);
					break;
				case "DEL":
				case "DELETE":
					PressKey(VK_DELETE);
					break;
				case "LEFT":
					PressKey(VK_LEFT);
					break;
				case "RIGHT":
					PressKey(VK_RIGHT);
					break;
				case "UP":
					PressKey(VK_UP);
					break;
				case "DOWN":
					PressKey(VK_DOWN);
					break;
				case "HOME":
					PressKey(VK_HOME);
					break;
				case "END":
					PressKey(VK_END);
					break;
				case "COPY":
					SendControlC();
					break;
				case "PASTE":
					SendControlV();
					break;
				case "CUT":
					SendControlX();
					break;
				default:
					if (aToken.Length != 1)
						throw new ArgumentException("Unknown key {" + aToken + "}");
					SendCharUint(aToken[0]);
					break;
			}
		}
	}
}
