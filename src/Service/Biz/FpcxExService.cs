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
                    XmlElement newChild = document.CreateElement("Info");
                    document.AppendChild(newChild);
                    XmlElement element2 = document.CreateElement("GFMC");
                    // Setting InnerText stores the value as a text node, so characters such as <
                    // or & in party names are escaped when InnerXml is serialized rather than
                    // breaking the document.
                    element2.InnerText = fpxx.gfmc;
                    newChild.AppendChild(element2);
                    XmlElement element3 = document.CreateElement("GFSH");
                    element3.InnerText = fpxx.gfsh;
                    newChild.AppendChild(element3);
                    XmlElement element4 = document.CreateElement("GFDZDH");
                    element4.InnerText = fpxx.gfdzdh;
                    newChild.AppendChild(element4);
                    XmlElement element5 = document.CreateElement("GFYHZH");
                    element5.InnerText = fpxx.gfyhzh;
                    newChild.AppendChild(element5);
                    XmlElement element6 = document.CreateElement("XFMC");
                    element6.InnerText = fpxx.xfmc;
                    newChild.AppendChild(element6);
                    XmlElement element7 = document.CreateElement("XFSH");
                    element7.InnerText = fpxx.xfsh;
                    newChild.AppendChild(element7);
                    XmlElement element8 = document.CreateElement("XFDZDH");
                    element8.InnerText = fpxx.xfdzdh;
                    newChild.AppendChild(element8);
                    XmlElement element9 = document.CreateElement("XFYHZH");
                    element9.InnerText = fpxx.xfyhzh;
                    newChild.AppendChild(element9);
                    XmlElement element10 = document.CreateElement("BZ");
                    // bz is held as Base64. Its bytes are decoded and turned into text by
                    // ToolUtil.GetString. If bz is not valid Base64, Convert throws
                    // FormatException, the catch runs, and the whole invoice comes back as an
                    // empty string.
                    element10.InnerText = ToolUtil.GetString(Convert.FromBase64String(fpxx.bz));
                    newChild.AppendChild(element10);
                    XmlElement element11 = document.CreateElement("KPR");
                    element11.InnerText = fpxx.kpr;
                    newChild.AppendChild(element11);
                    XmlElement element12 = document.CreateElement("SKR");
                    element12.InnerText = fpxx.skr;
                    newChild.AppendChild(element12);
                    XmlElement element13 = document.CreateElement("FHR");
                    element13.InnerText = fpxx.fhr;
                    newChild.AppendChild(element13);
                    XmlElement element14 = document.CreateElement("KPSXH");
                    element14.InnerText = fpxx.kpsxh;
                    newChild.AppendChild(element14);
                    XmlElement element15 = document.CreateElement("DZSYH");
                    element15.InnerText = fpxx.dzsyh;
                    newChild.AppendChild(element15);
                    XmlElement element16 = document.CreateElement("QDBZ");
                    // QDBZ is "1" whenever Qdxx is non-null, even when the list is empty. The QDS
                    // block further down is emitted under the same non-null test, so the flag and
                    // the presence of QDS stay in step.
                    element16.InnerText = (fpxx.Qdxx == null) ? "0" : "1";
                    newChild.AppendChild(element16);
                    XmlElement element17 = document.CreateElement("BMBBBH");
                    element17.InnerText = fpxx.bmbbbh;
                    newChild.AppendChild(element17);
                    XmlElement element18 = document.CreateElement("JE");
                    element18.InnerText = fpxx.je;
                    newChild.AppendChild(element18);
                    XmlElement element19 = document.CreateElement("SE");
                    element19.InnerText = fpxx.se;
                    newChild.AppendChild(element19);
                    XmlElement element20 = document.CreateElement("ZHSL");
                    element20.InnerText = fpxx.sLv;
                    newChild.AppendChild(element20);
                    XmlElement element21 = document.CreateElement("sign");
                    element21.InnerText = fpxx.sign;
                    newChild.AppendChild(element21);
                    XmlElement element22 = document.CreateElement("ZFBZ");
                    // Written with ToString of zfbz as it is, with no mapping to 1/0 as is done
                    // for DYBZ.
                    element22.InnerText = fpxx.zfbz.ToString();
                    newChild.AppendChild(element22);
                    XmlElement element23 = document.CreateElement("ZFSJ");
                    DateTime time;
                    // The date is parsed with the current culture. If TryParse fails or zfsj is
                    // empty, ZFSJ is still appended but stays empty. On success it becomes 14
                    // digits: four-digit year, month, day, 24-hour hour, minute and second, with
                    // no separators.
                    if (DateTime.TryParse(fpxx.zfsj, out time))
                    {
                        if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.DZFP)
                        {
                            element23.InnerText = time.ToString("yyyyMMddHHmmss");
                        }
                        else
                        {
                            element23.InnerText = time.ToString("yyyyMMddHHmmss");
                        }
                    }
                    newChild.AppendChild(element23);
                    XmlElement element24 = document.CreateElement("MW");
                    // The stored mw value is passed through ServiceCommon.DeMw before it is
                    // written. The JSFP layout writes an empty MW instead.
                    element24.InnerText = core.Service.Common.ServiceCommon.DeMw(fpxx.mw);
                    newChild.AppendChild(element24);
                    XmlElement element25 = document.CreateElement("JYM");
                    element25.InnerText = fpxx.jym;
                    newChild.AppendChild(element25);
                    XmlElement element26 = document.CreateElement("FPDM");
                    element26.InnerText = fpxx.fpdm;
                    newChild.AppendChild(element26);
                    XmlElement element27 = document.CreateElement("FPHM");
                    element27.InnerText = fpxx.fphm;
                    newChild.AppendChild(element27);
                    XmlElement element28 = document.CreateElement("BSZT");
                    element28.InnerText = fpxx.bszt.ToString();
                    newChild.AppendChild(element28);
                    XmlElement element29 = document.CreateElement("FPLXDM");
                    // FPLXDM is the numeric value of the FPLX enum member, not its name, so
                    // renumbering the enum changes this output.
                    element29.InnerText = ((int)fpxx.fplx).ToString();
                    newChild.AppendChild(element29);
                    XmlElement element30 = document.CreateElement("YFPDM");
                    element30.InnerText = fpxx.blueFpdm.ToString();
                    newChild.AppendChild(element30);
                    XmlElement element31 = document.CreateElement("YFPHM");
                    element31.InnerText = fpxx.blueFphm.ToString();
                    newChild.AppendChild(element31);
                    XmlElement element32 = document.CreateElement("JQBH");
                    element32.InnerText = fpxx.jqbh.ToString();
                    newChild.AppendChild(element32);
                    XmlElement element33 = document.CreateElement("JMBBH");
                    element33.InnerText = fpxx.jqbh.ToString();
                    newChild.AppendChild(element33);
                    XmlElement element34 = document.CreateElement("TSPZ");
                    // TSPZ likewise carries the integer value of the zyfpLx enum.
                    element34.InnerText = ((int)fpxx.zyfpLx).ToString();
                    newChild.AppendChild(element34);
                    XmlElement element35 = document.CreateElement("KPRQ");
                    DateTime time2;
                    // KPRQ is filled here but only appended after DYBZ, so DYBZ comes before KPRQ
                    // in the output. An unparsable kprq leaves KPRQ empty.
                    if (DateTime.TryParse(fpxx.kprq, out time2))
                    {
                        if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.DZFP)
                        {
                            element35.InnerText = time2.ToString("yyyyMMddHHmmss");
                        }
                        else
                        {
                            element35.InnerText = time2.ToString("yyyyMMddHHmmss");
                        }
                    }
                    XmlElement element36 = document.CreateElement("DYBZ");
                    // dybz is a bool, mapped to "1" for true and "0" for false.
                    element36.InnerText = fpxx.dybz ? "1" : "0";
                    newChild.AppendChild(element36);
                    newChild.AppendChild(element35);
                    XmlElement element37 = document.CreateElement("MXS");
                    // The count attribute is set from the size of Mxxx, and one MX child per entry
                    // is added to MXS below.
                    element37.SetAttribute("count", fpxx.Mxxx.Count.ToString());
                    newChild.AppendChild(element37);
                    if ((fpxx.Mxxx != null) && (fpxx.Mxxx.Count > 0))
                    {
                        // Each line item is a Dictionary keyed by SPXX. SPMC, GGXH, JLDW, SL, JE,
                        // FPHXZ, SLV, SE and SPBH are read with the indexer, so a missing key
                        // throws KeyNotFoundException and the invoice becomes an empty string.
                        foreach (Dictionary<SPXX, string> dictionary in fpxx.Mxxx)
                        {
                            XmlElement newElem = document.CreateElement("MX");
                            element37.AppendChild(newElem);
                            XmlElement element1 = document.CreateElement("SPMC");
                            element1.InnerText = dictionary[SPXX.SPMC];
                            newElem.AppendChild(element1);

                            XmlElement element3_1 = document.CreateElement("GGXH");
                            element3_1.InnerText = dictionary[SPXX.GGXH];
                            newElem.AppendChild(element3_1);

                            XmlElement element4_1 = document.CreateElement("JLDW");
                            element4_1.InnerText = dictionary[SPXX.JLDW];
                            newElem.AppendChild(element4_1);

                            XmlElement element5_1 = document.CreateElement("SL");
                            element5_1.InnerText = dictionary[SPXX.SL];
                            newElem.AppendChild(element5_1);

                            XmlElement element6_1 = document.CreateElement("JE");
                            element6_1.InnerText = dictionary[SPXX.JE];
                            newElem.AppendChild(element6_1);

                            XmlElement element7_1;
                            // DJ (unit price) is derived only when SL is non-empty, as |JE|
                            // divided by |SL|. For example, JE "-200" and SL "4" give 200 / 4 =
                            // 50, written "50", so negative amounts still yield a positive price.
                            // Both numbers are parsed with the current culture. If SL is "0",
                            // double division gives infinity (or NaN when JE is also zero) instead
                            // of throwing. An empty JE with a non-empty SL throws FormatException.
                            if (!string.IsNullOrEmpty(element5_1.InnerText))
                            {
                                double d = Math.Abs(double.Parse(element6_1.InnerText)) / Math.Abs(double.Parse(element5_1.InnerText));
                                element7_1 = document.CreateElement("DJ");

                                // Uses the default double format, so uneven quotients keep all
                                // significant digits. For example, JE "100" and SL "3" give
                                // "33.3333333333333".
                                element7_1.InnerText = d.ToString();
                                newElem.AppendChild(element7_1);
                            }

                            XmlElement element7_2 = document.CreateElement("HSJBZ");
                            // HSJBZ is written as a constant "0" for every line.
                            element7_2.InnerText = "0";
                            newElem.AppendChild(element7_2);
                            XmlElement element7_3 = document.CreateElement("FPHXZ");
                            element7_3.InnerText = dictionary[SPXX.FPHXZ];
                            newElem.AppendChild(element7_3);
                            XmlElement element8_1 = document.CreateElement("SLV");
                            element8_1.InnerText = dictionary[SPXX.SLV];
                            newElem.AppendChild(element8_1);

                            XmlElement element9_1 = document.CreateElement("SE");
                            element9_1.InnerText = dictionary[SPXX.SE];
                            newElem.AppendChild(element9_1);
                            XmlElement element10_1 = document.CreateElement("SPBH");
                            element10_1.InnerText = dictionary[SPXX.SPBH];
                            newElem.AppendChild(element10_1);
                            // FLBM acts as the marker for the whole optional group. When FLBM is
                            // present, LSLVBS, XSYH and YHSM are read with the indexer too, so an
                            // entry that has FLBM but lacks one of these throws and drops the
                            // invoice.
                            if (dictionary.ContainsKey(SPXX.FLBM))
                            {
                                XmlElement element10_2 = document.CreateElement("FLBM");
                                element10_2.InnerText = dictionary[SPXX.FLBM];
                                newElem.AppendChild(element10_2);
                                XmlElement element10_3 = document.CreateElement("LSLVBS");
                                element10_3.InnerText = dictionary[SPXX.LSLVBS];
                                newElem.AppendChild(element10_3);
                                XmlElement element10_4 = document.CreateElement("XSYH");
                                element10_4.InnerText = dictionary[SPXX.XSYH];
                                newElem.AppendChild(element10_4);
                                XmlElement element10_5 = document.CreateElement("YHSM");
                                element10_5.InnerText = dictionary[SPXX.YHSM];
                                newElem.AppendChild(element10_5);
                            }
                        }
                    }
                    // List rows (QD) are emitted only when Qdxx is non-null. Their field order
                    // differs from MX: SPBH appears only inside the FLBM group, and FPHXZ comes
                    // last. A consumer relying on element order must treat MX and QD separately.
                    if (fpxx.Qdxx != null)
                    {
                        XmlElement element11_1;
                        XmlElement element12_1;
                        XmlElement element13_1;
                        XmlElement element14_1;
                        XmlElement element15_1;
                        XmlElement element16_1;
                        XmlElement element17_1;
                        // Logs the number of list rows before they are written, which helps to
                        // match log lines to large invoices.
                        log.Debug("有清单" + fpxx.Qdxx.Count);
                        XmlElement element18_1 = document.CreateElement("QDS");
                        element18_1.SetAttribute("count", fpxx.Qdxx.Count.ToString());
                        newChild.AppendChild(element18_1);
                        foreach (Dictionary<SPXX, string> dictionary in fpxx.Qdxx)
                        {
                            XmlElement newElem = document.CreateElement("QD");
                            element18_1.AppendChild(newElem);
                            XmlElement element_1 = document.CreateElement("SPMC");
                            element_1.InnerText = dictionary[SPXX.SPMC];
                            newElem.AppendChild(element_1);
                            element11_1 = document.CreateElement("GGXH");
                            element11_1.InnerText = dictionary[SPXX.GGXH];
                            newElem.AppendChild(element11_1);
                            element12_1 = document.CreateElement("JLDW");
                            element12_1.InnerText = dictionary[SPXX.JLDW];
                            newElem.AppendChild(element12_1);
                            element13_1 = document.CreateElement("SL");
                            element13_1.InnerText = dictionary[SPXX.SL];
                            newElem.AppendChild(element13_1);
                            element14_1 = document.CreateElement("JE");
                            element14_1.InnerText = dictionary[SPXX.JE];
                            newElem.AppendChild(element14_1);
                            XmlElement element15_2;
                            // The same |JE| / |SL| rule as for MX rows applies here, with the same
                            // behaviour for an empty or zero SL.
                            if (!string.IsNullOrEmpty(element13_1.InnerText))
                            {
                                double d = Math.Abs(double.Parse(element14_1.InnerText)) / Math.Abs(double.Parse(element13_1.InnerText));
                                element15_2 = document.CreateElement("DJ");

                                element15_2.InnerText = d.ToString();
                                newElem.AppendChild(element15_2);
                            }
                            element15_1 = document.CreateElement("SLV");
                            element15_1.InnerText = dictionary[SPXX.SLV];
                            newElem.AppendChild(element15_1);
                            element16_1 = document.CreateElement("SE");
                            element16_1.InnerText = dictionary[SPXX.SE];
                            newElem.AppendChild(element16_1);
                            element17_1 = document.CreateElement("HSJBZ");
                            element17_1.InnerText = "0";
                            newElem.AppendChild(element17_1);
                            // In QD rows SPBH is read only when FLBM exists, so a row without FLBM
                            // carries no SPBH element at all.
                            if (dictionary.ContainsKey(SPXX.FLBM))
                            {
                                XmlElement x = document.CreateElement("SPBH");
                                x.InnerText = dictionary[SPXX.SPBH];
                                newElem.AppendChild(x);

                                x = document.CreateElement("FLBM");
                                x.InnerText = dictionary[SPXX.FLBM];
                                newElem.AppendChild(x);

                                x = document.CreateElement("LSLVBS");
                                x.InnerText = dictionary[SPXX.LSLVBS];
                                newElem.AppendChild(x);

                                x = document.CreateElement("XSYH");
                                x.InnerText = dictionary[SPXX.XSYH];
                                newElem.AppendChild(x);

                                x = document.CreateElement("YHSM");
                                x.InnerText = dictionary[SPXX.YHSM];
                                newElem.AppendChild(x);
                            }

                            // FPHXZ is required in every QD row; a missing key throws and the
                            // invoice becomes an empty string.
                            XmlElement element = document.CreateElement("FPHXZ");
                            element.InnerText = dictionary[SPXX.FPHXZ];
                            newElem.AppendChild(element);
                        }
                    }
                    // The result is a single Info element with no XML declaration, ready for
                    // doService to concatenate into the fpxx wrapper.
                    returnStr = new System.Text.StringBuilder(document.InnerXml);
                }
                else if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.JSFP)
                {
                    // JSFP layout: the same fields and order as the branch above, except that MW
                    // is written empty instead of passing mw through DeMw.
                    log.Debug("bw");
                    XmlDocument document = new XmlDocument();
                    XmlElement newChild = document.CreateElement("Info");
                    document.AppendChild(newChild);
                    XmlElement element2 = document.CreateElement("GFMC");
                    element2.InnerText = fpxx.gfmc;
                    newChild.AppendChild(element2);
                    XmlElement element3 = document.CreateElement("GFSH");
                    element3.InnerText = fpxx.gfsh;
                    newChild.AppendChild(element3);
                    XmlElement element4 = document.CreateElement("GFDZDH");
                    element4.InnerText = fpxx.gfdzdh;
                    newChild.AppendChild(element4);
                    XmlElement element5 = document.CreateElement("GFYHZH");
                    element5.InnerText = fpxx.gfyhzh;
                    newChild.AppendChild(element5);
                    XmlElement element6 = document.CreateElement("XFMC");
                    element6.InnerText = fpxx.xfmc;
                    newChild.AppendChild(element6);
                    XmlElement element7 = document.CreateElement("XFSH");
                    element7.InnerText = fpxx.xfsh;
                    newChild.AppendChild(element7);
                    XmlElement element8 = document.CreateElement("XFDZDH");
                    element8.InnerText = fpxx.xfdzdh;
                    newChild.AppendChild(element8);
                    XmlElement element9 = document.CreateElement("XFYHZH");
                    element9.InnerText = fpxx.xfyhzh;
                    newChild.AppendChild(element9);
                    XmlElement element10 = document.CreateElement("BZ");
                    // bz is Base64-decoded exactly as in the first layout; invalid content aborts
                    // this invoice to an empty string.
                    element10.InnerText = ToolUtil.GetString(Convert.FromBase64String(fpxx.bz));
                    newChild.AppendChild(element10);
                    XmlElement element11 = document.CreateElement("KPR");
                    element11.InnerText = fpxx.kpr;
                    newChild.AppendChild(element11);
                    XmlElement element12 = document.CreateElement("SKR");
                    element12.InnerText = fpxx.skr;
                    newChild.AppendChild(element12);
                    XmlElement element13 = document.CreateElement("FHR");
                    element13.InnerText = fpxx.fhr;
                    newChild.AppendChild(element13);
                    XmlElement element14 = document.CreateElement("KPSXH");
                    element14.InnerText = fpxx.kpsxh;
                    newChild.AppendChild(element14);
                    XmlElement element15 = document.CreateElement("DZSYH");
                    element15.InnerText = fpxx.dzsyh;
                    newChild.AppendChild(element15);
                    XmlElement element16 = document.CreateElement("QDBZ");
                    // As above, QDBZ depends only on whether Qdxx is null, and matches the QDS
                    // block emitted below.
                    element16.InnerText = (fpxx.Qdxx == null) ? "0" : "1";
                    newChild.AppendChild(element16);
                    XmlElement element17 = document.CreateElement("BMBBBH");
                    element17.InnerText = fpxx.bmbbbh;
                    newChild.AppendChild(element17);
                    XmlElement element18 = document.CreateElement("JE");
                    element18.InnerText = fpxx.je;
                    newChild.AppendChild(element18);
                    XmlElement element19 = document.CreateElement("SE");
                    element19.InnerText = fpxx.se;
                    newChild.AppendChild(element19);
                    XmlElement element20 = document.CreateElement("ZHSL");
                    element20.InnerText = fpxx.sLv;
                    newChild.AppendChild(element20);
                    XmlElement element21 = document.CreateElement("sign");
                    element21.InnerText = fpxx.sign;
                    newChild.AppendChild(element21);
                    XmlElement element22 = document.CreateElement("ZFBZ");
                    element22.InnerText = fpxx.zfbz.ToString();
                    newChild.AppendChild(element22);
                    XmlElement element23 = document.CreateElement("ZFSJ");
                    DateTime time;
                    // The same 14-digit timestamp rule applies; an unparsable zfsj leaves ZFSJ
                    // empty but present.
                    if (DateTime.TryParse(fpxx.zfsj, out time))
                    {
                        if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.DZFP)
                        {
                            element23.InnerText = time.ToString("yyyyMMddHHmmss");
                        }
                        else
                        {
                            element23.InnerText = time.ToString("yyyyMMddHHmmss");
                        }
                    }
                    newChild.AppendChild(element23);
                    XmlElement element24 = document.CreateElement("MW");
                    // MW is emitted as an empty element for this type, so consumers still find the
                    // tag in the usual position.
                    element24.InnerText = "";
                    newChild.AppendChild(element24);
                    XmlElement element25 = document.CreateElement("JYM");
                    element25.InnerText = fpxx.jym;
                    newChild.AppendChild(element25);
                    XmlElement element26 = document.CreateElement("FPDM");
                    element26.InnerText = fpxx.fpdm;
                    newChild.AppendChild(element26);
                    XmlElement element27 = document.CreateElement("FPHM");
                    element27.InnerText = fpxx.fphm;
                    newChild.AppendChild(element27);
                    XmlElement element28 = document.CreateElement("BSZT");
                    element28.InnerText = fpxx.bszt.ToString();
                    newChild.AppendChild(element28);
                    XmlElement element29 = document.CreateElement("FPLXDM");
                    element29.InnerText = ((int)fpxx.fplx).ToString();
                    newChild.AppendChild(element29);
                    XmlElement element30 = document.CreateElement("YFPDM");
                    element30.InnerText = fpxx.blueFpdm.ToString();
                    newChild.AppendChild(element30);
                    XmlElement element31 = document.CreateElement("YFPHM");
                    element31.InnerText = fpxx.blueFphm.ToString();
                    newChild.AppendChild(element31);
                    XmlElement element32 = document.CreateElement("JQBH");
                    element32.InnerText = fpxx.jqbh.ToString();
                    newChild.AppendChild(element32);
                    XmlElement element33 = document.CreateElement("JMBBH");
                    element33.InnerText = fpxx.jqbh.ToString();
                    newChild.AppendChild(element33);
                    XmlElement element34 = document.CreateElement("TSPZ");
                    element34.InnerText = ((int)fpxx.zyfpLx).ToString();
                    newChild.AppendChild(element34);
                    XmlElement element35 = document.CreateElement("KPRQ");
                    DateTime time2;
                    // KPRQ is again appended after DYBZ, which keeps the element order the same as
                    // in the first layout.
                    if (DateTime.TryParse(fpxx.kprq, out time2))
                    {
                        if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.DZFP)
                        {
                            element35.InnerText = time2.ToString("yyyyMMddHHmmss");
                        }
                        else
                        {
                            element35.InnerText = time2.ToString("yyyyMMddHHmmss");
                        }
                    }
                    XmlElement element36 = document.CreateElement("DYBZ");
                    element36.InnerText = fpxx.dybz ? "1" : "0";
                    newChild.AppendChild(element36);
                    newChild.AppendChild(element35);
                    XmlElement element37 = document.CreateElement("MXS");
                    // The count attribute mirrors the number of MX rows written below.
                    element37.SetAttribute("count", fpxx.Mxxx.Count.ToString());
                    newChild.AppendChild(element37);
                    if ((fpxx.Mxxx != null) && (fpxx.Mxxx.Count > 0))
                    {
                        foreach (Dictionary<SPXX, string> dictionary in fpxx.Mxxx)
                        {
                            XmlElement newElem = document.CreateElement("MX");
                            element37.AppendChild(newElem);

                            XmlElement element1 = document.CreateElement("SPMC");
                            element1.InnerText = dictionary[SPXX.SPMC];
                            newElem.AppendChild(element1);

                            XmlElement element3_1 = document.CreateElement("GGXH");
                            element3_1.InnerText = dictionary[SPXX.GGXH];
                            newElem.AppendChild(element3_1);

                            XmlElement element4_1 = document.CreateElement("JLDW");
                            element4_1.InnerText = dictionary[SPXX.JLDW];
                            newElem.AppendChild(element4_1);

                            XmlElement element5_1 = document.CreateElement("SL");
                            element5_1.InnerText = dictionary[SPXX.SL];
                            newElem.AppendChild(element5_1);

                            XmlElement element6_1 = document.CreateElement("JE");
                            element6_1.InnerText = dictionary[SPXX.JE];
                            newElem.AppendChild(element6_1);

                            XmlElement element7_1;
                            // DJ is derived here the same way: |JE| / |SL| when SL is non-empty.
                            if (!string.IsNullOrEmpty(element5_1.InnerText))
                            {
                                double d = Math.Abs(double.Parse(element6_1.InnerText)) / Math.Abs(double.Parse(element5_1.InnerText));
                                element7_1 = document.CreateElement("DJ");

                                element7_1.InnerText = d.ToString();
                                newElem.AppendChild(element7_1);
                            }

                            XmlElement element7_2 = document.CreateElement("HSJBZ");
                            element7_2.InnerText = "0";
                            newElem.AppendChild(element7_2);
                            XmlElement element8_1 = document.CreateElement("FPHXZ");
                            element8_1.InnerText = dictionary[SPXX.FPHXZ];
                            newElem.AppendChild(element8_1);

                            XmlElement element8_2 = document.CreateElement("SLV");
                            element8_2.InnerText = dictionary[SPXX.SLV];
                            newElem.AppendChild(element8_2);

                            XmlElement element9_1 = document.CreateElement("SE");
                            element9_1.InnerText = dictionary[SPXX.SE];
                            newElem.AppendChild(element9_1);
                            XmlElement element10_1 = document.CreateElement("SPBH");
                            element10_1.InnerText = dictionary[SPXX.SPBH];
                            newElem.AppendChild(element10_1);
                            // The same FLBM-gated group as in the first layout; all four keys must
                            // exist together.
                            if (dictionary.ContainsKey(SPXX.FLBM))
                            {
                                XmlElement element10_2 = document.CreateElement("FLBM");
                                element10_2.InnerText = dictionary[SPXX.FLBM];
                                newElem.AppendChild(element10_2);
                                XmlElement element10_3 = document.CreateElement("LSLVBS");
                                element10_3.InnerText = dictionary[SPXX.LSLVBS];
                                newElem.AppendChild(element10_3);
                                XmlElement element10_4 = document.CreateElement("XSYH");
                                element10_4.InnerText = dictionary[SPXX.XSYH];
                                newElem.AppendChild(element10_4);
                                XmlElement element10_5 = document.CreateElement("YHSM");
                                element10_5.InnerText = dictionary[SPXX.YHSM];
                                newElem.AppendChild(element10_5);
                            }
                        }
                    }
                    // The QD rows follow the same rules as the first layout, including SPBH
                    // appearing only with FLBM.
                    if (fpxx.Qdxx != null)
                    {
                        XmlElement element11_1;
                        XmlElement element12_1;
                        XmlElement element13_1;
                        XmlElement element14_1;
                        XmlElement element15_1;
                        XmlElement element16_1;
                        XmlElement element17_1;
                        log.Debug("有清单" + fpxx.Qdxx.Count);
                        XmlElement element18_1 = document.CreateElement("QDS");
                        element18_1.SetAttribute("count", fpxx.Qdxx.Count.ToString());
                        newChild.AppendChild(element18_1);
                        foreach (Dictionary<SPXX, string> dictionary in fpxx.Qdxx)
                        {
                            XmlElement newElem = document.CreateElement("QD");
                            element18_1.AppendChild(newElem);
                            XmlElement element_1 = document.CreateElement("SPMC");
                            element_1.InnerText = dictionary[SPXX.SPMC];
                            newElem.AppendChild(element_1);
                            element11_1 = document.CreateElement("GGXH");
                            element11_1.InnerText = dictionary[SPXX.GGXH];
                            newElem.AppendChild(element11_1);
                            element12_1 = document.CreateElement("JLDW");
                            element12_1.InnerText = dictionary[SPXX.JLDW];
                            newElem.AppendChild(element12_1);
                            element13_1 = document.CreateElement("SL");
                            element13_1.InnerText = dictionary[SPXX.SL];
                            newElem.AppendChild(element13_1);
                            element14_1 = document.CreateElement("JE");
                            element14_1.InnerText = dictionary[SPXX.JE];
                            newElem.AppendChild(element14_1);
                            XmlElement element15_2;
                            // The unit price for QD rows is computed the same way as for MX rows.
                            if (!string.IsNullOrEmpty(element13_1.InnerText))
                            {
                                double d = Math.Abs(double.Parse(element14_1.InnerText)) / Math.Abs(double.Parse(element13_1.InnerText));
                                element15_2 = document.CreateElement("DJ");

                                element15_2.InnerText = d.ToString();
                                newElem.AppendChild(element15_2);
                            }
                            element15_1 = document.CreateElement("SLV");
                            element15_1.InnerText = dictionary[SPXX.SLV];
                            newElem.AppendChild(element15_1);
                            element16_1 = document.CreateElement("SE");
                            element16_1.InnerText = dictionary[SPXX.SE];
                            newElem.AppendChild(element16_1);
                            element17_1 = document.CreateElement("HSJBZ");
                            element17_1.InnerText = "0";
                            newElem.AppendChild(element17_1);
                            if (dictionary.ContainsKey(SPXX.FLBM))
                            {
                                XmlElement x = document.CreateElement("SPBH");
                                x.InnerText = dictionary[SPXX.SPBH];
                                newElem.AppendChild(x);

                                x = document.CreateElement("FLBM");
                                x.InnerText = dictionary[SPXX.FLBM];
                                newElem.AppendChild(x);

                                x = document.CreateElement("LSLVBS");
                                x.InnerText = dictionary[SPXX.LSLVBS];
                                newElem.AppendChild(x);

                                x = document.CreateElement("XSYH");
                                x.InnerText = dictionary[SPXX.XSYH];
                                newElem.AppendChild(x);

                                x = document.CreateElement("YHSM");
                                x.InnerText = dictionary[SPXX.YHSM];
                                newElem.AppendChild(x);
                            }

                            XmlElement element = document.CreateElement("FPHXZ");
                            element.InnerText = dictionary[SPXX.FPHXZ];
                            newElem.AppendChild(element);
                        }
                    }
                    // The serialized Info element for this type, with no declaration.
                    returnStr = new System.Text.StringBuilder(document.InnerXml);
                }
                else if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.HYSLDZYFP)
                {
                    // HYSLDZYFP layout: the party fields are CYR, SPF, SHR and FHR names with
                    // their SBH numbers, plus QYD, YSHWXX, CZCH, CCDW and the SWJG pair. There is
                    // no QDBZ, no QDS block, no DJ and no MW.
                    log.Debug("HYFP");
                    XmlDocument document = new XmlDocument();
                    XmlElement newChild = document.CreateElement("Info");
                    document.AppendChild(newChild);
                    XmlElement element2 = document.CreateElement("CYRMC");
                    element2.InnerText = fpxx.cyrmc;
                    newChild.AppendChild(element2);
                    XmlElement element3 = document.CreateElement("CYRNSRSBH");
                    element3.InnerText = fpxx.cyrnsrsbh;
                    newChild.AppendChild(element3);
                    XmlElement element4 = document.CreateElement("SPFMC");
                    element4.InnerText = fpxx.spfmc;
                    newChild.AppendChild(element4);
                    XmlElement element5 = document.CreateElement("SPFNSRSBH");
                    element5.InnerText = fpxx.spfnsrsbh;
                    newChild.AppendChild(element5);
                    XmlElement element6 = document.CreateElement("SHRMC");
                    element6.InnerText = fpxx.shrmc;
                    newChild.AppendChild(element6);
                    XmlElement element7 = document.CreateElement("SHRNSRSBH");
                    element7.InnerText = fpxx.shrnsrsbh;
                    newChild.AppendChild(element7);
                    XmlElement element8 = document.CreateElement("FHRMC");
                    element8.InnerText = fpxx.fhrmc;
                    newChild.AppendChild(element8);
                    XmlElement element9 = document.CreateElement("FHRNSRSBH");
                    element9.InnerText = fpxx.fhrnsrsbh;
                    newChild.AppendChild(element9);
                    XmlElement element10 = document.CreateElement("QYD");
                    element10.InnerText = fpxx.qyd;
                    newChild.AppendChild(element10);
                    XmlElement element11 = document.CreateElement("YSHWXX");
                    // Like bz, yshwxx is stored as Base64 and decoded through ToolUtil.GetString.
                    // Either field being invalid drops the whole invoice to an empty string.
                    element11.InnerText = ToolUtil.GetString(Convert.FromBase64String(fpxx.yshwxx));
                    newChild.AppendChild(element11);
                    XmlElement element12 = document.CreateElement("BZ");
                    element12.InnerText = ToolUtil.GetString(Convert.FromBase64String(fpxx.bz));
                    newChild.AppendChild(element12);
                    XmlElement element13 = document.CreateElement("KPR");
                    element13.InnerText = fpxx.kpr;
                    newChild.AppendChild(element13);
                    XmlElement element14 = document.CreateElement("SKR");
                    element14.InnerText = fpxx.skr;
                    newChild.AppendChild(element14);
                    XmlElement element15 = document.CreateElement("FHR");
                    element15.InnerText = fpxx.fhr;
                    newChild.AppendChild(element15);
                    XmlElement element16 = document.CreateElement("KPSXH");
                    element16.InnerText = fpxx.kpsxh;
                    newChild.AppendChild(element16);
                    XmlElement element17 = document.CreateElement("DZSYH");
                    element17.InnerText = fpxx.dzsyh;
                    newChild.AppendChild(element17);
                    XmlElement element18 = document.CreateElement("CZCH");
                    element18.InnerText = fpxx.czch;
                    newChild.AppendChild(element18);
                    XmlElement element19 = document.CreateElement("CCDW");
                    element19.InnerText = fpxx.ccdw;
                    newChild.AppendChild(element19);
                    XmlElement element20 = document.CreateElement("SWJGMC");
                    element20.InnerText = fpxx.zgswjgmc;
                    newChild.AppendChild(element20);
                    XmlElement element21 = document.CreateElement("SWJGDM");
                    element21.InnerText = fpxx.zgswjgdm;
                    newChild.AppendChild(element21);
                    XmlElement element22 = document.CreateElement("ZFBZ");
                    element22.InnerText = fpxx.zfbz.ToString();
                    newChild.AppendChild(element22);
                    XmlElement element23 = document.CreateElement("ZFSJ");
                    DateTime time;
                    // ZFSJ uses the 14-digit format on success and stays empty otherwise.
                    if (DateTime.TryParse(fpxx.zfsj, out time))
                    {
                        if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.DZFP)
                        {
                            element23.InnerText = time.ToString("yyyyMMddHHmmss");
                        }
                        else
                        {
                            element23.InnerText = time.ToString("yyyyMMddHHmmss");
                        }
                    }
                    newChild.AppendChild(element23);
                    XmlElement element24 = document.CreateElement("BMBBBH");
                    element24.InnerText = fpxx.bmbbbh;
                    newChild.AppendChild(element24);
                    XmlElement element25 = document.CreateElement("YFPDM");
                    element25.InnerText = fpxx.blueFpdm.ToString();
                    newChild.AppendChild(element25);
                    XmlElement element26 = document.CreateElement("YFPHM");
                    element26.InnerText = fpxx.blueFphm.ToString();
                    newChild.AppendChild(element26);
                    XmlElement element27 = document.CreateElement("KPRQ");
                    DateTime time2;
                    // In this layout KPRQ is appended right after it is filled, so it comes after
                    // YFPHM and before MXS.
                    if (DateTime.TryParse(fpxx.kprq, out time2))
                    {
                        if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.DZFP)
                        {
                            element27.InnerText = time2.ToString("yyyyMMddHHmmss");
                        }
                        else
                        {
                            element27.InnerText = time2.ToString("yyyyMMddHHmmss");
                        }
                    }
                    newChild.AppendChild(element27);
                    XmlElement element28 = document.CreateElement("MXS");
                    // The count attribute equals the size of Mxxx, and MX rows follow.
                    element28.SetAttribute("count", fpxx.Mxxx.Count.ToString());
                    newChild.AppendChild(element28);
                    if ((fpxx.Mxxx != null) && (fpxx.Mxxx.Count > 0))
                    {
                        foreach (Dictionary<SPXX, string> dictionary in fpxx.Mxxx)
                        {
                            XmlElement newElem = document.CreateElement("MX");
                            element28.AppendChild(newElem);

                            // HYSLDZYFP rows carry only SPMC and JE, plus the FLBM group. Keys
                            // such as SL or SLV are not read, so their absence does no harm here.
                            XmlElement element1 = document.CreateElement("SPMC");
                            element1.InnerText = dictionary[SPXX.SPMC];
                            newElem.AppendChild(element1);

                            XmlElement element6_1 = document.CreateElement("JE");
                            element6_1.InnerText = dictionary[SPXX.JE];
                            newElem.AppendChild(element6_1);
                            // When FLBM is present, LSLVBS, XSYH and YHSM are required as well.
                            if (dictionary.ContainsKey(SPXX.FLBM))
                            {
                                XmlElement element10_2 = document.CreateElement("FLBM");
                                element10_2.InnerText = dictionary[SPXX.FLBM];
                                newElem.AppendChild(element10_2);
                                XmlElement element10_3 = document.CreateElement("LSLVBS");
                                element10_3.InnerText = dictionary[SPXX.LSLVBS];
                                newElem.AppendChild(element10_3);
                                XmlElement element10_4 = document.CreateElement("XSYH");
                                element10_4.InnerText = dictionary[SPXX.XSYH];
                                newElem.AppendChild(element10_4);
                                XmlElement element10_5 = document.CreateElement("YHSM");
                                element10_5.InnerText = dictionary[SPXX.YHSM];
                                newElem.AppendChild(element10_5);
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
                    XmlElement newChild = document.CreateElement("Info");
                    // This is the only layout whose root Info carries an attribute: fpitem with
                    // the value "1".
                    newChild.SetAttribute("fpitem", "1");
                    document.AppendChild(newChild);
                    XmlElement element2 = document.CreateElement("GFMC");
                    element2.InnerText = fpxx.gfmc;
                    newChild.AppendChild(element2);
                    XmlElement element3 = document.CreateElement("GFSH");
                    element3.InnerText = fpxx.gfsh;
                    newChild.AppendChild(element3);
                    XmlElement element4 = document.CreateElement("CLLX");
                    element4.InnerText = fpxx.cllx;
                    newChild.AppendChild(element4);
                    XmlElement element5 = document.CreateElement("CPXH");
                    element5.InnerText = fpxx.cpxh;
                    newChild.AppendChild(element5);
                    XmlElement element6 = document.CreateElement("CD");
                    element6.InnerText = fpxx.cd;
                    newChild.AppendChild(element6);
                    XmlElement element7 = document.CreateElement("HGZH");
                    element7.InnerText = fpxx.hgzh;
                    newChild.AppendChild(element7);
                    XmlElement element8 = document.CreateElement("JKZMSH");
                    element8.InnerText = fpxx.jkzmsh;
                    newChild.AppendChild(element8);
                    XmlElement element9 = document.CreateElement("SJDH");
                    element9.InnerText = fpxx.sjdh;
                    newChild.AppendChild(element9);
                    XmlElement element10 = document.CreateElement("FDJHM");
                    element10.InnerText = fpxx.fdjhm;
                    newChild.AppendChild(element10);
                    XmlElement element11 = document.CreateElement("CLSBDH");
                    element11.InnerText = fpxx.clsbdh;
                    newChild.AppendChild(element11);
                    XmlElement element12 = document.CreateElement("SCCJMC");
                    element12.InnerText = fpxx.sccjmc;
                    newChild.AppendChild(element12);
                    XmlElement element13 = document.CreateElement("XFMC");
                    element13.InnerText = fpxx.xfmc;
                    newChild.AppendChild(element13);
                    XmlElement element14 = document.CreateElement("XFDH");
                    element14.InnerText = fpxx.xfdh;
                    newChild.AppendChild(element14);
                    XmlElement element15 = document.CreateElement("XFSH");
                    element15.InnerText = fpxx.xfsh;
                    newChild.AppendChild(element15);
                    XmlElement element16 = document.CreateElement("XFZH");
                    element16.InnerText = fpxx.xfzh;
                    newChild.AppendChild(element16);
                    XmlElement element17 = document.CreateElement("XFDZ");
                    element17.InnerText = fpxx.xfdz;
                    newChild.AppendChild(element17);
                    XmlElement element18 = document.CreateElement("XFYH");
                    element18.InnerText = fpxx.xfyh;
                    newChild.AppendChild(element18);
                    XmlElement element19 = document.CreateElement("SWJGMC");
                    element19.InnerText = fpxx.zgswjgmc;
                    newChild.AppendChild(element19);
                    XmlElement element20 = document.CreateElement("SWJGDM");
                    element20.InnerText = fpxx.zgswjgdm;
                    newChild.AppendChild(element20);
                    XmlElement element21 = document.CreateElement("BSZT");
                    element21.InnerText = fpxx.bszt.ToString();
                    newChild.AppendChild(element21);
                    XmlElement element22 = document.CreateElement("KPSXH");
                    element22.InnerText = fpxx.kpsxh;
                    newChild.AppendChild(element22);
                    XmlElement element23 = document.CreateElement("DZSYH");
                    element23.InnerText = fpxx.dzsyh;
                    newChild.AppendChild(element23);
                    XmlElement element24 = document.CreateElement("REDNUM");
                    // REDNUM appears only in this layout and is copied straight from redNum.
                    element24.InnerText = fpxx.redNum;
                    newChild.AppendChild(element24);
                    XmlElement element25 = document.CreateElement("KPR");
                    element25.InnerText = fpxx.kpr;
                    newChild.AppendChild(element25);
                    XmlElement element26 = document.CreateElement("FHR");
                    element26.InnerText = fpxx.fhr;
                    newChild.AppendChild(element26);
                    XmlElement element27 = document.CreateElement("SKR");
                    element27.InnerText = fpxx.skr;
                    newChild.AppendChild(element27);
                    XmlElement element28 = document.CreateElement("ZYSPMC");
                    element28.InnerText = fpxx.zyspmc;
                    newChild.AppendChild(element28);
                    XmlElement element29 = document.CreateElement("ZYSPSM");
                    element29.InnerText = fpxx.zyspsm;
                    newChild.AppendChild(element29);
                    XmlElement element30 = document.CreateElement("XSDJBH");
                    element30.InnerText = fpxx.xsdjbh;
                    newChild.AppendChild(element30);
                    XmlElement element31 = document.CreateElement("DW");
                    element31.InnerText = fpxx.dw;
                    newChild.AppendChild(element31);
                    XmlElement element32 = document.CreateElement("XCRS");
                    element32.InnerText = fpxx.xcrs;
                    newChild.AppendChild(element32);
                    XmlElement element33 = document.CreateElement("BMBBBH");
                    element33.InnerText = fpxx.bmbbbh;
                    newChild.AppendChild(element33);
                    XmlElement element34 = document.CreateElement("BHSJ");
                    // The invoice amount je is written under the tag BHSJ here, not JE as in the
                    // other layouts.
                    element34.InnerText = fpxx.je;
                    newChild.AppendChild(element34);
                    XmlElement element35 = document.CreateElement("SE");
                    element35.InnerText = fpxx.se;
                    newChild.AppendChild(element35);
                    XmlElement element36 = document.CreateElement("FPDM");
                    element36.InnerText = fpxx.fpdm;
                    newChild.AppendChild(element36);
                    XmlElement element37 = document.CreateElement("FPHM");
                    element37.InnerText = fpxx.fphm;
                    newChild.AppendChild(element37);
                    XmlElement element38 = document.CreateElement("SLV");
                    element38.InnerText = fpxx.sLv;
                    newChild.AppendChild(element38);
                    XmlElement element39 = document.CreateElement("WSPZHM");
                    element39.InnerText = fpxx.wspzhm;
                    newChild.AppendChild(element39);
                    XmlElement element40 = document.CreateElement("YFPDM");
                    element40.InnerText = fpxx.blueFpdm;
                    newChild.AppendChild(element40);
                    XmlElement element41 = document.CreateElement("YFPHM");
                    element41.InnerText = fpxx.blueFphm;
                    newChild.AppendChild(element41);
                    XmlElement element42 = document.CreateElement("ZFSJ");
                    DateTime time;
                    if (DateTime.TryParse(fpxx.zfsj, out time))
                    {
                        // Unlike the other layouts there is no per-type check here: a parsable
                        // zfsj is always written as 14 digits.
                        element42.InnerText = time.ToString("yyyyMMddHHmmss");
                    }
                    newChild.AppendChild(element42);
                    XmlElement element43 = document.CreateElement("ZFBZ");
                    element43.InnerText = fpxx.zfbz.ToString();
                    newChild.AppendChild(element43);
                    XmlElement element44 = document.CreateElement("MW");
                    // MW is passed through ServiceCommon.DeMw, as in the first layout.
                    element44.InnerText = core.Service.Common.ServiceCommon.DeMw(fpxx.mw);
                    newChild.AppendChild(element44);
                    XmlElement element45 = document.CreateElement("DYBZ");
                    // Unlike the other layouts, DYBZ is the ToString of the bool dybz, which gives
                    // "True" or "False" rather than "1" or "0".
                    element45.InnerText = fpxx.dybz.ToString();
                    newChild.AppendChild(element45);
                    XmlElement element46 = document.CreateElement("TSPZ");
                    element46.InnerText = ((int)fpxx.zyfpLx).ToString();
                    newChild.AppendChild(element46);
                    XmlElement element47 = document.CreateElement("FPLXDM");
                    element47.InnerText = ((int)fpxx.fplx).ToString();
                    newChild.AppendChild(element47);
                    XmlElement element48 = document.CreateElement("CPXH");
                    element48.InnerText = fpxx.cpxh.ToString();
                    newChild.AppendChild(element48);
                    // Logs the numeric type code just written to FPLXDM.
                    log.Debug("机动车发票" + element47.InnerText);
                    XmlElement element49 = document.CreateElement("KPRQ");
                    DateTime time2;
                    if (DateTime.TryParse(fpxx.kprq, out time2))
                    {
                        if (fpxx.fplx == Aisino.Fwkp.BusinessObject.FPLX.DZFP)
                        {
                            element49.InnerText = time2.ToString("yyyyMMddHHmmss");
                        }
                        else
                        {
                            element49.InnerText = time2.ToString("yyyyMMddHHmmss");
                        }
                    }
                    // KPRQ is the last child of Info in this layout.
                    newChild.AppendChild(element49);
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
