/*
 * Runs a fixed-size dialog for editing up to eight 32×32 icon frames and the animation sequence
 * stored with a banner file. On Load it removes old backups, asks the owning form1 to pull frame
 * data out of the banner, round-trips each frame through a BMP conversion, paints it, and then
 * writes backup copies of the banner, xml and bin files. Every frame lives in the static
 * Form1.character array; the handlers for overwrite, insert, delete, BMP drops and NCE import all
 * change that array and set Form1.isDisplayChanged. Apply rebuilds the banner through MakeBanner,
 * and Cancel copies the backups back. Both then delete the temporary files and dispose the dialog,
 * so form1 must be assigned before the dialog is shown.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

namespace TWL_Banner_Viewer
{
    public class IconAnimeDialog : Form
    {
        /// <summary>
        /// Rebuilds the banner from the current frames and closes the dialog; see applyBtn_Click.
        /// </summary>
        public Button applyBtn;
        /// <summary>
        /// Restores the backups made during Load and closes the dialog without rebuilding anything.
        /// </summary>
        public Button cancelBtn;
        /// <summary>
        /// Opens the SequenceEditor on a text copy of the animation section of the output xml; it
        /// is re-enabled after a successful NCE import.
        /// </summary>
        public Button button9;
        /// <summary>
        /// Owning main form that does every conversion (BMP, nbfc/nbfp, bin, banner) and shows
        /// messages; Form1_Load calls through it, so it must be set before the dialog loads.
        /// </summary>
        public Form1 form1;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        /// <summary>
        /// Slot 0 picture box; the constructor stores it as Form1.character[0].picBox, and the rest
        /// of the class reaches it only through that array entry.
        /// </summary>
        public PictureBox pictureBox1;
        public PictureBox pictureBox2;
        public PictureBox pictureBox3;
        public PictureBox pictureBox4;
        public PictureBox pictureBox5;
        public PictureBox pictureBox6;
        public PictureBox pictureBox7;
        public PictureBox pictureBox8;
        private GroupBox groupBox1;
        /// <summary>
        /// Items are added in the order overwrite, insert, delete; validateContextMenu addresses
        /// them by position as Items[0], Items[1] and Items[2], so that order must not change.
        /// </summary>
        private ContextMenuStrip contextMenuStrip1;
        private System.ComponentModel.IContainer components; 
        private ToolStripMenuItem overWriteToolStripMenuItem;
        private ToolStripMenuItem insertToolStripMenuItem;
        private ToolStripMenuItem deleteToolStripMenuItem;
        private Label label9;
        /// <summary>
        /// The Enabled flag of each slot's menu also means the slot is editable; the click and drop
        /// handlers check it before acting.
        /// </summary>
        private ContextMenuStrip contextMenuStrip2;
        private ContextMenuStrip contextMenuStrip3;
        private ContextMenuStrip contextMenuStrip4;
        private ContextMenuStrip contextMenuStrip5;
        private ContextMenuStrip contextMenuStrip6;
        private ContextMenuStrip contextMenuStrip7;
        private ContextMenuStrip contextMenuStrip8;
        private ToolStripMenuItem overwriteToolStripMenuItem1;
        private ToolStripMenuItem insertToolStripMenuItem1;
        private ToolStripMenuItem deleteToolStripMenuItem1;
        private ToolStripMenuItem overwriteToolStripMenuItem2;
        private ToolStripMenuItem insertToolStripMenuItem2;
        private ToolStripMenuItem deleteToolStripMenuItem2;
        private ToolStripMenuItem overwriteToolStripMenuItem3;
        private ToolStripMenuItem insertToolStripMenuItem3;
        private ToolStripMenuItem deleteToolStripMenuItem3;
        private ToolStripMenuItem overwriteToolStripMenuItem4;
        private ToolStripMenuItem insertToolStripMenuItem4;
        private ToolStripMenuItem deleteToolStripMenuItem4;
        private ToolStripMenuItem overwriteToolStripMenuItem5;
        private ToolStripMenuItem insertToolStripMenuItem5;
        private ToolStripMenuItem deleteToolStripMenuItem5;
        private ToolStripMenuItem overwriteToolStripMenuItem6;
        private ToolStripMenuItem insertToolStripMenuItem6;
        private ToolStripMenuItem deleteToolStripMenuItem6;
        private ToolStripMenuItem overwriteToolStripMenuItem7;
        private ToolStripMenuItem insertToolStripMenuItem7;
        private ToolStripMenuItem deleteToolStripMenuItem7;
        /// <summary>
        /// NCE import button: a click opens a file dialog and a dropped file starts the same
        /// import, both after a confirmation prompt.
        /// </summary>
        private Button button1;

        public IconAnimeDialog()
        {
            // Must run first, because the picture boxes and menus it creates are what the
            // following lines store into Form1.character.
            InitializeComponent();
            this.Text = "Icon sequence editor";
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            // Without AllowDrop the DragEnter/DragDrop handlers attached below would never fire
            // for the picture boxes.
            pictureBox1.AllowDrop = true;
            pictureBox2.AllowDrop = true;
            pictureBox3.AllowDrop = true;
            pictureBox4.AllowDrop = true;
            pictureBox5.AllowDrop = true;
            pictureBox6.AllowDrop = true;
            pictureBox7.AllowDrop = true;
            pictureBox8.AllowDrop = true;

            // Binds each on-screen slot to the shared character entry; Form1.character must
            // already hold eight entries, since this constructor never creates them.
            Form1.character[0].picBox = pictureBox1;
            Form1.character[0].picBox.ContextMenuStrip=this.contextMenuStrip1;

            Form1.character[1].picBox = pictureBox2;
            Form1.character[1].picBox.ContextMenuStrip = this.contextMenuStrip2;

            Form1.character[2].picBox = pictureBox3;
            Form1.character[2].picBox.ContextMenuStrip = this.contextMenuStrip3;

            Form1.character[3].picBox = pictureBox4;
            Form1.character[3].picBox.ContextMenuStrip = this.contextMenuStrip4;

            Form1.character[4].picBox = pictureBox5;
            Form1.character[4].picBox.ContextMenuStrip = this.contextMenuStrip5;

            Form1.character[5].picBox = pictureBox6;
            Form1.character[5].picBox.ContextMenuStrip = this.contextMenuStrip6;

            Form1.character[6].picBox = pictureBox7;
            Form1.character[6].picBox.ContextMenuStrip = this.contextMenuStrip7;

            Form1.character[7].picBox = pictureBox8;
            Form1.character[7].picBox.ContextMenuStrip = this.contextMenuStrip8;

            // Slots 1 to 7 start blank and locked while slot 0 stays usable; PaintCharacterDisplay
            // unlocks the next slot each time a frame is painted.
            for (int i = 1; i < 8; i++)
            {
                Form1.character[i].picBox.Image = null;
                Form1.character[i].picBox.ContextMenuStrip.Enabled = false;
            }

            // InitializeComponent also attaches IconAnimeDialog_Load, which is empty, so this
            // handler does all the loading work.
            this.Load += new System.EventHandler(this.Form1_Load);
            // Each Opening handler recomputes which of the three items are usable just before the
            // menu appears.
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip1_Popup);
            this.contextMenuStrip2.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip2_Popup);
            this.contextMenuStrip3.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip3_Popup);
            this.contextMenuStrip4.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip4_Popup);
            this.contextMenuStrip5.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip5_Popup);
            this.contextMenuStrip6.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip6_Popup);
            this.contextMenuStrip7.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip7_Popup);
            this.contextMenuStrip8.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip8_Popup);

            // button1 accepts a dropped .nce file as an alternative to clicking it.
            this.button1.DragEnter += new System.Windows.Forms.DragEventHandler(this.button1_DragEnter);
            this.button1.DragDrop += new System.Windows.Forms.DragEventHandler(this.button1_DragDrop);

            // Each picture box accepts a dropped .bmp, which is written into that slot through
            // picBoxDragDrop.
            this.pictureBox1.DragEnter += new System.Windows.Forms.DragEventHandler(this.pictureBox1_DragEnter);
            this.pictureBox1.DragDrop += new System.Windows.Forms.DragEventHandler(this.pictureBox1_DragDrop);
            this.pictureBox2.DragEnter += new System.Windows.Forms.DragEventHandler(this.pictureBox2_DragEnter);
            this.pictureBox2.DragDrop += new System.Windows.Forms.DragEventHandler(this.pictureBox2_DragDrop);
            this.pictureBox3.DragEnter += new System.Windows.Forms.DragEventHandler(this.pictureBox3_DragEnter);
            this.pictureBox3.DragDrop += new System.Windows.Forms.DragEventHandler(this.pictureBox3_DragDrop);
            this.pictureBox4.DragEnter += new System.Windows.Forms.DragEventHandler(this.pictureBox4_DragEnter);
            this.pictureBox4.DragDrop += new System.Windows.Forms.DragEventHandler(this.pictureBox4_DragDrop);
            this.pictureBox5.DragEnter += new System.Windows.Forms.DragEventHandler(this.pictureBox5_DragEnter);
            this.pictureBox5.DragDrop += new System.Windows.Forms.DragEventHandler(this.pictureBox5_DragDrop);
            this.pictureBox6.DragEnter += new System.Windows.Forms.DragEventHandler(this.pictureBox6_DragEnter);
            this.pictureBox6.DragDrop += new System.Windows.Forms.DragEventHandler(this.pictureBox6_DragDrop);
            this.pictureBox7.DragEnter += new System.Windows.Forms.DragEventHandler(this.pictureBox7_DragEnter);
            this.pictureBox7.DragDrop += new System.Windows.Forms.DragEventHandler(this.pictureBox7_DragDrop);
            this.pictureBox8.DragEnter += new System.Windows.Forms.DragEventHandler(this.pictureBox8_DragEnter);
            this.pictureBox8.DragDrop += new System.Windows.Forms.DragEventHandler(this.pictureBox8_DragDrop);
        }

        /// <summary>
        /// Designer layout: text and positions come from the resource file, and each picture box
        /// Click and menu item Click is wired to the handlers near the end of the class.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IconAnimeDialog));
            this.applyBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.button9 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.overWriteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.overwriteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.insertToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip3 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.overwriteToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.insertToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureBox4 = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip4 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.overwriteToolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.insertToolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureBox5 = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip5 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.overwriteToolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.insertToolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureBox6 = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip6 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.overwriteToolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.insertToolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureBox7 = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip7 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.overwriteToolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.insertToolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.pictureBox8 = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip8 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.overwriteToolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
            this.insertToolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
            this.button1 = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label9 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.contextMenuStrip2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.contextMenuStrip3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).BeginInit();
            this.contextMenuStrip4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).BeginInit();
            this.contextMenuStrip5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).BeginInit();
            this.contextMenuStrip6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).BeginInit();
            this.contextMenuStrip7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).BeginInit();
            this.contextMenuStrip8.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // applyBtn
            // 
            resources.ApplyResources(this.applyBtn, "applyBtn");
            this.applyBtn.Name = "applyBtn";
            this.applyBtn.UseVisualStyleBackColor = true;
            this.applyBtn.Click += new System.EventHandler(this.applyBtn_Click);
            // 
            // cancelBtn
            // 
            resources.ApplyResources(this.cancelBtn, "cancelBtn");
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // button9
            // 
            resources.ApplyResources(this.button9, "button9");
            this.button9.Name = "button9";
            this.button9.UseVisualStyleBackColor = true;
            this.button9.Click += new System.EventHandler(this.button9_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.label2.Click += new System.EventHandler(this.label2_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            this.label7.Click += new System.EventHandler(this.label7_Click);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.SystemColors.Control;
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.ContextMenuStrip = this.contextMenuStrip1;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pictureBox1_Click_1);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.AllowDrop = true;
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.overWriteToolStripMenuItem,
            this.insertToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            // 
            // overWriteToolStripMenuItem
            // 
            this.overWriteToolStripMenuItem.Name = "overWriteToolStripMenuItem";
            resources.ApplyResources(this.overWriteToolStripMenuItem, "overWriteToolStripMenuItem");
            this.overWriteToolStripMenuItem.Click += new System.EventHandler(this.overWriteToolStripMenuItem_Click);
            // 
            // insertToolStripMenuItem
            // 
            this.insertToolStripMenuItem.Name = "insertToolStripMenuItem";
            resources.ApplyResources(this.insertToolStripMenuItem, "insertToolStripMenuItem");
            this.insertToolStripMenuItem.Click += new System.EventHandler(this.insertToolStripMenuItem_Click);
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = System.Drawing.SystemColors.Control;
            this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox2.ContextMenuStrip = this.contextMenuStrip2;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            this.pictureBox2.Click += new System.EventHandler(this.pictureBox2_Click);
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.overwriteToolStripMenuItem1,
            this.insertToolStripMenuItem1,
            this.deleteToolStripMenuItem1});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            resources.ApplyResources(this.contextMenuStrip2, "contextMenuStrip2");
            // 
            // overwriteToolStripMenuItem1
            // 
            this.overwriteToolStripMenuItem1.Name = "overwriteToolStripMenuItem1";
            resources.ApplyResources(this.overwriteToolStripMenuItem1, "overwriteToolStripMenuItem1");
            this.overwriteToolStripMenuItem1.Click += new System.EventHandler(this.overwriteToolStripMenuItem1_Click_1);
            // 
            // insertToolStripMenuItem1
            // 
            this.insertToolStripMenuItem1.Name = "insertToolStripMenuItem1";
            resources.ApplyResources(this.insertToolStripMenuItem1, "insertToolStripMenuItem1");
            this.insertToolStripMenuItem1.Click += new System.EventHandler(this.insertToolStripMenuItem1_Click_1);
            // 
            // deleteToolStripMenuItem1
            // 
            this.deleteToolStripMenuItem1.Name = "deleteToolStripMenuItem1";
            resources.ApplyResources(this.deleteToolStripMenuItem1, "deleteToolStripMenuItem1");
            this.deleteToolStripMenuItem1.Click += new System.EventHandler(this.deleteToolStripMenuItem1_Click_1);
            // 
            // pictureBox3
            // 
            this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox3.ContextMenuStrip = this.contextMenuStrip3;
            resources.ApplyResources(this.pictureBox3, "pictureBox3");
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.TabStop = false;
            this.pictureBox3.Click += new System.EventHandler(this.pictureBox3_Click);
            // 
            // contextMenuStrip3
            // 
            this.contextMenuStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.overwriteToolStripMenuItem2,
            this.insertToolStripMenuItem2,
            this.deleteToolStripMenuItem2});
            this.contextMenuStrip3.Name = "contextMenuStrip3";
            resources.ApplyResources(this.contextMenuStrip3, "contextMenuStrip3");
            // 
            // overwriteToolStripMenuItem2
            // 
            this.overwriteToolStripMenuItem2.Name = "overwriteToolStripMenuItem2";
            resources.ApplyResources(this.overwriteToolStripMenuItem2, "overwriteToolStripMenuItem2");
            this.overwriteToolStripMenuItem2.Click += new System.EventHandler(this.overwriteToolStripMenuItem2_Click_1);
            // 
            // insertToolStripMenuItem2
            // 
            this.insertToolStripMenuItem2.Name = "insertToolStripMenuItem2";
            resources.ApplyResources(this.insertToolStripMenuItem2, "insertToolStripMenuItem2");
            this.insertToolStripMenuItem2.Click += new System.EventHandler(this.insertToolStripMenuItem2_Click_1);
            // 
            // deleteToolStripMenuItem2
            // 
            this.deleteToolStripMenuItem2.Name = "deleteToolStripMenuItem2";
            resources.ApplyResources(this.deleteToolStripMenuItem2, "deleteToolStripMenuItem2");
            this.deleteToolStripMenuItem2.Click += new System.EventHandler(this.deleteToolStripMenuItem2_Click_1);
            // 
            // pictureBox4
            // 
            this.pictureBox4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox4.ContextMenuStrip = this.contextMenuStrip4;
            resources.ApplyResources(this.pictureBox4, "pictureBox4");
            this.pictureBox4.Name = "pictureBox4";
            this.pictureBox4.TabStop = false;
            this.pictureBox4.Click += new System.EventHandler(this.pictureBox4_Click);
            // 
            // contextMenuStrip4
            // 
            this.contextMenuStrip4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.overwriteToolStripMenuItem3,
            this.insertToolStripMenuItem3,
            this.deleteToolStripMenuItem3});
            this.contextMenuStrip4.Name = "contextMenuStrip4";
            resources.ApplyResources(this.contextMenuStrip4, "contextMenuStrip4");
            // 
            // overwriteToolStripMenuItem3
            // 
            this.overwriteToolStripMenuItem3.Name = "overwriteToolStripMenuItem3";
            resources.ApplyResources(this.overwriteToolStripMenuItem3, "overwriteToolStripMenuItem3");
            this.overwriteToolStripMenuItem3.Click += new System.EventHandler(this.overwriteToolStripMenuItem3_Click_1);
            // 
            // insertToolStripMenuItem3
            // 
            this.insertToolStripMenuItem3.Name = "insertToolStripMenuItem3";
            resources.ApplyResources(this.insertToolStripMenuItem3, "insertToolStripMenuItem3");
            this.insertToolStripMenuItem3.Click += new System.EventHandler(this.insertToolStripMenuItem3_Click_1);
            // 
            // deleteToolStripMenuItem3
            // 
            this.deleteToolStripMenuItem3.Name = "deleteToolStripMenuItem3";
            resources.ApplyResources(this.deleteToolStripMenuItem3, "deleteToolStripMenuItem3");
            this.deleteToolStripMenuItem3.Click += new System.EventHandler(this.deleteToolStripMenuItem3_Click_1);
            // 
            // pictureBox5
            // 
            this.pictureBox5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox5.ContextMenuStrip = this.contextMenuStrip5;
            resources.ApplyResources(this.pictureBox5, "pictureBox5");
            this.pictureBox5.Name = "pictureBox5";
            this.pictureBox5.TabStop = false;
            this.pictureBox5.Click += new System.EventHandler(this.pictureBox5_Click);
            // 
            // contextMenuStrip5
            // 
            this.contextMenuStrip5.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.overwriteToolStripMenuItem4,
            this.insertToolStripMenuItem4,
            this.deleteToolStripMenuItem4});
            this.contextMenuStrip5.Name = "contextMenuStrip5";
            resources.ApplyResources(this.contextMenuStrip5, "contextMenuStrip5");
            // 
            // overwriteToolStripMenuItem4
            // 
            this.overwriteToolStripMenuItem4.Name = "overwriteToolStripMenuItem4";
            resources.ApplyResources(this.overwriteToolStripMenuItem4, "overwriteToolStripMenuItem4");
            this.overwriteToolStripMenuItem4.Click += new System.EventHandler(this.overwriteToolStripMenuItem4_Click_1);
            // 
            // insertToolStripMenuItem4
            // 
            this.insertToolStripMenuItem4.Name = "insertToolStripMenuItem4";
            resources.ApplyResources(this.insertToolStripMenuItem4, "insertToolStripMenuItem4");
            this.insertToolStripMenuItem4.Click += new System.EventHandler(this.insertToolStripMenuItem4_Click_1);
            // 
            // deleteToolStripMenuItem4
            // 
            this.deleteToolStripMenuItem4.Name = "deleteToolStripMenuItem4";
            resources.ApplyResources(this.deleteToolStripMenuItem4, "deleteToolStripMenuItem4");
            this.deleteToolStripMenuItem4.Click += new System.EventHandler(this.deleteToolStripMenuItem4_Click_1);
            // 
            // pictureBox6
            // 
            this.pictureBox6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox6.ContextMenuStrip = this.contextMenuStrip6;
            resources.ApplyResources(this.pictureBox6, "pictureBox6");
            this.pictureBox6.Name = "pictureBox6";
            this.pictureBox6.TabStop = false;
            this.pictureBox6.Click += new System.EventHandler(this.pictureBox6_Click);
            // 
            // contextMenuStrip6
            // 
            this.contextMenuStrip6.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.overwriteToolStripMenuItem5,
            this.insertToolStripMenuItem5,
            this.deleteToolStripMenuItem5});
            this.contextMenuStrip6.Name = "contextMenuStrip6";
            resources.ApplyResources(this.contextMenuStrip6, "contextMenuStrip6");
            // 
            // overwriteToolStripMenuItem5
            // 
            this.overwriteToolStripMenuItem5.Name = "overwriteToolStripMenuItem5";
            resources.ApplyResources(this.overwriteToolStripMenuItem5, "overwriteToolStripMenuItem5");
            this.overwriteToolStripMenuItem5.Click += new System.EventHandler(this.overwriteToolStripMenuItem5_Click_1);
            // 
            // insertToolStripMenuItem5
            // 
            this.insertToolStripMenuItem5.Name = "insertToolStripMenuItem5";
            resources.ApplyResources(this.insertToolStripMenuItem5, "insertToolStripMenuItem5");
            this.insertToolStripMenuItem5.Click += new System.EventHandler(this.insertToolStripMenuItem5_Click_1);
            // 
            // deleteToolStripMenuItem5
            // 
            this.deleteToolStripMenuItem5.Name = "deleteToolStripMenuItem5";
            resources.ApplyResources(this.deleteToolStripMenuItem5, "deleteToolStripMenuItem5");
            this.deleteToolStripMenuItem5.Click += new System.EventHandler(this.deleteToolStripMenuItem5_Click_1);
            // 
            // pictureBox7
            // 
            this.pictureBox7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox7.ContextMenuStrip = this.contextMenuStrip7;
            resources.ApplyResources(this.pictureBox7, "pictureBox7");
            this.pictureBox7.Name = "pictureBox7";
            this.pictureBox7.TabStop = false;
            this.pictureBox7.Click += new System.EventHandler(this.pictureBox7_Click);
            // 
            // contextMenuStrip7
            // 
            this.contextMenuStrip7.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.overwriteToolStripMenuItem6,
            this.insertToolStripMenuItem6,
            this.deleteToolStripMenuItem6});
            this.contextMenuStrip7.Name = "contextMenuStrip7";
            resources.ApplyResources(this.contextMenuStrip7, "contextMenuStrip7");
            // 
            // overwriteToolStripMenuItem6
            // 
            this.overwriteToolStripMenuItem6.Name = "overwriteToolStripMenuItem6";
            resources.ApplyResources(this.overwriteToolStripMenuItem6, "overwriteToolStripMenuItem6");
            this.overwriteToolStripMenuItem6.Click += new System.EventHandler(this.overwriteToolStripMenuItem6_Click_1);
            // 
            // insertToolStripMenuItem6
            // 
            this.insertToolStripMenuItem6.Name = "insertToolStripMenuItem6";
            resources.ApplyResources(this.insertToolStripMenuItem6, "insertToolStripMenuItem6");
            this.insertToolStripMenuItem6.Click += new System.EventHandler(this.insertToolStripMenuItem6_Click_1);
            // 
            // deleteToolStripMenuItem6
            // 
            this.deleteToolStripMenuItem6.Name = "deleteToolStripMenuItem6";
            resources.ApplyResources(this.deleteToolStripMenuItem6, "deleteToolStripMenuItem6");
            this.deleteToolStripMenuItem6.Click += new System.EventHandler(this.deleteToolStripMenuItem6_Click_1);
            // 
            // pictureBox8
            // 
            this.pictureBox8.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox8.ContextMenuStrip = this.contextMenuStrip8;
            resources.ApplyResources(this.pictureBox8, "pictureBox8");
            this.pictureBox8.Name = "pictureBox8";
            this.pictureBox8.TabStop = false;
            this.pictureBox8.Click += new System.EventHandler(this.pictureBox8_Click);
            // 
            // contextMenuStrip8
            // 
            this.contextMenuStrip8.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.overwriteToolStripMenuItem7,
            this.insertToolStripMenuItem7,
            this.deleteToolStripMenuItem7});
            this.contextMenuStrip8.Name = "contextMenuStrip8";
            resources.ApplyResources(this.contextMenuStrip8, "contextMenuStrip8");
            // 
            // overwriteToolStripMenuItem7
            // 
            this.overwriteToolStripMenuItem7.Name = "overwriteToolStripMenuItem7";
            resources.ApplyResources(this.overwriteToolStripMenuItem7, "overwriteToolStripMenuItem7");
            this.overwriteToolStripMenuItem7.Click += new System.EventHandler(this.overwriteToolStripMenuItem7_Click_1);
            // 
            // insertToolStripMenuItem7
            // 
            this.insertToolStripMenuItem7.Name = "insertToolStripMenuItem7";
            resources.ApplyResources(this.insertToolStripMenuItem7, "insertToolStripMenuItem7");
            this.insertToolStripMenuItem7.Click += new System.EventHandler(this.insertToolStripMenuItem7_Click_1);
            // 
            // deleteToolStripMenuItem7
            // 
            this.deleteToolStripMenuItem7.Name = "deleteToolStripMenuItem7";
            resources.ApplyResources(this.deleteToolStripMenuItem7, "deleteToolStripMenuItem7");
            this.deleteToolStripMenuItem7.Click += new System.EventHandler(this.deleteToolStripMenuItem7_Click_1);
            // 
            // button1
            // 
            this.button1.AllowDrop = true;
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click_1);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.pictureBox8);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label8);
            this.groupBox1.Controls.Add(this.pictureBox7);
            this.groupBox1.Controls.Add(this.pictureBox1);
            this.groupBox1.Controls.Add(this.pictureBox6);
            this.groupBox1.Controls.Add(this.pictureBox2);
            this.groupBox1.Controls.Add(this.pictureBox5);
            this.groupBox1.Controls.Add(this.pictureBox3);
            this.groupBox1.Controls.Add(this.pictureBox4);
            this.groupBox1.ForeColor = System.Drawing.Color.Black;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // IconAnimeDialog
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button9);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.cancelBtn);
            this.Controls.Add(this.applyBtn);
            this.MaximizeBox = false;
            this.Name = "IconAnimeDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.IconAnimeDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.contextMenuStrip2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.contextMenuStrip3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox4)).EndInit();
            this.contextMenuStrip4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox5)).EndInit();
            this.contextMenuStrip5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox6)).EndInit();
            this.contextMenuStrip6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox7)).EndInit();
            this.contextMenuStrip7.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox8)).EndInit();
            this.contextMenuStrip8.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Runs when the dialog opens and prepares the working files and picture boxes from the
        /// current banner; every path is relative to Form1.workFolderPath.
        /// </summary>
        private void Form1_Load(object sender, System.EventArgs e)
        {
            string tWLBnrPath;
            string backupBnrPath;
            string outputXmlPath;
            string backupXmlPath;
            string outputBinPath;
            string backupBinPath;
            string BmpFilePath = "";
            string NbfcFilePath;
            string NbfpFilePath;
            string NbfsFilePath;
            // One 0x276-byte buffer is reused for every frame; CreateBmpFileFromCharacterData
            // fills it in place through ref.
            byte[] ImageData = new byte[0x276];
            int i = 0;

            // Paths are built by plain concatenation, so workFolderPath has to end in a directory
            // separator, which the NCE handlers add when they switch folders.
            tWLBnrPath = Form1.workFolderPath + Form1.tWLBnrFile;
            backupBnrPath = Form1.workFolderPath + Form1.backupBnr;
            outputXmlPath = Form1.workFolderPath + Form1.outputXml;
            backupXmlPath = Form1.workFolderPath + Form1.backupXml;
            outputBinPath = Form1.workFolderPath + Form1.outputBin;
            backupBinPath = Form1.workFolderPath + Form1.backupBin;

            // Leftover backups are deleted first because the File.Copy calls at the end do not
            // overwrite and would throw if these files were still present.
            if (File.Exists(backupBnrPath)) File.Delete(backupBnrPath);
            if (File.Exists(backupXmlPath)) File.Delete(backupXmlPath);
            if (File.Exists(backupBinPath)) File.Delete(backupBinPath);

            //取得ファイルからキャラデータ抽出
            form1.GetCharacterDataFromBnr();

            // Visits the slots in order and stops after the one whose isLast flag is set, so a
            // banner with three frames fills slots 0 to 2 only.
            for (i = 0; i < 8; i++)
            {
                //BMPファイルの書き出し
                BmpFilePath = Form1.workFolderPath + "character" + i.ToString() + ".bmp";
                NbfcFilePath = Form1.workFolderPath + "character" + i.ToString() + ".nbfc";
                NbfpFilePath = Form1.workFolderPath + "character" + i.ToString() + ".nbfp";
                NbfsFilePath = Form1.workFolderPath + "character" + i.ToString() + ".nbfs";
                // Fills ImageData with a BMP image of frame i taken from the character data.
                form1.CreateBmpFileFromCharacterData(ref ImageData, i);
                // FileMode.Create truncates any older characterN.bmp before the buffer is written.
                using (BinaryWriter writer = new BinaryWriter(File.Open(BmpFilePath, FileMode.Create)))
                {
                    writer.Write(ImageData);
                    writer.Close();
                }
                //nbfcファイル nbfpファイルの作成
                if (!form1.CreateBGFfromBMP(BmpFilePath)) return;

                //アイコン表示データ更新
                PaintCharacterDisplay(i, Form1.character[i].nbcData);
                //ファイル削除
                File.Delete(BmpFilePath);
                // Deletes the files created by CreateBGFfromBMP; File.Delete does not throw when
                // one of them was never produced.
                File.Delete(NbfcFilePath);
                File.Delete(NbfpFilePath);
                File.Delete(NbfsFilePath);
                // The isLast check follows the painting, so the last frame is still drawn before
                // the loop ends.
                if (Form1.character[i].isLast) break;
            }

            //xmlファイルの作成
            form1.CreateOutputXmlFromCharacterData(outputXmlPath);

            //pdfバックアップファイルの作成
            File.Copy(tWLBnrPath, backupBnrPath);
            // The working banner is removed once it has been copied to the backup; Apply recreates
            // it through MakeBanner, and Cancel copies the backup back.
            File.Delete(tWLBnrPath);
            // If CreateBGFfromBMP failed earlier the method returned before these copies, so no
            // backups exist for Cancel to restore.
            File.Copy(outputXmlPath, backupXmlPath);
            //Binバックアップファイルの作成
            File.Copy(outputBinPath, backupBinPath);
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : アイコンアニメウインドウ上に各ピクチャボックスにアイコン表示
        //
        //  引数      :
        //
        //  返値      :
        //
        //////////////////////////////////////////////////////////////////////////////
        private void PaintCharacterDisplay(int i, byte[] data)
        {
            // Decodes 512 bytes of 4-bit pixel data into a 32×32 bitmap for slot i and updates
            // which slot is offered next.
            byte col=0;
            Bitmap work;
            int icondStart = 0;
            int row64;
            int row8;
            int col64;
            int col8;
            // The image is read as a 4×4 grid of 8×8 tiles, with tiles in row order and pixels in
            // row order inside each tile.
            work=new Bitmap(32,32);
            icondStart = 0;
            for (row64 = 0; row64 < 4; row64++)
            {
                for (col64 = 0; col64 < 4; col64++)
                {
                    for (row8 = row64 * 8; row8 < (row64 + 1) * 8; row8++)
                    {
                        for (col8 = col64 * 8; col8 < (col64 + 1) * 8; col8++)
                        {
                            // Two pixels share a byte, low nibble first: data[0]=0x21 gives pixel
                            // (0,0) colour 1 and pixel (1,0) colour 2. The index advances after
                            // each odd column, so a tile uses 32 bytes and pixel (8,0) comes from
                            // data[32].
                            if (col8 % 2 == 0)
                            {
                                col = (byte)(data[icondStart] & 0xf);
                            }
                            else
                            {
                                col = (byte)(data[icondStart] >> 4);
                                icondStart++;
                            }
                            // Each nibble, 0 to 15, indexes the shared Form1.palet, so CreatePalet
                            // must be up to date before painting.
                            work.SetPixel(col8, row8, Form1.palet[col].Color);
                        }
                    }
                }
            }
            Form1.character[i].picBox.SizeMode=PictureBoxSizeMode.AutoSize;
            Form1.character[i].picBox.Image = work;
            // Rescales to the screen DPI: with gDpiAdjustX at 144 the icon becomes 32×144/96 = 48
            // pixels wide, and at 96 it stays 32.
            Bitmap wk2 = new Bitmap(Form1.character[i].picBox.Image, (int)(32f * Form1.gDpiAdjustX / 96f), (int)(32f * Form1.gDpiAdjustY / 96f));
            Form1.character[i].picBox.Image = wk2;
            // Filled slots use the Control colour, while the slot after them is coloured
            // ActiveCaption and its menu is enabled, marking it as the next place to add a frame.
            Form1.character[i].picBox.BackColor = System.Drawing.Color.FromName("Control");
            if (i + 1 < 8)
            {
                Form1.character[i + 1].picBox.BackColor = System.Drawing.Color.FromName("ActiveCaption");
                Form1.character[i + 1].picBox.ContextMenuStrip.Enabled = true;
            }
            // wk2 is a separate bitmap built from work, so work can be disposed after the picture
            // box has been given wk2.
            work.Dispose();
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : ドラッグドロップされたnceファイルのチェック
        //
        //  引数      :
        //
        //  返値      :
        //
        //////////////////////////////////////////////////////////////////////////////
        private bool NceValidationCheck(string dragedFilename)
        {
            // Imports an NCE file from the current work folder. It converts the file to xml,
            // rewrites the xml, renames the palette file, and builds the bin, bsf and banner
            // files. It returns false at once only if the xml step fails; later failures set false
            // but the remaining steps still run.
            bool retcd = true;
            string tWLBnrPath;
            string outputXmlPath;
            string outputXmlFile;
            string palet0nbfp;

            // tWLBnrPath and outputXmlPath are computed but not used below; CorrectOutputXmlFile
            // and the form1 calls rely on workFolderPath themselves.
            tWLBnrPath = Form1.workFolderPath + Form1.tWLBnrFile;
            outputXmlPath = Form1.workFolderPath + Form1.outputXml;
            outputXmlFile = Form1.outputXml;
            palet0nbfp = Form1.workFolderPath + Form1.palet0Nbfp;

            //xmlファイル作成 (失敗時は palet0.nbfp が無いので、ここで終える)
            if (!CreateOutputXmlFromNce(dragedFilename))
                return false;

            //xmlファイル修正
            CorrectOutputXmlFile(outputXmlPath);
            //nbfpファイル 名前変更
            File.Copy(palet0nbfp, Form1.workFolderPath + Form1.chara0Nbfp);
            // The palette produced by the converter is copied under the chara0Nbfp name, which the
            // xml now refers to after CorrectOutputXmlFile.
            File.Delete(palet0nbfp);
            //outputBinファイルの作成
            if (!form1.CreateOutputBinFile(outputXmlFile))
                retcd = false;
            //nbfsファイルの作成
            if (!form1.CreateBSF())
                retcd = false;
            //pdfファイルの作成
            if (!form1.CreateTWLBnr())
                retcd = false;
            // The caller refreshes the slots from the banner only when this is true.
            return retcd;
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 修正したxmlファイルの作成
        //
        //  引数      :originFilename　オリジナルファイル名
        //
        //  返値      :なし
        //
        //////////////////////////////////////////////////////////////////////////////
        private void CorrectOutputXmlFile(string originFilename)
        {
            // Rewrites the converter's Shift_JIS xml as UTF-16LE and replaces names on every line
            // through a temporary output2.xml.
            string tempoutputxmlPath;
            string buf;
            string orgEncodingStr;
            string   newEncodingStr;
            string orgImage;
            string newImage;
            string tmpOrgPalette;
            string tmpNewPalette;

            // A missing input leaves everything unchanged; the later CreateOutputBinFile step then
            // decides whether the import fails.
            if (!File.Exists(originFilename)) return;

            tempoutputxmlPath = Form1.workFolderPath + "output2.xml";
            StreamReader reader = new StreamReader(originFilename, System.Text.Encoding.GetEncoding("Shift_JIS"));
            StreamWriter writer = new StreamWriter(tempoutputxmlPath, false, System.Text.Encoding.GetEncoding("UTF-16LE"));
            orgEncodingStr = "Shift_JIS";
            newEncodingStr = "UTF-16LE";
            orgImage = "image";
            newImage = "character";

            tmpOrgPalette = Form1.palet0Nbfp;
            tmpNewPalette = Form1.chara0Nbfp;
            //nceファイル読み込みでエンコーディングの指定が必要
            //nceファイルからコンバートしたxmlファイルに[encoding="Shift_JIS"]でShift_JIS　と書かれてしまう
            //出力xmlファイルをUTF-16LEにするには[encoding="UTF-16LE"]でコンバートしたものである必要がある
            while ((buf = reader.ReadLine()) != null)
            {
                //全条件を無視して置き換え
                buf = buf.Replace(orgEncodingStr, newEncodingStr);
                // Plain substring replacement: "<image_array>" becomes "<character_array>", and
                // any other text that contains "image" changes too.
                buf = buf.Replace(orgImage, newImage);
                // Renames the palette reference so it matches the file copied to chara0Nbfp in
                // NceValidationCheck.
                buf = buf.Replace(tmpOrgPalette,tmpNewPalette);
                writer.WriteLine(buf);
            }
            reader.Close();
            writer.Close();
            // The original is replaced by delete, copy and delete, because File.Copy will not
            // overwrite an existing file.
            File.Delete(originFilename);
            File.Copy(tempoutputxmlPath, originFilename);
            File.Delete(tempoutputxmlPath);
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : nceファイルからxmlファイルの作成
        //
        //  引数      :NceFilename　nceファイル名
        //
        //  返値      :true 成功 / false 失敗
        //
        //////////////////////////////////////////////////////////////////////////////
        private bool CreateOutputXmlFromNce(string NceFilename)
        {
            // Writes the converter program into the work folder, runs it on the NCE file, and
            // reports success only when it writes nothing to standard error.
            bool retcd = false;
            string pBnrCnvtrPath = Form1.workFolderPath + Form1.bnrCnvtr;
            string tBnrCnvtrError = "";

            using (BinaryWriter writer = new BinaryWriter(File.Open(pBnrCnvtrPath, FileMode.Create)))
            {
                // The bytes written are exactly what form1.decrypt returns for form1.BNRCONV_Data;
                // DeleteFiles removes this program from the work folder afterwards.
                byte[] wkBNRCONV_Data = form1.decrypt(form1.BNRCONV_Data);
                writer.Write(wkBNRCONV_Data);
                writer.Close();
            }

            Process process = new Process();
            process.StartInfo.FileName = pBnrCnvtrPath;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardError = true;
            // NceFilename is a bare file name that callers take from Path.GetFileName, so it
            // resolves through WorkingDirectory, which is the NCE file's folder. The arguments
            // look like -x -o <outputXml> "<name>".
            process.StartInfo.Arguments = "-x -o " + Form1.outputXml + " \"" + NceFilename + "\"";
            process.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
            process.StartInfo.WorkingDirectory = Form1.workFolderPath;
            process.Start();
            // Standard error is read to the end before WaitForExit, so the child is not left
            // blocked on a full pipe; the exit code is not examined.
            tBnrCnvtrError = process.StandardError.ReadToEnd();
            process.WaitForExit();
            if (tBnrCnvtrError.Length == 0)
            {
                retcd = true;
            }
            else
            {
                // Shows the converter's error text through the main form's warning message.
                form1.DisplayWarningMessage(tBnrCnvtrError, 0, 1, Form1.bnrCnvtr, "CreateOutputXmlFromNce");
            }
            return retcd;
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 「着せ替え」ボタンによるアイコン画像およびシーケンスデータ更新
        //
        //  引数      :
        //
        //  返値      :
        //
        //////////////////////////////////////////////////////////////////////////////
        private void applyBtn_Click(object sender, EventArgs e)
        {
            // Applies the edits: it rebuilds the banner from the slots, decides whether the result
            // differs from the backup, refreshes the palette and closes the dialog.
            bool bmpEnable = false;
            string tmpbnrFilePath = Form1.workFolderPath + Form1.tWLBnrFile;
            string bnrFilepath = Form1.workFolderPath + Form1.backupBnr;

            //少なくとも一枚のキャラの画像が有るかのチェック
            if (Form1.character[0].picBox.Image != null)
            {
                bmpEnable = true;
            }

            if (bmpEnable)
            {
                //アイコン画像nbfc 表示キャラデータ更新 (失敗時はダイアログを開いたまま、バックアップを残す)
                if (!MakeBanner()) return;
                //pdfファイルの置き換え
                if (File.Exists(bnrFilepath))
                {
                    // When the rebuilt banner is identical to the backup, the backup is copied
                    // back over it and isChangedFromSave is left as it was.
                    if (form1.IsSameFile(bnrFilepath, tmpbnrFilePath))
                    {
                        File.Delete(tmpbnrFilePath);
                        File.Copy(bnrFilepath, tmpbnrFilePath);
                        File.Delete(bnrFilepath);
                    }
                    else
                    {
                        // Any difference marks the data as changed since the last save.
                        Form1.isChangedFromSave = true;
                        File.Delete(bnrFilepath);
                    }
                }
                else
                {
                    // With no backup there is nothing to compare against, so the data is treated
                    // as changed.
                    Form1.isChangedFromSave = true;
                }
                //アイコンパレットデータ更新
                form1.CreatePalet(ref Form1.palet, Form1.paletNum);

                // Cleared so that later uses of the sequence do not regenerate the default xml.
                Form1.isDisplayChanged = false;
                DeleteFiles();
                // Disposing the form ends the dialog; DeleteFiles runs first while workFolderPath
                // still points at the folder holding the temporary files.
                Dispose();
            }
            else
            {
                // With no frame in slot 0 the dialog stays open and confirmation message 5 is
                // shown instead.
                form1.DisplayConfirmationMessage(5, 2);
            }

        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : アイコンアニメウインドウクローズ時の後始末
        //
        //  引数      :
        //
        //  返値      :
        //
        //////////////////////////////////////////////////////////////////////////////
        private void cancelBtn_Click(object sender, EventArgs e)
        {
            // Undoes the session by copying each backup made in Form1_Load back over its working
            // file, then closes the dialog.
            string tWLBnrPath;
            string backupBnrPath;
            string outputXmlPath;
            string backupXmlPath;
            string outputBinPath;
            string backupBinPath;

            tWLBnrPath = Form1.workFolderPath + Form1.tWLBnrFile;
            backupBnrPath = Form1.workFolderPath + Form1.backupBnr;
            outputXmlPath = Form1.workFolderPath + Form1.outputXml;
            backupXmlPath = Form1.workFolderPath + Form1.backupXml;
            outputBinPath = Form1.workFolderPath + Form1.outputBin;
            backupBinPath = Form1.workFolderPath + Form1.backupBin;
            if (File.Exists(backupBnrPath))
            {
                // The working banner was already deleted in Form1_Load, and File.Delete does not
                // throw when the file is missing.
                File.Delete(tWLBnrPath);
                File.Copy(backupBnrPath, tWLBnrPath);
                File.Delete(backupBnrPath);
            }
            // The xml and bin files are restored the same way; a file without a backup is left as
            // it is.
            if (File.Exists(backupXmlPath))
            {
                File.Delete(outputXmlPath);
                File.Copy(backupXmlPath, outputXmlPath);
                File.Delete(backupXmlPath);
            }
            if (File.Exists(backupBinPath))
            {
                File.Delete(outputBinPath);
                File.Copy(backupBinPath, outputBinPath);
                File.Delete(backupBinPath);
            }
            // Clearing the flag stops a later session from regenerating the default sequence
            // because of edits that were discarded.
            Form1.isDisplayChanged = false;
            DeleteFiles();
            Dispose();
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : banner.bin作成
        //
        //  引数      : なし
        //
        //  返値      : true 成功 / false 失敗
        //
        //////////////////////////////////////////////////////////////////////////////
        public bool MakeBanner()
        {
            // Builds the banner from the current slots: for each filled slot it writes the BMP and
            // converts it, then builds the bin, bsf and banner files. It returns false at the
            // first failing step.
            string BmpFilePath;
            string NbfcFilePath;
            byte[] ImageData = new byte[0x276];
            int i=0;

            BmpFilePath = "";
            NbfcFilePath = "";
            for (i = 0; i < 8; i++)
            {
                // Empty slots are skipped and the loop continues, so only filled slots produce
                // conversion files.
                if (Form1.character[i].picBox.Image != null)
                {
                    //BMPファイルの書き出し
                    BmpFilePath = Form1.workFolderPath + "character" + i.ToString() + ".bmp";
                    NbfcFilePath = Form1.workFolderPath + "character" + i.ToString() + ".nbfc";
                    // The per-slot conversion files are left in the work folder for the following
                    // steps; DeleteFiles removes them later.
                    form1.CreateBmpFileFromCharacterData(ref ImageData, i);
                    using (BinaryWriter writer = new BinaryWriter(File.Open(BmpFilePath, FileMode.Create)))
                    {
                        writer.Write(ImageData);
                        writer.Close();
                    }

                    //nbfcファイル nbfpファイルの作成
                    if (!form1.CreateBGFfromBMP(BmpFilePath)) return false;
                }
            }
            //outputBinファイルの作成
            if (!CreateSequenceFile()) return false;
            //nbfsファイルの作成
            if (!form1.CreateBSF()) return false;
            //pdfファイルの作成
            return form1.CreateTWLBnr();
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : outputBinファイル作成
        //
        //  引数      :
        //
        //  返値      : true 成功 / false 失敗
        //
        //////////////////////////////////////////////////////////////////////////////
        public bool CreateSequenceFile()
        {
            // Regenerates the default sequence xml before building output.bin, but only when
            // frames changed; otherwise the existing xml, including any edited sequence, is used.
            string outputxmlpath = Form1.workFolderPath + Form1.outputXml;
            // After an overwrite, insert or delete, this replaces any custom sequence with the
            // default one.
            if (Form1.isDisplayChanged) CreateOutputDefaultXmlFile(outputxmlpath);
            //outputBinファイル作成
            return form1.CreateOutputBinFile(outputxmlpath);
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : デフォルトシーケンスxmlファイルの作成
        //
        //  引数      : なし
        //
        //  返値      : なし
        //
        //////////////////////////////////////////////////////////////////////////////
        private void CreateOutputDefaultXmlFile(string filename)
        {
            // Writes a sequence xml that lists every filled slot, one shared palette, and a
            // looping animation with one line per frame.
            int i = 0;

            StreamWriter writer = new StreamWriter(filename, false, System.Text.Encoding.GetEncoding("UTF-16LE"));
            writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-16LE\"?>");
            writer.WriteLine("<banner>");

            //キャラ
            writer.WriteLine("<character_array>");
            for (i = 0; i < 8; i++)
            {
                // With slots 0 to 2 filled this writes character0.nbfc, character1.nbfc and
                // character2.nbfc.
                if (Form1.character[i].picBox.Image != null)
                    writer.WriteLine("\t<character>character" + i.ToString() + ".nbfc</character>");
            }
            writer.WriteLine("</character_array>");

            //パレット
            writer.WriteLine("<palette_array>");
            // Only character0.nbfp is listed, because OverWrite copies one palette into every
            // slot.
            writer.WriteLine("\t<palette>character0.nbfp</palette>");
            writer.WriteLine("</palette_array>");

            //シーケンスデータ
            writer.WriteLine("<animation loop_mode=\"loop\">");
            for (i = 0; i < 8; i++)
            {
                if (Form1.character[i].picBox.Image != null)
                    writer.WriteLine("\t20 " + i.ToString() + " 0 N");
            }
            writer.WriteLine("</animation>");
            writer.WriteLine("</banner>");
            writer.Close();
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : bmpファイルのオープンダイアログ
        //
        //  引数      :
        //
        //  返値      :
        //
        //////////////////////////////////////////////////////////////////////////////
        private bool BMPFileOpenDialog(string bmpFileName)
        {
            // Lets the user pick a BMP, copies it to bmpFileName (replacing any older copy), and
            // returns true when the dialog ends with OK.
            System.IO.Stream fileStream;

            bool retcd = false;
            OpenFileDialog openBmpDialog = new OpenFileDialog();
            openBmpDialog.Title = "select .bmp";
            openBmpDialog.Filter = "BMP File (*.bmp)|*.bmp";
            openBmpDialog.FilterIndex = 2;
            openBmpDialog.RestoreDirectory = true;
            if (openBmpDialog.ShowDialog() == DialogResult.OK)
            {
                // The returned stream only confirms that the chosen file can be opened; the copy
                // is done by path.
                if ((fileStream = openBmpDialog.OpenFile()) != null)
                {
                    if (File.Exists(bmpFileName))
                    {
                        // File.Copy will not overwrite, so an existing target is deleted first.
                        File.Delete(bmpFileName);
                    }
                    File.Copy(openBmpDialog.FileName, bmpFileName);
                }
                fileStream.Close();
                retcd=true;
            }
            openBmpDialog.Dispose();
            return retcd;
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : シーケンスエディタボタン押下時の処理
        //
        //  引数      :
        //
        //  返値      :
        //
        //////////////////////////////////////////////////////////////////////////////
        private void button9_Click(object sender, EventArgs e)
        {
            // Lets the user edit the animation sequence: it exports the sequence to a text file,
            // shows the SequenceEditor modally, then merges the text back into the xml.
            string editTxtPath = Form1.workFolderPath + Form1.editTxt;
            string outputxmlpath = Form1.workFolderPath + Form1.outputXml;

            // After frame edits the xml is regenerated first, so the editor sees the current set
            // of frames rather than an older sequence.
            if (Form1.isDisplayChanged)
            {
                CreateOutputDefaultXmlFile(outputxmlpath);
                Form1.isDisplayChanged = false;
            }
            CreateSeqEditFile(editTxtPath);
            SequenceEditor seDlg = new SequenceEditor();
            seDlg.form1 = form1;
            seDlg.ShowDialog();
            // The merge also deletes the edit file, so the File.Delete below finds nothing;
            // File.Delete does not throw on a missing file.
            MargeSeqEditFileToOutputXmlFile(editTxtPath);
            File.Delete(editTxtPath);
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : シーケンス編集用ファイル作成
        //
        //  引数      : filename　シーケンス作成用ファイル名
        //
        //  返値      : なし
        //
        //////////////////////////////////////////////////////////////////////////////
        private void CreateSeqEditFile(string editFileName)
        {
            // Writes the edit file: a first line "loop" or "stop" from Form1.isLoopAnime, then
            // every line between the animation start tag and "</animation>" with tabs and " 0 N"
            // removed.
            string line;
            string inputstr1 = "<animation loop_mode=\"loop\">";
            string inputstr2 = "<animation loop_mode=\"stop\">";
            string inputstr3 = "</animation>";
            string originPath = Form1.workFolderPath + Form1.outputXml;
            StreamReader reader = new StreamReader(originPath, System.Text.Encoding.GetEncoding("UTF-16LE"));
            StreamWriter writer = new StreamWriter(editFileName, false, System.Text.Encoding.GetEncoding("UTF-16LE"));
            if (Form1.isLoopAnime)
            {
                writer.WriteLine("loop");
                while ((line = reader.ReadLine()) != null)
                {
                    // Lines are compared exactly, so the tags must stand alone on their lines with
                    // no indentation, as CreateOutputDefaultXmlFile writes them. Either loop mode
                    // is recognised.
                    if ((line.CompareTo(inputstr1) == 0) || (line.CompareTo(inputstr2) == 0))
                    {
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (line.CompareTo(inputstr3) == 0)
                            {
                                break;
                            }
                            // "\t20 1 0 N" becomes "20 1".
                            line = line.Replace(" 0 N", "");
                            line = line.Replace("\t", "");
                            writer.WriteLine(line);
                        }
                        // Only the first animation block is copied; the rest of the xml is
                        // ignored.
                        break;
                    }
                }
            }
            else
            {
                // Same extraction as the loop branch; only the header word differs.
                writer.WriteLine("stop");
                while ((line = reader.ReadLine()) != null)
                {
                    if ((line.CompareTo(inputstr1) == 0) || (line.CompareTo(inputstr2) == 0))
                    {
                        while ((line = reader.ReadLine()) != null)
                        {
                            if (line.CompareTo(inputstr3) == 0)
                            {
                                break;
                            }
                            line = line.Replace(" 0 N", "");
                            line = line.Replace("\t", "");
                            writer.WriteLine(line);
                        }
                        break;
                    }
                }
            }
            reader.Close();
            writer.Close();
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : シーケンスエディタ実行後、シーケンス用ファイルとoutput.xmlの融合
        //
        //  引数      : なし
        //
        //  返値      : なし
        //
        //////////////////////////////////////////////////////////////////////////////
        private void MargeSeqEditFileToOutputXmlFile(string editFileName)
        {
            // Rebuilds output.xml around the edited sequence: the part before the animation tag is
            // copied, the tag's loop mode is updated from the edit file's header, the edited lines
            // replace the old ones, and the rest is copied unchanged.
            string tempOutputText = Form1.workFolderPath + Form1.tempOutputXml;
            string orgOutputText = Form1.workFolderPath + Form1.outputXml;
            string inputstr1 = "<animation loop_mode=\"loop\">";
            string inputstr2 = "<animation loop_mode=\"stop\">";
            string inputstr3 = "</animation>";
            string buf1 = "";
            string buf2 = "";
            StreamReader editFileReader = new StreamReader(editFileName, System.Text.Encoding.GetEncoding("UTF-16LE"));
            StreamReader orgReader = new StreamReader(orgOutputText, System.Text.Encoding.GetEncoding("UTF-16LE"));
            StreamWriter writer = new StreamWriter(tempOutputText, false, System.Text.Encoding.GetEncoding("UTF-16LE"));

            // Stops with buf1 holding the animation start tag, which is written later with its
            // mode possibly rewritten.
            while ((buf1 = orgReader.ReadLine()) != null)
            {
                if ((buf1.CompareTo(inputstr1) == 0) || (buf1.CompareTo(inputstr2) == 0))
                {
                    break;
                }
                writer.WriteLine(buf1);
            }
            // Reads the edit file until a line contains "loop" or "stop"; that sets
            // Form1.isLoopAnime and switches the tag's mode to match. "loop" is tested first.
            while ((buf2 = editFileReader.ReadLine()) != null)
            {
                if (buf2.Contains("loop"))
                {
                    Form1.isLoopAnime = true;
                    if (buf1.Contains("\"stop\""))
                    {
                        buf1 = buf1.Replace("\"stop\"", "\"loop\"");
                    }
                    break;
                }
                if (buf2.Contains("stop"))
                {
                    Form1.isLoopAnime = false;
                    if (buf1.Contains("\"loop\""))
                    {
                        buf1 = buf1.Replace("\"loop\"", "\"stop\"");
                    }
                    break;
                }
            }
            writer.WriteLine(buf1);

            // Restores the xml form of each non-empty line: "20 1" becomes "\t20 1 0 N"; blank
            // lines are dropped.
            while ((buf2 = editFileReader.ReadLine()) != null)
            {
                if (buf2.Length != 0)
                {
                    buf2 = buf2.Insert(0, "\t");
                    buf2 = buf2.Insert(buf2.Length, " 0 N");
                    writer.WriteLine(buf2);
                }
            }
            // Skips the old sequence lines up to "</animation>", which is written once after the
            // loop.
            while ((buf1 = orgReader.ReadLine()) != null)
            {
                if (buf1.CompareTo(inputstr3) == 0)
                {
                    break;
                }
            }
            writer.WriteLine(buf1);
            while ((buf1 = orgReader.ReadLine()) != null)
            {
                writer.WriteLine(buf1);
            }
            editFileReader.Close();
            orgReader.Close();
            writer.Close();

            // The edit file is deleted here, and the original xml is replaced by delete, copy and
            // delete.
            File.Delete(editFileName);
            File.Delete(orgOutputText);
            File.Copy(tempOutputText, orgOutputText);
            File.Delete(tempOutputText);
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : All　Drag　Enter
        //
        //  引数      :
        //
        //  返値      :
        //
        //////////////////////////////////////////////////////////////////////////////
        private void pictureBox1_DragEnter(object sender, DragEventArgs e)
        {
            // Shows the copy cursor only when the drag carries files; the extension is checked
            // later, at drop time.
            e.Effect = (e.Data.GetData(DataFormats.FileDrop) == null) ? DragDropEffects.None : DragDropEffects.Copy;
        }
        /// <summary>
        /// Same rule for slot 1; all eight DragEnter handlers are identical.
        /// </summary>
        private void pictureBox2_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = (e.Data.GetData(DataFormats.FileDrop) == null) ? DragDropEffects.None : DragDropEffects.Copy;
        }
        private void pictureBox3_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = (e.Data.GetData(DataFormats.FileDrop) == null) ? DragDropEffects.None : DragDropEffects.Copy;
        }
        private void pictureBox4_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = (e.Data.GetData(DataFormats.FileDrop) == null) ? DragDropEffects.None : DragDropEffects.Copy;
        }
        private void pictureBox5_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = (e.Data.GetData(DataFormats.FileDrop) == null) ? DragDropEffects.None : DragDropEffects.Copy;
        }
        private void pictureBox6_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = (e.Data.GetData(DataFormats.FileDrop) == null) ? DragDropEffects.None : DragDropEffects.Copy;
        }
        private void pictureBox7_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = (e.Data.GetData(DataFormats.FileDrop) == null) ? DragDropEffects.None : DragDropEffects.Copy;
        }
        private void pictureBox8_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = (e.Data.GetData(DataFormats.FileDrop) == null) ? DragDropEffects.None : DragDropEffects.Copy;
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : All　Drag　Drop
        //
        //  引数      :
        //
        //  返値      :
        //
        //////////////////////////////////////////////////////////////////////////////
        private void pictureBox1_DragDrop(object sender, DragEventArgs e)
        {
            // Only the first of several dropped files is used; the slot reacts only when its menu
            // is enabled, meaning it is filled or is the next free slot.
            string[] fileArray = (string[])e.Data.GetData(DataFormats.FileDrop);
            string srcPath = fileArray[0];
            if (Form1.character[0].picBox.ContextMenuStrip.Enabled)
                picBoxDragDrop(1, srcPath);
        }
        /// <summary>
        /// Same as slot 1, for 0-based slot 1, passed as 2.
        /// </summary>
        private void pictureBox2_DragDrop(object sender, DragEventArgs e)
        {
            string[] fileArray = (string[])e.Data.GetData(DataFormats.FileDrop);
            string srcPath = fileArray[0];
            if (Form1.character[1].picBox.ContextMenuStrip.Enabled)
                picBoxDragDrop(2, srcPath);
        }
        private void pictureBox3_DragDrop(object sender, DragEventArgs e)
        {
            string[] fileArray = (string[])e.Data.GetData(DataFormats.FileDrop);
            string srcPath = fileArray[0];
            if (Form1.character[2].picBox.ContextMenuStrip.Enabled)
                picBoxDragDrop(3, srcPath);
        }
        private void pictureBox4_DragDrop(object sender, DragEventArgs e)
        {
            string[] fileArray = (string[])e.Data.GetData(DataFormats.FileDrop);
            string srcPath = fileArray[0];
            if (Form1.character[3].picBox.ContextMenuStrip.Enabled)
                picBoxDragDrop(4, srcPath);
        }
        private void pictureBox5_DragDrop(object sender, DragEventArgs e)
        {
            string[] fileArray = (string[])e.Data.GetData(DataFormats.FileDrop);
            string srcPath = fileArray[0];
            if (Form1.character[4].picBox.ContextMenuStrip.Enabled)
                picBoxDragDrop(5, srcPath);
        }
        private void pictureBox6_DragDrop(object sender, DragEventArgs e)
        {
            string[] fileArray = (string[])e.Data.GetData(DataFormats.FileDrop);
            string srcPath = fileArray[0];
            if (Form1.character[5].picBox.ContextMenuStrip.Enabled)
                picBoxDragDrop(6, srcPath);
        }
        private void pictureBox7_DragDrop(object sender, DragEventArgs e)
        {
            string[] fileArray = (string[])e.Data.GetData(DataFormats.FileDrop);
            string srcPath = fileArray[0];
            if (Form1.character[6].picBox.ContextMenuStrip.Enabled)
                picBoxDragDrop(7, srcPath);
        }
        private void pictureBox8_DragDrop(object sender, DragEventArgs e)
        {
            string[] fileArray = (string[])e.Data.GetData(DataFormats.FileDrop);
            string srcPath = fileArray[0];
            if (Form1.character[7].picBox.ContextMenuStrip.Enabled)
                picBoxDragDrop(8, srcPath);
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : ピクチャボックスへのドロップ共通処理
        //
        //  引数      :i　　　ピクチャボックス番号
        //           :srcFile　ドロップされたファイル名
        //
        //  返値      : なし
        //
        //////////////////////////////////////////////////////////////////////////////
        private void picBoxDragDrop(int i, string srcFile)
        {
            // Copies a dropped .bmp into character{i-1}.bmp and runs the overwrite without a file
            // dialog; i is 1-based.
            string filePath;
            filePath = Form1.workFolderPath + "character" + (i - 1).ToString() + ".bmp";
            FileInfo dragedFile = new FileInfo(srcFile);
            // The comparison is case-sensitive: "pic.BMP" has extension ".BMP" and goes to warning
            // 7.
            if (".bmp" == dragedFile.Extension)
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                File.Copy(srcFile, filePath); 
                // false means no dialog, because the BMP is already in place.
                OverWriteCharacter(i, false);
            }
            else
            {
                form1.DisplayWarningMessage("", 7, 2, "", "");
            }
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 下部nceファイルドラッグエンター
        //
        //  引数      :
        //
        //  返値      :
        //
        //////////////////////////////////////////////////////////////////////////////
        private void button1_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = (e.Data.GetData(DataFormats.FileDrop) == null) ? DragDropEffects.None : DragDropEffects.Copy;
        }

        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 下部nceファイルドラッグドロップ
        //
        //  引数      :
        //
        //  返値      :
        //
        //////////////////////////////////////////////////////////////////////////////
        private void button1_DragDrop(object sender, DragEventArgs e)
        {
            // Imports an NCE file dropped onto button1. The confirmation is asked before the
            // extension is checked, so a non-NCE file is rejected only after a Yes answer.
            string[] fileArray = (string[])e.Data.GetData(DataFormats.FileDrop);
            string srcPath = fileArray[0];

            FileInfo dragedFile = new FileInfo(srcPath);
            if (
                (DialogResult.Yes
                !=
                form1.DisplayConfirmationMessage(15, 2)
                )
                ) return;
            //srcPath *.nceが前提
            
            if (".nce" == dragedFile.Extension)
            {
                string oldworkFolderPath;
                string filename;
                int ret;

                oldworkFolderPath = Form1.workFolderPath;
                // The work folder is switched to the NCE file's folder because the converter is
                // run there with a bare file name; the trailing separator keeps concatenated paths
                // valid.
                Form1.workFolderPath = Path.GetDirectoryName(dragedFile.FullName);
                filename = Path.GetFileName(dragedFile.FullName);
                Form1.workFolderPath = Form1.workFolderPath + Path.DirectorySeparatorChar;

                // output.bin and output.xml are moved along so the import steps find them in the
                // new folder; a file of the same name already there is deleted first, since
                // File.Move will not overwrite.
                if (File.Exists(oldworkFolderPath + Form1.outputBin))
                {
                    if (File.Exists(Form1.workFolderPath + Form1.outputBin)) File.Delete(Form1.workFolderPath + Form1.outputBin);
                    File.Move(oldworkFolderPath + Form1.outputBin, Form1.workFolderPath + Form1.outputBin);
                }
                if (File.Exists(oldworkFolderPath + Form1.outputXml))
                {
                    if (File.Exists(Form1.workFolderPath + Form1.outputXml)) File.Delete(Form1.workFolderPath + Form1.outputXml);
                    File.Move(oldworkFolderPath + Form1.outputXml, Form1.workFolderPath + Form1.outputXml);
                }

                // On success the slots are refreshed from the newly built banner and the palette
                // is rebuilt before painting.
                if (NceValidationCheck(filename))
                {
                    //Qファイから、キャラクターデータを取得
                    form1.GetCharacterDataFromBnr();
                    //アイコンパレットデータ更新
                    form1.CreatePalet(ref Form1.palet, Form1.paletNum);
                    //アイコン表示データ更新
                    for (ret = 0; ret < 8; ret++)
                    {
                        PaintCharacterDisplay(ret, Form1.character[ret].nbcData);
                        if (Form1.character[ret].isLast) break;
                    }

                    // The sequence editor becomes usable once an imported banner has been loaded.
                    button9.Enabled = true;

                    // The banner built in the NCE folder is removed after GetCharacterDataFromBnr
                    // has run.
                    if (File.Exists(Form1.workFolderPath + Form1.tWLBnrFile)) File.Delete(Form1.workFolderPath + Form1.tWLBnrFile);
                    Form1.isDisplayChanged = false;

                }
                //失敗しても output.bin と output.xml は作業フォルダへ戻す
                if (File.Exists(Form1.workFolderPath + Form1.outputBin)) File.Move(Form1.workFolderPath + Form1.outputBin, oldworkFolderPath + Form1.outputBin);
                // The target names are free in the old folder because the same files were moved
                // out of it above.
                if (File.Exists(Form1.workFolderPath + Form1.outputXml)) File.Move(Form1.workFolderPath + Form1.outputXml, oldworkFolderPath + Form1.outputXml);
                DeleteFiles();
                // The old path is restored only after DeleteFiles, so the temporary files cleaned
                // up are those in the NCE folder.
                Form1.workFolderPath = oldworkFolderPath;
            }
            else
            {
                form1.DisplayWarningMessage("", 6, 2, "", "");
            }
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : 下部「NCE」ボタンクリック時の処理
        //
        //  引数      :
        //
        //  返値      : なし
        //
        //////////////////////////////////////////////////////////////////////////////
        private void button1_Click_1(object sender, EventArgs e)
        {
            // Same import as button1_DragDrop, but the file comes from an open dialog and the
            // confirmation is asked before the dialog.
            string oldworkFolderPath;
            string filename;
            Stream fileStream;
            int ret;

            oldworkFolderPath="";
            filename = "";
            if (
                (DialogResult.Yes
                !=
                form1.DisplayConfirmationMessage(15, 2)
                )
                ) return;
            OpenFileDialog openNceDialog = new OpenFileDialog();
            openNceDialog.Title = "select .nce";
            // Only .nce files are offered, so no extension check is needed afterwards.
            openNceDialog.Filter = "IS-NITRO Character File (*.nce)|*.nce";
            openNceDialog.FilterIndex = 2;
            openNceDialog.RestoreDirectory = true;
            if (openNceDialog.ShowDialog() == DialogResult.OK)
            {
                // The stream is opened only to confirm the file is readable, and is closed at the
                // end of this block.
                if ((fileStream = openNceDialog.OpenFile()) != null)
                {
                    oldworkFolderPath = Form1.workFolderPath;
                    Form1.workFolderPath = Path.GetDirectoryName(openNceDialog.FileName);
                    filename = Path.GetFileName(openNceDialog.FileName);
                    Form1.workFolderPath = Form1.workFolderPath + Path.DirectorySeparatorChar;
                    if (File.Exists(oldworkFolderPath + Form1.outputBin))
                    {
                        if (File.Exists(Form1.workFolderPath + Form1.outputBin)) File.Delete(Form1.workFolderPath + Form1.outputBin);
                        File.Move(oldworkFolderPath + Form1.outputBin, Form1.workFolderPath + Form1.outputBin);
                    }
                    if (File.Exists(oldworkFolderPath + Form1.outputXml))
                    {
                        if (File.Exists(Form1.workFolderPath + Form1.outputXml)) File.Delete(Form1.workFolderPath + Form1.outputXml);
                        File.Move(oldworkFolderPath + Form1.outputXml, Form1.workFolderPath + Form1.outputXml);
                    }
                    if (NceValidationCheck(filename))
                    {
                        //Qファイから、キャラクターデータを取得
                        form1.GetCharacterDataFromBnr();
                        //アイコンパレットデータ更新
                        form1.CreatePalet(ref Form1.palet, Form1.paletNum);
                        //アイコン表示データ更新
                        for (ret = 0; ret < 8; ret++)
                        {
                            PaintCharacterDisplay(ret, Form1.character[ret].nbcData);
                            if (Form1.character[ret].isLast) break;
                        }

                        button9.Enabled = true;

                        if (File.Exists(Form1.workFolderPath + Form1.tWLBnrFile))File.Delete(Form1.workFolderPath + Form1.tWLBnrFile);
                        Form1.isDisplayChanged = false;
                    }
                    //失敗しても output.bin と output.xml は作業フォルダへ戻す
                    if (File.Exists(Form1.workFolderPath + Form1.outputBin)) File.Move(Form1.workFolderPath + Form1.outputBin, oldworkFolderPath + Form1.outputBin);
                    if (File.Exists(Form1.workFolderPath + Form1.outputXml)) File.Move(Form1.workFolderPath + Form1.outputXml, oldworkFolderPath + Form1.outputXml);
                    DeleteFiles();

                    Form1.workFolderPath = oldworkFolderPath;
                    // Closed only after the whole import; the steps above work on paths, not on
                    // this stream.
                    fileStream.Close();
                }
            }
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : テンポラリファイルの削除
        //
        //  引数      :
        //
        //  返値      :
        //
        //////////////////////////////////////////////////////////////////////////////
        private void DeleteFiles()
        {
            // Deletes the per-slot .nbfc/.nbfp/.nbfs/.bmp files for slots 0 to 7, the tool files,
            // and the xml and bin backups in the current work folder; the banner backup is left
            // for the callers to handle.
            int i;
            for (i=0;i<8;i++)
            {
                if (File.Exists(Form1.workFolderPath + "character" + i.ToString() + ".nbfc"))File.Delete(Form1.workFolderPath + "character" + i.ToString() + ".nbfc");
                if (File.Exists(Form1.workFolderPath + "character" + i.ToString() + ".nbfp"))File.Delete(Form1.workFolderPath + "character" + i.ToString() + ".nbfp");
                if (File.Exists(Form1.workFolderPath + "character" + i.ToString() + ".nbfs"))File.Delete(Form1.workFolderPath + "character" + i.ToString() + ".nbfs");
                if (File.Exists(Form1.workFolderPath + "character" + i.ToString() + ".bmp")) File.Delete(Form1.workFolderPath + "character" + i.ToString() + ".bmp");
            }
            if (File.Exists(Form1.workFolderPath + Form1.bnrCnvtr)) File.Delete(Form1.workFolderPath + Form1.bnrCnvtr);
            if (File.Exists(Form1.workFolderPath + Form1.tXLib)) File.Delete(Form1.workFolderPath + Form1.tXLib);
            if (File.Exists(Form1.workFolderPath + Form1.ntexCnv)) File.Delete(Form1.workFolderPath + Form1.ntexCnv);
            if (File.Exists(Form1.workFolderPath + Form1.bnrBsf)) File.Delete(Form1.workFolderPath + Form1.bnrBsf);
            if (File.Exists(Form1.workFolderPath + Form1.backupXml)) File.Delete(Form1.workFolderPath + Form1.backupXml);
            if (File.Exists(Form1.workFolderPath + Form1.backupBin)) File.Delete(Form1.workFolderPath + Form1.backupBin);
        }

        private void label2_Click(object sender, EventArgs e)
        {

        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void nceTxtBox_TextChanged(object sender, EventArgs e)
        {

        }

        private void IconAnimeDialog_Load(object sender, EventArgs e)
        {

        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {

        }

        private void label7_Click(object sender, EventArgs e)
        {

        }

        private void label9_Click(object sender, EventArgs e)
        {

        }


        //コンテクストメニューがポップアップするイベント
        private void ContextMenuStrip1_Popup(object sender, EventArgs e)
        {
            //そのキャラのコンテクストメニュー初期化
            validateContextMenu(1);
        }
        /// <summary>
        /// Each Opening handler passes its 1-based slot number to validateContextMenu.
        /// </summary>
        private void ContextMenuStrip2_Popup(object sender, EventArgs e)
        {
            validateContextMenu(2);
        }
        private void ContextMenuStrip3_Popup(object sender, EventArgs e)
        {
            validateContextMenu(3);
        }
        private void ContextMenuStrip4_Popup(object sender, EventArgs e)
        {
            validateContextMenu(4);
        }
        private void ContextMenuStrip5_Popup(object sender, EventArgs e)
        {
            validateContextMenu(5);
        }
        private void ContextMenuStrip6_Popup(object sender, EventArgs e)
        {
            validateContextMenu(6);
        }
        private void ContextMenuStrip7_Popup(object sender, EventArgs e)
        {
            validateContextMenu(7);
        }
        private void ContextMenuStrip8_Popup(object sender, EventArgs e)
        {
            validateContextMenu(8);
        }

        //コンテクスメニューがポップアップするときにメニューをチェックする共通処理
        private void validateContextMenu(int i)
        {
            // Enables all three items first, then switches off those that do not apply. Items[0]
            // is overwrite, Items[1] is insert and Items[2] is delete.
            Form1.character[i - 1].picBox.ContextMenuStrip.Items[0].Visible = true;
            Form1.character[i - 1].picBox.ContextMenuStrip.Items[1].Visible = true;
            Form1.character[i - 1].picBox.ContextMenuStrip.Items[2].Visible = true;
            Form1.character[i - 1].picBox.ContextMenuStrip.Items[0].Enabled = true;
            Form1.character[i - 1].picBox.ContextMenuStrip.Items[1].Enabled = true;
            Form1.character[i - 1].picBox.ContextMenuStrip.Items[2].Enabled = true;

            // When slot 7 holds the last frame all eight slots are full, so insert is disabled
            // because there is no slot left to shift into.
            if (Form1.character[7].isLast)
            {
                Form1.character[i - 1].picBox.ContextMenuStrip.Items[1].Enabled = false;
                Form1.character[7].picBox.ContextMenuStrip.Items[1].Enabled = false;
            }
            // An empty slot has nothing to delete; in slot 0, inserting before an empty first
            // frame is also blocked.
            if (Form1.character[i - 1].picBox.Image == null)
            {
                Form1.character[i - 1].picBox.ContextMenuStrip.Items[2].Enabled = false;
                if ((i - 1) == 0) Form1.character[i - 1].picBox.ContextMenuStrip.Items[1].Enabled = false;
            }
            if (i > 1)
            {
                // The slot right after the last frame is empty, so only overwrite (append) is
                // offered. With frames 0 to 2, the menu for slot 3 (i=4) has insert and delete
                // disabled.
                if (Form1.character[i - 2].isLast)
                {
                    Form1.character[i - 1].picBox.ContextMenuStrip.Items[1].Enabled = false;
                }
            }
            else if (Form1.character[i - 1].isLast)
            {
                // When slot 0 is the only frame it cannot be deleted, so at least one frame always
                // remains.
                Form1.character[i - 1].picBox.ContextMenuStrip.Items[2].Enabled = false;
            }
        }


        /////////////////////////////////////////////////
        // 処理詳細           : オーバーライト処理
        // 引数               : i  挿入元のノード番号
        //                    : isDialogOpen  bmpファイルオープンダイアログを開くかどうか
        // 戻り値             :
        // 特記事項           : なし
        /////////////////////////////////////////////////

        private void OverWriteCharacter(int i, bool isDialogOpen)
        {
            // Puts a BMP into 1-based slot i, first asking for a file when isDialogOpen is set; a
            // cancelled dialog leaves everything untouched.
            bool isOk = true;
            string bmpFilePath;
            bmpFilePath = Form1.workFolderPath + "character" + (i - 1).ToString() + ".bmp";
            //オーバーライト位置というのは表示上１からだが、実データ上は０からのため、-1 している。
            if (isDialogOpen)
            {
                isOk = BMPFileOpenDialog(bmpFilePath);
            }
            if (isOk)
            {
                if (!OverWrite(i)) return; //オーバーライト実行
                form1.SetMaxCharaIDFromPicBox();
                // Marks the frames as changed, which makes CreateSequenceFile and button9_Click
                // regenerate the default sequence xml.
                Form1.isDisplayChanged = true;
            }
        }
        private bool OverWrite(int i)
        {
            // Converts character{i-1}.bmp into frame data for 1-based slot i. It checks the size,
            // resolves palette conflicts with the neighbouring slots, stores the pixel data,
            // copies the palette to every slot and repaints. It returns false if the user rejects
            // the palette change or a step fails.
            string bmpFilePath;
            string nbfcFilePath;
            string nbfpFilePath;
            string nbfsFilePath;
            bool isModPalette=false;

            int paletIndex;
            int aryIndex;
            int j = 0;
            int maxCharaID=0;
            bmpFilePath = Form1.workFolderPath + "character" + (i - 1).ToString() + ".bmp";
            nbfcFilePath = Form1.workFolderPath + "character" + (i - 1).ToString() + ".nbfc";
            nbfpFilePath = Form1.workFolderPath + "character" + (i - 1).ToString() + ".nbfp";
            nbfsFilePath = Form1.workFolderPath + "character" + (i - 1).ToString() + ".nbfs";

            //ビットマップのサイズチェック
            Bitmap wkBmp = new Bitmap(bmpFilePath);
            // Only 32×32 bitmaps are accepted; anything else shows warning 9 and nothing changes.
            if (32 != wkBmp.Width || 32 != wkBmp.Height)
            {
                form1.DisplayWarningMessage("", 9, 0, "OverWrite", "");
                wkBmp.Dispose();
                return false;
            }
            wkBmp.Dispose();
            //nbfpファイルとnbfcファイルとnbfsファイルを作成する
            if (!form1.CreateBGFfromBMP(bmpFilePath)) return false;

            // Loads the new 32-byte palette into this slot before comparing it with its
            // neighbours.
            form1.readNbfpFile(nbfpFilePath, ref Form1.character[(i - 1)].nbpData);

            //同じキャラのインデックスで違うパレットが設定されていないかのチェック
            for (aryIndex = 0; aryIndex < 32; aryIndex++)
            {
                // A palette is flagged as changed if any byte differs from the previous slot, or
                // from the next slot when that slot holds a frame.
                if ((i > 1) && (Form1.character[(i - 2)].nbpData[aryIndex] != Form1.character[(i - 1)].nbpData[aryIndex]))
                {
                    isModPalette = true;
                    break;
                }
                else if ((i < 8) && (Form1.character[(i)].picBox.Image != null) && (Form1.character[(i)].nbpData[aryIndex] != Form1.character[(i - 1)].nbpData[aryIndex]))
                {
                    isModPalette = true;
                    break;
                }
            }
            if (isModPalette)
            {
                if (
                    (DialogResult.No
                    ==
                    form1.DisplayConfirmationMessage(10, 2)
                    )
                    )
                {
                    // On No, the slot gets its neighbour's palette back (the previous slot, or the
                    // next one for slot 1) and the temporary files are removed.
                    Array.Copy(Form1.character[(i > 1) ? (i - 2) : i].nbpData, Form1.character[i - 1].nbpData, 32); //拒否したパレットを隣のキャラの (元の) パレットに戻す
                    File.Delete(bmpFilePath);
                    File.Delete(nbfcFilePath);
                    File.Delete(nbfpFilePath);
                    File.Delete(nbfsFilePath);
                    return false;
                }
            }

            //キャラクターデータの更新
            Stream fs = new FileStream(nbfcFilePath, FileMode.Open, FileAccess.Read);
            j = 0;
            // Copies the converted pixel bytes into nbcData one by one; this is the data
            // PaintCharacterDisplay decodes.
            while ((paletIndex = fs.ReadByte()) != -1)
            {
                Form1.character[i - 1].nbcData[j++] = (byte)paletIndex;
            }
            fs.Close();

            //アイコンパレットデータ更新
            form1.CreatePalet(ref Form1.palet, Form1.paletNum);

            //表示キャラを全て更新
            if (Form1.character[(i - 1)].picBox.Image == null)
            {
                // The edited slot is still empty at this point, so one is added to the returned
                // value to extend the repaint loop to include it.
                maxCharaID = form1.SetMaxCharaIDFromPicBox() + 1;
            }
            else
            {
                maxCharaID = form1.SetMaxCharaIDFromPicBox();
            }
            // Copies the new palette into slots 0 up to maxCharaID and repaints each, so all
            // frames share one palette; paletIndex is reused as the slot counter.
            for (paletIndex = 0; paletIndex < 8; paletIndex++)
            {
                for (aryIndex = 0; aryIndex < 32; aryIndex++)
                {
                    Form1.character[paletIndex].nbpData[aryIndex] = Form1.character[i-1].nbpData[aryIndex];
                }
                PaintCharacterDisplay(paletIndex, Form1.character[paletIndex].nbcData);
                if (paletIndex == maxCharaID) break;
            }

            //ファイル削除
            File.Delete(bmpFilePath);
            File.Delete(nbfcFilePath);
            File.Delete(nbfpFilePath);
            File.Delete(nbfsFilePath);
            // For i up to 6, 0-based slot i (the slot after the edited frame) is made editable and
            // highlighted when it is empty.
            if ((i + 1) < 8)
            {
                Form1.character[i].picBox.ContextMenuStrip.Enabled = true;
                if (Form1.character[i].picBox.Image == null)
                {
                    Form1.character[i].picBox.BackColor = System.Drawing.Color.FromName("ActiveCaption");
                }
            }
            return true;
        }


        private void InsertCharacter(int i, bool isDialogOpen)
        {
            // Inserts a BMP before 1-based slot i by shifting that slot and all later ones up by
            // one and then overwriting slot i-1; a failed overwrite shifts them back.
            int maxCharaID=0;
            int orgindex;
            bool isOk=true;
            int j;
            string bmpFilePath;
            bmpFilePath = Form1.workFolderPath + "character" + (i - 1).ToString() + ".bmp";
            // maxCharaID ends as the index of the highest slot marked isLast, which is 0 if none
            // is marked.
            for (orgindex = 0; orgindex < 8; orgindex++)
            {
                if (Form1.character[orgindex].isLast)
                {
                    maxCharaID = orgindex;
                }
            }

            if (isDialogOpen)
            {
                isOk = BMPFileOpenDialog(bmpFilePath);
            }
            if (isOk)
            {
                // Copies from the top down so each slot is moved before it is overwritten.
                // validateContextMenu disables insert when slot 7 is the last frame, keeping
                // orgindex+1 within the eight slots.
                for (orgindex = maxCharaID; orgindex >= (i - 1); orgindex--)
                {
                    // With frames 0 to 2 and i=2, slot 2 moves to 3 and slot 1 moves to 2; isLast
                    // moves with them, so slot 3 becomes the last frame.
                    Form1.character[orgindex + 1].picBox.Image = Form1.character[orgindex].picBox.Image;
                    Form1.character[orgindex + 1].isLast = Form1.character[orgindex].isLast;
                    for (j = 0; j < 512; j++)
                    {
                        Form1.character[orgindex + 1].nbcData[j] = Form1.character[orgindex].nbcData[j];
                    }
                    for (j = 0; j < 32; j++)
                    {
                        Form1.character[orgindex + 1].nbpData[j] = Form1.character[orgindex].nbpData[j];
                    }
                }
                // Slot i-1 still shows its old image at this point, so OverWrite treats it as
                // filled when deciding the repaint range.
                if (!OverWrite(i))
                {
                    // Undoes the shift by moving slots i-1 to maxCharaID back down by one and
                    // clearing the slot that was added at the top.
                    for (orgindex = (i - 1); orgindex <= maxCharaID; orgindex++)
                    {
                        Form1.character[orgindex].picBox.Image = Form1.character[orgindex + 1].picBox.Image;
                        Form1.character[orgindex].isLast = Form1.character[orgindex + 1].isLast;
                        for (j = 0; j < 512; j++)
                        {
                            Form1.character[orgindex].nbcData[j] = Form1.character[orgindex + 1].nbcData[j];
                        }
                        for (j = 0; j < 32; j++)
                        {
                            Form1.character[orgindex].nbpData[j] = Form1.character[orgindex + 1].nbpData[j];
                        }
                    }
                    Form1.character[(maxCharaID + 1)].picBox.Image = null;
                    Form1.character[(maxCharaID + 1)].isLast = false;
                    Form1.character[(maxCharaID + 1)].picBox.BackColor = System.Drawing.Color.FromName("Control");
                    return;
                }
                form1.SetMaxCharaIDFromPicBox();
                Form1.isDisplayChanged = true;
            }
            // Runs even when the dialog was cancelled. Every filled slot gets the Control colour
            // and the slot after it is highlighted and made editable.
            for (orgindex = 0; orgindex < 8; orgindex++)
            {
                if (Form1.character[orgindex].picBox.Image != null)
                {
                    Form1.character[orgindex].picBox.BackColor = System.Drawing.Color.FromName("Control");
                    if (orgindex + 1 < 8)
                    {
                        Form1.character[orgindex + 1].picBox.BackColor = System.Drawing.Color.FromName("ActiveCaption");
                        Form1.character[orgindex + 1].picBox.ContextMenuStrip.Enabled = true;
                    }
                }
            }
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : キャラ削除処理
        //
        //  引数      : i  挿入元のノード番号
        //
        //  返値      :
        //
        //////////////////////////////////////////////////////////////////////////////
        private void DeleteCharacter(int i)
        {
            // Removes 1-based slot i by shifting later slots down one place, clears the top slot,
            // and then recomputes which slot is highlighted and editable.
            int orgindex;
            int maxCharaID=0;
            int j;

            for (orgindex = 0; orgindex < 8; orgindex++)
            {
                if (Form1.character[orgindex].isLast)
                {
                    maxCharaID = orgindex+1;
                }
                // The last pass always sets 8, so the shift below always covers slots i-1 to 6 and
                // slot 7 is the one cleared.
                if (7 == orgindex) maxCharaID = 8;
            }
            for (orgindex = i-1; orgindex < (maxCharaID - 1); orgindex++)
            {
                // Deleting i=2 with frames 0 to 2 moves slot 2, with its isLast flag, into slot 1
                // and then moves the empty slots down.
                Form1.character[orgindex].picBox.Image = Form1.character[orgindex + 1].picBox.Image;
                Form1.character[orgindex].isLast = Form1.character[orgindex + 1].isLast;
                for (j = 0; j < 512; j++)
                {
                    Form1.character[orgindex].nbcData[j] = Form1.character[orgindex + 1].nbcData[j];
                }
                for (j = 0; j < 32; j++)
                {
                    Form1.character[orgindex].nbpData[j] = Form1.character[orgindex + 1].nbpData[j];
                }
            }
            Form1.character[(maxCharaID - 1)].picBox.Image = null;
            Form1.character[(maxCharaID - 1)].isLast = false;
            form1.SetMaxCharaIDFromPicBox();

            // Scans down from the top, resetting each slot above as locked and plain, until it
            // finds the highest filled slot; the slot after that is then highlighted and enabled.
            for (orgindex = 7; orgindex >= 0; orgindex--)
            {
                if ((orgindex + 1) < 8)
                {
                    Form1.character[orgindex + 1].picBox.BackColor = System.Drawing.Color.FromName("Control");
                    Form1.character[orgindex + 1].picBox.ContextMenuStrip.Enabled = false;
                }
                if (Form1.character[orgindex].picBox.Image != null)
                {
                    Form1.character[orgindex + 1].picBox.BackColor = System.Drawing.Color.FromName("ActiveCaption");
                    Form1.character[orgindex + 1].picBox.ContextMenuStrip.Enabled = true;
                    break;
                }
            }
            // Slot 0 stays editable and plain even when every slot is now empty.
            Form1.character[0].picBox.ContextMenuStrip.Enabled = true;
            Form1.character[0].picBox.BackColor = System.Drawing.Color.FromName("Control");
            Form1.isDisplayChanged = true;
        }
        //////////////////////////////////////////////////////////////////////////////
        //
        //
        //  概要      : ピクチャボックスクリック時の処理
        //
        //  引数      : なし
        //
        //  返値      : なし
        //
        //////////////////////////////////////////////////////////////////////////////
        private void pictureBox1_Click_1(object sender, EventArgs e)
        {
            // A click on an editable slot opens the BMP dialog and overwrites that slot; slot
            // numbers passed on are 1-based.
            if (Form1.character[0].picBox.ContextMenuStrip.Enabled) OverWriteCharacter(1, true);
        }
        private void pictureBox2_Click(object sender, EventArgs e)
        {
            if (Form1.character[1].picBox.ContextMenuStrip.Enabled) OverWriteCharacter(2, true);
        }
        private void pictureBox3_Click(object sender, EventArgs e)
        {
            if (Form1.character[2].picBox.ContextMenuStrip.Enabled) OverWriteCharacter(3, true);
        }
        private void pictureBox4_Click(object sender, EventArgs e)
        {
            if (Form1.character[3].picBox.ContextMenuStrip.Enabled) OverWriteCharacter(4, true);
        }
        private void pictureBox5_Click(object sender, EventArgs e)
        {
            if (Form1.character[4].picBox.ContextMenuStrip.Enabled) OverWriteCharacter(5, true);
        }
        private void pictureBox6_Click(object sender, EventArgs e)
        {
            if (Form1.character[5].picBox.ContextMenuStrip.Enabled) OverWriteCharacter(6, true);
        }
        private void pictureBox7_Click(object sender, EventArgs e)
        {
            if (Form1.character[6].picBox.ContextMenuStrip.Enabled) OverWriteCharacter(7, true);
        }
        private void pictureBox8_Click(object sender, EventArgs e)
        {
            if (Form1.character[7].picBox.ContextMenuStrip.Enabled) OverWriteCharacter(8, true);
        }

        //コンテクストメニュー削除クリック 
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each Delete item passes its menu's 1-based slot number.
            DeleteCharacter(1);
        }
        private void deleteToolStripMenuItem1_Click_1(object sender, EventArgs e)
        {
            DeleteCharacter(2);
        }
        private void deleteToolStripMenuItem2_Click_1(object sender, EventArgs e)
        {
            DeleteCharacter(3);
        }
        private void deleteToolStripMenuItem3_Click_1(object sender, EventArgs e)
        {
            DeleteCharacter(4);
        }
        private void deleteToolStripMenuItem4_Click_1(object sender, EventArgs e)
        {
            DeleteCharacter(5);
        }
        private void deleteToolStripMenuItem5_Click_1(object sender, EventArgs e)
        {
            DeleteCharacter(6);
        }
        private void deleteToolStripMenuItem6_Click_1(object sender, EventArgs e)
        {
            DeleteCharacter(7);
        }
        private void deleteToolStripMenuItem7_Click_1(object sender, EventArgs e)
        {
            DeleteCharacter(8);
        }
        //コンテクストメニュー上書きクリック 
        private void overWriteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each Overwrite item asks for a BMP through the open dialog before writing the slot.
            OverWriteCharacter(1, true);
        }
        private void overwriteToolStripMenuItem1_Click_1(object sender, EventArgs e)
        {
            OverWriteCharacter(2, true);
        }
        private void overwriteToolStripMenuItem2_Click_1(object sender, EventArgs e)
        {
            OverWriteCharacter(3, true);
        }
        private void overwriteToolStripMenuItem3_Click_1(object sender, EventArgs e)
        {
            OverWriteCharacter(4, true);
        }
        private void overwriteToolStripMenuItem4_Click_1(object sender, EventArgs e)
        {
            OverWriteCharacter(5, true);
        }
        private void overwriteToolStripMenuItem5_Click_1(object sender, EventArgs e)
        {
            OverWriteCharacter(6, true);
        }
        private void overwriteToolStripMenuItem6_Click_1(object sender, EventArgs e)
        {
            OverWriteCharacter(7, true);
        }
        private void overwriteToolStripMenuItem7_Click_1(object sender, EventArgs e)
        {
            OverWriteCharacter(8, true);
        }
        //コンテクストメニュー挿入クリック 
        private void insertToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each Insert item asks for a BMP and places it before the slot that owns the menu.
            InsertCharacter(1, true);
        }
        private void insertToolStripMenuItem1_Click_1(object sender, EventArgs e)
        {
            InsertCharacter(2, true);
        }
        private void insertToolStripMenuItem2_Click_1(object sender, EventArgs e)
        {
            InsertCharacter(3, true);
        }
        private void insertToolStripMenuItem3_Click_1(object sender, EventArgs e)
        {
            InsertCharacter(4, true);
        }
        private void insertToolStripMenuItem4_Click_1(object sender, EventArgs e)
        {
            InsertCharacter(5, true);
        }
        private void insertToolStripMenuItem5_Click_1(object sender, EventArgs e)
        {
            InsertCharacter(6, true);
        }
        private void insertToolStripMenuItem6_Click_1(object sender, EventArgs e)
        {
            InsertCharacter(7, true);
        }
        private void insertToolStripMenuItem7_Click_1(object sender, EventArgs e)
        {
            InsertCharacter(8, true);
        }

 
    }
}
