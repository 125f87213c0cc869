/*
 * Holds one banner character's two byte buffers, its PictureBox and a flag marking the last entry.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TWL_Banner_Viewer
{
	[StructLayout(LayoutKind.Sequential)]
	public struct character
	{
		public byte[] nbcData;
		public PictureBox picBox;
		public byte[] nbpData;
		public bool isLast;
	}
}
