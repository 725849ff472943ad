/*
 * Stand-in for the Windows Mobile shell's AYGShell.dll, built into libAYGShell.so, which Mono
 * loads for [DllImport("AYGShell.dll")]. There is no taskbar, SIP button or start icon to show or
 * hide here, so SHFullScreen only reports success.
 */
#include <stdint.h>

/* BOOL SHFullScreen(HWND hwndRequester, DWORD dwState) */
int SHFullScreen(void *hwnd, uint32_t state)
{
	(void)hwnd;
	(void)state;
	return 1;
}
