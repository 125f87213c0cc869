using System;
using System.Drawing;
using System.IO;

namespace TWLBannerViewer.Tests
{
    // テストデータ: TWL バナー、BMP、.nce を作り、バナーを読む
    static class Data
    {
        public const int CellPos = 0x1240, PaletPos = 0x2240, SeqPos = 0x2340, BnrSize = 0x23C0;

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "twl-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // frames 枚のキャラ (画素 = (x + y + キャラ番号) % 16)、パレット 0、シーケンスを持つ TWL バナー
        public static byte[] Banner(int frames, ushort[] seq, ushort end)
        {
            byte[] bnr = new byte[BnrSize];
            Random random = new Random(frames);
            random.NextBytes(bnr);
            Array.Clear(bnr, 0, 0x20);
            Array.Clear(bnr, CellPos, BnrSize - CellPos);
            Put(bnr, 0, 0x0103);
            for (int f = 0; f < frames; f++)
                for (int y = 0; y < 32; y++)
                    for (int x = 0; x < 32; x++)
                        SetPixel(bnr, CellPos + 0x200 * f, x, y, (x + y + f) % 16);
            for (int c = 0; c < 16; c++) Put(bnr, PaletPos + 2 * c, c | (31 - c) << 5 | (2 * c) << 10);
            for (int i = 0; i < seq.Length; i++) Put(bnr, SeqPos + 2 * i, seq[i]);
            Put(bnr, SeqPos + 2 * seq.Length, end);
            Put(bnr, 2, Crc16(bnr, 0x20, 0x840));
            Put(bnr, 4, Crc16(bnr, 0x20, 0x940));
            Put(bnr, 6, Crc16(bnr, 0x20, 0xA40));
            Put(bnr, 8, Crc16(bnr, CellPos, BnrSize));
            return bnr;
        }

        public static string Save(string folder, string name, byte[] data)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        // キャラデータ (8x8 タイル、下位 4bit が左) の画素
        public static int Pixel(byte[] data, int pos, int x, int y)
        {
            int b = data[pos + Index(x, y)];
            return (x % 2 == 0) ? b & 0xF : b >> 4;
        }

        static void SetPixel(byte[] data, int pos, int x, int y, int col)
        {
            data[pos + Index(x, y)] |= (byte)((x % 2 == 0) ? col : col << 4);
        }

        static int Index(int x, int y)
        {
            return ((y / 8) * 4 + x / 8) * 32 + (y % 8) * 4 + (x % 8) / 2;
        }

        public static void Put(byte[] data, int pos, int value)
        {
            data[pos] = (byte)value;
            data[pos + 1] = (byte)(value >> 8);
        }

        public static int Get(byte[] data, int pos)
        {
            return data[pos] | data[pos + 1] << 8;
        }

        // BGR555 の色
        public static Color Rgb(int bgr)
        {
            return Color.FromArgb((bgr & 0x1F) << 3, (bgr >> 5 & 0x1F) << 3, (bgr >> 10 & 0x1F) << 3);
        }

        // size x size、bpp ビットのインデックスカラー BMP (画素 = pixel(x, y)、色 c = colour(c))
        public static byte[] Bmp(int size, int bpp, Func<int, int, int> pixel, Func<int, Color> colour)
        {
            int colors = bpp <= 8 ? 16 : 0;
            int stride = (size * bpp / 8 + 3) & ~3;
            int offset = 54 + 4 * colors;
            byte[] bmp = new byte[offset + stride * size];
            bmp[0] = (byte)'B';
            bmp[1] = (byte)'M';
            BitConverter.GetBytes(bmp.Length).CopyTo(bmp, 2);
            BitConverter.GetBytes(offset).CopyTo(bmp, 10);
            BitConverter.GetBytes(40).CopyTo(bmp, 14);
            BitConverter.GetBytes(size).CopyTo(bmp, 18);
            BitConverter.GetBytes(size).CopyTo(bmp, 22);
            bmp[26] = 1;
            bmp[28] = (byte)bpp;
            BitConverter.GetBytes(colors).CopyTo(bmp, 46);
            for (int c = 0; c < colors; c++)
            {
                Color color = colour(c);
                bmp[54 + 4 * c] = color.B;
                bmp[55 + 4 * c] = color.G;
                bmp[56 + 4 * c] = color.R;
            }
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++)
                {
                    int pos = offset + (size - 1 - y) * stride + x * bpp / 8;
                    if (bpp == 4) bmp[pos] |= (byte)((x % 2 == 0) ? pixel(x, y) << 4 : pixel(x, y));
                    else if (bpp == 8) bmp[pos] = (byte)pixel(x, y);
                    else bmp[pos] = bmp[pos + 1] = bmp[pos + 2] = (byte)(pixel(x, y) * 16);
                }
            return bmp;
        }

        // CRC-16 (0xA001 反転, 初期値 0xFFFF)
        public static int Crc16(byte[] data, int start, int end)
        {
            int crc = 0xFFFF;
            for (int i = start; i < end; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++) crc = (crc & 1) != 0 ? crc >> 1 ^ 0xA001 : crc >> 1;
            }
            return crc;
        }
    }
}
