// Stand-in for the host program that loads this plug-in: its application object and main form,
// its configuration, its toolbar exit hooks, its product name, its public services, its local
// database, its upload/report client and its USB port. Everything is kept in memory on the card
// of TaxCard.cs; the configuration is saved to AppConfig.ini beside the executable.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Aisino.FTaxBase;
using Aisino.Fwkp.BusinessObject;

public class App
{
    private static readonly App instance = new App();
    public static Form mainF = new Form();
    public AppConfig MainConfig = new AppConfig(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppConfig.ini"));

    public static object GetInstance() { return instance; }
}

public class AppConfig
{
    private readonly string file;
    private readonly Dictionary<string, StringPara> items = new Dictionary<string, StringPara>();

    public AppConfig(string file)
    {
        this.file = file;
        if (File.Exists(file))
            foreach (string line in File.ReadAllLines(file, Encoding.UTF8).Where(l => l.Contains("=")))
                ((StringPara)Item(line.Substring(0, line.IndexOf('=')))).Value = line.Substring(line.IndexOf('=') + 1);
    }

    public object Item(string name)
    {
        lock (items)
        {
            if (!items.ContainsKey(name)) items[name] = new StringPara { owner = this };
            return items[name];
        }
    }

    public class StringPara
    {
        internal AppConfig owner;
        public string Value = "";

        public void SaveValue()
        {
            lock (owner.items) File.WriteAllLines(owner.file, owner.items.Select(i => i.Key + "=" + i.Value.Value), Encoding.UTF8);
        }
    }
}

public class ToolbarMenu
{
    /// <summary>Logs out of the card.</summary>
    public static void PreLogout() { TaxCard.Open = false; }

    /// <summary>Closes the application's forms and ends its message loop.</summary>
    public static void AppExit()
    {
        Form f = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
        if (f != null && f.InvokeRequired) f.Invoke((MethodInvoker)Application.Exit);
        else Application.Exit();
    }
}

public class ProductName
{
    public static string innerVersion = typeof(ProductName).Assembly.GetName().Version.ToString();
}

namespace Splash.IO.PORTS
{
    public class USB { }
}

namespace Aisino.Framework.Plugin.Core.Util
{
    public class ToolUtil
    {
        public static byte[] GetBytes(string s) { return Encoding.GetEncoding("GB18030").GetBytes(s); }
        public static string GetString(byte[] b) { return Encoding.GetEncoding("GB18030").GetString(b); }
    }
}

namespace Aisino.Framework.Plugin.Core.Service
{
    public class ServiceFactory
    {
        internal static readonly List<Fpxx> Saved = new List<Fpxx>();

        public static object InvokePubService(string name, object[] args)
        {
            switch (name)
            {
                case "Aisino.Fwkp.Fpkj.FPChanXunWenBenJieKouShareMethods":
                    Fpxx found = TaxCard.FindIssued((string)args[1], (int)args[2]);
                    return new object[] { found != null && Invoice.FPLX2Str(found.fplx) == (string)args[0] ? found : new Fpxx() };
                case "Aisino.Fwkp.SaveFPXX":
                    lock (Saved) Saved.AddRange(args.Cast<Fpxx>());
                    return new object[] { args.Length };
                default:
                    throw new ArgumentException("未知服务：" + name);
            }
        }
    }
}

namespace Aisino.Framework.Dao
{
    /// <summary>The host's local database: the goods coding table SPBM.</summary>
    public class BaseDAO
    {
        internal static readonly DataTable Spbm = new DataTable("SPBM");

        static BaseDAO()
        {
            foreach (string c in new[] { "BM", "MC", "SLV", "HZX", "KYZT" }) Spbm.Columns.Add(c);
            Spbm.Rows.Add("1090305000000000000", "二手车", "0.02", "N", "Y");
            Spbm.Rows.Add("1010101020000000000", "稻谷", "0.09", "N", "Y");
            Spbm.Rows.Add("1010101000000000000", "谷物", "0.09", "Y", "Y");
            Spbm.Rows.Add("3040201010000000000", "软件开发服务", "0.06", "N", "N");
        }

