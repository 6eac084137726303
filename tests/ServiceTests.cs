/*
 * Drives the program end to end through its HTTP service. Each test opens a fresh Window, posts
 * business envelopes by id (FPKJ to issue, Fpcxex to query, Jksjcx, CloseApp and others) and
 * checks the returncode, returnmessage and fields of the decoded reply. Other tests click menu
 * handlers through reflection and then read the log box, polling where the result shows up later.
 * The card's invoices, numbering and Open flag are static, so they carry over from test to test.
 * For that reason the tests read counts and numbers from replies instead of assuming them, and
 * they reset Open in finally.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using System.Xml;
using core.Service.Common;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Two goods lines total 100.00 + 50.00 = 150.00. At rate 0.09 the tax is 13.50, which are the
    /// JE and SE the query test expects.
    /// </summary>
    const string Goods = "<fyxm><group><spmc>稻谷</spmc><spbm>1010101020000000000</spbm><spsl>2</spsl><je>100.00</je><sl>0.09</sl></group>"
        + "<group><spmc>稻谷二等</spmc><spbm>1010101020000000000</spbm><spsl>1</spsl><je>50.00</je><sl>0.09</sl></group></fyxm>";
    /// <summary>
    /// The buyer code ends in a lower-case a, and the query test expects it back in upper case.
    /// </summary>
    const string Ptfp = "<fplxdm>007</fplxdm><kplx>0</kplx><gfmc>购方甲</gfmc><gfdm>91110000000000001a</gfdm>" + Goods;
    /// <summary>
    /// A used-car invoice (type 006): buyer, seller, plate, registration and vehicle fields, a car
    /// total of 50000.00 and zero tax.
    /// </summary>
    const string Escfp = "<fplxdm>006</fplxdm><kplx>0</kplx><gfmc>买方乙</gfmc><gfdm>91110000000000002B</gfdm><gfdz>北京</gfdz><gfdh>010-1</gfdh>"
        + "<kpflx>1</kpflx><xfmc>卖方丙</xfmc><xfdm>91110000000000003C</xfdm><xfdz>天津</xfdz><xfdh>022-1</xfdh><cpzh>京A00001</cpzh>"
        + "<djzh>110000</djzh><cllx>轿车</cllx><clsbh>LSV0000000000001</clsbh><cpxh>X1</cpxh><zrdclglsmc>北京车管所</zrdclglsmc>"
        + "<cjhj>50000.00</cjhj><hjse>0</hjse><spbm>1090305000000000000</spbm>";

    static XmlDocument Kp(Window w, string input)
    {
        return Window.Xml(w.Post(Window.Request("FPKJ", input)));
    }

    static XmlDocument Cx(Window w, string input)
    {
        return Window.Xml(w.Post(Window.Request("Fpcxex", input)));
    }

    [Fact]
    public void Dispatch_finds_handlers_case_insensitively_and_logs()
    {
        using (var w = new Window())
        {
            // Hqplx is expected to answer with an empty body. fxjk, written in lower case, still
            // reaches its handler and answers with an empty Response envelope, and its id has to
            // show up in the log.
            Assert.Equal("", w.Post(Window.Request("Hqplx", "")));
            Assert.Equal("<Response><ReturnCode></ReturnCode><Message></Message><Cent></Cent></Response>", w.Post(Window.Request("fxjk", "")));
            Assert.Contains("fxjk", w.Log());
        }
    }

    [Fact]
    public void Unknown_id_and_bad_body_get_error_reply_and_serving_goes_on()
    {
        using (var w = new Window())
        {
            XmlDocument unknown = Window.Xml(w.Post(Window.Request("Nosuch", "")));
            Assert.Equal("-1", Window.Text(unknown, "//returncode"));
            Assert.Contains("Nosuch", Window.Text(unknown, "//returnmessage"));
            // Bad percent escapes and no valid Base64. The reply must still be Base64 XML with
            // returncode -1, and the next request must still be served.
            string bad = w.PostRaw("args=%%%not-base64");
            Assert.Equal("-1", Window.Text(Window.Xml(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(bad))), "//returncode"));
            Assert.Equal("", w.Post(Window.Request("Hqplx", "")));
        }
    }

    [Fact]
    public void Fpkj_issues_an_invoice_that_Fpcxex_finds_by_code_and_number()
    {
        using (var w = new Window())
        {
            XmlDocument kp = Kp(w, Ptfp);
            Assert.Equal("0", Window.Text(kp, "//returncode"));
            // Query mode 0 looks up one invoice by the code and number taken from the issue reply.
            XmlDocument cx = Cx(w, "<cxfs>0</cxfs><fplxdm>007</fplxdm><fpdm>" + Window.Text(kp, "//fpdm") + "</fpdm><fphm>" + Window.Text(kp, "//fphm") + "</fphm>");
            Assert.Equal("0", Window.Text(cx, "//returncode"));
            Assert.Equal("购方甲", Window.Text(cx, "//Info/GFMC"));
            Assert.Equal("91110000000000001A", Window.Text(cx, "//Info/GFSH"));
            Assert.Equal("150.00", Window.Text(cx, "//Info/JE"));
            Assert.Equal("13.50", Window.Text(cx, "//Info/SE"));
            Assert.Equal(2, cx.SelectNodes("//Info/MXS/MX").Count);
            // An issued invoice is expected to wait in the upload queue under the key code_number.
            Assert.True(FpUploadBean.fpDict.ContainsKey(Window.Text(kp, "//fpdm") + "_" + Window.Text(kp, "//fphm")));
        }
    }

    [Fact]
    public void Fpkj_issues_a_used_car_invoice()
    {
        using (var w = new Window())
        {
            XmlDocument kp = Kp(w, Escfp);
            Assert.Equal("0", Window.Text(kp, "//returncode"));
            Assert.NotEmpty(Window.Text(kp, "//fphm"));
        }
    }

    /// <summary>
    /// Each row swaps one fragment of Ptfp. With je -300.00 the total is -300 + 50 = -250: a
    /// negative invoice with kplx 0. With je -50.00 the total is -50 + 50 = 0. Both must be refused
    /// with the listed message.
    /// </summary>
    [Theory]
    [InlineData("<gfmc>购方甲</gfmc>", "<gfmc></gfmc>", "gfmc不能为空")]
    [InlineData("<je>100.00</je>", "<je>-300.00</je>", "负数票开票类型必须为1")]
    [InlineData("<je>100.00</je>", "<je>-50.00</je>", "合计金额不能为0")]
    [InlineData("<spbm>1010101020000000000</spbm>", "<spbm>1010101020000000009</spbm>", "不匹配")]
    [InlineData("<spbm>1010101020000000000</spbm>", "<spbm>1010101000000000000</spbm>", "汇总项")]
    [InlineData("<kplx>0</kplx>", "<kplx>1</kplx>", "红字发票原发票代码号码不能为空")]
    [InlineData("<fplxdm>007</fplxdm>", "<fplxdm>999</fplxdm>", "发票类型代码有误")]
    public void Fpkj_rejects_bad_ordinary_invoices(string from, string to, string message)
    {
        AssertRejected(Ptfp.Replace(from, to), message);
    }

    /// <summary>
    /// Each case gets its own window, and the reply must carry returncode -1 and contain the
    /// message fragment.
    /// </summary>
    static void AssertRejected(string input, string message)
    {
        using (var w = new Window())
        {
            XmlDocument kp = Kp(w, input);
            Assert.Equal("-1", Window.Text(kp, "//returncode"));
            Assert.Contains(message, Window.Text(kp, "//returnmessage"));
        }
    }

    /// <summary>
    /// The same scheme for the used-car invoice. A car total of -1.00 is negative with kplx 0, and
    /// 0 is refused outright.
    /// </summary>
    [Theory]
    [InlineData("<cjhj>50000.00</cjhj>", "<cjhj>-1.00</cjhj>", "负数票开票类型必须为1")]
    [InlineData("<cjhj>50000.00</cjhj>", "<cjhj>0</cjhj>", "车价合计不能为0")]
    [InlineData("<cpzh>京A00001</cpzh>", "<cpzh></cpzh>", "cpzh不能为空")]
    [InlineData("<spbm>1090305000000000000</spbm>", "<spbm>3040201010000000000</spbm>", "不可用")]
    [InlineData("<kplx>0</kplx>", "<kplx>1</kplx>", "红字发票原发票代码号码不能为空")]
    public void Fpkj_rejects_bad_used_car_invoices(string from, string to, string message)
    {
        AssertRejected(Escfp.Replace(from, to), message);
    }

    [Fact]
    public void Fpcxex_by_month_answers_the_count_and_the_invoice_at_the_index()
    {
        using (var w = new Window())
        {
            // The buyer name is unique, so the invoice can be recognised. Earlier invoices of this
            // month may already be on the card, so the newest one is at index count - 1 (fpsy is
            // zero-based).
            Kp(w, Ptfp.Replace("购方甲", "月查询购方"));
            DateTime now = DateTime.Now;
            string month = "<cxfs>1</cxfs><year>" + now.Year + "</year><month>" + now.Month + "</month>";
            string count = Cx(w, month).SelectSingleNode("//fpxx/@count").Value;
            XmlDocument cx = Cx(w, month + "<fpsy>" + (int.Parse(count) - 1) + "</fpsy><xfbz>1</xfbz>");
            Assert.Equal("0", Window.Text(cx, "//returncode"));
            Assert.Equal("月查询购方", Window.Text(cx, "//Info/GFMC"));
            // Replacing 007 switches the type code to 005 and then to 009. Afterwards the 005
            // invoice is at last - 1 and the 009 invoice is at last, and each detail reply is
            // expected to carry its own type-specific element.
            Kp(w, Ptfp.Replace("007", "005"));
            Kp(w, Ptfp.Replace("007", "009"));
            int last = int.Parse(Cx(w, month).SelectSingleNode("//fpxx/@count").Value) - 1;
            Assert.Equal(1, Cx(w, month + "<fpsy>" + (last - 1) + "</fpsy><xfbz>1</xfbz>").SelectNodes("//Info[@fpitem='1']/XFDZ").Count);
            Assert.NotNull(Cx(w, month + "<fpsy>" + last + "</fpsy><xfbz>1</xfbz>").SelectSingleNode("//Info/YSHWXX"));
            // Last year's January holds none of the invoices issued in this run, so the expected
            // code is 2 rather than an error.
            Assert.Equal("2", Window.Text(Cx(w, "<cxfs>1</cxfs><year>" + (now.Year - 1) + "</year><month>1</month>"), "//returncode"));
        }
    }

    [Fact]
    public void Fpcxex_error_branches()
    {
        using (var w = new Window())
        {
            // Error paths in order: an empty query mode, a missing number, an unknown invoice
            // (code 2), then a closed card. The closed-card case must win even though fpdm and
            // fphm are given.
            XmlDocument empty = Cx(w, "<cxfs></cxfs>");
            Assert.Equal("-1", Window.Text(empty, "//returncode"));
            Assert.Contains("查询方式不能为空", empty.InnerXml);
            Assert.Contains("发票号码不能为空", Cx(w, "<cxfs>0</cxfs><fplxdm>007</fplxdm><fpdm>1</fpdm>").InnerXml);
            Assert.Equal("2", Window.Text(Cx(w, "<cxfs>0</cxfs><fplxdm>007</fplxdm><fpdm>1100000000</fpdm><fphm>99999999</fphm>"), "//returncode"));
            Window.CardOpen(false);
            try
            {
                XmlDocument closed = Cx(w, "<cxfs>0</cxfs><fplxdm>007</fplxdm><fpdm>1</fpdm><fphm>1</fphm>");
                Assert.Equal("-1", Window.Text(closed, "//returncode"));
                Assert.Contains("金税卡未打开", closed.InnerXml);
            }
            finally
            {
                Window.CardOpen(true);
            }
        }
    }

    [Fact]
    public void Jksjcx_answers_the_card_state_and_an_error_when_closed()
    {
        using (var w = new Window())
        {
            XmlDocument jk = Window.Xml(w.Post(Window.Request("Jksjcx", "")));
            Assert.Equal("0", Window.Text(jk, "//returncode"));
            string jksj = Window.Text(jk, "//jksj");
            // jksj is a JSON-like string. The period start bsqsrq is parsed as yyyyMMdd, and the
            // deadline kpjzrq is expected one month plus 14 days later: a period starting on the
            // 1st gives the 15th of the next month.
            DateTime bsqsrq = DateTime.ParseExact(System.Text.RegularExpressions.Regex.Match(jksj, "\"bsqsrq\":\"(\\d+)\"").Groups[1].Value, "yyyyMMdd", null);
            Assert.Contains("\"kpjzrq\":\"" + bsqsrq.AddMonths(1).AddDays(14).ToString("yyyyMMdd") + "\"", jksj);
            Window.CardOpen(false);
            try
            {
                Assert.Equal("-1", Window.Text(Window.Xml(w.Post(Window.Request("Jksjcx", ""))), "//returncode"));
            }
            finally
            {
                Window.CardOpen(true);
            }
        }
    }

    [Fact]
    public void Upload_menu_uploads_the_issued_invoices()
    {
        using (var w = new Window())
        {
            XmlDocument kp = Kp(w, Ptfp);
            string key = Window.Text(kp, "//fpdm") + "_" + Window.Text(kp, "//fphm");
            // The upload menu is expected to take the invoice off the queue, log its code and
            // number separated by a space, and leave the card's record with BSZT 1.
            w.Call("StartFpUploadToolStripMenuItem_Click");
            Assert.False(FpUploadBean.fpDict.ContainsKey(key));
            Assert.Contains("上传成功：" + key.Replace("_", " "), w.Log());
            XmlDocument cx = Cx(w, "<cxfs>0</cxfs><fplxdm>007</fplxdm><fpdm>" + Window.Text(kp, "//fpdm") + "</fpdm><fphm>" + Window.Text(kp, "//fphm") + "</fphm>");
            Assert.Equal("1", Window.Text(cx, "//Info/BSZT"));
        }
    }

    static void WaitLog(Window w, string text)
    {
        // Polls for up to 100 × 100 ms = 10 s. The final assert then reports the log if the text
        // never appears.
        for (int i = 0; i < 100 && !w.Log().Contains(text); i++) Thread.Sleep(100);
        Assert.Contains(text, w.Log());
    }

    [Fact]
    public void Card_is_cleared_only_after_the_copy_report()
    {
        using (var w = new Window())
        {
            // Order matters here: clearing the card before the copy report must be refused, and
            // the same click succeeds once UploadHz has logged its success.
            w.Call("YcqkToolStripMenuItem_Click");
            WaitLog(w, "本期未抄报，不能清卡");
            w.Call("UploadHzToolStripMenuItem_Click");
            WaitLog(w, "抄报成功");
            w.Call("YcqkToolStripMenuItem_Click");
            WaitLog(w, "清卡成功");
        }
    }

    [Fact]
    public void CloseApp_ends_the_program()
    {
        // No using block: CloseApp is expected to dispose the form itself, and the background UI
        // thread ends with the process.
        var w = new Window();
        try
        {
            Assert.Equal("", w.Post(Window.Request("CloseApp", "")));
            for (int i = 0; i < 100 && !w.Form.IsDisposed; i++) Thread.Sleep(100);
            Assert.True(w.Form.IsDisposed);
        }
        finally
        {
            // Puts the shared Open flag back to true, so later tests start with an open card.
            Window.CardOpen(true);
        }
    }

    static Form WaitForm(Func<Form, bool> match)
    {
        // Scans Application.OpenForms for up to 10 s and throws TimeoutException if no form
        // matches.
        for (int i = 0; i < 100; i++)
        {
            foreach (Form f in Application.OpenForms)
                if (match(f)) return f;
            Thread.Sleep(100);
        }
        throw new TimeoutException("no such form");
    }

    static void ChangePassword(Window w, string text)
    {
        // The handler does not return while its dialog is open. BeginInvoke therefore keeps the
        // test thread free to find the dialog and fill it in.
        w.Form.BeginInvoke((MethodInvoker)(() => typeof(core.Frm.FormMain).GetMethod("certPwdSetToolStripMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(w.Form, new object[] { null, EventArgs.Empty })));
        Form box = WaitForm(f => f.Text == "盘密码修改");
        w.Form.Invoke((MethodInvoker)(() =>
        {
            // Types into the dialog's first TextBox and clicks the button whose DialogResult is
            // OK.
            box.Controls.OfType<TextBox>().First().Text = text;
            box.Controls.OfType<Button>().First(b => b.DialogResult == DialogResult.OK).PerformClick();
        }));
        // Any other open form is taken as the message box that follows, and it is closed so the
        // next call starts clean.
        Form message = WaitForm(f => f != w.Form && f.Text != "盘密码修改");
        w.Form.Invoke((MethodInvoker)message.Close);
    }

    [Fact]
    public void Password_menu_changes_the_card_password_only_with_six_characters()
    {
        using (var w = new Window())
        {
            // The default bill password parameter of the app config. A three-character entry must
            // leave it unchanged. A six-character entry must be stored in memory and also written
            // to AppConfig.ini beside the test binaries.
            var para = (AppConfig.StringPara)((App)App.GetInstance()).MainConfig.Item("__AISINO_DEFAULTBILLPASSWORD");
            ChangePassword(w, "123");
            Assert.NotEqual("123", para.Value);
            ChangePassword(w, "654321");
            Assert.Equal("654321", para.Value);
            Assert.Contains("__AISINO_DEFAULTBILLPASSWORD=654321", System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppConfig.ini")));
        }
    }
}
