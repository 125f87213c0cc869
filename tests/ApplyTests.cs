using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using TWL_Banner_Viewer;
using Xunit;

namespace TWLBannerViewer.Tests
{
    public class ApplyTests
    {
        // 保存されたバナーが正しい TWL バナーで、ベース部分が元のバナーと同じこと
        internal static void AssertBanner(byte[] saved, byte[] opened)
        {
            Assert.Equal(Data.BnrSize, saved.Length);
            Assert.Equal(0x0103, Data.Get(saved, 0));
            Assert.Equal(Data.Crc16(saved, 0x20, 0x840), Data.Get(saved, 2));
            Assert.Equal(Data.Crc16(saved, 0x20, 0x940), Data.Get(saved, 4));
            Assert.Equal(Data.Crc16(saved, 0x20, 0xA40), Data.Get(saved, 6));
            Assert.Equal(Data.Crc16(saved, Data.CellPos, Data.BnrSize), Data.Get(saved, 8));
            Assert.Equal(new ArraySegment<byte>(opened, 0x20, Data.CellPos - 0x20), new ArraySegment<byte>(saved, 0x20, Data.CellPos - 0x20));
        }

        internal static int[] Sequence(byte[] bnr, int count)
        {
            int[] seq = new int[count];
            for (int i = 0; i < count; i++) seq[i] = Data.Get(bnr, Data.SeqPos + 2 * i);
            return seq;
        }

        [Fact]
        public void ApplyRebuildsTheBannerThroughTheConverterAndSaveAsWritesIt()
        {
            string folder = Data.NewFolder();
            byte[] opened = Data.Banner(2, new ushort[] { 10, 20 | 1 << 8 }, 0x0100);
            string bnr = Data.Save(folder, "two.bnr", opened);
            string bmp = Data.Save(folder, "new.bmp", Data.Bmp(32, 4, (x, y) => y / 2, c => Data.Rgb(Data.Get(opened, Data.PaletPos + 2 * c))));
            string saved = Path.Combine(folder, "saved.bnr");
            bool changedAfterApply = false, enabledAfterEditor = false;
            EditorTests.Edit(bnr, form1 =>
                {
                    changedAfterApply = Form1.isChangedFromSave;
                    enabledAfterEditor = form1.Enabled;
                    Ui.Click(form1, "saveAsToolStripMenuItem");
                },
                EditorTests.Editor(d =>
                {
                    Ui.Drop(d, "pictureBox3_DragDrop", bmp);
                    d.applyBtn.PerformClick();
                }),
                Ui.File(saved));

            byte[] result = File.ReadAllBytes(saved);
            AssertBanner(result, opened);
            Assert.Equal(new ArraySegment<byte>(opened, Data.CellPos, 0x400), new ArraySegment<byte>(result, Data.CellPos, 0x400));
            for (int y = 0; y < 32; y++)
                for (int x = 0; x < 32; x++) Assert.Equal(y / 2, Data.Pixel(result, Data.CellPos + 0x400, x, y));
            Assert.Equal(new ArraySegment<byte>(opened, Data.PaletPos, 32), new ArraySegment<byte>(result, Data.PaletPos, 32));
            Assert.Equal(new[] { 20, 20 | 1 << 8, 20 | 2 << 8, 0 }, Sequence(result, 4));
            Assert.True(changedAfterApply);
            Assert.True(enabledAfterEditor);
            Assert.False(Form1.isChangedFromSave);
        }

        [Fact]
        public void ApplyWithoutAnEditLeavesTheBannerUnchanged()
        {
            string folder = Data.NewFolder();
            string bnr = Data.Save(folder, "three.bnr", Data.Banner(3, new ushort[] { 5 | 2 << 8, 6, 7 | 1 << 8 | 0x4000 }, 0));
            //ファイル選択を取り消した上書き・挿入は編集ではない (シーケンスを既定に戻さない)
            Action<Form> cancel = form => form.DialogResult = DialogResult.Cancel;
            EditorTests.Edit(bnr, null,
                EditorTests.Editor(d =>
                {
                    Ui.Click(d, "overWriteToolStripMenuItem");
                    Ui.Click(d, "insertToolStripMenuItem");
                    d.applyBtn.PerformClick();
                }),
                cancel, cancel);

            Assert.False(Form1.isChangedFromSave);
            Assert.Equal(File.ReadAllBytes(bnr), File.ReadAllBytes(Form1.workFolderPath + Form1.tWLBnrFile));
        }

        [Fact]
        public void ApplyWithoutAnyFrameImageShowsMessage5AndChangesNothing()
        {
            string folder = Data.NewFolder();
            string bnr = Data.Save(folder, "one.bnr", Data.Banner(1, new ushort[] { 30 }, 0));
            List<string> messages = new List<string>();
            bool open = false;
            EditorTests.Edit(bnr, null,
                EditorTests.Editor(d =>
                {
                    Ui.Click(d, "deleteToolStripMenuItem");
                    d.applyBtn.PerformClick();
                    open = !d.IsDisposed;
                    d.cancelBtn.PerformClick();
                }),
                Ui.Message(DialogResult.OK, messages));

            Assert.Equal(new[] { Ui.MessageText(5) }, messages);
            Assert.True(open);
            Assert.Equal(File.ReadAllBytes(bnr), File.ReadAllBytes(Form1.workFolderPath + Form1.tWLBnrFile));
        }

        // Apply がコンバータのエラー (メッセージ 0) で失敗すると、エディタは開いたままで、Cancel で元のバナーに戻る
        static void AssertFailedApplyKeepsTheBanner(byte[] opened, string bnr, Action<IconAnimeDialog> beforeApply, Action<Form> sequenceEditor, string function, string detail)
        {
            List<string> messages = new List<string>();
            string caption = null;
            bool open = false;
            List<Action<Form>> steps = new List<Action<Form>>
            {
                EditorTests.Editor(d =>
                {
                    beforeApply(d);
                    d.applyBtn.PerformClick();
                    open = !d.IsDisposed;
                    d.cancelBtn.PerformClick();
                })
            };
            if (sequenceEditor != null) steps.Add(sequenceEditor);
            steps.Add(form => { caption = form.Text; Ui.Message(DialogResult.OK, messages)(form); });
            EditorTests.Edit(bnr, null, steps.ToArray());

            Assert.StartsWith(Ui.MessageText(0), messages[0]);
            Assert.Contains(detail, messages[0]);
            Assert.Contains(function, caption);
            Assert.True(open);
            Assert.Equal(opened, File.ReadAllBytes(Form1.workFolderPath + Form1.tWLBnrFile));
        }

        [Fact]
        public void AConverterErrorIsShownAsMessage0AndTheBannerIsKept()
        {
            string folder = Data.NewFolder();
            byte[] opened = Data.Banner(2, new ushort[] { 10, 20 | 1 << 8 }, 0);
            string bnr = Data.Save(folder, "two.bnr", opened);
            //シーケンスが無いフレームを使う: output.bin が作れない
            AssertFailedApplyKeepsTheBanner(opened, bnr, d => d.button9.PerformClick(),
                SequenceEditorTests.Answer("loop", new[] { "20 0", "20 5" }, "okBtn"), "CreateOutputBinFile", "frame 5");
            //開いたバナーが消えた: TWL バナーが作れない
            AssertFailedApplyKeepsTheBanner(opened, bnr, d => File.Delete(bnr), null, "CreateTWLBnr", bnr);
        }
    }
}
