namespace core.Frm
{
    partial class FormMain
    {
        public FormMain()
        {
            InitializeComponent();
            log = core.Util.LogUtil.GetLogger<FormMain>();
            me = this;
            serverUp = new Aisino.Framework.MainForm.UpDown.ServerUP();
        }

        public static FormMain Me
        {
            get { return me; }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labIp = new System.Windows.Forms.Label();
            this.txtIp = new System.Windows.Forms.TextBox();
            this.labPort = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnStop = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtLog = new System.Windows.Forms.RichTextBox();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.systemSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.certPwdSetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importKeyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.CommonFuncToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.StartFpUploadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.UploadHzToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.YcqkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.restFpUploadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zdscFlagToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStripMain = new System.Windows.Forms.StatusStrip();
            this.tsslMain = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslScfpxx = new System.Windows.Forms.ToolStripStatusLabel();
            this.groupBox1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.statusStripMain.SuspendLayout();
            this.SuspendLayout();
            // labIp, txtIp, labPort, txtPort
            this.labIp.Location = new System.Drawing.Point(12, 36);
            this.labIp.Size = new System.Drawing.Size(30, 21);
            this.labIp.Text = "ip";
            this.txtIp.Location = new System.Drawing.Point(45, 33);
            this.txtIp.Size = new System.Drawing.Size(120, 21);
            this.txtIp.Text = "127.0.0.1";
            this.labPort.Location = new System.Drawing.Point(180, 36);
            this.labPort.Size = new System.Drawing.Size(35, 21);
            this.labPort.Text = "port";
            this.txtPort.Location = new System.Drawing.Point(218, 33);
            this.txtPort.Size = new System.Drawing.Size(60, 21);
            this.txtPort.Text = "12345";
            // btnStart, btnStop
            this.btnStart.Location = new System.Drawing.Point(295, 31);
            this.btnStart.Size = new System.Drawing.Size(75, 25);
            this.btnStart.Text = "启动";
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            this.btnStop.Enabled = false;
            this.btnStop.Location = new System.Drawing.Point(380, 31);
            this.btnStop.Size = new System.Drawing.Size(75, 25);
            this.btnStop.Text = "停止";
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // groupBox1, txtLog
            this.groupBox1.Controls.Add(this.txtLog);
            this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.groupBox1.Location = new System.Drawing.Point(12, 64);
            this.groupBox1.Size = new System.Drawing.Size(560, 300);
            this.groupBox1.Text = "日志";
            this.txtLog.BackColor = System.Drawing.Color.Black;
            this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtLog.Location = new System.Drawing.Point(3, 17);
            this.txtLog.Size = new System.Drawing.Size(554, 280);
            this.txtLog.ReadOnly = true;
            // menuStrip1
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.systemSetToolStripMenuItem, this.CommonFuncToolStripMenuItem });
            this.systemSetToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.certPwdSetToolStripMenuItem, this.importKeyToolStripMenuItem });
            this.systemSetToolStripMenuItem.Text = "系统设置";
            this.certPwdSetToolStripMenuItem.Text = "盘密码设置";
            this.certPwdSetToolStripMenuItem.Click += new System.EventHandler(this.certPwdSetToolStripMenuItem_Click);
            this.importKeyToolStripMenuItem.Text = "导入密钥";
            this.CommonFuncToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.StartFpUploadToolStripMenuItem, this.UploadHzToolStripMenuItem, this.YcqkToolStripMenuItem, this.toolStripMenuItem1, this.restFpUploadToolStripMenuItem, this.zdscFlagToolStripMenuItem });
            this.CommonFuncToolStripMenuItem.Text = "常用功能";
            this.StartFpUploadToolStripMenuItem.Text = "发票上传";
            this.StartFpUploadToolStripMenuItem.Click += new System.EventHandler(this.StartFpUploadToolStripMenuItem_Click);
            this.UploadHzToolStripMenuItem.Text = "远程抄报";
            this.UploadHzToolStripMenuItem.Click += new System.EventHandler(this.UploadHzToolStripMenuItem_Click);
            this.YcqkToolStripMenuItem.Text = "远程清卡";
            this.YcqkToolStripMenuItem.Click += new System.EventHandler(this.YcqkToolStripMenuItem_Click);
            this.restFpUploadToolStripMenuItem.Text = "重置发票上传";
            this.zdscFlagToolStripMenuItem.Text = "自动上传";
            // statusStripMain
            this.statusStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tsslMain, this.toolStripStatusLabel1, this.tsslScfpxx });
            this.tsslMain.Text = "就绪";
            this.toolStripStatusLabel1.Text = "|";
            this.tsslScfpxx.Text = "";
            // FormMain
            this.ClientSize = new System.Drawing.Size(584, 400);
            this.Controls.Add(this.labIp);
            this.Controls.Add(this.txtIp);
            this.Controls.Add(this.labPort);
            this.Controls.Add(this.txtPort);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnStop);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.statusStripMain);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Text = "Security";
            this.groupBox1.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStripMain.ResumeLayout(false);
            this.statusStripMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
