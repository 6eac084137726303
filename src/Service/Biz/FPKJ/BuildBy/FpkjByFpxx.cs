/*
 * Builds the Fpxx of a special or ordinary VAT invoice from a request document: buyer from
 * /business/body/input, seller from the card, one goods line per /business/body/input/fyxm/group,
 * each checked against the local coding table, and the totals. kplx 1 (red) needs the original
 * invoice code and number and a positive total is required otherwise.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Aisino.Framework.Plugin.Core.Util;
using Aisino.Fwkp.BusinessObject;
using core.Common;
using core.Service.Common;
using core.Service.Biz.FPKJ;

namespace core.Service.Biz.FPKJ.BuildBy
{
    class FpkjByFpxx
    {
        public static Fpxx BuildFpxx(XmlDocument xmlDoc, string fpdm, string fphm, string xfsh, string xfmc, int zyfplx, FPHXZ fphxz, string hsjbz, FPLX fplx)
        {
            XmlNode input = xmlDoc.SelectSingleNode("/business/body/input");
            // kplx is read as text, and only the exact value "1" counts below; it marks a red
            // invoice and allows a negative total.
            var kplx = EscFp._NotNullWithMsg(input.SelectSingleNode("kplx"), "kplx");
            Fpxx fpxx = new Fpxx();
            fpxx.fplx = fplx;
            fpxx.zyfpLx = (ZYFP_LX)zyfplx;
            fpxx.fpdm = fpdm;
            fpxx.fphm = fphm;
            fpxx.xfsh = xfsh;
            fpxx.xfmc = xfmc;
            fpxx.gfmc = EscFp._NotNullWithMsg(input.SelectSingleNode("gfmc"), "gfmc");
            // For FPLX.ZYFP the buyer's tax number goes through EscFp._NotNullWithMsg like the
            // other required fields; other types read it through ServiceCommon._NotNull. Either
            // way it is upper-cased.
            fpxx.gfsh = fplx == FPLX.ZYFP ? EscFp._NotNullWithMsg(input.SelectSingleNode("gfdm"), "gfdm").ToUpper() : ServiceCommon._NotNull(input.SelectSingleNode("gfdm")).ToUpper();
            fpxx.gfdzdh = ServiceCommon._NotNull(input.SelectSingleNode("gfdzdh"));
            fpxx.gfyhzh = ServiceCommon._NotNull(input.SelectSingleNode("gfyhzh"));
            fpxx.xfdzdh = ServiceCommon._NotNull(input.SelectSingleNode("xfdzdh"));
            fpxx.xfyhzh = ServiceCommon._NotNull(input.SelectSingleNode("xfyhzh"));
            fpxx.kpr = ServiceCommon._NotNull(input.SelectSingleNode("kpr"));
            fpxx.skr = ServiceCommon._NotNull(input.SelectSingleNode("skr"));
            fpxx.fhr = ServiceCommon._NotNull(input.SelectSingleNode("fhr"));
            fpxx.bmbbbh = ServiceCommon.getbmbbbh();
            string bz = ServiceCommon._NotNull(input.SelectSingleNode("bz"));

            decimal hjje = 0, hjse = 0;
            XmlNodeList groups = input.SelectNodes("fyxm/group");
            if (groups.Count == 0)
            {
                throw new Exception("fyxm不能为空");
            }
            foreach (XmlNode group in groups)
            {
                string spbm = EscFp._NotNullWithMsg(group.SelectSingleNode("spbm"), "spbm");
                EscFp.CheckBmxx(spbm);
                decimal je = decimal.Parse(EscFp._NotNullWithMsg(group.SelectSingleNode("je"), "je"));
                string slv = EscFp._NotNullWithMsg(group.SelectSingleNode("sl"), "sl");
                // With hsjbz "1", je includes tax, so se = je × sl / (1 + sl): je 113 and sl 0.13
                // give se 13.00 and, after the next step, je 100.00. Otherwise se = je × sl, so je
                // 100 gives se 13.00. Math.Round on decimal rounds halves to even, so 0.125
                // becomes 0.12.
                decimal se = Math.Round(je * decimal.Parse(slv) / ("1".Equals(hsjbz) ? 1 + decimal.Parse(slv) : 1), 2);
                if ("1".Equals(hsjbz))
                {
                    je -= se;
                }
                string yhzcbs = ServiceCommon._NotNull(group.SelectSingleNode("yhzcbs"));
                var mx = new Dictionary<SPXX, string>();
                mx[SPXX.SPMC] = EscFp._NotNullWithMsg(group.SelectSingleNode("spmc"), "spmc");
                mx[SPXX.GGXH] = ServiceCommon._NotNull(group.SelectSingleNode("ggxh"));
                mx[SPXX.JLDW] = ServiceCommon._NotNull(group.SelectSingleNode("dw"));
                // SPXX.SL holds the quantity from spsl; the tax rate goes in SPXX.SLV.
                mx[SPXX.SL] = ServiceCommon._NotNull(group.SelectSingleNode("spsl"));
                mx[SPXX.JE] = je.ToString("0.00");
                mx[SPXX.SLV] = slv;
                mx[SPXX.SE] = se.ToString("0.00");
                // Every line gets the same FPHXZ value from the fphxz argument.
                mx[SPXX.FPHXZ] = ((int)fphxz).ToString();
                mx[SPXX.SPBH] = ServiceCommon._NotNull(group.SelectSingleNode("zxbm"));
                mx[SPXX.FLBM] = spbm;
                mx[SPXX.LSLVBS] = ServiceCommon._NotNull(group.SelectSingleNode("lslbs"));
                // Only yhzcbs "1" sets XSYH to "1" and copies zzstsgl into YHSM; any other value
                // leaves YHSM empty.
                mx[SPXX.XSYH] = "1".Equals(yhzcbs) ? "1" : "0";
                mx[SPXX.YHSM] = "1".Equals(yhzcbs) ? ServiceCommon._NotNull(group.SelectSingleNode("zzstsgl")) : "";
                fpxx.Mxxx.Add(mx);
                // sLv is overwritten on each line, so the invoice keeps the rate of the last
                // group.
                fpxx.sLv = slv;
                // The totals add the already rounded line amounts, so they can differ by cents
                // from tax computed on the sum.
                hjje += je;
                hjse += se;
            }

            // Example: lines of 100 and -150 total -50, which needs kplx "1".
            if (hjje < 0 && !"1".Equals(kplx))
            {
                throw new Exception("负数票开票类型必须为1");
            }
            // This check runs after the sign rule, so lines of 100 and -100 fail here with a zero
            // total.
            if (hjje == 0)
            {
                throw new Exception("合计金额不能为0");
            }
            fpxx.je = hjje.ToString("0.00");
            fpxx.se = hjse.ToString("0.00");
            if ("1".Equals(kplx))
            {
                // yfpdm and yfphm are read only for red invoices, and they feed both the check
                // below and the note.
                fpxx.blueFpdm = ServiceCommon._NotNull(input.SelectSingleNode("yfpdm"));
                fpxx.blueFphm = ServiceCommon._NotNull(input.SelectSingleNode("yfphm"));
                if (string.IsNullOrEmpty(fpxx.blueFpdm) || string.IsNullOrEmpty(fpxx.blueFphm))
                {
                    throw new Exception("红字发票原发票代码号码不能为空");
                }
                // The note for the original invoice goes ahead of the caller's bz, with no
                // separator.
                bz = NotesUtil.GetRedInvNotes(fpxx.blueFpdm, fpxx.blueFphm) + bz;
                fpxx.isRed = true;
            }
            // bz is stored as Base64 of the bytes ToolUtil.GetBytes returns, not as plain text.
            fpxx.bz = Convert.ToBase64String(ToolUtil.GetBytes(bz));
            return fpxx;
        }
    }
}
