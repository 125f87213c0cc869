//////////////////////////////////////////////////////////////////////////////
//
//  スタブ : TWL SDK のバナーコンバータ (bannercvtr.exe) の代用品
//
//  本物の SDK のツールは入手できないため、TWL Banner Viewer が使う
//  3 つの呼び方だけを、../shared/DESIGN.md の形式どおりに実装している。
//    -x -o output.xml <file.nce>  : .nce (サブバナーと同じ配置とみなす) から
//                                   characterN.nbfc, palet0.nbfp, output.xml (Shift_JIS)
//    -o output.bin output.xml     : xml と、それが指す nbfc/nbfp からサブバナー
//    -o twl.bnr banner.bsf        : ベースバナーとサブバナーから TWL バナー (CRC 付き)
//  IS-NITRO-CHARACTER の .nce 形式は公開されていないので、本物の .nce は読めない。
//  エラーは標準エラーに出し、0 以外で終了する。
//
//////////////////////////////////////////////////////////////////////////////
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace BnrCnvtr
{
    static class Program
    {
        const int subHeaderSize = 0x20;
        const int charaSize = 0x200;
        const int paletSize = 0x20;
        const int subPalet0Pos = 0x1020;
        const int subPaletPos = 0x1040;
        const int subSeqPos = 0x1120;
        const int subFileSize = 0x11A0;
        const int seqNum = 64;
        const int bnrAnimePos = 0x1240;
        const int bnrFileSize = 0x23C0;

        static int Main(string[] args)
        {
            try
            {
                if (args.Length == 4 && args[0] == "-x" && args[1] == "-o")
                {
                    ExtractNce(args[3], args[2]);
                }
                else if (args.Length == 3 && args[0] == "-o" && args[2].EndsWith(".bsf", StringComparison.OrdinalIgnoreCase))
                {
                    CreateTWLBnr(args[2], args[1]);
                }
                else if (args.Length == 3 && args[0] == "-o")
                {
                    CreateSubBnr(args[2], args[1]);
                }
                else
                {
                    throw new ArgumentException("usage: bannercvtr -x -o <xml> <nce> | -o <bin> <xml> | -o <bnr> <bsf>");
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("bannercvtr: " + ex.Message);
                return 1;
            }
        }

        //////////////////////////////////////////////////////////////////////////////
        //  概要      : nce (サブバナー配置) からキャラ・パレット・xml を書き出す
        //////////////////////////////////////////////////////////////////////////////
        static void ExtractNce(string nceFile, string xmlFile)
        {
            byte[] nce = File.ReadAllBytes(nceFile);
            if (nce.Length != subFileSize) throw new InvalidDataException(nceFile + ": not a sub banner sized .nce");

            List<ushort> seq = new List<ushort>();
            ushort endToken = 0;
            for (int i = 0; i < seqNum; i++)
            {
                ushort token = BitConverter.ToUInt16(nce, subSeqPos + 2 * i);
                if ((token & 0xFF) == 0) { endToken = token; break; }
                seq.Add(token);
            }
            int maxChara = 0;
            foreach (ushort token in seq) maxChara = Math.Max(maxChara, (token >> 8) & 7);

            Encoding sjis = Encoding.GetEncoding("Shift_JIS");
            using (StreamWriter writer = new StreamWriter(xmlFile, false, sjis))
            {
                writer.WriteLine("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?>");
                writer.WriteLine("<banner>");
                writer.WriteLine("<image_array>");
                for (int i = 0; i <= maxChara; i++)
                {
                    WritePart(nce, subHeaderSize + charaSize * i, charaSize, "character" + i + ".nbfc");
                    writer.WriteLine("\t<image>character" + i + ".nbfc</image>");
                }
                writer.WriteLine("</image_array>");
                WritePart(nce, subPalet0Pos, paletSize, "palet0.nbfp");
                writer.WriteLine("<palette_array>");
                writer.WriteLine("\t<palette>palet0.nbfp</palette>");
                writer.WriteLine("</palette_array>");
                writer.WriteLine("<animation loop_mode=\"" + (endToken == 0 ? "loop" : "stop") + "\">");
                foreach (ushort token in seq)
                {
                    string flip = ((token & 0x4000) != 0 ? "H" : "") + ((token & 0x8000) != 0 ? "V" : "");
                    writer.WriteLine("\t" + (token & 0xFF) + " " + ((token >> 8) & 7) + " " + ((token >> 11) & 7) + " " + (flip.Length == 0 ? "N" : flip));
                }
                writer.WriteLine("</animation>");
                writer.WriteLine("</banner>");
            }
        }

        static void WritePart(byte[] data, int pos, int size, string file)
        {
            byte[] part = new byte[size];
            Array.Copy(data, pos, part, 0, size);
            File.WriteAllBytes(file, part);
        }

        //////////////////////////////////////////////////////////////////////////////
        //  概要      : xml と nbfc/nbfp からサブバナー (output.bin) を作成
        //////////////////////////////////////////////////////////////////////////////
        static void CreateSubBnr(string xmlFile, string binFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlFile);
            XmlNodeList charas = doc.SelectNodes("/banner/character_array/character");
            XmlNodeList palets = doc.SelectNodes("/banner/palette_array/palette");
            XmlElement anime = (XmlElement)doc.SelectSingleNode("/banner/animation");
            if (anime == null) throw new InvalidDataException(xmlFile + ": no animation");

            byte[] bin = new byte[subFileSize];
            for (int i = 0; i < charas.Count; i++)
                ReadPart(charas[i].InnerText.Trim(), bin, subHeaderSize + charaSize * i, charaSize);
            for (int i = 0; i < palets.Count; i++)
                ReadPart(palets[i].InnerText.Trim(), bin, i == 0 ? subPalet0Pos : subPaletPos + paletSize * (i - 1), paletSize);

            int n = 0;
            foreach (string line in anime.InnerText.Split('\n'))
            {
                if (line.Trim().Length == 0) continue;
                string[] f = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                int duration, chara, palet;
                if (f.Length != 4 || !int.TryParse(f[0], out duration) || !int.TryParse(f[1], out chara) || !int.TryParse(f[2], out palet)
                    || duration < 1 || duration > 255 || !(f[3] == "N" || f[3] == "H" || f[3] == "V" || f[3] == "HV"))
                    throw new FormatException(xmlFile + ": malformed animation line \"" + line.Trim() + "\"");
                if (chara < 0 || chara >= charas.Count) throw new FormatException(xmlFile + ": frame " + chara + " is not in character_array");
                if (palet < 0 || palet >= palets.Count) throw new FormatException(xmlFile + ": palette " + palet + " is not in palette_array");
                int token = duration | (chara << 8) | (palet << 11) | (f[3].Contains("H") ? 0x4000 : 0) | (f[3].Contains("V") ? 0x8000 : 0);
                WriteToken(bin, subSeqPos + 2 * n++, token);
            }
            WriteToken(bin, subSeqPos + 2 * n, anime.GetAttribute("loop_mode") == "stop" ? 0x0100 : 0x0000);
            File.WriteAllBytes(binFile, bin);
        }

        static void ReadPart(string file, byte[] data, int pos, int size)
        {
            byte[] part = File.ReadAllBytes(file);
            if (part.Length != size) throw new InvalidDataException(file + ": size is not " + size + " bytes");
            Array.Copy(part, 0, data, pos, size);
        }

        static void WriteToken(byte[] data, int pos, int token)
        {
            data[pos] = (byte)token;
            data[pos + 1] = (byte)(token >> 8);
        }

        //////////////////////////////////////////////////////////////////////////////
        //  概要      : bsf に従い、ベースバナーとサブバナーから TWL バナーを作成
        //////////////////////////////////////////////////////////////////////////////
        static void CreateTWLBnr(string bsfFile, string bnrFile)
        {
            string baseFile = null;
            string animeFile = null;
            foreach (string line in File.ReadAllLines(bsfFile))
            {
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                string key = line.Substring(0, colon).Trim();
                if (key == "Base") baseFile = line.Substring(colon + 1).Trim();
                if (key == "Anime") animeFile = line.Substring(colon + 1).Trim();
            }
            if (baseFile == null || animeFile == null) throw new InvalidDataException(bsfFile + ": Base and Anime are needed");

            byte[] baseBnr = File.ReadAllBytes(baseFile);
            byte[] sub = File.ReadAllBytes(animeFile);
            if (baseBnr.Length < bnrAnimePos) throw new InvalidDataException(baseFile + ": too short for a banner");
            if (sub.Length != subFileSize) throw new InvalidDataException(animeFile + ": not a sub banner");

            byte[] bnr = new byte[bnrFileSize];
            Array.Copy(baseBnr, 0x20, bnr, 0x20, bnrAnimePos - 0x20);
            Array.Copy(sub, subHeaderSize, bnr, bnrAnimePos, subFileSize - subHeaderSize);
            WriteToken(bnr, 0, 0x0103);
            WriteToken(bnr, 0x02, Crc16(bnr, 0x20, 0x840));
            WriteToken(bnr, 0x04, Crc16(bnr, 0x20, 0x940));
            WriteToken(bnr, 0x06, Crc16(bnr, 0x20, 0xA40));
            WriteToken(bnr, 0x08, Crc16(bnr, bnrAnimePos, bnrFileSize));
            File.WriteAllBytes(bnrFile, bnr);
        }

        // CRC-16 (多項式 0xA001 反転, 初期値 0xFFFF)  start から end の手前まで
        static int Crc16(byte[] data, int start, int end)
        {
            int crc = 0xFFFF;
            for (int i = start; i < end; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = ((crc & 1) != 0) ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc;
        }
    }
}
