// Runs the window with its message loop on its own STA thread and talks to it over HTTP as a
// client does: args= + URL-escaped Base64 of the request XML, the reply is Base64.
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using core.Frm;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Opens the program's main window for one test and serves as the test's only client: the form runs
/// its message loop on its own thread, its service listens on a free loopback port, and requests,
/// log reads and menu clicks all go through the form's UI thread.
/// </summary>
public class Window : IDisposable
{
    public FormMain Form;
    public int Port;
    private readonly Thread ui;

    public Window()
    {
        // Port 0 makes the system pick a free loopback port. The listener is stopped straight away
        // so the form's service can bind that port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        Port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        var ready = new ManualResetEvent(false);
        // The form is created on this thread, so this thread owns its handle, and every later
        // Invoke runs on it.
        ui = new Thread(() =>
        {
            Form = new FormMain();
            // Shown fires only after the window handle exists. Form.Invoke needs that handle, so
            // the constructor waits for this event before it calls Invoke.
            Form.Shown += (s, e) => ready.Set();
            Application.Run(Form);
        });
        // Windows Forms expects its controls to live on a single-threaded apartment thread.
        ui.SetApartmentState(ApartmentState.STA);
        // As a background thread, a window that never closes cannot keep the test process alive.
        ui.IsBackground = true;
        ui.Start();
        Assert.True(ready.WaitOne(20000), "window did not open");
        // The port is written into txtPort before StartService runs, and both steps run on the UI
        // thread.
        Form.Invoke((MethodInvoker)(() =>
        {
            ((TextBox)Field("txtPort")).Text = Port.ToString();
            Form.StartService();
        }));
    }

    public object Field(string name)
    {
        // Reads a private instance field of FormMain by name. A misspelt name makes GetField
        // return null, and the next call then throws.
        return typeof(FormMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
    }

    public void Call(string method)
    {
        // Event handlers whose names end in _Click get a null sender and EventArgs.Empty. Other
        // methods are called with no arguments. Invoke blocks until the method returns.
        Form.Invoke((MethodInvoker)(() => typeof(FormMain).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(Form, method.EndsWith("_Click") ? new object[] { null, EventArgs.Empty } : new object[0])));
    }

    public string Log()
    {
        string text = null;
        Form.Invoke((MethodInvoker)(() => text = ((RichTextBox)Field("txtLog")).Text));
        return text;
    }

    public string PostRaw(string body)
    {
        using (var wc = new WebClient())
        {
            wc.Headers.Set("Content-Type", "application/x-www-form-urlencoded");
            return Encoding.UTF8.GetString(wc.UploadData("http://127.0.0.1:" + Port + "/", "POST", Encoding.UTF8.GetBytes(body)));
        }
    }

    public string Post(string xml)
    {
        // The body is args= plus the URL-escaped Base64 of the UTF-8 XML. For example, "<a/>"
        // becomes PGEvPg== and is sent as PGEvPg%3D%3D.
        string reply = PostRaw("args=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(xml))));
        return Encoding.UTF8.GetString(Convert.FromBase64String(reply));
    }

    public static string Request(string id, string input)
    {
        // id and input are pasted in without escaping, so input must be a well-formed XML
        // fragment.
        return "<?xml version=\"1.0\" encoding=\"utf-8\"?><business comment=\"\" id=\"" + id + "\"><body yylxdm=\"1\"><input>" + input + "</input></body></business>";
    }

    public static XmlDocument Xml(string text)
    {
        var doc = new XmlDocument();
        doc.LoadXml(text);
        return doc;
    }

    public static void CardOpen(bool open)
    {
        // Open is static, so this flips the state of every TaxCard in the process until it is set
        // back.
        typeof(Aisino.FTaxBase.TaxCard).GetField("Open", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, open);
    }

    public static string Text(XmlDocument doc, string xpath)
    {
        XmlNode n = doc.SelectSingleNode(xpath);
        return n == null ? null : n.InnerText;
    }

    public void Dispose()
    {
        // A CloseApp request may already have disposed the form, and Invoke on a disposed form
        // would throw.
        if (!Form.IsDisposed)
            Form.Invoke((MethodInvoker)(() => { Form.close(); Form.Close(); }));
        // Waits at most 10 s for the message loop to end.
        ui.Join(10000);
    }
}

