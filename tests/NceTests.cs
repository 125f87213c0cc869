/*
 * Drives the banner editor's .nce import through a run that answers modal dialogs, then checks
 * what reaches the saved banner. Each test builds banner bytes with Data and opens them with
 * EditorTests.Edit. It passes steps that answer the dialogs in the order they open, and messages
 * collects each message box text for the asserts. The first test loads a good .nce both by drop
 * and by button1. The second feeds one the converter refuses, and the third drops a .txt file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TWL_Banner_Viewer;
using Xunit;

namespace TWLBannerViewer.Tests
{
    public class NceTests
    {
        [Fact]
        public void ImportedNceShowsItsFramesAndApplyWritesThemLeavingItsFolderClean()
        {
            string folder = Data.NewFolder();
            string nceFolder = Data.NewFolder();
            // A sequence entry packs two values: the sequence editor shows 20 | 1 << 8 as the line
            // "20 1", low byte first.
            byte[] opened = Data.Banner(2, new ushort[] { 10, 20 | 1 << 8 }, 0);
            string bnr = Data.Save(folder, "two.bnr", opened);
            //.nce はサブバナーと同じ配置 (ヘッダ 0x20 バイト + キャラ・パレット・シーケンス)
            byte[] source = Data.Banner(4, new ushort[] { 30 | 3 << 8, 40, 50 | 2 << 8 }, 0x0100);
            // A 0x20-byte header is followed by 0x1180 bytes copied from the source banner,
            // starting at its cell data, so the .nce carries the source's frames, palette and
            // sequence.
            byte[] nce = new byte[0x11A0];
            Array.Copy(source, Data.CellPos, nce, 0x20, nce.Length - 0x20);
            string ncePath = Data.Save(nceFolder, "anim.nce", nce);
            string saved = Path.Combine(folder, "saved.bnr");
            List<string> messages = new List<string>();
            Bitmap[] byButton = null, byDrop = null;
            // After the editor closes, form1's Save As opens a save dialog. The later steps
            // answer, in opening order, the two confirmations (both expected to be message 15),
            // the open dialog for anim.nce and the save dialog for saved.bnr.
            EditorTests.Edit(bnr, form1 => Ui.Click(form1, "saveAsToolStripMenuItem"),
                EditorTests.Editor(d =>
                {
                    Ui.Drop(d, "button1_DragDrop", ncePath);
                    byDrop = EditorTests.Frames(d);
                    ((Button)Ui.Field(typeof(IconAnimeDialog), d, "button1")).PerformClick();
                    byButton = EditorTests.Frames(d);
                    d.applyBtn.PerformClick();
                }),
                Ui.Message(DialogResult.Yes, messages), Ui.Message(DialogResult.Yes, messages), Ui.File(ncePath),
                Ui.File(saved));

            Assert.Equal(new[] { Ui.MessageText(15), Ui.MessageText(15) }, messages);
            foreach (Bitmap[] frames in new[] { byDrop, byButton })
            {
                // Frames 0 to 3 must match the source's pixel pattern mapped through the source
                // palette, and a null frame 4 shows no extra frame was added.
                for (int f = 0; f < 4; f++) EditorTests.AssertFrame(frames[f], (x, y) => (x + y + f) % 16, c => Data.Rgb(Data.Get(source, Data.PaletPos + 2 * c)));
                Assert.Null(frames[4]);
            }
            // The .nce folder must still hold only the .nce, so the import left no files beside
            // it.
            Assert.Equal(new[] { ncePath }, Directory.GetFiles(nceFolder));
            byte[] result = File.ReadAllBytes(saved);
            ApplyTests.AssertBanner(result, opened);
            // Each frame takes 0x200 bytes, as the offsets in the next test show, so the four
            // imported frames fill 4 × 0x200 = 0x800 bytes.
            Assert.Equal(new ArraySegment<byte>(source, Data.CellPos, 0x800), new ArraySegment<byte>(result, Data.CellPos, 0x800));
            // The saved sequence is the source's three entries followed by its last word 0x0100,
            // not the opened banner's 0.
            Assert.Equal(new[] { 30 | 3 << 8, 40, 50 | 2 << 8, 0x0100 }, ApplyTests.Sequence(result, 4));
        }

        [Fact]
        public void AnNceTheConverterRefusesLeavesTheWorkFilesAndTheEditedFrames()
        {
            string folder = Data.NewFolder();
            string nceFolder = Data.NewFolder();
            byte[] opened = Data.Banner(2, new ushort[] { 10, 20 | 1 << 8 }, 0);
            string bnr = Data.Save(folder, "two.bnr", opened);
            string bmp = Data.Save(folder, "new.bmp", Data.Bmp(32, 4, (x, y) => x / 2, c => Data.Rgb(Data.Get(opened, Data.PaletPos + 2 * c))));
            // 100 zero bytes, which the editor must refuse with message 0.
            string ncePath = Data.Save(nceFolder, "bad.nce", new byte[100]);
            string saved = Path.Combine(folder, "saved.bnr");
            List<string> messages = new List<string>();
            List<string> workFiles = new List<string>();
            // Each time it runs, records which of the two work files exist in Form1's work folder,
            // joined by a space.
            Action kept = () => workFiles.Add(string.Join(" ", new[] { Form1.outputXml, Form1.outputBin }.Where(f => File.Exists(Form1.workFolderPath + f))));
            // Steps in opening order: the bitmap for Insert, then for the drop a Yes and an OK on
            // the refusal. Then for button1 a Yes, its open dialog and an OK on the refusal, and
            // finally the save dialog.
            EditorTests.Edit(bnr, form1 => Ui.Click(form1, "saveAsToolStripMenuItem"),
                EditorTests.Editor(d =>
                {
                    Ui.Click(d, "insertToolStripMenuItem");
                    Ui.Drop(d, "button1_DragDrop", ncePath);
                    kept();
                    ((Button)Ui.Field(typeof(IconAnimeDialog), d, "button1")).PerformClick();
                    kept();
                    d.applyBtn.PerformClick();
                }),
                Ui.File(bmp), Ui.Message(DialogResult.Yes, messages), Ui.Message(DialogResult.OK, messages),
                Ui.Message(DialogResult.Yes, messages), Ui.File(ncePath), Ui.Message(DialogResult.OK, messages),
                Ui.File(saved));

            Assert.StartsWith(Ui.MessageText(0), messages[1]);
            Assert.StartsWith(Ui.MessageText(0), messages[3]);
            Assert.Equal(new[] { ncePath }, Directory.GetFiles(nceFolder));
            // Both refusals must keep output.xml and output.bin in the work folder.
            Assert.Equal(new[] { "output.xml output.bin", "output.xml output.bin" }, workFiles);
            //挿入したフレームは残り、シーケンスは 3 フレームの既定のもの
            byte[] result = File.ReadAllBytes(saved);
            // The inserted frame takes the first 0x200 bytes, so the opened banner's two frames
            // (0x400 bytes) sit shifted by 0x200.
            Assert.Equal(new ArraySegment<byte>(opened, Data.CellPos, 0x400), new ArraySegment<byte>(result, Data.CellPos + 0x200, 0x400));
            // The three entries carry 20 in the low byte and 0, 1, 2 in the high byte.
            Assert.Equal(new[] { 20, 20 | 1 << 8, 20 | 2 << 8, 0 }, ApplyTests.Sequence(result, 4));
        }

        [Fact]
        public void DroppingAFileThatIsNotAnNceShowsMessage6()
        {
            string folder = Data.NewFolder();
            string bnr = Data.Save(folder, "two.bnr", Data.Banner(2, new ushort[] { 10, 20 | 1 << 8 }, 0));
            // Same size as the good .nce but named .txt, and the drop must still be refused with
            // message 6 after the message 15 confirmation.
            string text = Data.Save(folder, "anim.txt", new byte[0x11A0]);
            List<string> messages = new List<string>();
            Bitmap[] frames = null;
            EditorTests.Edit(bnr, null,
                EditorTests.Editor(d =>
                {
                    Ui.Drop(d, "button1_DragDrop", text);
                    frames = EditorTests.Frames(d);
                    d.cancelBtn.PerformClick();
                }),
                Ui.Message(DialogResult.Yes, messages), Ui.Message(DialogResult.OK, messages));

            Assert.Equal(new[] { Ui.MessageText(15), Ui.MessageText(6) }, messages);
            // The two-frame banner must not gain a third frame.
            Assert.Null(frames[2]);
        }
    }
}
