/*
 * Enums shared across the viewer for data sizes, languages, fault levels, line-drawing results and
 * device types.
 */
using System.Windows.Forms;

namespace TWL_Banner_Viewer
{
	enum Data_size
	{
		JapaneseCharacterCode = 0xBC,
		HangleCharacterCode = 0x92E,
		Alphabet = 0xBC,
		DebugLogSize = 0x800,
		/// <summary>
		/// 0x7FF; it works as a wrap mask because DebugLogSize is a power of two.
		/// </summary>
		DebugLogSizeMask = DebugLogSize - 1,
	}
	public enum language_id
	{
		JP,
		EN,
		FR,
		GE,
		IT,
		SP,
		CN,
		HN,
		LANG_MAX,
		LANG_HEAD = JP,
		/// <summary>
		/// LANG_MAX is 8, so this is 16 and OTHER is 17.
		/// </summary>
		DOUBLE_LANG_MAX = LANG_MAX * 2,
		OTHER = DOUBLE_LANG_MAX + 1,
	}
	enum Fault
	{
		NO_Fault,
		SOFT_DOWN,
		HARD_DOWN,
	}
	enum DrawLine_Result
	{
		RST_RETURN,
		RST_EODATA,
	}
	enum devType
	{
		UNKNOWN,
		NITRO,
		NITRO_CN,
		NITRO_HN,
		TWL,
	}
	enum DPI
	{
		DPI96,
	}
}
