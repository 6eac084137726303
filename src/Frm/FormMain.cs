using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Aisino.FTaxBase;
using core.Common;
using core.Service.Common;

namespace core.Frm
{
    public partial class FormMain : System.Windows.Forms.Form
    {
        HttpListener ltn;
        private static log4net.ILog log;
        private const int KPING_STATUS = 2;
        private const int STOP_UPLOAD_STATUS = 2;
        private System.Windows.Forms.TextBox txtIp;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.Label labIp;
        private System.Windows.Forms.Label labPort;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnStop;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.StatusStrip statusStripMain;
        private System.Windows.Forms.ToolStripStatusLabel tsslMain;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RichTextBox txtLog;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem systemSetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem certPwdSetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem importKeyToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem CommonFuncToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem StartFpUploadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem UploadHzToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem YcqkToolStripMenuItem;
        private ToolStripStatusLabel tsslScfpxx;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripMenuItem restFpUploadToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem zdscFlagToolStripMenuItem;
        public string cNsrsbh { get; set; }
        public string cKpNo { get; set; }
        public string cJspbh { get; set; }
        public string AutoZcFlag { get; set; }
        public string tPath { get; set; }
        public string targetFile { get; set; }
        public string hdFlag { get; set; }
        public bool UploadFlag = false;
        private Aisino.FTaxBase.TaxCard card = null;

