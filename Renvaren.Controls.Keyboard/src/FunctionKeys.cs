namespace Renvaren.Controls.Keyboard
{
	using System.Windows.Forms;

	/// <summary>
	/// Key codes that get no WM_CHAR: their virtual-key codes would read as printable characters
	/// (Delete 46 is '.', Left 37 is '%', F1 112 is 'p'). Back, Tab, Enter and Escape are not
	/// listed, because a real keyboard sends WM_CHAR for them.
	/// </summary>
	internal static class FunctionKeys
	{
		internal static Keys[] m_FunctionKeys = new Keys[]
		{
			Keys.ShiftKey, Keys.ControlKey, Keys.Menu, Keys.Pause, Keys.Capital,
			Keys.PageUp, Keys.PageDown, Keys.End, Keys.Home, Keys.Left, Keys.Up, Keys.Right, Keys.Down,
			Keys.Select, Keys.Print, Keys.Execute, Keys.PrintScreen, Keys.Insert, Keys.Delete, Keys.Help,
			Keys.LWin, Keys.RWin, Keys.Apps,
			Keys.F1, Keys.F2, Keys.F3, Keys.F4, Keys.F5, Keys.F6, Keys.F7, Keys.F8,
			Keys.F9, Keys.F10, Keys.F11, Keys.F12, Keys.F13, Keys.F14, Keys.F15, Keys.F16,
			Keys.F17, Keys.F18, Keys.F19, Keys.F20, Keys.F21, Keys.F22, Keys.F23, Keys.F24,
			Keys.NumLock, Keys.Scroll
		};
	}
}
