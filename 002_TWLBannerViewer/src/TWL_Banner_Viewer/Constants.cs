/// <summary>
/// Integer constants for placing banner text and icons on screen and for the byte layout of banner
/// files. Later offsets add up the earlier ones, so changing a base size moves every position and
/// file size built from it.
/// </summary>
enum DisplaySpec
{
	characterNumAtOnce = 8,
	DSWidthOffset = 60,
	DSHeightOffset = 10,
	DSiWidthOffset = 15,
	DSiHeightOffset = TWL_Banner_Viewer.text.DSiheight_offset - TWL_Banner_Viewer.text.DSiheight_offset,
}

namespace TWL_Banner_Viewer
{
	enum text
	{
		height_offset = 28,
		width_offset = 78,
		DSiheight_offset = 13,
		DSiwidth_offset = 8,
		vertical = 12,
		DSiVertical = 19,
		DSiCharDataSize = 5 * 4,
		DSiFontColor = 5,
		hangul_vertical = 12,
		hangul_holizon = 11,
		max_width = 140,
		DSiMax_width = 240,
	}
	//FORMAT
	enum bnrBmp_format
	{
		indexSize = 9 * 6,
		size = 9 * 10 * 7,
		lineSize = 8 * 2,
	}
	enum bnr_format
	{
		header_size = 2 * 16,
		nbfc_file_size = 32 * 16,
		character_size = 32,
		nbfp_file_size = 32,
		txt_data_size = 16 * 16,
		/// <summary>
		/// 32 + 512 + 32 = 576 bytes.
		/// </summary>
		txt_pos = header_size + nbfc_file_size + nbfp_file_size,
		cell_pos = txt_pos + txt_data_size * 16,
		/// <summary>
		/// max_CharacterNum (8) is declared below, which enums allow: 4672 + 512 * 8 = 8768, and
		/// seq_data_pos adds 256 to give 9024.
		/// </summary>
		anime_flag_pos = cell_pos + nbfc_file_size * max_CharacterNum,
		seq_data_pos = anime_flag_pos + 2 * 128,
		anime_flag = 0xB303,
		crc_start_val = 0xFFFF,
		max_CharacterNum = 8,
		crcPos = 2,
	}
	enum twl_bnr_format
	{
		/// <summary>
		/// 9024 + 128 = 9152 bytes.
		/// </summary>
		file_size = bnr_format.seq_data_pos + 2 * 64,
		max_width = 240,
		max_cell = 64,
		vacantAreaHeader = 0x2260,
		vacantAreaSize = 0xE0,
	}
	enum nitro_bnr_format
	{
		/// <summary>
		/// 576 + 256 * 6 = 2112 bytes; the Chinese and Korean sizes each add 0x100 per extra block.
		/// </summary>
		basic_file_size = bnr_format.txt_pos + bnr_format.txt_data_size * 6,
		chinese_file_size = basic_file_size + 0x100,
		korean_file_size = basic_file_size + 2 * 0x100,
		max_width = 140,
	}
	enum sub_bnr_format
	{
		/// <summary>
		/// 32 + 512 * 8 + 32 * 8 + 128 = 4512 bytes.
		/// </summary>
		file_size = bnr_format.header_size + bnr_format.nbfc_file_size * bnr_format.max_CharacterNum +
				bnr_format.nbfp_file_size * bnr_format.max_CharacterNum + 2 * 64,
		vacantAreaHeader = 0x1040,
		vacantAreaSize = 0xE0,
	}
	enum icon
	{
		width_offset = 40,
		height_offset = 31,
		DSiwidth_offset = 112,
		DSiheight_offset = 98,
		width = 32,
		height = 32,
	}
}
