/*
 * Mirrors the Win32 NMHDR header that opens each WM_NOTIFY notification.
 */
using System;

namespace TWL_Banner_Viewer
{
	public struct NMHDR
	{
		public IntPtr hwndFrom;
		public uint idFrom;
		public uint code;
	}
}
