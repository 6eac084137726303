// Stand-in for the host's tax card (Aisino.FTaxBase): one card per process, held in memory. It is
// open at start, hands out invoice codes and numbers by type, keeps every invoice it issues for the
// month queries, and keeps its password and reporting period.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Aisino.Fwkp.BusinessObject;

namespace Aisino.FTaxBase
{
    public class TaxCard
    {
        internal static readonly object Sync = new object();
        internal static bool Open = true;
        internal static string Nsrsbh = "110101000000001";
        internal static string Nsrmc = "测试企业";
        internal static string MachineNum = "0";
        internal static byte[] StKey = Encoding.ASCII.GetBytes("23456789");
        internal static string Password = "88888888";
        internal static readonly List<Fpxx> Issued = new List<Fpxx>();
        internal static readonly Dictionary<FPLX, int> NextNum = new Dictionary<FPLX, int>();
        internal static DateTime PeriodStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
        internal static bool Reported;
        internal static decimal InvLimit = 99999999.99m;
        private string lastError = "";
        private int year, month;

        public int RetCode { get; private set; }

        public string TaxCode { get { return Nsrsbh; } }

        public string Corporation { get { return Nsrmc; } }

        public bool IsTaxOpen { get { return Open; } }

        public string GetLastError() { return lastError; }

        internal static Fpxx FindIssued(string fpdm, int fphm)
        {
            lock (Sync) return Issued.FirstOrDefault(f => f.fpdm == fpdm && int.Parse(f.fphm) == fphm);
        }

        internal static string InvCode(FPLX fplx) { return "11001" + DateTime.Now.ToString("yy") + ((int)fplx).ToString("000"); }

        /// <summary>The code and number of the next blank invoice of this type.</summary>
        public string[] GetCurrentInvCode(FPLX fplx)
        {
            lock (Sync)
            {
                int num;
                if (!NextNum.TryGetValue(fplx, out num)) num = 1;
                return new[] { InvCode(fplx), num.ToString("00000000") };
            }
        }

        /// <summary>Issues the invoice on the next blank: 0 when done, else see GetLastError.</summary>
        public int Invoice(Fpxx fpxx)
        {
            lock (Sync)
            {
                string[] cur = GetCurrentInvCode(fpxx.fplx);
                if (!Open) return Fail("金税卡未打开");
                if (cur[0] != fpxx.fpdm || cur[1] != fpxx.fphm) return Fail("发票代码号码与当前票号不符");
                if (Math.Abs(decimal.Parse(fpxx.je)) > InvLimit) return Fail("超过开票限额");
                fpxx.kprq = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                fpxx.jqbh = MachineNum;
                string sum = fpxx.fpdm + fpxx.fphm + fpxx.kprq + fpxx.gfsh + fpxx.je + fpxx.se;
                byte[] hash = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(sum));
                string digits = string.Concat(hash.Select(b => (b % 100).ToString("00")));
                fpxx.mw = Convert.ToBase64String(Encoding.ASCII.GetBytes(digits));
                fpxx.jym = digits.Substring(0, 20);
                Issued.Add(fpxx);
                NextNum[fpxx.fplx] = int.Parse(fpxx.fphm) + 1;
                RetCode = 0;
                return 0;
            }
        }

        private int Fail(string msg)
        {
            lastError = msg;
            RetCode = 1;
            return 1;
        }

        private List<Fpxx> Month(int y, int m)
        {
            lock (Sync) return Issued.Where(f => DateTime.Parse(f.kprq).Year == y && DateTime.Parse(f.kprq).Month == m).ToList();
        }

        public List<int> GetMonthStatPeriod(int y)
        {
            lock (Sync) return Issued.Select(f => DateTime.Parse(f.kprq)).Where(d => d.Year == y).Select(d => d.Month).Distinct().ToList();
        }

        public long GetInvCount(int y, int m)
        {
            year = y;
            month = m;
            RetCode = Open ? 0 : 1;
            return Month(y, m).Count;
        }

        public void RepairOpen(int m) { month = m; }

        public InvDetail GetInvDetail(long i)
        {
            List<Fpxx> list = Month(year, month);
            RetCode = i >= 0 && i < list.Count ? 0 : 1;
            return RetCode == 0 ? new InvDetail { Invoice = list[(int)i] } : null;
        }

        public int ModifySKPassword(byte[] key, byte[] newPwd)
        {
            if (!key.SequenceEqual(StKey)) return Fail("证书口令验证失败");
            Password = Encoding.Default.GetString(newPwd);
            return 0;
        }
    }

    public class TaxCardFactory
    {
        public static TaxCard CreateTaxCard() { return new TaxCard(); }
    }

    /// <summary>One invoice as the card records it.</summary>
    public class InvDetail
    {
        internal Fpxx Invoice;
    }

    public class Invoice
    {
        public static string FPLX2Str(FPLX fplx) { return fplx.ToString(); }
    }

    public class OilInventoryItem { }
}