        /// <summary>
        /// Cdecl imports: the caller allocates and passes the byte buffers, so their size and
        /// encoding are the caller's responsibility.
        /// </summary>
        [DllImport("ReadAreaCode.dll", EntryPoint = "GetRealTaxCode", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetRealTaxCode(byte[] taxcode, byte[] path);
        [DllImport("ReadAreaCode.dll", EntryPoint = "GetKpNo", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetKpNo(byte[] machineno, byte[] path);
        [DllImport("ReadAreaCode.dll", EntryPoint = "GetAreaCode", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetAreaCode(byte[] areacode, byte[] path);

        /// <summary>
        /// Writes the control directly without Invoke, so it must only be called on the UI thread.
        /// </summary>
        void SetInfoStatus(string context) {
            tsslMain.Text = context;
        }

        string ip = "127.0.0.1";
        public int port = 12345;
        public string pwd = "";
        /// <summary>
        /// Static, so uploads are serialised across every FormMain instance, not just this one.
        /// </summary>
        private static readonly object uploadLock = new object();
        /// <summary>
        /// The plugin folder sits under the executable's directory, e.g. C:\App plus \plugin.
        /// </summary>
        public string PykStartupPath = Application.StartupPath + "\\plugin";
        Thread t;
        Thread thread_0;
        Thread checkThread;
        Thread btnThread;
        private Aisino.Framework.MainForm.UpDown.ServerUP serverUp;
        private string logPath;
        private string VERSION;
        private string UPLOAD_FPXX_FILE;
        private string CERT_FILE;
        private string DBG_FLG_FILE;
        private string UPLOAD_FLG_FILE;
        private Splash.IO.PORTS.USB ezUSB;
        private static FormMain me;

private object[] upload(string fplx, string fpdm, int fphm) {
    // Only one upload runs at a time; EnableButton(1) also runs inside the lock, so the button
    // state is updated before the next waiting upload starts.
    lock (uploadLock) {
        object[] flag = TaskApi.UploadInv(fplx, fpdm, fphm);
        this.EnableButton(1);
        return flag;
    }
}

//发送和接收方法
private string SendField_wc(string URL, string postData) {
    // Every exception, including timeouts and HTTP errors, is turned into the sentinel err, which
    // callers compare against instead of catching.
    try {
        EugWebClient webclient = new EugWebClient();
        webclient.Timeout = 600000;
        // The service expects a form post, so the body is UTF-8 key=value text rather than raw
        // XML.
        webclient.Headers.Set("Content-Type", "application/x-www-form-urlencoded");
        byte[] postBytes = Encoding.GetEncoding("utf-8").GetBytes(postData);
        webclient.Headers.Add("ContentLength", postBytes.Length.ToString());

        byte[] bSuccess = webclient.UploadData(URL, "POST", postBytes);
        string strSuccess = Encoding.GetEncoding("utf-8").GetString(bSuccess);
        return strSuccess;
    } catch (Exception) {
        return "err";
    }
}

private string post(string xml) {
    // The XML is Base64-encoded first and then URL-escaped, because Base64 output can contain +
    // and / which would be corrupted in a form field.
    String post = "args=" + Uri.EscapeDataString(Base64.EncodeBase64(xml));

    string rep = SendField_wc("http://127.0.0.1:" + port.ToString(), post);
    try {
        // If decoding fails, the error is logged and the raw reply is returned unchanged, so
        // callers may receive undecoded text.
        rep = Base64.DecodeBase64(rep);
    } catch (Exception ex) {
        log.Error(ex);
    }

    return rep;
}

/// <summary>
/// Returns 0 whenever any reply other than err arrives, whatever its content, and -1 otherwise; it
/// only proves that the service is reachable.
/// </summary>
private int checkPost() {
    try {
        string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><business comment=\"获取盘类型\" id=\"Hqplx\"><body yylxdm=\"1\"><input></input></body></business>";
        String rep = this.post(xml);
        if ("err".Equals(rep)) {
            return -1;
        }

        return 0;
    } catch (Exception) {
        return -1;
    }
}

private void btnStart_Click(object sender, EventArgs e) {
    StartService();
}

public void btnClose() {
    // Order matters: local shutdown first, then the logout and exit hooks, and only then the
    // external processes are killed.
    close();
    ToolbarMenu.PreLogout();
    ToolbarMenu.AppExit();
    this.Invalidate();
    FormMain.KillProcess("ares");
}

/// <summary>
/// The match is exact and case-sensitive and has no .exe suffix; every matching process is killed,
/// not just the first.
/// </summary>
private static void KillProcess(string processName) {
    System.Diagnostics.Process[] myproc = System.Diagnostics.Process.GetProcesses();
    foreach (System.Diagnostics.Process item in myproc) {
        if (item.ProcessName == processName)
            item.Kill();
    }
}

public void UpdateLogMessage(string message) {
    this.UpdateLogMessage(message, System.Drawing.Color.White);
}

//提示信息
public void LogMessage(string message) {
    // Invoke blocks the calling thread until the UI thread has appended the message.
    this.Invoke(new UpdateLogMessageDelegate(UpdateTxtLog), new object[] { message, System.Drawing.Color.White });
}

public void UpdateTsslScfpxx(string message) {
    this.Invoke(new UpdateTsslScfpxxDelegate(UpdateStatusTsslScfpxx), new object[] { message });
}

private void certPwdSetToolStripMenuItem_Click(object sender, EventArgs e) {
    string txt = "";
    txt = this.InputBox("盘密码修改", "请输入新的盘密码", txt);
    // Strips only one trailing newline; the new password must then be exactly 6 characters.
    if (txt.EndsWith("\n")) {
        txt = txt.Substring(0, txt.Length - 1);
    }

    if (txt.Length != 6) {
        // An empty entry is treated as a cancel and returns without any message.
        if (txt != "")
            MessageBox.Show("盘密码是6位，请核对后重新输入！");
        return;
    }

    byte[] pwd = DESEncrypt.m_STKey;
    TaxCard tc = new TaxCard();
    // The card's password is changed first; the stored default password is updated only when this
    // returns 0, so the config never holds a password the card rejected.
    int ret = tc.ModifySKPassword(pwd, System.Text.Encoding.Default.GetBytes(txt));
    if (ret == 0) {
        try {
            App app = (App)App.GetInstance();
            AppConfig.StringPara pam = (AppConfig.StringPara)app.MainConfig.Item("__AISINO_DEFAULTBILLPASSWORD");
            pam.Value = txt;
            pam.SaveValue();
            MessageBox.Show("修改成功");
        } catch (Exception ex) {
            // The card change has already succeeded here, so a save failure leaves the card and
            // the config out of step and is only logged.
            log.Error("更新盘密码失败:" + tc.GetLastError() + ex.Message);
        }
    } else {

        MessageBox.Show(tc.GetLastError());
    }
}

private void StartFpUploadToolStripMenuItem_Click(object sender, EventArgs e) {
    List<KeyValuePair<string, string>> list;
    lock (FpUploadBean.fpDict) list = FpUploadBean.fpDict.ToList();
    for (int i = 0; i < list.Count; i++) {
        string[] fp = list[i].Key.Split('_');
        object[] flag = upload(list[i].Value, fp[0], int.Parse(fp[1]));
        if (flag != null && (bool)flag[0])
            lock (FpUploadBean.fpDict) FpUploadBean.fpDict.Remove(list[i].Key);
        UpdateLogMessage(flag == null ? "发票上传失败：" + fp[0] + " " + fp[1] : flag[1].ToString());
        UpdateTsslScfpxx("发票上传 " + (i + 1) + "/" + list.Count);
    }
}

private void UploadHzToolStripMenuItem_Click(object sender, EventArgs e) {
    runYccb();
}

private void YcqkToolStripMenuItem_Click(object sender, EventArgs e) {
    runYcqk();
}

private void serve() {
    try {
        this.loop(ltn);
    } catch (Exception) {
        // Any exception from the loop stops the listener for good; nothing restarts it.
        ltn.Stop();
    }
}

private void selfCheck() {
    try {
        int k = 0;
        // Retries once a second: after the 11th failed check k reaches 11, which exceeds 10, so
        // the process exits after roughly 11 attempts plus the time each request takes.
        while (this.checkPost() != 0) {
            Thread.Sleep(1000);
            k++;
            if (k > 10) {
                log.Error("自检测超时，自动退出");
                Environment.Exit(0);
            }
        }
        // Reached only after the service has answered, so the main form leaves the taskbar once
        // the service is confirmed to be up.
        App.mainF.ShowInTaskbar = false;
    } catch (Exception) {
    }
}

public void StartService() {
    try {
        ip = txtIp.Text.Trim();
        port = int.Parse(txtPort.Text.Trim());
        ltn = new HttpListener();
        ltn.Prefixes.Add("http://" + ip + ":" + port + "/");
        ltn.Start();
    } catch (Exception ex) {
        UpdateLogMessage("服务启动失败：" + ex.Message, Color.Red);
        return;
    }
    t = new Thread(serve) { IsBackground = true };
    t.Start();
    checkThread = new Thread(selfCheck) { IsBackground = true };
    checkThread.Start();
    UpdateLogMessage("服务已启动：http://" + ip + ":" + port + "/");
    EnableButton(1);
}

public void close() {
    if (ltn != null && ltn.IsListening) {
        ltn.Stop();
        if (t != null) t.Join(2000);
        UpdateLogMessage("服务已停止");
    }
    EnableButton(0);
}

private void btnStop_Click(object sender, EventArgs e) {
    close();
}

/// <summary>
/// Serves each request of the listener in turn: args= carries the URL-escaped Base64 of a
/// business XML, handed to core.Service.Biz.{id}Service; the reply is the Base64 of its answer.
/// </summary>
private void loop(HttpListener l) {
    while (l.IsListening) {
        HttpListenerContext ctx = l.GetContext();
        string id = "", reply;
        try {
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            string arg = body.Split('&').FirstOrDefault(p => p.StartsWith("args=")) ?? "";
            string xml = Base64.DecodeBase64(Uri.UnescapeDataString(arg.Substring(Math.Min(5, arg.Length))));
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            id = doc.DocumentElement.GetAttribute("id");
            Type type = typeof(core.Service.Service).Assembly.GetType("core.Service.Biz." + id + "Service", false, true);
            if (type == null || !type.IsSubclassOf(typeof(core.Service.Service)))
                throw new Exception("未知的业务：" + id);
            core.Service.Service service = (core.Service.Service)Activator.CreateInstance(type);
            service.onCreate();
            reply = service.doService(xml);
            UpdateLogMessage("请求 " + id + "：" + (reply == null ? "无应答" : "已应答"));
        } catch (Exception ex) {
            reply = core.Service.Service.GetReturnXml("请求错误", id, "-1", ex.Message, "");
            UpdateLogMessage("请求 " + id + " 出错：" + ex.Message, Color.Red);
        }
        try {
            byte[] data = Encoding.UTF8.GetBytes(reply == null ? "" : Base64.EncodeBase64(reply));
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        } catch (Exception ex) {
            log.Error(ex);
        }
    }
}

public void EnableButton(int flag) {
    if (!IsHandleCreated) return;
    if (InvokeRequired) {
        BeginInvoke(new Action<int>(EnableButton), flag);
        return;
    }
    btnStart.Enabled = flag == 0;
    btnStop.Enabled = flag != 0;
}

private void UpdateTxtLog(string message, Color color) {
    txtLog.SelectionStart = txtLog.TextLength;
    txtLog.SelectionColor = color;
    txtLog.AppendText(DateTime.Now.ToString("HH:mm:ss ") + message + "\n");
}

public void UpdateLogMessage(string message, Color color) {
    log.Info(message);
    if (!IsHandleCreated) return;
    if (InvokeRequired)
        BeginInvoke(new UpdateLogMessageDelegate(UpdateTxtLog), message, color);
    else
        UpdateTxtLog(message, color);
}

private void UpdateStatusTsslScfpxx(string message) {
    tsslScfpxx.Text = message;
}

/// <summary>
/// A modal dialog with a text box, OK and Cancel; Cancel answers "".
/// </summary>
private string InputBox(string title, string prompt, string text) {
    using (Form f = new Form { Text = title, ClientSize = new Size(300, 110), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false }) {
        TextBox box = new TextBox { Text = text, Location = new Point(12, 36), Width = 276 };
        Button ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(132, 72) };
        Button cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(213, 72) };
        f.Controls.AddRange(new Control[] { new Label { Text = prompt, Location = new Point(12, 12), AutoSize = true }, box, ok, cancel });
        f.AcceptButton = ok;
        f.CancelButton = cancel;
        return f.ShowDialog(this) == DialogResult.OK ? box.Text : "";
    }
}

private delegate bool RemoteCall(out string msg);

/// <summary>
/// Runs a remote card service off the UI thread and tells its result in the log.
/// </summary>
private void runRemote(string name, RemoteCall call) {
    new Thread(() => {
        string msg;
        bool ok = call(out msg);
        UpdateLogMessage(name + "：" + msg, ok ? Color.White : Color.Red);
    }) { IsBackground = true }.Start();
}

private void runYccb() {
    runRemote("远程抄报", serverUp.Yccb);
}

private void runYcqk() {
    runRemote("远程清卡", serverUp.Ycqk);
}

private delegate void UpdateLogMessageDelegate(string message, Color color);
private delegate void UpdateStopBtnStatusDelegate(bool flg);
//修改上传状态栏信息
private delegate void UpdateTsslScfpxxDelegate(string message);
}
}
