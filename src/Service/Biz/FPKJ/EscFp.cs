/*
 * Builds an Fpxx of type (FPLX)42 from a request document: each field is read from
 * /business/body/input, required ones throw when empty, and optional ones take whatever
 * ServiceCommon._NotNull returns. After checking the amount sign against the issue type and the
 * goods code against the local coding table, the method fills the Fpxx, takes the machine number,
 * device clock and tax-office data from a shared FpManager, and for kplx 1 adds the original
 * invoice code and number and generated notes.
 */
using Aisino.Fwkp.BusinessObject;
using System;
using System.Xml;
using System.Data;
using core.Common;
using core.Service.Common;
using log4net;
using fensatia.Fwkp.Fptk;

namespace core.Service.Biz.FPKJ
{
    internal class EscFp
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(EscFp).FullName);
        private static FpManager fpm = new FpManager();

        private static string _NotNull(XmlNode obj)
        {
            return ServiceCommon._NotNull(obj);
        }

        /// <summary>
        /// Wraps _NotNull and throws with the node name prefixed to the "不能为空" message when the
        /// value is null or empty; with the default empty nodeName the message names no field.
        /// </summary>
        internal static string _NotNullWithMsg(XmlNode obj, string nodeName = "")
        {
            var value = _NotNull(obj);
            if (string.IsNullOrEmpty(value))
            {
                throw new Exception(nodeName + "不能为空");
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Throws unless the goods code names one usable, non-summary row of the local coding table.
        /// </summary>
        internal static void CheckBmxx(string flbm)
        {
            // The goods code must match exactly one row in the local coding table; a null table,
            // no row or several rows all raise the same error.
            DataTable dataBaseSpxx = ServiceCommon.GetBmxx(flbm);
            if (dataBaseSpxx == null || dataBaseSpxx.Rows.Count > 1 || dataBaseSpxx.Rows.Count == 0)
            {
                throw new Exception("商品编码有误，与开票软件中不匹配");
            }

            // A single matching row still fails if HZX is "Y" or KYZT is "N", the summary-item and
            // unusable cases named in the error.
            if ("Y".Equals(dataBaseSpxx.Rows[0]["HZX"]) || "N".Equals(dataBaseSpxx.Rows[0]["KYZT"]))
            {
                throw new Exception("商品编码有误，该商品编码是汇总项或者不可用");
            }
        }

        /// <summary>
        /// The xfmc parameter is overwritten by the request's xfmc node, so the caller's value does
        /// not reach the result; fpdm and fphm are copied onto the invoice as given.
        /// </summary>
        public static Fpxx GetZzsEscfp(XmlDocument xmlDoc, string fpdm, string fphm, string xfsh, string xfmc, int zyfplx)
        {
            // fplxdm is only checked for presence; its value is not kept.
            _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/fplxdm"), "fplxdm");
            var kplx = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/kplx"), "kplx");

            var gfmc = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/gfmc"), "gfmc");
            var gfsh = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/gfdm"), "gfdm");
            var gfdz = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/gfdz"), "gfdz");
            // The buyer tax number is upper-cased after the empty check, so a lower-case code is
            // accepted and stored in upper case.
            gfsh = gfsh.ToUpper();

            var gfdh = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/gfdh"), "gfdh");

            var kpflx = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/kpflx"), "kpflx");
            xfmc = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/xfmc"), "xfmc");
            var xffpsh = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/xfdm"), "xfdm");
            var xffpdz = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/xfdz"), "xfdz");
            var xffpdh = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/xfdh"), "xfdh");
            var cpzh = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/cpzh"), "cpzh");
            var djzh = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/djzh"), "djzh");

            var cllx = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/cllx"), "cllx");
            var clsbh = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/clsbh"), "clsbh");
            var cpxh = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/cpxh"), "cpxh");
            var cgcmc = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/zrdclglsmc"), "zrdclglsmc");

            // The fields from here to escscdh pass through without an empty check.
            var jydw = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/jypmdwmc"));
            var jypmdz = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/jypmdwdz"));
            var jypmysh = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/jypmdwsbh"));
            var jypmyhzh = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/jypmdwyhzh"));
            var jypmdh = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/jypmdwdh"));
            var escscmc = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/escscmc"));
            var escscsbh = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/escscsbh"));
            var escscdz = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/escscdz"));
            var escscyhzh = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/escscyhzh"));
            var escscdh = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/escscdh"));

            var cjhj = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/cjhj"), "cjhj");
            var hjse = _NotNullWithMsg(xmlDoc.SelectSingleNode("/business/body/input/hjse"), "hjse");
            var kpr = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/kpr"));

            var bz = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/bz"));
            var wspzhm = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/cgswspzhm"));
            /* 目前用不到下面扩展信息 */
            // 可能是空
            var kpbs = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/kpbs"));
            var zzsbz = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/zzsbz"));

            var ykfpdm = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/ykfpdm"));
            var ykfphm = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/ykfphm"));

            var ykpxse = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/ykpxse"));
            var ykpsl = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/ykpsl"));
            var ykpse = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/ykpse"));

            var kjwspzbz = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/kjwspzbs"));
            var cgswspzhm = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/zzswspzhm"));

            var wspzxse = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/wspzxse"));
            var wspzzsl = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/wspzsl"));
            var wspzse = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/wspzse"));

            var flbm = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/spbm"));
            var zxbm = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/zxbm"));

            var yhbs = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/yhzcbs"));
            var lslbs = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/slbs"));
            var zzstsgl = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/zzstsgl"));


            var yfpdm = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/yfpdm"));
            var yfphm = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/yfphm"));
            // cjhj must parse as a double or double.Parse throws; a negative total is allowed only
            // with kplx "1", so cjhj "-5000" with kplx "0" throws here.
            if (double.Parse(cjhj) < 0 && !"1".Equals(kplx))
            {
                throw new Exception("负数票开票类型必须为1");
            }

            // Zero is rejected whatever the issue type, so after both checks the total is either
            // positive, or negative with kplx 1.
            if (double.Parse(cjhj) == 0)
            {
                throw new Exception("车价合计不能为0");
            }


            // An absent preferential flag becomes "0", which makes the later "1" checks fail and
            // leaves esc_yhsm and the preferential text empty.
            if ("".Equals(yhbs))
            {
                yhbs = "0";
            }

            CheckBmxx(flbm);

            Fpxx fpxx = new Fpxx();
            fpxx.fplx = (FPLX)42;
            // Machine number and issue date come from FpManager's GetMachineNum and GetJskClock,
            // not from the request.
            fpxx.jqbh = fpm.GetMachineNum();
            fpxx.esc_qylx = kpflx;
            fpxx.fpdm = fpdm;
            fpxx.fphm = fphm;
            fpxx.kprq = fpm.GetJskClock();
            fpxx.esc_kpr = kpr;
            fpxx.gfmc = gfmc;
            fpxx.esc_gfdm = gfsh;
            fpxx.esc_gfdh = gfdh;
            fpxx.esc_gfdz = gfdz;
            fpxx.esc_xfmc = xfmc;
            fpxx.esc_xfdm = xffpsh;
            fpxx.esc_xfdh = xffpdh;
            fpxx.esc_xfdz = xffpdz;
            fpxx.esc_cpzh = cpzh;
            fpxx.esc_djzh = djzh;
            fpxx.esc_cllx = cllx;
            fpxx.esc_cjh = clsbh;
            fpxx.esc_cpxh = cpxh;
            fpxx.esc_cgsmc = cgcmc;

            fpxx.esc_jymc = jydw;
            fpxx.esc_jydz = jypmdz;
            fpxx.esc_jysh = jypmysh;
            fpxx.esc_jyyhzh = jypmyhzh;
            fpxx.esc_jydh = jypmdh;
            fpxx.esc_scmc = escscmc;
            fpxx.esc_scdz = escscdz;
            fpxx.esc_scsh = escscsbh;
            fpxx.esc_scyhzh = escscyhzh;
            fpxx.esc_scdh = escscdh;
            // The price total goes into je and the tax total into se unchanged, keeping a negative
            // sign when kplx is 1.
            fpxx.je = cjhj;
            fpxx.se = hjse;
            fpxx.esc_bz = bz;
            fpxx.wspzhm = wspzhm;
            fpxx.esc_flbm = flbm;
            fpxx.esc_zxbm = zxbm;
            fpxx.esc_xsyh = yhbs;
            // The zzstsgl text is kept only when the flag is exactly "1"; any other value clears
            // esc_yhsm.
            if ("1".Equals(yhbs))
            {
                fpxx.esc_yhsm = zzstsgl;
            }
            else
            {
                fpxx.esc_yhsm = "";
            }

            fpxx.esc_lslbs = lslbs;
            // kplx "1" requires both original code and number; the generated notes go into bz
            // while the request's remark stays in esc_bz.
            if ("1".Equals(kplx))
            {
                if (string.IsNullOrEmpty(yfpdm) || string.IsNullOrEmpty(yfphm))
                {
                    throw new Exception("红字发票原发票代码号码不能为空");
                }
                fpxx.blueFpdm = yfpdm;
                fpxx.blueFphm = yfphm;
                fpxx.bz = NotesUtil.GetRedInvNotes(fpxx.blueFpdm, fpxx.blueFphm);
                fpxx.isRed = true;
                // An empty result from NotesUtil stops the build rather than producing a kplx 1
                // invoice without the original-invoice note.
                if (string.IsNullOrEmpty(fpxx.bz))
                {
                    throw new Exception("红字发票生成备注信息错误");
                }
            }

            // When no tax-office data comes back the two zgswjg fields stay unset; otherwise the
            // array must hold the code at index 0 and the name at index 1.
            string[] zgswjg = fpm.GetZgswjg();
            if (zgswjg != null)
            {
                fpxx.zgswjgdm = zgswjg[0];
                fpxx.zgswjgmc = zgswjg[1];
            }
            // lsbs is "1" only when yhbs is "1" and zzstsgl is non-empty: yhbs "1" with zzstsgl
            // "X" gives yhszcbz "X" and lsbs "1", while yhbs "1" with an empty zzstsgl gives lsbs
            // "0".
            var yhszcbz = yhbs.Equals("1") ? zzstsgl : "";
            var lsbs = yhszcbz.Equals("") ? "0" : "1";

            // 用于发票清单转移
            fpxx.zyspmc = flbm == null ? "" : flbm;
            // Each field packs two values with "#%" between them: zxbm "A" and yhszcbz "X" give
            // zyspsm "A#%X"; lsbs "1" and lslbs "0" give skr "1#%0".
            fpxx.zyspsm = zxbm + "#%" + yhszcbz;
            fpxx.skr = lsbs + "#%" + lslbs;
            return fpxx;
        }
    }
}
