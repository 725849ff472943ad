using System;
using System.Runtime.InteropServices;

namespace Renvaren.Controls.SmartGrid
{
	/// <summary>
	/// Tap-and-hold recognition of Windows Mobile (aygshell.dll). Where the library is missing the
	/// call throws, and the grid falls back to its own long-press timer.
	/// </summary>
	internal static class ContextMenuSupport
	{
		private const uint SHRG_RETURNCMD = 0x00000001;
		private const int GN_CONTEXTMENU = 1000;

		[StructLayout(LayoutKind.Sequential)]
		private struct SHRGINFO
		{
			public uint cbSize;
			public IntPtr hwndClient;
			public int ptDownX;
			public int ptDownY;
			public uint dwFlags;
		}

		[DllImport("aygshell.dll")]
		private static extern int SHRecognizeGesture(ref SHRGINFO shrg);

		/// <summary>
		/// Returns true when the stylus is held at (x, y) of hwnd long enough for a context menu.
		/// </summary>
		public static bool RecognizeGesture(IntPtr hwnd, int x, int y)
		{
			SHRGINFO info = new SHRGINFO();
			info.cbSize = (uint)Marshal.SizeOf(typeof(SHRGINFO));
			info.hwndClient = hwnd;
			info.ptDownX = x;
			info.ptDownY = y;
			info.dwFlags = SHRG_RETURNCMD;
			return SHRecognizeGesture(ref info) == GN_CONTEXTMENU;
		}
	}
}