        /// <summary>Runs "SELECT * FROM table WHERE column = @name" with the named parameter.</summary>
        public static DataTable QueryDataTable(string sql, Dictionary<string, object> param)
        {
            Match m = Regex.Match(sql, @"^\s*select\s+\*\s+from\s+(\w+)\s+where\s+(\w+)\s*=\s*@(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!m.Success || !m.Groups[1].Value.Equals(Spbm.TableName, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("不支持的查询：" + sql);
            DataTable result = Spbm.Clone();
            lock (Spbm)
                foreach (DataRow r in Spbm.Rows)
                    if (Equals(r[m.Groups[2].Value], Convert.ToString(param["@" + m.Groups[3].Value]))) result.ImportRow(r);
            return result;
        }
    }
}

namespace Aisino.Framework.MainForm.UpDown
{
    /// <summary>The host's remote services: copy-report of the period and clearing the card.</summary>
    public class ServerUP
    {
        public bool Yccb(out string msg)
        {
            lock (TaxCard.Sync)
            {
                if (!TaxCard.Open) { msg = "金税卡未打开"; return false; }
                List<Fpxx> period = TaxCard.Issued.Where(f => DateTime.Parse(f.kprq) >= TaxCard.PeriodStart).ToList();
                TaxCard.Reported = true;
                msg = string.Format("抄报成功：{0:yyyy-MM}起{1}张，金额{2}，税额{3}", TaxCard.PeriodStart, period.Count,
                    period.Sum(f => decimal.Parse(f.je)), period.Sum(f => decimal.Parse(f.se)));
                return true;
            }
        }

        public bool Ycqk(out string msg)
        {
            lock (TaxCard.Sync)
            {
                if (!TaxCard.Open) { msg = "金税卡未打开"; return false; }
                if (!TaxCard.Reported) { msg = "本期未抄报，不能清卡"; return false; }
                TaxCard.PeriodStart = TaxCard.PeriodStart.AddMonths(1);
                TaxCard.Reported = false;
                msg = "清卡成功，新报税期" + TaxCard.PeriodStart.ToString("yyyy-MM");
                return true;
            }
        }
    }

    /// <summary>The host's invoice upload/download service.</summary>
    public class PubService
    {
        private static Fpxx Find(object[] o)
        {
            return TaxCard.FindIssued((string)o[0], int.Parse((string)o[1]));
        }

        /// <summary>{fpdm, fphm, fplx} → {true, message} once uploaded, {false, reason} if unknown.</summary>
        public object[] UploadFPBySingle(object[] objs)
        {
            Fpxx f = Find(objs);
            if (f == null) return new object[] { false, "发票不存在：" + objs[0] + " " + objs[1] };
            f.bszt = 1;
            return new object[] { true, "上传成功：" + f.fpdm + " " + f.fphm };
        }

        public object[] UploadFPInPatch(object[] objs) { return objs.Select(o => (object)UploadFPBySingle((object[])o)).ToArray(); }

        /// <summary>{fpdm, fphm} → {the invoice} or {null}.</summary>
        public object[] DownloadFPBySingle(object[] objs) { return new object[] { Find(objs) }; }

        public object[] DownloadFPInPatch(object[] objs) { return objs.Select(o => DownloadFPBySingle((object[])o)[0]).ToArray(); }
    }
}

namespace Aisino.Fwkp.Fptk
{
    public class FpManager
    {
        public string GetMachineNum() { return TaxCard.MachineNum; }
        public string GetJskClock() { return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"); }
        public string[] GetZgswjg() { return new[] { "1" + TaxCard.Nsrsbh.Substring(0, 6) + "0000", "国家税务总局" + TaxCard.Nsrsbh.Substring(0, 6) + "税务局" }; }
    }
}

namespace Aisino.Fwkp.Bsgl
{
    /// <summary>The card's tax state: its reporting period, lock date and limit.</summary>
    public class TaxStateWrapper
    {
        public bool IsCardOpen() { return TaxCard.Open; }
        public string GetTaxCode() { return TaxCard.Nsrsbh; }
        public DateTime GetReportStartDate() { return TaxCard.PeriodStart; }
        public DateTime GetLockDate() { return TaxCard.PeriodStart.AddMonths(1).AddDays(14); }
        public bool IsReported() { return TaxCard.Reported; }
        public decimal GetInvLimit() { return TaxCard.InvLimit; }
    }
}
