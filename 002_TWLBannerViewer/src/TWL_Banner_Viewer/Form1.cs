/*
 * Opens a TWL banner, keeps a working copy in a temp work folder, and provides helpers that other
 * forms use through this instance. Those helpers read frame images, a palette and animation tokens
 * out of the working banner, write them back as XML, and convert between 32x32 16-colour BMP files
 * and the banner's tiled character format. Rebuilding a banner runs a converter executable that is
 * stored XOR-encoded in the assembly, in three steps: XML to output.bin, then banner.bsf pairing
 * the opened banner with output.bin, then a new twl.bnr. Frame data, palette brushes and flags are
 * static and shared, so GetCharacterDataFromBnr must run before XML or BMP output is built from
 * them.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

namespace TWL_Banner_Viewer
{
    public class Form1 : Form
    {
        //作業フォルダ (末尾はディレクトリ区切り文字)
        public static string workFolderPath;
        //作業ファイル名
        public static string tWLBnrFile = "twl.bnr";
        /// <summary>
        /// All file names here are relative to workFolderPath, and the converter runs with the work
        /// folder as its working directory, so names passed to it as arguments resolve there.
        /// </summary>
        public static string backupBnr = "twl_bak.bnr";
        public static string outputXml = "output.xml";
        public static string backupXml = "output_bak.xml";
        public static string tempOutputXml = "output_tmp.xml";
        public static string outputBin = "output.bin";
        public static string backupBin = "output_bak.bin";
        public static string editTxt = "edit.txt";
        public static string palet0Nbfp = "palet0.nbfp";
        public static string chara0Nbfp = "character0.nbfp";
        public static string bnrCnvtr = "bannercvtr.exe";
        public static string bnrBsf = "banner.bsf";
        public static string ntexCnv = "ntexconv.exe";
        public static string tXLib = "TXLib.dll";

        //アイコンアニメのキャラデータとパレット
        public static character[] character = new character[(int)bnr_format.max_CharacterNum];
        /// <summary>
        /// Display brushes for the 16 palette entries, rebuilt from paletData by CreatePalet.
        /// </summary>
        public static SolidBrush[] palet = new SolidBrush[16];
        public static int paletNum = 16;
        /// <summary>
        /// Replaced by the window's real DPI in the constructor; 96 only applies before that.
        /// </summary>
        public static float gDpiAdjustX = 96f;
        public static float gDpiAdjustY = 96f;
        /// <summary>
        /// Cleared by OpenBanner and by a completed Save As.
        /// </summary>
        public static bool isChangedFromSave = false;
        public static bool isDisplayChanged = false;
        /// <summary>
        /// Set by GetCharacterDataFromBnr from the sequence terminator and written out as loop_mode
        /// in the XML.
        /// </summary>
        public static bool isLoopAnime = true;

        //暗号化されたバナーコンバータ (ビルド時に stubs/bnrcnvtr から埋め込み)
        public byte[] BNRCONV_Data;
        /// <summary>
        /// Repeating key for decrypt: data byte i is XORed with key byte i mod key length.
        /// </summary>
        private static byte[] bnrCnvKey = Encoding.ASCII.GetBytes("TWLBannerViewer");

        //ユーザが開いたバナーのフルパス (コンバータのベースバナー)
        private string bnrFilePath = "";
        //現在のアイコンパレット (最後に読み込んだもの)
        private static byte[] paletData = new byte[(int)bnr_format.nbfp_file_size];
        //バナーのシーケンスデータ
        private ushort[] seqData = new ushort[(int)twl_bnr_format.max_cell];
        /// <summary>
        /// Count of tokens before the terminator as read by GetCharacterDataFromBnr; only
        /// seqData[0] to seqData[seqNum - 1] reach the XML.
        /// </summary>
        private int seqNum = 0;

        //メッセージ (添字 = メッセージ番号)
        private static string[] messageText = {
            "The banner converter reported an error.",
            "This file is not a TWL banner.",
            "", "", "",
            "No frame has an image yet.",
            "Only an .nce file can be dropped here.",
            "Only a .bmp file can be dropped here.",
            "The bitmap must be a 16-colour indexed BMP (4-bit, or 8-bit using colours 0 to 15).",
            "The bitmap must be 32x32 pixels.",
            "The palette differs from the other frames' palette. Use it for all frames?",
            "", "", "", "",
            "Importing an .nce replaces the current frames. Continue?",
        };
        /// <summary>
        /// Indexed by the level argument of the message methods: 0 error, 1 warning, 2 information;
        /// any other value throws IndexOutOfRangeException.
        /// </summary>
        private static MessageBoxIcon[] levelIcon = { MessageBoxIcon.Error, MessageBoxIcon.Warning, MessageBoxIcon.Information };

        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem iconSequenceEditorToolStripMenuItem;

        /// <summary>
        /// Allocates each frame's character and palette buffers once, so the Array.Copy calls in
        /// GetCharacterDataFromBnr always have destinations of the right size.
        /// </summary>
        static Form1()
        {
            for (int i = 0; i < character.Length; i++)
            {
                character[i].nbcData = new byte[(int)bnr_format.nbfc_file_size];
                character[i].nbpData = new byte[(int)bnr_format.nbfp_file_size];
            }
        }

        public Form1()
        {
            InitializeComponent();

            // Path.Combine adds no trailing separator, so one is appended; every work path below
            // is then built by plain concatenation with a file name.
            workFolderPath = Path.Combine(Path.GetTempPath(), "TWL Banner Viewer") + Path.DirectorySeparatorChar;
            // CreateDirectory does nothing when the folder already exists, so reopening the
            // program reuses it.
            Directory.CreateDirectory(workFolderPath);

            // Loads the encoded converter from the manifest resource; it stays encoded in memory
            // and is only decoded in RunBnrCnvtr.
            using (Stream stream = GetType().Assembly.GetManifestResourceStream("bannercvtr.bin"))
            {
                BNRCONV_Data = new byte[stream.Length];
                stream.Read(BNRCONV_Data, 0, BNRCONV_Data.Length);
            }
            using (Graphics g = CreateGraphics())
            {
                // The DPI is taken from this window's Graphics and stored in the shared static
                // fields.
                gDpiAdjustX = g.DpiX;
                gDpiAdjustY = g.DpiY;
            }
        }

        private void InitializeComponent()
        {
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.iconSequenceEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.iconSequenceEditorToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(384, 24);
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Text = "&Open...";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // saveAsToolStripMenuItem
            // 
            this.saveAsToolStripMenuItem.Enabled = false;
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Text = "Save &As...";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "E&xit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // iconSequenceEditorToolStripMenuItem
            // 
            this.iconSequenceEditorToolStripMenuItem.Enabled = false;
            this.iconSequenceEditorToolStripMenuItem.Name = "iconSequenceEditorToolStripMenuItem";
            this.iconSequenceEditorToolStripMenuItem.Text = "&Icon sequence editor...";
            this.iconSequenceEditorToolStripMenuItem.Click += new System.EventHandler(this.iconSequenceEditorToolStripMenuItem_Click);
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(384, 161);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Form1";
            this.Text = "TWL Banner Viewer";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 「開く」 TWL バナーを選んで開く
        //
        //////////////////////////////////////////////////////////////////////////////
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openBnrDialog = new OpenFileDialog();
            openBnrDialog.Title = "select TWL banner";
            openBnrDialog.Filter = "TWL Banner File (*.bnr)|*.bnr|All Files (*.*)|*.*";
            // On Cancel nothing changes; the dialog is disposed either way.
            if (openBnrDialog.ShowDialog() == DialogResult.OK)
            {
                OpenBanner(openBnrDialog.FileName);
            }
            openBnrDialog.Dispose();
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : バナーを作業フォルダへコピーし、アニメ部分を output.bin に書き出す
        //
        //  引数      : fileName　バナーファイル名
        //
        //////////////////////////////////////////////////////////////////////////////
        private void OpenBanner(string fileName)
        {
            byte[] bnr = File.ReadAllBytes(fileName);
            byte[] bin = new byte[(int)sub_bnr_format.file_size];

            // Only a file of exactly the TWL banner size whose first little-endian 16-bit word is
            // 0x0103 is accepted; anything else shows message 1 and leaves the current banner and
            // work files untouched.
            if ((bnr.Length != (int)twl_bnr_format.file_size) || (BitConverter.ToUInt16(bnr, 0) != 0x0103))
            {
                DisplayWarningMessage(fileName, 1, 1, "", "OpenBanner");
                return;
            }
            // From here on, the converters, the editing helpers and Save As all use this working
            // copy, not the user's file.
            File.WriteAllBytes(workFolderPath + tWLBnrFile, bnr);
            //キャラ・パレット・シーケンスはサブバナーと同じ並び (ヘッダ分ずらす)
            Array.Copy(bnr, (int)bnr_format.cell_pos, bin, (int)bnr_format.header_size, bin.Length - (int)bnr_format.header_size);
            // The first header_size bytes of bin stay zero; the rest mirrors the banner from
            // cell_pos onwards, so output.bin has the sub-banner layout before any conversion.
            File.WriteAllBytes(workFolderPath + outputBin, bin);

            // The full path is kept because banner.bsf names it as the base banner, and the
            // converter runs in the work folder, where a relative path would resolve differently.
            bnrFilePath = Path.GetFullPath(fileName);
            isChangedFromSave = false;
            this.Text = "TWL Banner Viewer - " + Path.GetFileName(fileName);
            // Save As and the sequence editor stay disabled until a valid banner has been opened.
            saveAsToolStripMenuItem.Enabled = true;
            iconSequenceEditorToolStripMenuItem.Enabled = true;
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 「名前を付けて保存」 作業フォルダのバナーを保存
        //
        //////////////////////////////////////////////////////////////////////////////
        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveBnrDialog = new SaveFileDialog();
            saveBnrDialog.Title = "save TWL banner";
            saveBnrDialog.Filter = "TWL Banner File (*.bnr)|*.bnr";
            if (saveBnrDialog.ShowDialog() == DialogResult.OK)
            {
                // Copies the working twl.bnr as it stands, overwriting an existing target; nothing
                // is rebuilt first.
                File.Copy(workFolderPath + tWLBnrFile, saveBnrDialog.FileName, true);
                isChangedFromSave = false;
            }
            saveBnrDialog.Dispose();
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : アイコンシーケンスエディタを開く
        //
        //////////////////////////////////////////////////////////////////////////////
        private void iconSequenceEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IconAnimeDialog iconAnimeDialog = new IconAnimeDialog();
            // The dialog gets this instance so that it can call the helpers below.
            iconAnimeDialog.form1 = this;
            iconAnimeDialog.ShowDialog();
            //ダイアログは Dispose で閉じるため、Mono ではこのウインドウが無効のまま残る
            this.Enabled = true;
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 作業フォルダのバナーからキャラデータ・パレット・シーケンスを取得
        //
        //////////////////////////////////////////////////////////////////////////////
        public void GetCharacterDataFromBnr()
        {
            // Reads the working copy, so a banner rebuilt by CreateTWLBnr is picked up rather than
            // the user's original.
            byte[] bnr = File.ReadAllBytes(workFolderPath + tWLBnrFile);
            // Stays 0 for an empty sequence, which makes frame 0 the last frame.
            int maxCharaID = 0;
            int i;

            //パレット0 (0x2240) を全キャラ共通のパレットとする
            Array.Copy(bnr, (int)bnr_format.anime_flag_pos, paletData, 0, paletData.Length);
            for (i = 0; i < character.Length; i++)
            {
                // Frame i's character data is the nbfc_file_size block that starts at cell_pos + i
                // * nbfc_file_size.
                Array.Copy(bnr, (int)bnr_format.cell_pos + (int)bnr_format.nbfc_file_size * i, character[i].nbcData, 0, character[i].nbcData.Length);
                // Each frame gets its own copy of the shared palette, so a later change to one
                // frame's nbpData does not affect the others.
                Array.Copy(paletData, character[i].nbpData, paletData.Length);
            }

            //シーケンスは表示時間 0 のトークンで終わる (0x0000 ループ / 0x0100 停止)
            isLoopAnime = true;
            // Reads little-endian 16-bit tokens until one has duration 0; if none has, seqNum ends
            // at seqData.Length and isLoopAnime stays true.
            for (seqNum = 0; seqNum < seqData.Length; seqNum++)
            {
                seqData[seqNum] = BitConverter.ToUInt16(bnr, (int)bnr_format.seq_data_pos + 2 * seqNum);
                // The low byte is the duration in ticks; zero marks the end of the sequence.
                if ((seqData[seqNum] & 0xFF) == 0)
                {
                    // Only 0x0100 means stop; 0x0000, or any other token whose low byte is zero,
                    // is taken as loop.
                    isLoopAnime = (seqData[seqNum] != 0x0100);
                    break;
                }
                // Bits 8-10 hold the frame number; e.g. token 0x0305 shows frame 3 for 5 ticks and
                // raises maxCharaID to at least 3.
                maxCharaID = Math.Max(maxCharaID, (seqData[seqNum] >> 8) & 7);
            }
            for (i = 0; i < character.Length; i++)
            {
                // Exactly one frame is flagged as last, and that flag limits how many characters
                // the XML lists.
                character[i].isLast = (i == maxCharaID);
            }
            // Rebuilds the brushes from the palette just copied into paletData.
            CreatePalet(ref palet, paletNum);
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 取得したキャラデータとシーケンスから output.xml を作成
        //
        //  引数      : filename　xml ファイル名
        //
        //////////////////////////////////////////////////////////////////////////////
        public void CreateOutputXmlFromCharacterData(string filename)
        {
            int i;
            string flip;

            StreamWriter writer = new StreamWriter(filename, false, Encoding.GetEncoding("UTF-16LE"));
            writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-16LE\"?>");
            writer.WriteLine("<banner>");
            writer.WriteLine("<character_array>");
            // Lists character0.nbfc up to the frame flagged isLast; if no frame is flagged, every
            // frame is listed.
            for (i = 0; i < character.Length; i++)
            {
                writer.WriteLine("\t<character>character" + i.ToString() + ".nbfc</character>");
                if (character[i].isLast) break;
            }
            writer.WriteLine("</character_array>");
            writer.WriteLine("<palette_array>");
            // Only a single palette entry, character0.nbfp, is written.
            writer.WriteLine("\t<palette>" + chara0Nbfp + "</palette>");
            writer.WriteLine("</palette_array>");
            writer.WriteLine("<animation loop_mode=\"" + (isLoopAnime ? "loop" : "stop") + "\">");
            // The terminator token itself is not written, because loop_mode above carries its
            // meaning.
            for (i = 0; i < seqNum; i++)
            {
                // Each token becomes "duration frame palette flip"; e.g. 0x4905 has duration 5,
                // frame 1 (bits 8-10), palette 1 (bits 11-13) and bit 14 set, so the line is "5 1
                // 1 H". Bit 15 adds V, and N is written when neither flip bit is set.
                flip = (((seqData[i] & 0x4000) != 0) ? "H" : "") + (((seqData[i] & 0x8000) != 0) ? "V" : "");
                writer.WriteLine("\t" + (seqData[i] & 0xFF) + " " + ((seqData[i] >> 8) & 7) + " " + ((seqData[i] >> 11) & 7) + " " + (flip.Length == 0 ? "N" : flip));
            }
            writer.WriteLine("</animation>");
            writer.WriteLine("</banner>");
            writer.Close();
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 現在のパレット (BGR555) から表示用ブラシを作成
        //
        //  引数      : palet　ブラシ配列 / paletNum　色数
        //
        //////////////////////////////////////////////////////////////////////////////
        public void CreatePalet(ref SolidBrush[] palet, int paletNum)
        {
            // Reads paletNum little-endian colours, two bytes each, from the shared paletData, so
            // paletNum must be at most 16 and must fit the brush array.
            for (int col = 0; col < paletNum; col++)
            {
                palet[col] = new SolidBrush(BGR555ToColor(BitConverter.ToUInt16(paletData, 2 * col)));
            }
        }

        //BGR555 (赤 = bit 0-4) の色
        private static Color BGR555ToColor(int bgr)
        {
            // Each 5-bit channel is shifted left by 3, giving 0 to 248; e.g. 0x7C1F has red 31,
            // green 0 and blue 31, so it becomes (248, 0, 248).
            return Color.FromArgb((bgr & 0x1F) << 3, ((bgr >> 5) & 0x1F) << 3, ((bgr >> 10) & 0x1F) << 3);
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : nbfp ファイルの読み込み (読んだパレットが現在のパレットになる)
        //
        //////////////////////////////////////////////////////////////////////////////
        public void readNbfpFile(string path, ref byte[] data)
        {
            byte[] nbfp = File.ReadAllBytes(path);
            // Only the first data.Length bytes are copied; a shorter file makes Array.Copy throw.
            Array.Copy(nbfp, data, data.Length);
            // The palette read here also replaces paletData, so the next CreatePalet shows it.
            Array.Copy(nbfp, paletData, paletData.Length);
        }

        //8x8 タイル並びのキャラデータで (x, y) の画素を持つバイト位置
        private static int CharaDataIndex(int x, int y)
        {
            // The 32x32 image is stored as 4x4 tiles of 8x8 pixels, each tile 32 bytes of 4-bit
            // pixels; e.g. (9, 10) lies in tile 1*4+1 = 5, row 2, byte 0, giving 5*32 + 2*4 + 0 =
            // 168.
            return ((y / 8) * 4 + x / 8) * 32 + (y % 8) * 4 + (x % 8) / 2;
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : キャラ i を 4bit 32x32 の BMP ファイルイメージにする
        //
        //  引数      : ImageData　0x276 バイトのバッファ / i　キャラ番号
        //
        //////////////////////////////////////////////////////////////////////////////
        public void CreateBmpFileFromCharacterData(ref byte[] ImageData, int i)
        {
            int x, y, col;
            Color color;

            // The buffer must hold at least 0x276 bytes: a 14-byte file header and a 40-byte info
            // header, 16 four-byte palette entries ending at 0x76 = 118, then 512 pixel bytes, so
            // 118 + 512 = 630 = 0x276. Clearing it leaves compression, resolution and the reserved
            // palette bytes at zero.
            Array.Clear(ImageData, 0, ImageData.Length);
            ImageData[0] = (byte)'B';
            ImageData[1] = (byte)'M';
            BitConverter.GetBytes(0x276).CopyTo(ImageData, 2);        //ファイルサイズ
            BitConverter.GetBytes(0x76).CopyTo(ImageData, 10);        //画素データの位置
            BitConverter.GetBytes(40).CopyTo(ImageData, 14);          //情報ヘッダサイズ
            BitConverter.GetBytes(32).CopyTo(ImageData, 18);          //幅
            BitConverter.GetBytes(32).CopyTo(ImageData, 22);          //高さ (ボトムアップ)
            ImageData[26] = 1;                                        //プレーン数
            ImageData[28] = 4;                                        //4bit
            BitConverter.GetBytes(512).CopyTo(ImageData, 34);         //画素データサイズ
            BitConverter.GetBytes(16).CopyTo(ImageData, 46);          //色数
            for (col = 0; col < 16; col++)
            {
                // Palette entries are written in B, G, R order, with the fourth byte left zero by
                // the clear above.
                color = BGR555ToColor(BitConverter.ToUInt16(character[i].nbpData, 2 * col));
                ImageData[54 + 4 * col] = color.B;
                ImageData[55 + 4 * col] = color.G;
                ImageData[56 + 4 * col] = color.R;
            }
            for (y = 0; y < 32; y++)
            {
                for (x = 0; x < 32; x++)
                {
                    // Each character byte holds two pixels.
                    col = character[i].nbcData[CharaDataIndex(x, y)];
                    // Character data keeps even x in the low nibble, while BMP puts the left pixel
                    // in the high nibble, so the nibbles are swapped here.
                    col = (x % 2 == 0) ? (col & 0xF) << 4 : col >> 4;
                    ImageData[0x76 + (31 - y) * 16 + x / 2] |= (byte)col;
                }
            }
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 32x32 のインデックスカラー BMP から nbfc (キャラ) と nbfp (パレット) を
        //              同じ名前で作成 (SDK の ntexconv の代わり)
        //
        //  引数      : bmpPath　BMP ファイル名
        //
        //  返値      : true 成功 / false 扱えない BMP
        //
        //////////////////////////////////////////////////////////////////////////////
        public bool CreateBGFfromBMP(string bmpPath)
        {
            byte[] bmp = File.ReadAllBytes(bmpPath);
            byte[] nbfc = new byte[(int)bnr_format.nbfc_file_size];
            byte[] nbfp = new byte[(int)bnr_format.nbfp_file_size];
            // Header fields are read before validation, so a file too short to hold them throws
            // instead of showing a message.
            int bpp = BitConverter.ToUInt16(bmp, 28);
            int offset = BitConverter.ToInt32(bmp, 10);
            // The palette starts after the 14-byte file header plus the info-header size stored at
            // offset 14.
            int paletPos = 14 + BitConverter.ToInt32(bmp, 14);
            int colorNum = BitConverter.ToInt32(bmp, 46);
            int x, y, col;

            // Only uncompressed images (the field at offset 30 is 0) of 32x32 pixels at 4 or 8
            // bits are accepted; anything else shows message 8 and writes nothing.
            if (((bpp != 4) && (bpp != 8)) || (BitConverter.ToInt32(bmp, 18) != 32) || (BitConverter.ToInt32(bmp, 22) != 32) || (BitConverter.ToInt32(bmp, 30) != 0))
            {
                DisplayWarningMessage(bmpPath, 8, 1, "", "CreateBGFfromBMP");
                return false;
            }
            for (y = 0; y < 32; y++)
            {
                for (x = 0; x < 32; x++)
                {
                    //1 行は 32 画素 x bpp / 8 = 4 x bpp バイト、ボトムアップ
                    col = bmp[offset + (31 - y) * (4 * bpp) + x * bpp / 8];
                    // In 4-bit data the even-x pixel is the high nibble of its byte.
                    if (bpp == 4) col = (x % 2 == 0) ? col >> 4 : col & 0xF;
                    // Only 8-bit images can exceed 15; a single pixel using colour 16 or higher
                    // rejects the whole file before any output is written.
                    if (col > 15)
                    {
                        DisplayWarningMessage(bmpPath, 8, 1, "", "CreateBGFfromBMP");
                        return false;
                    }
                    // Stored with even x in the low nibble, the reverse of BMP, which matches
                    // CreateBmpFileFromCharacterData.
                    nbfc[CharaDataIndex(x, y)] |= (byte)((x % 2 == 0) ? col : col << 4);
                }
            }
            // A used-colour count of 0 means the full table, and counts above 16 are capped, so at
            // most 16 entries are converted and the rest of nbfp stays zero.
            if ((colorNum == 0) || (colorNum > 16)) colorNum = 16;
            for (col = 0; col < colorNum; col++)
            {
                //RGBQUAD (B, G, R, 0) → BGR555
                int bgr = (bmp[paletPos + 4 * col + 2] >> 3) | ((bmp[paletPos + 4 * col + 1] >> 3) << 5) | ((bmp[paletPos + 4 * col] >> 3) << 10);
                // Each 8-bit channel keeps its top 5 bits; e.g. R 255, G 128, B 0 gives 31 | 16 <<
                // 5 = 0x021F, stored low byte first.
                nbfp[2 * col] = (byte)bgr;
                nbfp[2 * col + 1] = (byte)(bgr >> 8);
            }
            // Both outputs go next to the BMP with the same base name and overwrite existing
            // files.
            File.WriteAllBytes(Path.ChangeExtension(bmpPath, ".nbfc"), nbfc);
            File.WriteAllBytes(Path.ChangeExtension(bmpPath, ".nbfp"), nbfp);
            return true;
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 2 つのファイルが同じ内容か
        //
        //////////////////////////////////////////////////////////////////////////////
        public bool IsSameFile(string fileA, string fileB)
        {
            // A missing file makes the result false; both files are read fully into memory to
            // compare them.
            return File.Exists(fileA) && File.Exists(fileB) && File.ReadAllBytes(fileA).SequenceEqual(File.ReadAllBytes(fileB));
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 画像のある最後のピクチャボックスのキャラを最終キャラにする
        //
        //  返値      : 最終キャラ番号 (画像が無ければ -1)
        //
        //////////////////////////////////////////////////////////////////////////////
        public int SetMaxCharaIDFromPicBox()
        {
            // Stays -1 when no frame has an image, so then no frame is flagged as last.
            int maxCharaID = -1;
            int i;
            for (i = 0; i < character.Length; i++)
            {
                // The highest index with an image wins even if lower frames are empty; every
                // frame's picBox must be set before this runs.
                if (character[i].picBox.Image != null) maxCharaID = i;
            }
            for (i = 0; i < character.Length; i++)
            {
                character[i].isLast = (i == maxCharaID);
            }
            return maxCharaID;
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 警告メッセージ表示
        //
        //  引数      : detail　詳細 / msgNo　メッセージ番号 / level　0 エラー 1 警告 2 情報
        //            : tool, function　発生元
        //
        //////////////////////////////////////////////////////////////////////////////
        public void DisplayWarningMessage(string detail, int msgNo, int level, string tool, string function)
        {
            // msgNo indexes messageText; several slots are empty strings, so those messages show
            // only the detail text.
            string text = messageText[msgNo];
            string title = "TWL Banner Viewer";
            if (detail.Length != 0) text = text + "\n\n" + detail;
            // An empty tool or function leaves that part out of the title.
            if (tool.Length != 0) title = title + " - " + tool;
            if (function.Length != 0) title = title + " (" + function + ")";
            MessageBox.Show(text, title, MessageBoxButtons.OK, levelIcon[level]);
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 確認メッセージ表示 (問いかけのメッセージは はい/いいえ)
        //
        //  返値      : 押されたボタン
        //
        //////////////////////////////////////////////////////////////////////////////
        public DialogResult DisplayConfirmationMessage(int msgNo, int level)
        {
            string text = messageText[msgNo];
            // Messages ending in "?" (currently 10 and 15) get Yes/No buttons; all others get OK
            // only.
            return MessageBox.Show(text, "TWL Banner Viewer", text.EndsWith("?") ? MessageBoxButtons.YesNo : MessageBoxButtons.OK, levelIcon[level]);
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 埋め込まれたバナーコンバータの復号
        //
        //////////////////////////////////////////////////////////////////////////////
        public byte[] decrypt(byte[] data)
        {
            byte[] plain = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                // Plain XOR with the repeating key, so running it twice gives back the input.
                plain[i] = (byte)(data[i] ^ bnrCnvKey[i % bnrCnvKey.Length]);
            }
            return plain;
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : バナーコンバータを作業フォルダで実行
        //
        //  引数      : arguments　引数 / function　呼び出し元 (エラー表示用)
        //
        //  返値      : true 成功 / false 失敗 (メッセージ 0 を表示済み)
        //
        //////////////////////////////////////////////////////////////////////////////
        private bool RunBnrCnvtr(string arguments, string function)
        {
            string pBnrCnvtrPath = workFolderPath + bnrCnvtr;
            string tBnrCnvtrError;

            // The decoded converter is written again on every call, replacing the copy from the
            // previous run.
            File.WriteAllBytes(pBnrCnvtrPath, decrypt(BNRCONV_Data));
            Process process = new Process();
            process.StartInfo.FileName = pBnrCnvtrPath;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            // Success is judged from stderr alone: any output there counts as failure, and the
            // exit code is not read.
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.Arguments = arguments;
            process.StartInfo.WorkingDirectory = workFolderPath;
            process.Start();
            // Stderr is read to its end before WaitForExit, so the child cannot block on a full
            // pipe while this thread waits.
            tBnrCnvtrError = process.StandardError.ReadToEnd();
            process.WaitForExit();
            if (tBnrCnvtrError.Length == 0) return true;
            // The converter's error text becomes the detail of message 0.
            DisplayWarningMessage(tBnrCnvtrError, 0, 1, bnrCnvtr, function);
            return false;
        }

        //xml から output.bin (サブバナー) を作成
        public bool CreateOutputBinFile(string xml)
        {
            // The output name is relative, so the file lands in the work folder; the XML path is
            // quoted so that it may contain spaces.
            return RunBnrCnvtr("-o " + outputBin + " \"" + xml + "\"", "CreateOutputBinFile");
        }

        //バナー作成用の banner.bsf を作成
        public bool CreateBSF()
        {
            // Base is the user's original banner by full path, and Anime is output.bin relative to
            // the work folder; this returns true whenever it finishes, and an I/O error throws
            // instead.
            File.WriteAllLines(workFolderPath + bnrBsf, new string[] { "Base : " + bnrFilePath, "Anime : " + outputBin });
            return true;
        }

        //banner.bsf から TWL バナーを作成
        public bool CreateTWLBnr()
        {
            // Overwrites the working twl.bnr with the banner built from banner.bsf, so
            // CreateOutputBinFile and CreateBSF must run first.
            return RunBnrCnvtr("-o " + tWLBnrFile + " " + bnrBsf, "CreateTWLBnr");
        }
    }
}
