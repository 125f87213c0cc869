/*
 * Edits the animation sequence as plain text through edit.txt in the shared work folder. On load,
 * the first line chooses loop or stop, and the remaining lines fill the text box. OK writes the
 * choice and every text line back in UTF-16LE and then closes; Cancel or Escape closes without
 * writing. edit.txt must exist before the dialog is shown.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace TWL_Banner_Viewer
{
    public class SequenceEditor : Form
    {
        public Form1 form1;
        private GroupBox groupBox1;
        private RadioButton loopRadioButton;
        private RadioButton stopRadioButton;
        private Label label1;
        private TextBox seqTextBox;
        private Button okBtn;
        private Button cancelBtn;

        public SequenceEditor()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.loopRadioButton = new System.Windows.Forms.RadioButton();
            this.stopRadioButton = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.seqTextBox = new System.Windows.Forms.TextBox();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.loopRadioButton);
            this.groupBox1.Controls.Add(this.stopRadioButton);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(240, 45);
            this.groupBox1.Text = "At the end";
            // 
            // loopRadioButton
            // 
            this.loopRadioButton.Location = new System.Drawing.Point(12, 17);
            this.loopRadioButton.Name = "loopRadioButton";
            this.loopRadioButton.Size = new System.Drawing.Size(100, 20);
            this.loopRadioButton.Text = "loop";
            // 
            // stopRadioButton
            // 
            this.stopRadioButton.Location = new System.Drawing.Point(124, 17);
            this.stopRadioButton.Name = "stopRadioButton";
            this.stopRadioButton.Size = new System.Drawing.Size(100, 20);
            this.stopRadioButton.Text = "stop";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 64);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(240, 30);
            this.label1.Text = "One line a token: DURATION FRAME\n(duration in 1/60 s, frame 0 to 7)";
            // 
            // seqTextBox
            // 
            this.seqTextBox.AcceptsReturn = true;
            this.seqTextBox.Location = new System.Drawing.Point(12, 97);
            this.seqTextBox.Multiline = true;
            this.seqTextBox.Name = "seqTextBox";
            this.seqTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.seqTextBox.Size = new System.Drawing.Size(240, 200);
            // 
            // okBtn
            // 
            this.okBtn.Location = new System.Drawing.Point(96, 306);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(75, 23);
            this.okBtn.Text = "OK";
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.Location = new System.Drawing.Point(177, 306);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(75, 23);
            this.cancelBtn.Text = "Cancel";
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // SequenceEditor
            // 
            this.CancelButton = this.cancelBtn;
            this.ClientSize = new System.Drawing.Size(264, 341);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.seqTextBox);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.cancelBtn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SequenceEditor";
            this.ShowInTaskbar = false;
            this.Text = "Sequence editor";
            this.Load += new System.EventHandler(this.SequenceEditor_Load);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : シーケンス編集用ファイル (1 行目 loop/stop、以降 DURATION FRAME) の読み込み
        //
        //////////////////////////////////////////////////////////////////////////////
        private void SequenceEditor_Load(object sender, EventArgs e)
        {
            string[] lines = File.ReadAllLines(Form1.workFolderPath + Form1.editTxt, Encoding.GetEncoding("UTF-16LE"));
            string[] seqLines = new string[lines.Length - 1];

            // Anything other than exactly "stop" on the first line selects loop.
            stopRadioButton.Checked = (lines[0] == "stop");
            loopRadioButton.Checked = !stopRadioButton.Checked;
            Array.Copy(lines, 1, seqLines, 0, seqLines.Length);
            seqTextBox.Lines = seqLines;
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : OK 編集内容をシーケンス編集用ファイルに書き戻して閉じる
        //
        //////////////////////////////////////////////////////////////////////////////
        private void okBtn_Click(object sender, EventArgs e)
        {
            StreamWriter writer = new StreamWriter(Form1.workFolderPath + Form1.editTxt, false, Encoding.GetEncoding("UTF-16LE"));
            // Writes the same layout that Load reads, so the file can be reopened; the token lines
            // are not checked here.
            writer.WriteLine(loopRadioButton.Checked ? "loop" : "stop");
            foreach (string line in seqTextBox.Lines)
            {
                writer.WriteLine(line);
            }
            writer.Close();
            Close();
        }

        //キャンセル ファイルはそのまま
        private void cancelBtn_Click(object sender, EventArgs e)
        {
            // Closing without writing leaves edit.txt as it was.
            Close();
        }
    }
}
