/*
 * Checks the sequence editor opened by the banner editor's button9: what lines it shows for a
 * banner's sequence, and what OK or Cancel does to the saved banner and the work file. Answer
 * fills in and closes the editor and keeps the lines it found in a static field, which the asserts
 * read after the run.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TWL_Banner_Viewer;
using Xunit;

namespace TWLBannerViewer.Tests
{
    public class SequenceEditorTests
    {
        /// <summary>
        /// Shared by both tests, which run one at a time. Ui.Run fails unless every step ran, so
        /// when the asserts read it, it was set by the same test's Answer.
        /// </summary>
        static string[] shown;

        // シーケンスエディタに答える: 表示された行を shown に残し、loop/stop と行を入れて button を押す
        internal static Action<Form> Answer(string mode, string[] lines, string button)
        {
            return form =>
            {
                TextBox text = (TextBox)Ui.Field(typeof(SequenceEditor), form, "seqTextBox");
                // Read before the lines are replaced, so it holds what the editor built from the
                // banner.
                shown = text.Lines;
                ((RadioButton)Ui.Field(typeof(SequenceEditor), form, mode + "RadioButton")).Checked = true;
                text.Lines = lines;
                ((Button)Ui.Field(typeof(SequenceEditor), form, button)).PerformClick();
            };
        }

        [Fact]
        public void SequenceEditorChangesTheOrderDurationsAndLoopModeOfTheSavedBanner()
        {
            string folder = Data.NewFolder();
            byte[] opened = Data.Banner(2, new ushort[] { 10, 20 | 1 << 8 }, 0);
            string bnr = Data.Save(folder, "two.bnr", opened);
            string saved = Path.Combine(folder, "saved.bnr");
            EditorTests.Edit(bnr, form1 => Ui.Click(form1, "saveAsToolStripMenuItem"),
                EditorTests.Editor(d =>
                {
                    d.button9.PerformClick();
                    d.applyBtn.PerformClick();
                }),
                Answer("stop", new[] { "45 1", "15 0" }, "okBtn"),
                Ui.File(saved));

            // Each entry shows as low byte then high byte, so 10 and 20 | 1 << 8 become "10 0" and
            // "20 1". Likewise "45 1" is written back as 45 | 1 << 8.
            Assert.Equal(new[] { "10 0", "20 1" }, shown);
            byte[] result = File.ReadAllBytes(saved);
            ApplyTests.AssertBanner(result, opened);
            // Stop mode clears Form1.isLoopAnime, and the saved sequence ends in 0x0100 although
            // the opened one ended in 0.
            Assert.Equal(new[] { 45 | 1 << 8, 15, 0x0100 }, ApplyTests.Sequence(result, 3));
            Assert.False(Form1.isLoopAnime);
        }

        [Fact]
        public void SequenceEditorCancelLeavesOutputXmlAsItWas()
        {
            string folder = Data.NewFolder();
            string bnr = Data.Save(folder, "two.bnr", Data.Banner(2, new ushort[] { 10 | 1 << 8, 20 }, 0x0100));
            byte[] before = null, after = null;
            EditorTests.Edit(bnr, null,
                EditorTests.Editor(d =>
                {
                    // output.xml is read before and after the editor is opened and cancelled, and
                    // the two reads must be byte-identical.
                    before = File.ReadAllBytes(Form1.workFolderPath + Form1.outputXml);
                    d.button9.PerformClick();
                    after = File.ReadAllBytes(Form1.workFolderPath + Form1.outputXml);
                    d.cancelBtn.PerformClick();
                }),
                Answer("loop", new[] { "1 0" }, "cancelBtn"));

            Assert.Equal(new[] { "10 1", "20 0" }, shown);
            Assert.Equal(before, after);
        }
    }
}
