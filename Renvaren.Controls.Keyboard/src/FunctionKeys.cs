namespace Renvaren.Controls.Keyboard
{
	/// <summary>
	/// Key codes that get no WM_CHAR: their virtual-key codes would read as printable characters
	/// (Delete 46 is '.', Left 37 is '%', F1 112 is 'p'). Back, Tab, Enter and Escape are not
	/// listed, because a real keyboard sends WM_CHAR for them.
	/// </summary>
	internal static class FunctionKeys
	{
		internal static uint[] m_FunctionKeys = new uint[]
		{
			16, 17, 18, 19, 20,                         // Shift, Control, Menu, Pause, Capital
			33, 34, 35, 36, 37, 38, 39, 40,             // PageUp, PageDown, End, Home, Left, Up, Right, Down
			41, 42, 43, 44, 45, 46, 47,                 // Select, Print, Execute, PrintScreen, Insert, Delete, Help
			91, 92, 93,                                 // LWin, RWin, Apps
			112, 113, 114, 115, 116, 117, 118, 119,     // F1 - F8
			120, 121, 122, 123, 124, 125, 126, 127,     // F9 - F16
			128, 129, 130, 131, 132, 133, 134, 135,     // F17 - F24
			144, 145                                    // NumLock, Scroll
		};
	}
}
