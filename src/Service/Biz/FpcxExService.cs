/*
 * Answers one XML request for invoice lookup and returns a reply built by GetReturnXml. doService
 * reads the query fields from /business/body/input and checks them. It then either reads one
 * invoice by its position within a month from the tax card, or fetches one invoice by code and
 * number through a public plug-in service. Each invoice found goes through fpxx2xml, which picks
 * one of four XML layouts by invoice type. The results are wrapped in an fpxx element whose count
 * attribute is set by the caller. Any exception in doService becomes a reply with code -1, while
 * fpxx2xml turns its own failures into an empty string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Aisino.FTaxBase;
using Aisino.Framework.Plugin.Core;
using Aisino.Framework.Plugin.Core.Util;
using System.Windows.Forms;
using Aisino.Fwkp.BusinessObject;

namespace core.Service.Biz
{
    /// <summary>
    /// Stateless plug-in service: apart from the static logger, name and id, it holds no fields, so
    /// doService can be called repeatedly without setup, and onCreate does nothing.
    /// </summary>
    class FpcxExService : Service
    {
        /// <summary>
        ///填充对象发票对象
        /// </summary>
        /// <param name="fpxx"></param>
        /// <returns></returns>
        public string fpxx2xml(Aisino.Fwkp.BusinessObject.Fpxx fpxx)
        {
            // Builds one root Info element per invoice, in a fresh XmlDocument for each call, and
            // returns its InnerXml. Because no declaration node is added, the string starts
            // directly with <Info. The layout depends on fplx: the ZYFP, PTFP and DZFP types share
            // one layout, JSFP uses the same layout with MW left blank, HYSLDZYFP has its own
            // party and goods fields, and JDCFP has only flat fields. Any other type returns a
            // fixed Chinese message instead of XML.
            log.Debug("fpxx2xml");
            // Every branch of the try and the catch replace this builder, so its initial empty
            // content is never returned on its own.
            System.Text.StringBuilder returnStr = new System.Text.StringBuilder();

            // Everything that can throw sits inside this try: Base64 decoding of bz or yshwxx,
            // double.Parse of amounts, and the dictionary indexers for required SPXX keys. Any
            // such failure drops the whole invoice, and the caller receives an empty string.
            try
            {
                log.Debug(fpxx.fplx);
                // These three types share one layout. The JSFP branch below repeats it almost line
                // for line, so a field added here usually has to be added there too.
                if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.ZYFP || fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.PTFP || fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.DZFP)
                {
                    log.Debug("bw");
                    XmlDocument document = new XmlDocument();
                    // The order of the AppendChild calls on Info fixes the order of the child
                    // elements in the output string; moving a block changes the serialized order.
                    XmlElement info = document.CreateElement("Info");
                    document.AppendChild(info);
                    XmlElement gfmc = document.CreateElement("GFMC");
                    // Setting InnerText stores the value as a text node, so characters such as <
                    // or & in party names are escaped when InnerXml is serialized rather than
                    // breaking the document.
                    gfmc.InnerText = fpxx.gfmc;
                    info.AppendChild(gfmc);
                    XmlElement gfsh = document.CreateElement("GFSH");
                    gfsh.InnerText = fpxx.gfsh;
                    info.AppendChild(gfsh);
                    XmlElement gfdzdh = document.CreateElement("GFDZDH");
                    gfdzdh.InnerText = fpxx.gfdzdh;
                    info.AppendChild(gfdzdh);
                    XmlElement gfyhzh = document.CreateElement("GFYHZH");
                    gfyhzh.InnerText = fpxx.gfyhzh;
                    info.AppendChild(gfyhzh);
                    XmlElement xfmc = document.CreateElement("XFMC");
                    xfmc.InnerText = fpxx.xfmc;
                    info.AppendChild(xfmc);
                    XmlElement xfsh = document.CreateElement("XFSH");
                    xfsh.InnerText = fpxx.xfsh;
                    info.AppendChild(xfsh);
                    XmlElement xfdzdh = document.CreateElement("XFDZDH");
                    xfdzdh.InnerText = fpxx.xfdzdh;
                    info.AppendChild(xfdzdh);
                    XmlElement xfyhzh = document.CreateElement("XFYHZH");
                    xfyhzh.InnerText = fpxx.xfyhzh;
                    info.AppendChild(xfyhzh);
                    XmlElement bz = document.CreateElement("BZ");
                    // bz is held as Base64. Its bytes are decoded and turned into text by
                    // ToolUtil.GetString. If bz is not valid Base64, Convert throws
                    // FormatException, the catch runs, and the whole invoice comes back as an
                    // empty string.
                    bz.InnerText = ToolUtil.GetString(Convert.FromBase64String(fpxx.bz));
                    info.AppendChild(bz);
                    XmlElement kpr = document.CreateElement("KPR");
                    kpr.InnerText = fpxx.kpr;
                    info.AppendChild(kpr);
                    XmlElement skr = document.CreateElement("SKR");
                    skr.InnerText = fpxx.skr;
                    info.AppendChild(skr);
                    XmlElement fhr = document.CreateElement("FHR");
                    fhr.InnerText = fpxx.fhr;
                    info.AppendChild(fhr);
                    XmlElement kpsxh = document.CreateElement("KPSXH");
                    kpsxh.InnerText = fpxx.kpsxh;
                    info.AppendChild(kpsxh);
                    XmlElement dzsyh = document.CreateElement("DZSYH");
                    dzsyh.InnerText = fpxx.dzsyh;
                    info.AppendChild(dzsyh);
                    XmlElement qdbz = document.CreateElement("QDBZ");
                    // QDBZ is "1" whenever Qdxx is non-null, even when the list is empty. The QDS
                    // block further down is emitted under the same non-null test, so the flag and
                    // the presence of QDS stay in step.
                    qdbz.InnerText = (fpxx.Qdxx == null) ? "0" : "1";
                    info.AppendChild(qdbz);
                    XmlElement bmbbbh = document.CreateElement("BMBBBH");
                    bmbbbh.InnerText = fpxx.bmbbbh;
                    info.AppendChild(bmbbbh);
                    XmlElement je = document.CreateElement("JE");
                    je.InnerText = fpxx.je;
                    info.AppendChild(je);
                    XmlElement se = document.CreateElement("SE");
                    se.InnerText = fpxx.se;
                    info.AppendChild(se);
                    XmlElement zhsl = document.CreateElement("ZHSL");
                    zhsl.InnerText = fpxx.sLv;
                    info.AppendChild(zhsl);
                    XmlElement sign = document.CreateElement("sign");
                    sign.InnerText = fpxx.sign;
                    info.AppendChild(sign);
                    XmlElement zfbz = document.CreateElement("ZFBZ");
                    // Written with ToString of zfbz as it is, with no mapping to 1/0 as is done
                    // for DYBZ.
                    zfbz.InnerText = fpxx.zfbz.ToString();
                    info.AppendChild(zfbz);
                    XmlElement zfsj = document.CreateElement("ZFSJ");
                    DateTime zfsjTime;
                    // The date is parsed with the current culture. If TryParse fails or zfsj is
                    // empty, ZFSJ is still appended but stays empty. On success it becomes 14
                    // digits: four-digit year, month, day, 24-hour hour, minute and second, with
                    // no separators.
                    if (DateTime.TryParse(fpxx.zfsj, out zfsjTime))
                    {
                        if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.DZFP)
                        {
                            zfsj.InnerText = zfsjTime.ToString("yyyyMMddHHmmss");
                        }
                        else
                        {
                            zfsj.InnerText = zfsjTime.ToString("yyyyMMddHHmmss");
                        }
                    }
                    info.AppendChild(zfsj);
                    XmlElement mw = document.CreateElement("MW");
                    // The stored mw value is passed through ServiceCommon.DeMw before it is
                    // written. The JSFP layout writes an empty MW instead.
                    mw.InnerText = core.Service.Common.ServiceCommon.DeMw(fpxx.mw);
                    info.AppendChild(mw);
                    XmlElement jym = document.CreateElement("JYM");
                    jym.InnerText = fpxx.jym;
                    info.AppendChild(jym);
                    XmlElement fpdm = document.CreateElement("FPDM");
                    fpdm.InnerText = fpxx.fpdm;
                    info.AppendChild(fpdm);
                    XmlElement fphm = document.CreateElement("FPHM");
                    fphm.InnerText = fpxx.fphm;
                    info.AppendChild(fphm);
                    XmlElement bszt = document.CreateElement("BSZT");
                    bszt.InnerText = fpxx.bszt.ToString();
                    info.AppendChild(bszt);
                    XmlElement fplxdm = document.CreateElement("FPLXDM");
                    // FPLXDM is the numeric value of the FPLX enum member, not its name, so
                    // renumbering the enum changes this output.
                    fplxdm.InnerText = ((int)fpxx.fplx).ToString();
                    info.AppendChild(fplxdm);
                    XmlElement yfpdm = document.CreateElement("YFPDM");
                    yfpdm.InnerText = fpxx.blueFpdm.ToString();
                    info.AppendChild(yfpdm);
                    XmlElement yfphm = document.CreateElement("YFPHM");
                    yfphm.InnerText = fpxx.blueFphm.ToString();
                    info.AppendChild(yfphm);
                    XmlElement jqbh = document.CreateElement("JQBH");
                    jqbh.InnerText = fpxx.jqbh.ToString();
                    info.AppendChild(jqbh);
                    XmlElement jmbbh = document.CreateElement("JMBBH");
                    jmbbh.InnerText = fpxx.jqbh.ToString();
                    info.AppendChild(jmbbh);
                    XmlElement tspz = document.CreateElement("TSPZ");
                    // TSPZ likewise carries the integer value of the zyfpLx enum.
                    tspz.InnerText = ((int)fpxx.zyfpLx).ToString();
                    info.AppendChild(tspz);
                    XmlElement kprq = document.CreateElement("KPRQ");
                    DateTime kprqTime;
                    // KPRQ is filled here but only appended after DYBZ, so DYBZ comes before KPRQ
                    // in the output. An unparsable kprq leaves KPRQ empty.
                    if (DateTime.TryParse(fpxx.kprq, out kprqTime))
                    {
                        if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.DZFP)
                        {
                            kprq.InnerText = kprqTime.ToString("yyyyMMddHHmmss");
                        }
                        else
                        {
                            kprq.InnerText = kprqTime.ToString("yyyyMMddHHmmss");
                        }
                    }
                    XmlElement dybz = document.CreateElement("DYBZ");
                    // dybz is a bool, mapped to "1" for true and "0" for false.
                    dybz.InnerText = fpxx.dybz ? "1" : "0";
                    info.AppendChild(dybz);
                    info.AppendChild(kprq);
                    XmlElement mxs = document.CreateElement("MXS");
                    // The count attribute is set from the size of Mxxx, and one MX child per entry
                    // is added to MXS below.
                    mxs.SetAttribute("count", fpxx.Mxxx.Count.ToString());
                    info.AppendChild(mxs);
                    if ((fpxx.Mxxx != null) && (fpxx.Mxxx.Count > 0))
                    {
                        // Each line item is a Dictionary keyed by SPXX. SPMC, GGXH, JLDW, SL, JE,
                        // FPHXZ, SLV, SE and SPBH are read with the indexer, so a missing key
                        // throws KeyNotFoundException and the invoice becomes an empty string.
                        foreach (Dictionary<SPXX, string> dictionary in fpxx.Mxxx)
                        {
                            XmlElement mx = document.CreateElement("MX");
                            mxs.AppendChild(mx);
                            XmlElement mxSpmc = document.CreateElement("SPMC");
                            mxSpmc.InnerText = dictionary[SPXX.SPMC];
                            mx.AppendChild(mxSpmc);

                            XmlElement mxGgxh = document.CreateElement("GGXH");
                            mxGgxh.InnerText = dictionary[SPXX.GGXH];
                            mx.AppendChild(mxGgxh);

                            XmlElement mxJldw = document.CreateElement("JLDW");
                            mxJldw.InnerText = dictionary[SPXX.JLDW];
                            mx.AppendChild(mxJldw);

                            XmlElement mxSl = document.CreateElement("SL");
                            mxSl.InnerText = dictionary[SPXX.SL];
                            mx.AppendChild(mxSl);

                            XmlElement mxJe = document.CreateElement("JE");
                            mxJe.InnerText = dictionary[SPXX.JE];
                            mx.AppendChild(mxJe);

                            XmlElement mxDj;
                            // DJ (unit price) is derived only when SL is non-empty, as |JE|
                            // divided by |SL|. For example, JE "-200" and SL "4" give 200 / 4 =
                            // 50, written "50", so negative amounts still yield a positive price.
                            // Both numbers are parsed with the current culture. If SL is "0",
                            // double division gives infinity (or NaN when JE is also zero) instead
                            // of throwing. An empty JE with a non-empty SL throws FormatException.
                            if (!string.IsNullOrEmpty(mxSl.InnerText))
                            {
                                double d = Math.Abs(double.Parse(mxJe.InnerText)) / Math.Abs(double.Parse(mxSl.InnerText));
                                mxDj = document.CreateElement("DJ");

                                // Uses the default double format, so uneven quotients keep all
                                // significant digits. For example, JE "100" and SL "3" give
                                // "33.3333333333333".
                                mxDj.InnerText = d.ToString();
                                mx.AppendChild(mxDj);
                            }

                            XmlElement mxHsjbz = document.CreateElement("HSJBZ");
                            // HSJBZ is written as a constant "0" for every line.
                            mxHsjbz.InnerText = "0";
                            mx.AppendChild(mxHsjbz);
                            XmlElement mxFphxz = document.CreateElement("FPHXZ");
                            mxFphxz.InnerText = dictionary[SPXX.FPHXZ];
                            mx.AppendChild(mxFphxz);
                            XmlElement mxSlv = document.CreateElement("SLV");
                            mxSlv.InnerText = dictionary[SPXX.SLV];
                            mx.AppendChild(mxSlv);

                            XmlElement mxSe = document.CreateElement("SE");
                            mxSe.InnerText = dictionary[SPXX.SE];
                            mx.AppendChild(mxSe);
                            XmlElement mxSpbh = document.CreateElement("SPBH");
                            mxSpbh.InnerText = dictionary[SPXX.SPBH];
                            mx.AppendChild(mxSpbh);
                            // FLBM acts as the marker for the whole optional group. When FLBM is
                            // present, LSLVBS, XSYH and YHSM are read with the indexer too, so an
                            // entry that has FLBM but lacks one of these throws and drops the
                            // invoice.
                            if (dictionary.ContainsKey(SPXX.FLBM))
                            {
                                XmlElement mxFlbm = document.CreateElement("FLBM");
                                mxFlbm.InnerText = dictionary[SPXX.FLBM];
                                mx.AppendChild(mxFlbm);
                                XmlElement mxLslvbs = document.CreateElement("LSLVBS");
                                mxLslvbs.InnerText = dictionary[SPXX.LSLVBS];
                                mx.AppendChild(mxLslvbs);
                                XmlElement mxXsyh = document.CreateElement("XSYH");
                                mxXsyh.InnerText = dictionary[SPXX.XSYH];
                                mx.AppendChild(mxXsyh);
                                XmlElement mxYhsm = document.CreateElement("YHSM");
                                mxYhsm.InnerText = dictionary[SPXX.YHSM];
                                mx.AppendChild(mxYhsm);
                            }
                        }
                    }
                    // List rows (QD) are emitted only when Qdxx is non-null. Their field order
                    // differs from MX: SPBH appears only inside the FLBM group, and FPHXZ comes
                    // last. A consumer relying on qdFphxz order must treat MX and QD separately.
                    if (fpxx.Qdxx != null)
                    {
                        XmlElement qdGgxh;
                        XmlElement qdJldw;
                        XmlElement qdSl;
                        XmlElement qdJe;
                        XmlElement qdSlv;
                        XmlElement qdSe;
                        XmlElement qdHsjbz;
                        // Logs the number of list rows before they are written, which helps to
                        // match log lines to large invoices.
                        log.Debug("有清单" + fpxx.Qdxx.Count);
                        XmlElement qds = document.CreateElement("QDS");
                        qds.SetAttribute("count", fpxx.Qdxx.Count.ToString());
                        info.AppendChild(qds);
                        foreach (Dictionary<SPXX, string> dictionary in fpxx.Qdxx)
                        {
                            XmlElement qd = document.CreateElement("QD");
                            qds.AppendChild(qd);
                            XmlElement qdSpmc = document.CreateElement("SPMC");
                            qdSpmc.InnerText = dictionary[SPXX.SPMC];
                            qd.AppendChild(qdSpmc);
                            qdGgxh = document.CreateElement("GGXH");
                            qdGgxh.InnerText = dictionary[SPXX.GGXH];
                            qd.AppendChild(qdGgxh);
                            qdJldw = document.CreateElement("JLDW");
                            qdJldw.InnerText = dictionary[SPXX.JLDW];
                            qd.AppendChild(qdJldw);
                            qdSl = document.CreateElement("SL");
                            qdSl.InnerText = dictionary[SPXX.SL];
                            qd.AppendChild(qdSl);
                            qdJe = document.CreateElement("JE");
                            qdJe.InnerText = dictionary[SPXX.JE];
                            qd.AppendChild(qdJe);
                            XmlElement qdDj;
                            // The same |JE| / |SL| rule as for MX rows applies here, with the same
                            // behaviour for an empty or zero SL.
                            if (!string.IsNullOrEmpty(qdSl.InnerText))
                            {
                                double d = Math.Abs(double.Parse(qdJe.InnerText)) / Math.Abs(double.Parse(qdSl.InnerText));
                                qdDj = document.CreateElement("DJ");

                                qdDj.InnerText = d.ToString();
                                qd.AppendChild(qdDj);
                            }
                            qdSlv = document.CreateElement("SLV");
                            qdSlv.InnerText = dictionary[SPXX.SLV];
                            qd.AppendChild(qdSlv);
                            qdSe = document.CreateElement("SE");
                            qdSe.InnerText = dictionary[SPXX.SE];
                            qd.AppendChild(qdSe);
                            qdHsjbz = document.CreateElement("HSJBZ");
                            qdHsjbz.InnerText = "0";
                            qd.AppendChild(qdHsjbz);
                            // In QD rows SPBH is read only when FLBM exists, so a row without FLBM
                            // carries no SPBH qdFphxz at all.
                            if (dictionary.ContainsKey(SPXX.FLBM))
                            {
                                XmlElement x = document.CreateElement("SPBH");
                                x.InnerText = dictionary[SPXX.SPBH];
                                qd.AppendChild(x);

                                x = document.CreateElement("FLBM");
                                x.InnerText = dictionary[SPXX.FLBM];
                                qd.AppendChild(x);

                                x = document.CreateElement("LSLVBS");
                                x.InnerText = dictionary[SPXX.LSLVBS];
                                qd.AppendChild(x);

                                x = document.CreateElement("XSYH");
                                x.InnerText = dictionary[SPXX.XSYH];
                                qd.AppendChild(x);

                                x = document.CreateElement("YHSM");
                                x.InnerText = dictionary[SPXX.YHSM];
                                qd.AppendChild(x);
                            }

                            // FPHXZ is required in every QD row; a missing key throws and the
                            // invoice becomes an empty string.
                            XmlElement qdFphxz = document.CreateElement("FPHXZ");
                            qdFphxz.InnerText = dictionary[SPXX.FPHXZ];
                            qd.AppendChild(qdFphxz);
                        }
                    }
                    // The result is a single Info qdFphxz with no XML declaration, ready for
                    // doService to concatenate into the fpxx wrapper.
                    returnStr = new System.Text.StringBuilder(document.InnerXml);
                }
                else if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.JSFP)
                {
                    // JSFP layout: the same fields and order as the branch above, except that MW
                    // is written empty instead of passing mw through DeMw.
                    log.Debug("bw");
                    XmlDocument document = new XmlDocument();
                    XmlElement info = document.CreateElement("Info");
                    document.AppendChild(info);
                    XmlElement gfmc = document.CreateElement("GFMC");
                    gfmc.InnerText = fpxx.gfmc;
                    info.AppendChild(gfmc);
                    XmlElement gfsh = document.CreateElement("GFSH");
                    gfsh.InnerText = fpxx.gfsh;
                    info.AppendChild(gfsh);
                    XmlElement gfdzdh = document.CreateElement("GFDZDH");
                    gfdzdh.InnerText = fpxx.gfdzdh;
                    info.AppendChild(gfdzdh);
                    XmlElement gfyhzh = document.CreateElement("GFYHZH");
                    gfyhzh.InnerText = fpxx.gfyhzh;
                    info.AppendChild(gfyhzh);
                    XmlElement xfmc = document.CreateElement("XFMC");
                    xfmc.InnerText = fpxx.xfmc;
                    info.AppendChild(xfmc);
                    XmlElement xfsh = document.CreateElement("XFSH");
                    xfsh.InnerText = fpxx.xfsh;
                    info.AppendChild(xfsh);
                    XmlElement xfdzdh = document.CreateElement("XFDZDH");
                    xfdzdh.InnerText = fpxx.xfdzdh;
                    info.AppendChild(xfdzdh);
                    XmlElement xfyhzh = document.CreateElement("XFYHZH");
                    xfyhzh.InnerText = fpxx.xfyhzh;
                    info.AppendChild(xfyhzh);
                    XmlElement bz = document.CreateElement("BZ");
                    // bz is Base64-decoded exactly as in the first layout; invalid content aborts
                    // this invoice to an empty string.
                    bz.InnerText = ToolUtil.GetString(Convert.FromBase64String(fpxx.bz));
                    info.AppendChild(bz);
                    XmlElement kpr = document.CreateElement("KPR");
                    kpr.InnerText = fpxx.kpr;
                    info.AppendChild(kpr);
                    XmlElement skr = document.CreateElement("SKR");
                    skr.InnerText = fpxx.skr;
                    info.AppendChild(skr);
                    XmlElement fhr = document.CreateElement("FHR");
                    fhr.InnerText = fpxx.fhr;
                    info.AppendChild(fhr);
                    XmlElement kpsxh = document.CreateElement("KPSXH");
                    kpsxh.InnerText = fpxx.kpsxh;
                    info.AppendChild(kpsxh);
                    XmlElement dzsyh = document.CreateElement("DZSYH");
                    dzsyh.InnerText = fpxx.dzsyh;
                    info.AppendChild(dzsyh);
                    XmlElement qdbz = document.CreateElement("QDBZ");
                    // As above, QDBZ depends only on whether Qdxx is null, and matches the QDS
                    // block emitted below.
                    qdbz.InnerText = (fpxx.Qdxx == null) ? "0" : "1";
                    info.AppendChild(qdbz);
                    XmlElement bmbbbh = document.CreateElement("BMBBBH");
                    bmbbbh.InnerText = fpxx.bmbbbh;
                    info.AppendChild(bmbbbh);
                    XmlElement je = document.CreateElement("JE");
                    je.InnerText = fpxx.je;
                    info.AppendChild(je);
                    XmlElement se = document.CreateElement("SE");
                    se.InnerText = fpxx.se;
                    info.AppendChild(se);
                    XmlElement zhsl = document.CreateElement("ZHSL");
                    zhsl.InnerText = fpxx.sLv;
                    info.AppendChild(zhsl);
                    XmlElement sign = document.CreateElement("sign");
                    sign.InnerText = fpxx.sign;
                    info.AppendChild(sign);
                    XmlElement zfbz = document.CreateElement("ZFBZ");
                    zfbz.InnerText = fpxx.zfbz.ToString();
                    info.AppendChild(zfbz);
                    XmlElement zfsj = document.CreateElement("ZFSJ");
                    DateTime zfsjTime;
                    // The same 14-digit timestamp rule applies; an unparsable zfsj leaves ZFSJ
                    // empty but present.
                    if (DateTime.TryParse(fpxx.zfsj, out zfsjTime))
                    {
                        if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.DZFP)
                        {
                            zfsj.InnerText = zfsjTime.ToString("yyyyMMddHHmmss");
                        }
                        else
                        {
                            zfsj.InnerText = zfsjTime.ToString("yyyyMMddHHmmss");
                        }
                    }
                    info.AppendChild(zfsj);
                    XmlElement mw = document.CreateElement("MW");
                    // MW is emitted as an empty qdFphxz for this type, so consumers still find the
                    // tag in the usual position.
                    mw.InnerText = "";
                    info.AppendChild(mw);
                    XmlElement jym = document.CreateElement("JYM");
                    jym.InnerText = fpxx.jym;
                    info.AppendChild(jym);
                    XmlElement fpdm = document.CreateElement("FPDM");
                    fpdm.InnerText = fpxx.fpdm;
                    info.AppendChild(fpdm);
                    XmlElement fphm = document.CreateElement("FPHM");
                    fphm.InnerText = fpxx.fphm;
                    info.AppendChild(fphm);
                    XmlElement bszt = document.CreateElement("BSZT");
                    bszt.InnerText = fpxx.bszt.ToString();
                    info.AppendChild(bszt);
                    XmlElement fplxdm = document.CreateElement("FPLXDM");
                    fplxdm.InnerText = ((int)fpxx.fplx).ToString();
                    info.AppendChild(fplxdm);
                    XmlElement yfpdm = document.CreateElement("YFPDM");
                    yfpdm.InnerText = fpxx.blueFpdm.ToString();
                    info.AppendChild(yfpdm);
                    XmlElement yfphm = document.CreateElement("YFPHM");
                    yfphm.InnerText = fpxx.blueFphm.ToString();
                    info.AppendChild(yfphm);
                    XmlElement jqbh = document.CreateElement("JQBH");
                    jqbh.InnerText = fpxx.jqbh.ToString();
                    info.AppendChild(jqbh);
                    XmlElement jmbbh = document.CreateElement("JMBBH");
                    jmbbh.InnerText = fpxx.jqbh.ToString();
                    info.AppendChild(jmbbh);
                    XmlElement tspz = document.CreateElement("TSPZ");
                    tspz.InnerText = ((int)fpxx.zyfpLx).ToString();
                    info.AppendChild(tspz);
                    XmlElement kprq = document.CreateElement("KPRQ");
                    DateTime kprqTime;
                    // KPRQ is again appended after DYBZ, which keeps the qdFphxz order the same as
                    // in the first layout.
                    if (DateTime.TryParse(fpxx.kprq, out kprqTime))
                    {
                        if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.DZFP)
                        {
                            kprq.InnerText = kprqTime.ToString("yyyyMMddHHmmss");
                        }
                        else
                        {
                            kprq.InnerText = kprqTime.ToString("yyyyMMddHHmmss");
                        }
                    }
                    XmlElement dybz = document.CreateElement("DYBZ");
                    dybz.InnerText = fpxx.dybz ? "1" : "0";
                    info.AppendChild(dybz);
                    info.AppendChild(kprq);
                    XmlElement mxs = document.CreateElement("MXS");
                    // The count attribute mirrors the number of MX rows written below.
                    mxs.SetAttribute("count", fpxx.Mxxx.Count.ToString());
                    info.AppendChild(mxs);
                    if ((fpxx.Mxxx != null) && (fpxx.Mxxx.Count > 0))
                    {
                        foreach (Dictionary<SPXX, string> dictionary in fpxx.Mxxx)
                        {
                            XmlElement mx = document.CreateElement("MX");
                            mxs.AppendChild(mx);

                            XmlElement mxSpmc = document.CreateElement("SPMC");
                            mxSpmc.InnerText = dictionary[SPXX.SPMC];
                            mx.AppendChild(mxSpmc);

                            XmlElement mxGgxh = document.CreateElement("GGXH");
                            mxGgxh.InnerText = dictionary[SPXX.GGXH];
                            mx.AppendChild(mxGgxh);

                            XmlElement mxJldw = document.CreateElement("JLDW");
                            mxJldw.InnerText = dictionary[SPXX.JLDW];
                            mx.AppendChild(mxJldw);

                            XmlElement mxSl = document.CreateElement("SL");
                            mxSl.InnerText = dictionary[SPXX.SL];
                            mx.AppendChild(mxSl);

                            XmlElement mxJe = document.CreateElement("JE");
                            mxJe.InnerText = dictionary[SPXX.JE];
                            mx.AppendChild(mxJe);

                            XmlElement mxDj;
                            // DJ is derived here the same way: |JE| / |SL| when SL is non-empty.
                            if (!string.IsNullOrEmpty(mxSl.InnerText))
                            {
                                double d = Math.Abs(double.Parse(mxJe.InnerText)) / Math.Abs(double.Parse(mxSl.InnerText));
                                mxDj = document.CreateElement("DJ");

                                mxDj.InnerText = d.ToString();
                                mx.AppendChild(mxDj);
                            }

                            XmlElement mxHsjbz = document.CreateElement("HSJBZ");
                            mxHsjbz.InnerText = "0";
                            mx.AppendChild(mxHsjbz);
                            XmlElement mxFphxz = document.CreateElement("FPHXZ");
                            mxFphxz.InnerText = dictionary[SPXX.FPHXZ];
                            mx.AppendChild(mxFphxz);

                            XmlElement mxSlv = document.CreateElement("SLV");
                            mxSlv.InnerText = dictionary[SPXX.SLV];
                            mx.AppendChild(mxSlv);

                            XmlElement mxSe = document.CreateElement("SE");
                            mxSe.InnerText = dictionary[SPXX.SE];
                            mx.AppendChild(mxSe);
                            XmlElement mxSpbh = document.CreateElement("SPBH");
                            mxSpbh.InnerText = dictionary[SPXX.SPBH];
                            mx.AppendChild(mxSpbh);
                            // The same FLBM-gated group as in the first layout; all four keys must
                            // exist together.
                            if (dictionary.ContainsKey(SPXX.FLBM))
                            {
                                XmlElement mxFlbm = document.CreateElement("FLBM");
                                mxFlbm.InnerText = dictionary[SPXX.FLBM];
                                mx.AppendChild(mxFlbm);
                                XmlElement mxLslvbs = document.CreateElement("LSLVBS");
                                mxLslvbs.InnerText = dictionary[SPXX.LSLVBS];
                                mx.AppendChild(mxLslvbs);
                                XmlElement mxXsyh = document.CreateElement("XSYH");
                                mxXsyh.InnerText = dictionary[SPXX.XSYH];
                                mx.AppendChild(mxXsyh);
                                XmlElement mxYhsm = document.CreateElement("YHSM");
                                mxYhsm.InnerText = dictionary[SPXX.YHSM];
                                mx.AppendChild(mxYhsm);
                            }
                        }
                    }
                    // The QD rows follow the same rules as the first layout, including SPBH
                    // appearing only with FLBM.
                    if (fpxx.Qdxx != null)
                    {
                        XmlElement qdGgxh;
                        XmlElement qdJldw;
                        XmlElement qdSl;
                        XmlElement qdJe;
                        XmlElement qdSlv;
                        XmlElement qdSe;
                        XmlElement qdHsjbz;
                        log.Debug("有清单" + fpxx.Qdxx.Count);
                        XmlElement qds = document.CreateElement("QDS");
                        qds.SetAttribute("count", fpxx.Qdxx.Count.ToString());
                        info.AppendChild(qds);
                        foreach (Dictionary<SPXX, string> dictionary in fpxx.Qdxx)
                        {
                            XmlElement qd = document.CreateElement("QD");
                            qds.AppendChild(qd);
                            XmlElement qdSpmc = document.CreateElement("SPMC");
                            qdSpmc.InnerText = dictionary[SPXX.SPMC];
                            qd.AppendChild(qdSpmc);
                            qdGgxh = document.CreateElement("GGXH");
                            qdGgxh.InnerText = dictionary[SPXX.GGXH];
                            qd.AppendChild(qdGgxh);
                            qdJldw = document.CreateElement("JLDW");
                            qdJldw.InnerText = dictionary[SPXX.JLDW];
                            qd.AppendChild(qdJldw);
                            qdSl = document.CreateElement("SL");
                            qdSl.InnerText = dictionary[SPXX.SL];
                            qd.AppendChild(qdSl);
                            qdJe = document.CreateElement("JE");
                            qdJe.InnerText = dictionary[SPXX.JE];
                            qd.AppendChild(qdJe);
                            XmlElement qdDj;
                            // The unit price for QD rows is computed the same way as for MX rows.
                            if (!string.IsNullOrEmpty(qdSl.InnerText))
                            {
                                double d = Math.Abs(double.Parse(qdJe.InnerText)) / Math.Abs(double.Parse(qdSl.InnerText));
                                qdDj = document.CreateElement("DJ");

                                qdDj.InnerText = d.ToString();
                                qd.AppendChild(qdDj);
                            }
                            qdSlv = document.CreateElement("SLV");
                            qdSlv.InnerText = dictionary[SPXX.SLV];
                            qd.AppendChild(qdSlv);
                            qdSe = document.CreateElement("SE");
                            qdSe.InnerText = dictionary[SPXX.SE];
                            qd.AppendChild(qdSe);
                            qdHsjbz = document.CreateElement("HSJBZ");
                            qdHsjbz.InnerText = "0";
                            qd.AppendChild(qdHsjbz);
                            if (dictionary.ContainsKey(SPXX.FLBM))
                            {
                                XmlElement x = document.CreateElement("SPBH");
                                x.InnerText = dictionary[SPXX.SPBH];
                                qd.AppendChild(x);

                                x = document.CreateElement("FLBM");
                                x.InnerText = dictionary[SPXX.FLBM];
                                qd.AppendChild(x);

                                x = document.CreateElement("LSLVBS");
                                x.InnerText = dictionary[SPXX.LSLVBS];
                                qd.AppendChild(x);

                                x = document.CreateElement("XSYH");
                                x.InnerText = dictionary[SPXX.XSYH];
                                qd.AppendChild(x);

                                x = document.CreateElement("YHSM");
                                x.InnerText = dictionary[SPXX.YHSM];
                                qd.AppendChild(x);
                            }

                            XmlElement qdFphxz = document.CreateElement("FPHXZ");
                            qdFphxz.InnerText = dictionary[SPXX.FPHXZ];
                            qd.AppendChild(qdFphxz);
                        }
                    }
                    // The serialized Info qdFphxz for this type, with no declaration.
                    returnStr = new System.Text.StringBuilder(document.InnerXml);
                }
                else if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.HYSLDZYFP)
                {
                    // HYSLDZYFP layout: the party fields are CYR, SPF, SHR and FHR names with
                    // their SBH numbers, plus QYD, YSHWXX, CZCH, CCDW and the SWJG pair. There is
                    // no QDBZ, no QDS block, no DJ and no MW.
                    log.Debug("HYFP");
                    XmlDocument document = new XmlDocument();
                    XmlElement info = document.CreateElement("Info");
                    document.AppendChild(info);
                    XmlElement cyrmc = document.CreateElement("CYRMC");
                    cyrmc.InnerText = fpxx.cyrmc;
                    info.AppendChild(cyrmc);
                    XmlElement cyrnsrsbh = document.CreateElement("CYRNSRSBH");
                    cyrnsrsbh.InnerText = fpxx.cyrnsrsbh;
                    info.AppendChild(cyrnsrsbh);
                    XmlElement spfmc = document.CreateElement("SPFMC");
                    spfmc.InnerText = fpxx.spfmc;
                    info.AppendChild(spfmc);
                    XmlElement spfnsrsbh = document.CreateElement("SPFNSRSBH");
                    spfnsrsbh.InnerText = fpxx.spfnsrsbh;
                    info.AppendChild(spfnsrsbh);
                    XmlElement shrmc = document.CreateElement("SHRMC");
                    shrmc.InnerText = fpxx.shrmc;
                    info.AppendChild(shrmc);
                    XmlElement shrnsrsbh = document.CreateElement("SHRNSRSBH");
                    shrnsrsbh.InnerText = fpxx.shrnsrsbh;
                    info.AppendChild(shrnsrsbh);
                    XmlElement fhrmc = document.CreateElement("FHRMC");
                    fhrmc.InnerText = fpxx.fhrmc;
                    info.AppendChild(fhrmc);
                    XmlElement fhrnsrsbh = document.CreateElement("FHRNSRSBH");
                    fhrnsrsbh.InnerText = fpxx.fhrnsrsbh;
                    info.AppendChild(fhrnsrsbh);
                    XmlElement qyd = document.CreateElement("QYD");
                    qyd.InnerText = fpxx.qyd;
                    info.AppendChild(qyd);
                    XmlElement yshwxx = document.CreateElement("YSHWXX");
                    // Like bz, yshwxx is stored as Base64 and decoded through ToolUtil.GetString.
                    // Either field being invalid drops the whole invoice to an empty string.
                    yshwxx.InnerText = ToolUtil.GetString(Convert.FromBase64String(fpxx.yshwxx));
                    info.AppendChild(yshwxx);
                    XmlElement bz = document.CreateElement("BZ");
                    bz.InnerText = ToolUtil.GetString(Convert.FromBase64String(fpxx.bz));
                    info.AppendChild(bz);
                    XmlElement kpr = document.CreateElement("KPR");
                    kpr.InnerText = fpxx.kpr;
                    info.AppendChild(kpr);
                    XmlElement skr = document.CreateElement("SKR");
                    skr.InnerText = fpxx.skr;
                    info.AppendChild(skr);
                    XmlElement fhr = document.CreateElement("FHR");
                    fhr.InnerText = fpxx.fhr;
                    info.AppendChild(fhr);
                    XmlElement kpsxh = document.CreateElement("KPSXH");
                    kpsxh.InnerText = fpxx.kpsxh;
                    info.AppendChild(kpsxh);
                    XmlElement dzsyh = document.CreateElement("DZSYH");
                    dzsyh.InnerText = fpxx.dzsyh;
                    info.AppendChild(dzsyh);
                    XmlElement czch = document.CreateElement("CZCH");
                    czch.InnerText = fpxx.czch;
                    info.AppendChild(czch);
                    XmlElement ccdw = document.CreateElement("CCDW");
                    ccdw.InnerText = fpxx.ccdw;
                    info.AppendChild(ccdw);
                    XmlElement swjgmc = document.CreateElement("SWJGMC");
                    swjgmc.InnerText = fpxx.zgswjgmc;
                    info.AppendChild(swjgmc);
                    XmlElement swjgdm = document.CreateElement("SWJGDM");
                    swjgdm.InnerText = fpxx.zgswjgdm;
                    info.AppendChild(swjgdm);
                    XmlElement zfbz = document.CreateElement("ZFBZ");
                    zfbz.InnerText = fpxx.zfbz.ToString();
                    info.AppendChild(zfbz);
                    XmlElement zfsj = document.CreateElement("ZFSJ");
                    DateTime zfsjTime;
                    // ZFSJ uses the 14-digit format on success and stays empty otherwise.
                    if (DateTime.TryParse(fpxx.zfsj, out zfsjTime))
                    {
                        if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.DZFP)
                        {
                            zfsj.InnerText = zfsjTime.ToString("yyyyMMddHHmmss");
                        }
                        else
                        {
                            zfsj.InnerText = zfsjTime.ToString("yyyyMMddHHmmss");
                        }
                    }
                    info.AppendChild(zfsj);
                    XmlElement bmbbbh = document.CreateElement("BMBBBH");
                    bmbbbh.InnerText = fpxx.bmbbbh;
                    info.AppendChild(bmbbbh);
                    XmlElement yfpdm = document.CreateElement("YFPDM");
                    yfpdm.InnerText = fpxx.blueFpdm.ToString();
                    info.AppendChild(yfpdm);
                    XmlElement yfphm = document.CreateElement("YFPHM");
                    yfphm.InnerText = fpxx.blueFphm.ToString();
                    info.AppendChild(yfphm);
                    XmlElement kprq = document.CreateElement("KPRQ");
                    DateTime kprqTime;
                    // In this layout KPRQ is appended right after it is filled, so it comes after
                    // YFPHM and before MXS.
                    if (DateTime.TryParse(fpxx.kprq, out kprqTime))
                    {
                        if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.DZFP)
                        {
                            kprq.InnerText = kprqTime.ToString("yyyyMMddHHmmss");
                        }
                        else
                        {
                            kprq.InnerText = kprqTime.ToString("yyyyMMddHHmmss");
                        }
                    }
                    info.AppendChild(kprq);
                    XmlElement mxs = document.CreateElement("MXS");
                    // The count attribute equals the size of Mxxx, and MX rows follow.
                    mxs.SetAttribute("count", fpxx.Mxxx.Count.ToString());
                    info.AppendChild(mxs);
                    if ((fpxx.Mxxx != null) && (fpxx.Mxxx.Count > 0))
                    {
                        foreach (Dictionary<SPXX, string> dictionary in fpxx.Mxxx)
                        {
                            XmlElement mx = document.CreateElement("MX");
                            mxs.AppendChild(mx);

                            // HYSLDZYFP rows carry only SPMC and JE, plus the FLBM group. Keys
                            // such as SL or SLV are not read, so their absence does no harm here.
                            XmlElement mxSpmc = document.CreateElement("SPMC");
                            mxSpmc.InnerText = dictionary[SPXX.SPMC];
                            mx.AppendChild(mxSpmc);

                            XmlElement mxJe = document.CreateElement("JE");
                            mxJe.InnerText = dictionary[SPXX.JE];
                            mx.AppendChild(mxJe);
                            // When FLBM is present, LSLVBS, XSYH and YHSM are required as well.
                            if (dictionary.ContainsKey(SPXX.FLBM))
                            {
                                XmlElement mxFlbm = document.CreateElement("FLBM");
                                mxFlbm.InnerText = dictionary[SPXX.FLBM];
                                mx.AppendChild(mxFlbm);
                                XmlElement mxLslvbs = document.CreateElement("LSLVBS");
                                mxLslvbs.InnerText = dictionary[SPXX.LSLVBS];
                                mx.AppendChild(mxLslvbs);
                                XmlElement mxXsyh = document.CreateElement("XSYH");
                                mxXsyh.InnerText = dictionary[SPXX.XSYH];
                                mx.AppendChild(mxXsyh);
                                XmlElement mxYhsm = document.CreateElement("YHSM");
                                mxYhsm.InnerText = dictionary[SPXX.YHSM];
                                mx.AppendChild(mxYhsm);
                            }
                        }
                    }
                    returnStr = new System.Text.StringBuilder(document.InnerXml);
                }
                else if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.JDCFP)
                {
                    // JDCFP layout: flat fields only, with no MXS or QDS children, because it has
                    // no line items to iterate.
                    log.Debug("JDCFP。。。。。");
                    XmlDocument document = new XmlDocument();
                    XmlElement info = document.CreateElement("Info");
                    // This is the only layout whose root Info carries an attribute: fpitem with
                    // the value "1".
                    info.SetAttribute("fpitem", "1");
                    document.AppendChild(info);
                    XmlElement gfmc = document.CreateElement("GFMC");
                    gfmc.InnerText = fpxx.gfmc;
                    info.AppendChild(gfmc);
                    XmlElement gfsh = document.CreateElement("GFSH");
                    gfsh.InnerText = fpxx.gfsh;
                    info.AppendChild(gfsh);
                    XmlElement cllx = document.CreateElement("CLLX");
                    cllx.InnerText = fpxx.cllx;
                    info.AppendChild(cllx);
                    XmlElement cpxh = document.CreateElement("CPXH");
                    cpxh.InnerText = fpxx.cpxh;
                    info.AppendChild(cpxh);
                    XmlElement cd = document.CreateElement("CD");
                    cd.InnerText = fpxx.cd;
                    info.AppendChild(cd);
                    XmlElement hgzh = document.CreateElement("HGZH");
                    hgzh.InnerText = fpxx.hgzh;
                    info.AppendChild(hgzh);
                    XmlElement jkzmsh = document.CreateElement("JKZMSH");
                    jkzmsh.InnerText = fpxx.jkzmsh;
                    info.AppendChild(jkzmsh);
                    XmlElement sjdh = document.CreateElement("SJDH");
                    sjdh.InnerText = fpxx.sjdh;
                    info.AppendChild(sjdh);
                    XmlElement fdjhm = document.CreateElement("FDJHM");
                    fdjhm.InnerText = fpxx.fdjhm;
                    info.AppendChild(fdjhm);
                    XmlElement clsbdh = document.CreateElement("CLSBDH");
                    clsbdh.InnerText = fpxx.clsbdh;
                    info.AppendChild(clsbdh);
                    XmlElement sccjmc = document.CreateElement("SCCJMC");
                    sccjmc.InnerText = fpxx.sccjmc;
                    info.AppendChild(sccjmc);
                    XmlElement xfmc = document.CreateElement("XFMC");
                    xfmc.InnerText = fpxx.xfmc;
                    info.AppendChild(xfmc);
                    XmlElement xfdh = document.CreateElement("XFDH");
                    xfdh.InnerText = fpxx.xfdh;
                    info.AppendChild(xfdh);
                    XmlElement xfsh = document.CreateElement("XFSH");
                    xfsh.InnerText = fpxx.xfsh;
                    info.AppendChild(xfsh);
                    XmlElement xfzh = document.CreateElement("XFZH");
                    xfzh.InnerText = fpxx.xfzh;
                    info.AppendChild(xfzh);
                    XmlElement xfdz = document.CreateElement("XFDZ");
                    xfdz.InnerText = fpxx.xfdz;
                    info.AppendChild(xfdz);
                    XmlElement xfyh = document.CreateElement("XFYH");
                    xfyh.InnerText = fpxx.xfyh;
                    info.AppendChild(xfyh);
                    XmlElement swjgmc = document.CreateElement("SWJGMC");
                    swjgmc.InnerText = fpxx.zgswjgmc;
                    info.AppendChild(swjgmc);
                    XmlElement swjgdm = document.CreateElement("SWJGDM");
                    swjgdm.InnerText = fpxx.zgswjgdm;
                    info.AppendChild(swjgdm);
                    XmlElement bszt = document.CreateElement("BSZT");
                    bszt.InnerText = fpxx.bszt.ToString();
                    info.AppendChild(bszt);
                    XmlElement kpsxh = document.CreateElement("KPSXH");
                    kpsxh.InnerText = fpxx.kpsxh;
                    info.AppendChild(kpsxh);
                    XmlElement dzsyh = document.CreateElement("DZSYH");
                    dzsyh.InnerText = fpxx.dzsyh;
                    info.AppendChild(dzsyh);
                    XmlElement rednum = document.CreateElement("REDNUM");
                    // REDNUM appears only in this layout and is copied straight from redNum.
                    rednum.InnerText = fpxx.redNum;
                    info.AppendChild(rednum);
                    XmlElement kpr = document.CreateElement("KPR");
                    kpr.InnerText = fpxx.kpr;
                    info.AppendChild(kpr);
                    XmlElement fhr = document.CreateElement("FHR");
                    fhr.InnerText = fpxx.fhr;
                    info.AppendChild(fhr);
                    XmlElement skr = document.CreateElement("SKR");
                    skr.InnerText = fpxx.skr;
                    info.AppendChild(skr);
                    XmlElement zyspmc = document.CreateElement("ZYSPMC");
                    zyspmc.InnerText = fpxx.zyspmc;
                    info.AppendChild(zyspmc);
                    XmlElement zyspsm = document.CreateElement("ZYSPSM");
                    zyspsm.InnerText = fpxx.zyspsm;
                    info.AppendChild(zyspsm);
                    XmlElement xsdjbh = document.CreateElement("XSDJBH");
                    xsdjbh.InnerText = fpxx.xsdjbh;
                    info.AppendChild(xsdjbh);
                    XmlElement dw = document.CreateElement("DW");
                    dw.InnerText = fpxx.dw;
                    info.AppendChild(dw);
                    XmlElement xcrs = document.CreateElement("XCRS");
                    xcrs.InnerText = fpxx.xcrs;
                    info.AppendChild(xcrs);
                    XmlElement bmbbbh = document.CreateElement("BMBBBH");
                    bmbbbh.InnerText = fpxx.bmbbbh;
                    info.AppendChild(bmbbbh);
                    XmlElement bhsj = document.CreateElement("BHSJ");
                    // The invoice amount je is written under the tag BHSJ here, not JE as in the
                    // other layouts.
                    bhsj.InnerText = fpxx.je;
                    info.AppendChild(bhsj);
                    XmlElement se = document.CreateElement("SE");
                    se.InnerText = fpxx.se;
                    info.AppendChild(se);
                    XmlElement fpdm = document.CreateElement("FPDM");
                    fpdm.InnerText = fpxx.fpdm;
                    info.AppendChild(fpdm);
                    XmlElement fphm = document.CreateElement("FPHM");
                    fphm.InnerText = fpxx.fphm;
                    info.AppendChild(fphm);
                    XmlElement slv = document.CreateElement("SLV");
                    slv.InnerText = fpxx.sLv;
                    info.AppendChild(slv);
                    XmlElement wspzhm = document.CreateElement("WSPZHM");
                    wspzhm.InnerText = fpxx.wspzhm;
                    info.AppendChild(wspzhm);
                    XmlElement yfpdm = document.CreateElement("YFPDM");
                    yfpdm.InnerText = fpxx.blueFpdm;
                    info.AppendChild(yfpdm);
                    XmlElement yfphm = document.CreateElement("YFPHM");
                    yfphm.InnerText = fpxx.blueFphm;
                    info.AppendChild(yfphm);
                    XmlElement zfsj = document.CreateElement("ZFSJ");
                    DateTime zfsjTime;
                    if (DateTime.TryParse(fpxx.zfsj, out zfsjTime))
                    {
                        // Unlike the other layouts there is no per-type check here: a parsable
                        // zfsj is always written as 14 digits.
                        zfsj.InnerText = zfsjTime.ToString("yyyyMMddHHmmss");
                    }
                    info.AppendChild(zfsj);
                    XmlElement zfbz = document.CreateElement("ZFBZ");
                    zfbz.InnerText = fpxx.zfbz.ToString();
                    info.AppendChild(zfbz);
                    XmlElement mw = document.CreateElement("MW");
                    // MW is passed through ServiceCommon.DeMw, as in the first layout.
                    mw.InnerText = core.Service.Common.ServiceCommon.DeMw(fpxx.mw);
                    info.AppendChild(mw);
                    XmlElement dybz = document.CreateElement("DYBZ");
                    // Unlike the other layouts, DYBZ is the ToString of the bool dybz, which gives
                    // "True" or "False" rather than "1" or "0".
                    dybz.InnerText = fpxx.dybz.ToString();
                    info.AppendChild(dybz);
                    XmlElement tspz = document.CreateElement("TSPZ");
                    tspz.InnerText = ((int)fpxx.zyfpLx).ToString();
                    info.AppendChild(tspz);
                    XmlElement fplxdm = document.CreateElement("FPLXDM");
                    fplxdm.InnerText = ((int)fpxx.fplx).ToString();
                    info.AppendChild(fplxdm);
                    XmlElement trailingCpxh = document.CreateElement("CPXH");
                    trailingCpxh.InnerText = fpxx.cpxh.ToString();
                    info.AppendChild(trailingCpxh);
                    // Logs the numeric type code just written to FPLXDM.
                    log.Debug("机动车发票" + fplxdm.InnerText);
                    XmlElement kprq = document.CreateElement("KPRQ");
                    DateTime kprqTime;
                    if (DateTime.TryParse(fpxx.kprq, out kprqTime))
                    {
                        if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.DZFP)
                        {
                            kprq.InnerText = kprqTime.ToString("yyyyMMddHHmmss");
                        }
                        else
                        {
                            kprq.InnerText = kprqTime.ToString("yyyyMMddHHmmss");
                        }
                    }
                    // KPRQ is the last child of Info in this layout.
                    info.AppendChild(kprq);
                    returnStr = new System.Text.StringBuilder(document.InnerXml);
                }
                else
                {
                    // For an unlisted type the method returns this fixed message as plain text
                    // rather than XML. doService still concatenates it inside the fpxx wrapper.
                    returnStr = new System.Text.StringBuilder("发票类型错误");
                }
            }
            catch (Exception exception)
            {
                // Failures are logged and an empty string is returned. doService appends that
                // empty string and still reports success for the query, so a failed conversion
                // shows up as an fpxx element without an Info child.
                log.Error(exception);
                returnStr = new System.Text.StringBuilder("");
            }
            return returnStr.ToString();
        }

        /// <summary>
        /// 格式化XML
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        internal static string formatXml(XmlDocument xml)
        {
            // Writes the document indented with one tab per level, then strips every CR and LF.
            // The result is one line in which the tabs stay between elements. For example, <a><b
            // /></a> becomes "<a>\t<b /></a>".
            XmlDocument originXml = xml;
            StringBuilder result = new StringBuilder();

            StringWriter sw = new StringWriter(result);
            XmlTextWriter writer = null;
            try
            {
                writer = new XmlTextWriter(sw);
                writer.Formatting = Formatting.Indented;
                // Indentation 1 with IndentChar '\t' means one tab per nesting level; deeper
                // children get more tabs.
                writer.Indentation = 1;
                writer.IndentChar = '\t';
                originXml.WriteTo(writer);
            }
            finally
            {
                // Closing the writer also closes the StringWriter, but the StringBuilder named
                // result stays readable afterwards, which is why result is read after the finally
                // block.
                if (writer != null)
                    writer.Close();
            }

            // Removing "\r" and "\n" does not touch tabs or spaces, so the indentation tabs remain
            // in the returned string.
            return result.ToString().Replace("\r", "").Replace("\n", "");
        }


        /// <summary>
        /// The logger is named after the full type name, so log configuration for this service is
        /// matched by namespace plus class.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(FpcxExService).FullName);
        /// <summary>
        /// Used as the name argument in every GetReturnXml call in doService.
        /// </summary>
        private static string BIZ_NAME = "发票查询扩展2";
        /// <summary>
        /// Used as the id argument in every GetReturnXml call in doService.
        /// </summary>
        private static string BIZ_ID = "Fpcxex";

        /// <summary>
        /// 发票查询
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public override string doService(string args)
        {
            // Parses args as XML, validates the query fields, and runs one of two lookups against
            // the tax card opened through TaxCardFactory. The reply codes are 0 for found, 2 for
            // no data and -1 for card closed or any exception. Both lookups return at most one
            // Info element per call.
            log.Debug("查询开始");
            string retXml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><business comment=\"发票查询\" id=\"FPCX\"><body yylxdm=\"1\"><output>";
            try
            {
                XmlDocument inDoc = new XmlDocument();
                // Malformed args make LoadXml throw XmlException. The catch at the end turns that
                // into a -1 reply carrying the exception message.
                inDoc.LoadXml(args);
                string strCxfs, strFpdm, strFphm, strYear,strMonth,strCxsy,xfbz;
                string fplx;
                // All inputs come from children of /business/body/input. fplxdm is used only by
                // the code-and-number lookup, fpsy gives the position within the month, and xfbz
                // controls saving after a monthly lookup.
                fplx = core.Service.Common.ServiceCommon._NotNull(inDoc.SelectSingleNode("/business/body/input/fplxdm"));
                strYear = core.Service.Common.ServiceCommon._NotNull(inDoc.SelectSingleNode("/business/body/input/year"));
                strMonth = core.Service.Common.ServiceCommon._NotNull(inDoc.SelectSingleNode("/business/body/input/month"));
                strCxfs = core.Service.Common.ServiceCommon._NotNull(inDoc.SelectSingleNode("/business/body/input/cxfs"));
                strFpdm = core.Service.Common.ServiceCommon._NotNull(inDoc.SelectSingleNode("/business/body/input/fpdm"));
                strFphm = core.Service.Common.ServiceCommon._NotNull(inDoc.SelectSingleNode("/business/body/input/fphm"));
                strCxsy = core.Service.Common.ServiceCommon._NotNull(inDoc.SelectSingleNode("/business/body/input/fpsy"));
                xfbz = core.Service.Common.ServiceCommon._NotNull(inDoc.SelectSingleNode("/business/body/input/xfbz"));

                // cxfs is required. "1" means a monthly lookup and requires year and month. "0"
                // means a lookup by code and number and requires fpdm and fphm. Any other value
                // passes validation but still takes the code-and-number path below, because that
                // path only tests for "1".
                if (string.IsNullOrEmpty(strCxfs))
                {
                    throw new Exception("查询方式不能为空");
                }
                if (strCxfs.Equals("1"))
                {
                    if (string.IsNullOrEmpty(strYear))
                    {
                        throw new Exception("查询的年份不能为空");
                    }
                    if (string.IsNullOrEmpty(strMonth))
                    {
                        throw new Exception("查询的月份不能为空");
                    }
                }
                else if (strCxfs.Equals("0"))
                {
                    if (string.IsNullOrEmpty(strFpdm))
                    {
                        throw new Exception("查询的发票代码不能为空");
                    }
                    if (string.IsNullOrEmpty(strFphm))
                    {
                        throw new Exception("查询的发票号码不能为空");
                    }
                }

                // The card is created for each request, and IsTaxOpen is checked before any query.
                // If the card is closed, the reply has code -1 and no query is made.
                TaxCard taxCard = TaxCardFactory.CreateTaxCard();

                StringBuilder fpxxXml = new StringBuilder();

                if (taxCard.IsTaxOpen)
                {
                    if (strCxfs.Equals("1"))
                    {
                        //开始按月查询
                        int year = int.Parse(strYear);
                        // year and month are parsed with int.Parse. Non-numeric text throws
                        // FormatException, which ends in a -1 reply.
                        int month = int.Parse(strMonth);
                        // Only whether GetMonthStatPeriod returns a non-empty list is checked. A
                        // null or empty list gives code 2, and the requested month is not looked
                        // up in it.
                        System.Collections.Generic.List<int> months = taxCard.GetMonthStatPeriod(year);
                        if (months != null && months.Count > 0)
                        {
                            System.Collections.Generic.List<Fpxx> fpxxs = new System.Collections.Generic.List<Aisino.Fwkp.BusinessObject.Fpxx>();
                            // Both a positive invoice count for the month and a RetCode of 0 from
                            // the card are required. Otherwise the reply is code 2.
                            long count = taxCard.GetInvCount(year, month);
                            if (count > 0 && taxCard.RetCode == 0)
                            {
                                // RepairOpen is called with the month before any invoice detail is
                                // read by position.
                                taxCard.RepairOpen(month);
                                log.Debug(month.ToString() + "月 : " + count.ToString() + "张");
                                // An invoice is read only when fpsy was supplied. Without it
                                // nothing is read, fpxxs stays empty, and the reply is still code
                                // 0 with the month's count and an empty body.
                                if (count > 0 && strCxsy != null && !strCxsy.Equals(""))
                                {//这个月查到了发票
                                    //该月中取页
                                    long cxsy = long.Parse(strCxsy);
                                    InvDetail ivD = null;
                                    // GetInvDetail is called for each position from 0 up to cxsy -
                                    // 1 and those results are discarded; only the detail at
                                    // position cxsy is kept. A negative fpsy skips the loop.
                                    // long.Parse throws on non-numeric fpsy.
                                    for (int i = 0; i < cxsy; i++)
                                    {
                                        ivD = taxCard.GetInvDetail(i);
                                    }
                                    ivD = taxCard.GetInvDetail(cxsy);
                                    Fpxx fpxx = new Fpxx();
                                    // The Fpxx is filled from the card detail by RepairInv with -1
                                    // as its second argument, before it is converted.
                                    fpxx.RepairInv(ivD, -1);
                                    // The converted XML is appended with AppendLine, so each Info
                                    // is followed by a line break. An empty conversion result
                                    // still adds that line break.
                                    string fpStr = fpxx2xml(fpxx);
                                    fpxxXml.AppendLine(fpStr);
                                    fpxxs.Add(fpxx);
                                }
                                // 扫描之后即保存
                                if ("1".Equals(xfbz))
                                {
                                    // When xfbz is "1", the collected invoices are passed to the
                                    // public Aisino.Fwkp.SaveFPXX service. In this path the list
                                    // holds at most one invoice, and none when fpsy was empty.
                                    Aisino.Framework.Plugin.Core.Service.ServiceFactory.InvokePubService("Aisino.Fwkp.SaveFPXX", fpxxs.ToArray());
                                }

                                // The count attribute is the month's total from GetInvCount, not
                                // the number of Info elements. For example, a month with 37
                                // invoices and fpsy 5 gives count="37" with a single Info inside.
                                string retinv = "<fpxx count=\"" + count.ToString() + "\" >" + fpxxXml.ToString() + "</fpxx>";
                                retXml = GetReturnXml(BIZ_NAME, BIZ_ID, "0", "查询成功", retinv);
                            }
                            else
                            {
                                retXml = GetReturnXml(BIZ_NAME, BIZ_ID, "2", "未找到数据", "");
                            }
                        }
                        else
                        {
                            retXml = GetReturnXml(BIZ_NAME, BIZ_ID, "2", "未找到数据", "");
                        }
                    }
                    else
                    {
                        // fplxdm is converted to the FPLX enum by ServiceCommon.ChgFplx, then back
                        // to text by Invoice.FPLX2Str in the form the lookup service takes. fphm
                        // is passed as an int, so leading zeros are dropped: "00012345" becomes
                        // 12345. Non-numeric fphm throws FormatException.
                        FPLX fplxEnum = core.Service.Common.ServiceCommon.ChgFplx(fplx);
                        // The service result is cast to object[] and its first element taken as
                        // Fpxx. A null result, or a first element of another type, leaves
                        // fpxx null, and the next line then throws, which produces a -1
                        // reply.
                        Aisino.Fwkp.BusinessObject.Fpxx fpxx = ((object[])Aisino.Framework.Plugin.Core.Service.ServiceFactory.InvokePubService("Aisino.Fwkp.Fpkj.FPChanXunWenBenJieKouShareMethods", new object[] { Invoice.FPLX2Str(fplxEnum), strFpdm, int.Parse(strFphm) }))[0] as Fpxx;
                        // An empty fpdm on the returned object is the not-found signal and gives
                        // code 2.
                        if (!string.IsNullOrEmpty(fpxx.fpdm))
                        {
                            log.Debug(fpxx.fpdm+" "+fpxx.fphm);
                            fpxxXml.AppendLine(fpxx2xml(fpxx));
                            log.Debug("单张发票查询开始");
                            // The count is fixed at 1 because this path converts exactly one
                            // invoice.
                            string retinv = "<fpxx count=\"1\">" + fpxxXml.ToString() + "</fpxx>";
                            retXml = GetReturnXml(BIZ_NAME, BIZ_ID, "0", "查询成功", retinv);
                            log.Debug("单张发票查询结束");
                        }
                        else
                        {
                            retXml = GetReturnXml(BIZ_NAME, BIZ_ID, "2", "未查询到数据", "");
                        }
                    }
                }
                else
                {
                    // The card being closed is reported with code -1, not 2, so callers can tell
                    // it apart from an empty result.
                    retXml = GetReturnXml(BIZ_NAME, BIZ_ID, "-1", "未查询到数据", "查询异常，金税卡未打开");
                }

            }
            catch (Exception ep)
            {
                // The full exception, including its stack trace, is logged at Debug level. The
                // reply carries only ep.Message after a fixed Chinese prefix.
                log.Debug(ep.ToString());
                retXml = GetReturnXml(BIZ_NAME, BIZ_ID, "-1", "未查询到数据", "查询异常，发生异常：" + ep.Message);
            }
            log.Debug("查询结束");
            return retXml;
        }
        /// <summary>
        /// No setup is needed because the class keeps only static fields.
        /// </summary>
        public override void onCreate()
        {
        }
    }
}
