/*
 * Turns one invoice record into an XML request string for invoice-information download, and
 * declares a set of service handlers that derive from Service and override onCreate with empty
 * bodies. Logic is held only by FpcxExtService.fpxx2xml and a few private helpers in
 * WlgprtnService. fpxx2xml picks a template by invoice type code and fills it from the record's
 * header fields, its first goods entry and up to eight line items. The helpers compare type codes,
 * test byte buffers for non-zero content and render bytes as decimal digit strings. Every
 * doService override shown returns null, and no state passes between the classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Linq.Expressions;
using System.Xml;
using System.Windows.Forms;
using System.Data.OleDb;
using Aisino.Framework.Plugin.Core;
using Aisino.FTaxBase;
using Aisino.Framework.Dao;
using Aisino.Fwkp.BusinessObject;
using log4net;
using core.Util;


namespace core.Service.Biz
{
    //发票查询（扩展模块）
    class FpcxExtService : Service
    {

        /// <summary>
        /// Static logger shared by all instances of this class, requested from LogUtil with
        /// WlgprtnService as the type argument and created once when the class is first used.
        /// </summary>
        private static readonly ILog log = LogUtil.GetLogger<WlgprtnService>();

        /// <summary>
        /// FPCXE is used as both the business name and the business ID. The field is static and not
        /// readonly, so reassigning it anywhere in the class changes it for every instance.
        /// </summary>
        private static string BIZ_NAME = "FPCXE";
        /// <summary>
        /// Holds the same text as BIZ_NAME but is a separate field, so changing one leaves the
        /// other as it was.
        /// </summary>
        private static string BIZ_ID = "FPCXE";
        
        /// <summary>
        /// No setup happens on creation, so fpxx2xml depends only on the Fpxx passed to it and on
        /// Utils.IsSunDaToLM.
        /// </summary>
        public override void onCreate()
        {
              
        }


        /// <summary>
        /// 将发票信息转为xml字符串
        /// </summary>
        /// <param name="fpxx"></param>
        /// <returns></returns>
        public string fpxx2xml(Fpxx fpxx) 
        {
            
            // Stays null unless Lxdm is exactly "004" or "007". A null Lxdm matches no case
            // without throwing, so the caller gets null back. Both templates need Kprq to be at
            // least ten characters long, with the year at positions 0 to 3, the month at 5 and 6
            // and the day at 8 and 9, as in a yyyy-MM-dd layout. A shorter Kprq makes Substring
            // throw ArgumentOutOfRangeException.
            string result = null;
            // Switches on the invoice type code with no default branch. Both cases also need Spxx
            // to hold at least one entry and InnerList to be non-null. Zf, Cpybh, Spxx[0].Fphxz
            // and the _Slbs, _Yhzcbs and _LslBz of each line item that gets written must also be
            // non-null, because .Equals is called on each of them and a null throws
            // NullReferenceException.
            switch (fpxx.Lxdm)
            { 
                //普通发票
                case "004":
                    // Header fields are copied into the text unchanged. Zf fills fpztdm, and when
                    // it equals "Y" (case-sensitive) zffpdm and zffphm are added from Fppf, which
                    // is read only in that case. zyspmc holds the first goods name followed by the
                    // character reference &#10; (a line feed) and a dot. Se + Je is bracketed so
                    // it is evaluated before it is joined to the text: for decimal values 100.00
                    // and 13.00 it writes 113.00. When Spxx[0].Fphxz is "2", fkr, skr and kpr are
                    // left empty and fpczlxdm is 2. Otherwise they take Byzd1, Byzd2 and Byzd3,
                    // and fpczlxdm is 1.
                    result = "<?xml version=\"1.0\" encoding=\"GBK\" standalone=\"yes\" ?>" +
                        "<REQUEST_COMMON_FPXX>" +
                        "<business id=\"FPXXXZ\" comment=\"发票信息下载\">" +
                        "<body yylxdm=\"1\">" +
                        "<fpxx>" +
                        "<zhsl>0</zhsl>" +
                        "<fpsj>" +
                        "<fp>" +
                        "<fpztdm>" + fpxx.Zf + "</fpztdm>" +
                        "<fpdm>" + fpxx.Fpdm + "</fpdm>" +
                        "<fphm>" + fpxx.Fphm + "</fphm>" +
                        "<fplxdm>004</fplxdm>" +
                        "<kprq>" + fpxx.Kprq + "</kprq>" +
                        "<year>" + fpxx.Kprq.Substring(0, 4) + "</year>" +
                        "<month>" + fpxx.Kprq.Substring(5, 2) + "</month>" +
                        "<date>" + fpxx.Kprq.Substring(8, 2) + "</date>" +
                        "<xhfnsrmc>" + fpxx.XhfMc + "</xhfnsrmc>" +
                        "<xhfnsrsbh>" + fpxx.XhfNsrsbh + "</xhfnsrsbh>" +
                        "<xhfdzdh>" + fpxx.XhfDzdh + "</xhfdzdh>" +
                        "<xhfyhzh>" + fpxx.XhfYhzh + "</xhfyhzh>" +
                        "<ghfmc>" + fpxx.GhfMc + "</ghfmc>" +
                        "<ghfnsrsbh>" + fpxx.GhfNsrsbh + "</ghfnsrsbh>" +
                        "<ghfshbz>Y</ghfshbz>" +
                        "<je>" + fpxx.Je.ToString() + "</je>" +
                        "<se>" + fpxx.Se.ToString() + "</se>" + (
                        fpxx.Zf.Equals("Y") ? "<zffpdm>" + fpxx.Fppf.Zffpdm + "</zffpdm>" : "") + (
                        fpxx.Zf.Equals("Y") ? "<zffphm>" + fpxx.Fppf.Zffphm + "</zffphm>" : "") + 
                        "<zyspmc>" + fpxx.Spxx[0].Spmc + "&#10;.</zyspmc>" +
                        "<hjse>0.00</hjse>" +
                        "<jshj>" + (fpxx.Se + fpxx.Je) + "</jshj>" +
                        (fpxx.Spxx[0].Fphxz.Equals("2")  ? "<fkr></fkr>" + "<skr></skr>" + "<kpr></kpr>" : "<fkr>" + fpxx.Byzd1 + "</fkr>" + "<skr>" + fpxx.Byzd2 + "</skr>" + "<kpr>" + fpxx.Byzd3 + "</kpr>") +
                        "<mac></mac>" +
                        "<jym>" +
                        "<jyxx>" +
                        "<jymwz>" + fpxx.Jym + "</jymwz>" +
                        "</jyxx>" +
                        "</jym>" +
                        "<zsfs>3</zsfs>" +
                        "<sfbc>N</sfbc>" +
                        "<sfjszd>N</sfjszd>" +
                        "<sfqkfw>N</sfqkfw>" +
                        "<fpczlxdm>" + (fpxx.Spxx[0].Fphxz.Equals("2") ? "2" : "1") + "</fpczlxdm>" +
                        "<httpport>16022</httpport>" +
                        "<httpip>203.0.113.10</httpip>" +
                        "<hlbs>0</hlbs>" +
                        "<slkjdm></slkjdm>" +
                        "<mzsghwbz>N</mzsghwbz>" +
                        "<scqd>" + fpxx.Cpybh + "</scqd>" +
                        "<sbxx>" +
                        "<slkjdm/>" +
                        "<sblx/>" +
                        "<slbj/>" +
                        "<slcs/>" +
                        "<skpsj/>" +
                        "<sphxq/>" +
                        "<djd/>" +
                        "<scbs/>" +
                        "<aisino>" +
                        "<jbdx>" + (fpxx.Cpybh.Equals("2") || (fpxx.IsHzxx && Utils.IsSunDaToLM())  ? "2" : "1") + "</jbdx>" +
                        "</aisino>" +
                        "</sbxx>" +
                        "</fp>" +
                        (fpxx.InnerList.Count == 0 ? "" : "<fpmx>")+
                        (fpxx.InnerList.Count == 1 ?
                            "<fpmx>"+
                            "<mxxh>1</mxxh>"+
                            "<je>" + fpxx.InnerList[0]._Je + "</je>"+
                            "<hszbz>1</hszbz>"+
                            "<mxskh></mxskh>"+
                            "<mxfkh></mxfkh>"+
                            "<mxkph></mxkph>"+
                            "<jshj></jshj>"+
                            "<mxse></mxse>"+
                            "<sl>" + fpxx.InnerList[0]._Sl + "</sl>"+
                            "<spbm>" + fpxx.InnerList[0]._Spbm + "</spbm>"+
                            "<spmc>" + fpxx.InnerList[0]._Spmc + "</spmc>"+
                            "<xmmc>" + fpxx.InnerList[0]._Spmc + "</xmmc>"+
                            "<dj>" + (fpxx.InnerList[0]._Dj == 0 ? fpxx.InnerList[0]._Je : fpxx.InnerList[0]._Dj.ToString()) + "</dj>" +
                            (fpxx.InnerList[0]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[0]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[0]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[0]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[0]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[0]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[0]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[0]._LslBz + "</lslbz>") +
                            "</fpmx>" : ""
                        )+
                        (fpxx.InnerList.Count >= 2 && fpxx.InnerList.Count <= 8 ?
                            "<fpmx>" +
                            "<mxxh>1</mxxh>" +
                            "<je>" + fpxx.InnerList[0]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<sl>" + fpxx.InnerList[0]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[0]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[0]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[0]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[0]._Dj == 0 ? fpxx.InnerList[0]._Je : fpxx.InnerList[0]._Dj.ToString()) + "</dj>" +
                            (fpxx.InnerList[0]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[0]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[0]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[0]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[0]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[0]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[0]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[0]._LslBz + "</lslbz>") +
                            "</fpmx>" + 

                            "<fpmx>" +
                            "<mxxh>2</mxxh>" +
                            "<je>" + fpxx.InnerList[1]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<sl>" + fpxx.InnerList[1]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[1]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[1]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[1]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[1]._Dj == 0 ? fpxx.InnerList[1]._Je : fpxx.InnerList[1]._Dj.ToString()) + "</dj>" +
                            (fpxx.InnerList[1]._Slbs.Equals("") ? "" :      "<slbs>" + (fpxx.InnerList[1]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[1]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[1]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[1]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[1]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[1]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[1]._LslBz + "</lslbz>") +
                            "</fpmx>" +
                            (fpxx.InnerList.Count >= 3 ?
                            "<fpmx>" +
                            "<mxxh>3</mxxh>" +
                            "<je>" + fpxx.InnerList[2]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<sl>" + fpxx.InnerList[2]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[2]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[2]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[2]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[2]._Dj == 0 ? fpxx.InnerList[2]._Je : fpxx.InnerList[2]._Dj)+ "</dj>" +
                            (fpxx.InnerList[2]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[2]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[2]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[2]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" :      "") +
                            (fpxx.InnerList[2]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[2]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[2]._LslBz.Equals("") ?  "" : "<lslbz>" + fpxx.InnerList[2]._LslBz + "</lslbz>") +
                            "</fpmx>" : "") +
                            (fpxx.InnerList.Count >=4 ?
                            "<fpmx>" +
                            "<mxxh>4</mxxh>" +
                            "<je>" + fpxx.InnerList[3]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<sl>" + fpxx.InnerList[3]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[3]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[3]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[3]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[3]._Dj == 0 ? fpxx.InnerList[3]._Je : fpxx.InnerList[3]._Dj)+ "</dj>" +
                            (fpxx.InnerList[3]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[3]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[3]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[3]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[3]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[3]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[3]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[3]._LslBz + "</lslbz>") +
                            "</fpmx>" : "") +
                            (fpxx.InnerList.Count >= 5 ?
                            "<fpmx>" +
                            "<mxxh>5</mxxh>" +
                            "<je>" + fpxx.InnerList[4]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<sl>" + fpxx.InnerList[4]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[4]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[4]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[4]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[4]._Dj == 0 ? fpxx.InnerList[4]._Je : fpxx.InnerList[4]._Dj) + "</dj>" +
                            (fpxx.InnerList[4]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[4]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[4]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[4]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[4]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[4]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[4]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[4]._LslBz + "</lslbz>") +
                            "</fpmx>" : "") +
                            (fpxx.InnerList.Count >= 6 ? 
                            "<fpmx>" +
                            "<mxxh>6</mxxh>" +
                            "<je>" + fpxx.InnerList[5]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<sl>" + fpxx.InnerList[5]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[5]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[5]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[5]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[5]._Dj == 0 ? fpxx.InnerList[5]._Je : fpxx.InnerList[5]._Dj) + "</dj>" +
                            (fpxx.InnerList[5]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[5]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[5]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[5]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[5]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[5]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[5]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[5]._LslBz + "</lslbz>") +
                            "</fpmx>" : "") +
                            (fpxx.InnerList.Count >= 7 ?
                            "<fpmx>" +
                            "<mxxh>7</mxxh>" +
                            "<je>" + fpxx.InnerList[6]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<sl>" + fpxx.InnerList[6]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[6]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[6]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[6]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[6]._Dj == 0 ? fpxx.InnerList[6]._Je : fpxx.InnerList[6]._Dj) + "</dj>" +
                            (fpxx.InnerList[6]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[6]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[6]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[6]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[6]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[6]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[6]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[6]._LslBz + "</lslbz>") +
                            "</fpmx>" : "") +
                            (fpxx.InnerList.Count >= 8 ?
                            "<fpmx>" +
                            "<mxxh>8</mxxh>" +
                            "<je>" + fpxx.InnerList[7]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<sl>" + fpxx.InnerList[7]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[7]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[7]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[7]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[7]._Dj == 0 ? fpxx.InnerList[7]._Je : fpxx.InnerList[7]._Dj) + "</dj>" +
                            (fpxx.InnerList[7]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[7]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[7]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[7]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[7]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[7]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[7]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[7]._LslBz + "</lslbz>") +
                            "</fpmx>" : "") : "") + 
                            (fpxx.InnerList.Count == 0 ? "" : "</fpmx>") +

                        "</fpsj>" +
                        "</fpxx>" +
                        "</body>" +
                        "</business>" +
                        "</REQUEST_COMMON_FPXX>";
                    // The detail part of the expression above opens one outer fpmx when InnerList
                    // is non-empty and closes it at the end. A count of exactly 1 writes item 1
                    // alone. Counts from 2 to 8 write items 1 and 2, then items 3 to 8, each
                    // guarded by Count >= n, with mxxh hard-coded from 1 to 8. Counts above 8
                    // match neither branch, so only the empty outer element is written. For
                    // example, a count of 3 gives an outer fpmx holding items numbered 1, 2 and 3.
                    // Each item's dj is _Dj, or _Je when _Dj equals 0.
                    break;
                //专用发票
                case "007":
                    // Code 007 follows the 004 template with two differences. GhfDzdh and GhfYhzh
                    // are added as ghfdzdh and ghfyhzh after ghfnsrsbh, and inside each line item
                    // mxxh is placed after mxse instead of first. The count rules, the Zf and
                    // Fphxz switches, and the per-item slbs, lslbz and _Yhzcbs handling are the
                    // same. An edit to a shared element has to be made in both expressions to keep
                    // the two outputs alike.
                    result = "<?xml version=\"1.0\" encoding=\"GBK\" standalone=\"yes\" ?>" +
                        "<REQUEST_COMMON_FPXX>" +
                        "<business id=\"FPXXXZ\" comment=\"发票信息下载\">" +
                        "<body yylxdm=\"1\">" +
                        "<fpxx>" +
                        "<zhsl>0</zhsl>" +
                        "<fpsj>" +
                        "<fp>" +
                        "<fpztdm>" + fpxx.Zf + "</fpztdm>" +
                        "<fpdm>" + fpxx.Fpdm + "</fpdm>" +
                        "<fphm>" + fpxx.Fphm + "</fphm>" +
                        "<fplxdm>007</fplxdm>" +
                        "<kprq>" + fpxx.Kprq + "</kprq>" +
                        "<year>" + fpxx.Kprq.Substring(0, 4) + "</year>" +
                        "<month>" + fpxx.Kprq.Substring(5, 2) + "</month>" +
                        "<date>" + fpxx.Kprq.Substring(8, 2) + "</date>" +
                        "<xhfnsrmc>" + fpxx.XhfMc + "</xhfnsrmc>" +
                        "<xhfnsrsbh>" + fpxx.XhfNsrsbh + "</xhfnsrsbh>" +
                        "<xhfdzdh>" + fpxx.XhfDzdh + "</xhfdzdh>" +
                        "<xhfyhzh>" + fpxx.XhfYhzh + "</xhfyhzh>" +
                        "<ghfmc>" + fpxx.GhfMc + "</ghfmc>" +
                        "<ghfnsrsbh>" + fpxx.GhfNsrsbh + "</ghfnsrsbh>" +
                        "<ghfdzdh>" + fpxx.GhfDzdh + "</ghfdzdh>" +
                        "<ghfyhzh>" + fpxx.GhfYhzh + "</ghfyhzh>" +
                        "<ghfshbz>Y</ghfshbz>" +
                        "<je>" + fpxx.Je.ToString() + "</je>" +
                        "<se>" + fpxx.Se.ToString() + "</se>" + (
                        fpxx.Zf.Equals("Y") ? "<zffpdm>" + fpxx.Fppf.Zffpdm + "</zffpdm>" : "") + (
                        fpxx.Zf.Equals("Y") ? "<zffphm>" + fpxx.Fppf.Zffphm + "</zffphm>" : "") + 
                        "<zyspmc>" + fpxx.Spxx[0].Spmc + "&#10;.</zyspmc>" +
                        "<hjse>0.00</hjse>" +
                        "<jshj>" + (fpxx.Se + fpxx.Je) + "</jshj>" +
                        (fpxx.Spxx[0].Fphxz.Equals("2")  ? "<fkr></fkr>" + "<skr></skr>" + "<kpr></kpr>" : "<fkr>" + fpxx.Byzd1 + "</fkr>" + "<skr>" + fpxx.Byzd2 + "</skr>" + "<kpr>" + fpxx.Byzd3 + "</kpr>") +
                        "<mac></mac>" +
                        "<jym>" +
                        "<jyxx>" +
                        "<jymwz>" + fpxx.Jym + "</jymwz>" +
                        "</jyxx>" +
                        "</jym>" +
                        "<zsfs>3</zsfs>" +
                        "<sfbc>N</sfbc>" +
                        "<sfjszd>N</sfjszd>" +
                        "<sfqkfw>N</sfqkfw>" +
                        "<fpczlxdm>" + (fpxx.Spxx[0].Fphxz.Equals("2") ? "2" : "1") + "</fpczlxdm>" +
                        "<httpport>16022</httpport>" +
                        "<httpip>203.0.113.10</httpip>" +
                        "<hlbs>0</hlbs>" +
                        "<slkjdm></slkjdm>" +
                        "<mzsghwbz>N</mzsghwbz>" +
                        "<scqd>" + fpxx.Cpybh + "</scqd>" +
                        "<sbxx>" +
                        "<slkjdm/>" +
                        "<sblx/>" +
                        "<slbj/>" +
                        "<slcs/>" +
                        "<skpsj/>" +
                        "<sphxq/>" +
                        "<djd/>" +
                        "<scbs/>" +
                        "<aisino>" +
                        "<jbdx>" + (fpxx.Cpybh.Equals("2") || (fpxx.IsHzxx && Utils.IsSunDaToLM())  ? "2" : "1") + "</jbdx>" +
                        "</aisino>" +
                        "</sbxx>" +
                        "</fp>" +
                        (fpxx.InnerList.Count == 0 ? "" : "<fpmx>") +
                        (fpxx.InnerList.Count == 1 ? 
                            "<fpmx>" +
                            "<je>" + fpxx.InnerList[0]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<mxxh>1</mxxh>" +
                            "<sl>" + fpxx.InnerList[0]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[0]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[0]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[0]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[0]._Dj == 0 ? fpxx.InnerList[0]._Je : fpxx.InnerList[0]._Dj) + "</dj>" +
                            (fpxx.InnerList[0]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[0]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[0]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[0]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[0]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[0]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[0]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[0]._LslBz + "</lslbz>") +
                            "</fpmx>" : ""
                        )+
                        (fpxx.InnerList.Count >= 2 && fpxx.InnerList.Count <= 8 ? 
                            "<fpmx>" +
                            "<je>" + fpxx.InnerList[0]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<mxxh>1</mxxh>" +
                            "<sl>" + fpxx.InnerList[0]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[0]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[0]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[0]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[0]._Dj == 0 ? fpxx.InnerList[0]._Je : fpxx.InnerList[0]._Dj) + "</dj>" +
                            (fpxx.InnerList[0]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[0]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[0]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[0]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[0]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[0]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[0]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[0]._LslBz + "</lslbz>") +
                            "</fpmx>" + 
                            "<fpmx>" +
                            "<je>" + fpxx.InnerList[1]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<mxxh>2</mxxh>" +
                            "<sl>" + fpxx.InnerList[1]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[1]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[1]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[1]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[1]._Dj == 0 ? fpxx.InnerList[1]._Je : fpxx.InnerList[1]._Dj) + "</dj>" +
                            (fpxx.InnerList[1]._Slbs.Equals("") ? "" :      "<slbs>" + (fpxx.InnerList[1]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[1]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[1]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[1]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[1]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[1]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[1]._LslBz + "</lslbz>") +
                            "</fpmx>" +
                            (fpxx.InnerList.Count >= 3 ?
                            "<fpmx>" +
                            "<je>" + fpxx.InnerList[2]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<mxxh>3</mxxh>" +
                            "<sl>" + fpxx.InnerList[2]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[2]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[2]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[2]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[2]._Dj == 0 ? fpxx.InnerList[2]._Je : fpxx.InnerList[2]._Dj) + "</dj>" +
                            (fpxx.InnerList[2]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[2]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[2]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[2]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" :      "") +
                            (fpxx.InnerList[2]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[2]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[2]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[2]._LslBz + "</lslbz>") +
                            "</fpmx>" : "") +
                            (fpxx.InnerList.Count >= 4 ?
                            "<fpmx>" +
                            "<je>" + fpxx.InnerList[3]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<mxxh>4</mxxh>" +
                            "<sl>" + fpxx.InnerList[3]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[3]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[3]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[3]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[3]._Dj == 0 ? fpxx.InnerList[3]._Je : fpxx.InnerList[3]._Dj) + "</dj>" +
                            (fpxx.InnerList[3]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[3]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[3]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[3]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[3]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[3]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[3]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[3]._LslBz + "</lslbz>") +
                            "</fpmx>" : "") +
                            (fpxx.InnerList.Count >= 5 ?
                            "<fpmx>" +
                            "<je>" + fpxx.InnerList[4]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<mxxh>5</mxxh>" +
                            "<sl>" + fpxx.InnerList[4]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[4]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[4]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[4]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[4]._Dj == 0 ? fpxx.InnerList[4]._Je : fpxx.InnerList[4]._Dj) + "</dj>" +
                            (fpxx.InnerList[4]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[4]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[4]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[4]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[4]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[4]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[4]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[4]._LslBz + "</lslbz>") +
                            "</fpmx>" : "") +
                            (fpxx.InnerList.Count >= 6 ? 
                            "<fpmx>" +
                            "<je>" + fpxx.InnerList[5]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<mxxh>6</mxxh>" +
                            "<sl>" + fpxx.InnerList[5]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[5]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[5]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[5]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[5]._Dj == 0 ? fpxx.InnerList[5]._Je : fpxx.InnerList[5]._Dj) + "</dj>" +
                            (fpxx.InnerList[5]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[5]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[5]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[5]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[5]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[5]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[5]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[5]._LslBz + "</lslbz>") +
                            "</fpmx>" : "") +
                            (fpxx.InnerList.Count >= 7 ?
                            "<fpmx>" +
                            "<je>" + fpxx.InnerList[6]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<mxxh>7</mxxh>" +
                            "<sl>" + fpxx.InnerList[6]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[6]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[6]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[6]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[6]._Dj == 0 ? fpxx.InnerList[6]._Je : fpxx.InnerList[6]._Dj) + "</dj>" +
                            (fpxx.InnerList[6]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[6]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[6]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[6]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[6]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[6]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[6]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[6]._LslBz + "</lslbz>") +
                            "</fpmx>" : "") +
                            (fpxx.InnerList.Count >= 8 ?
                            "<fpmx>" +
                            "<je>" + fpxx.InnerList[7]._Je + "</je>" +
                            "<hszbz>1</hszbz>" +
                            "<mxskh></mxskh>" +
                            "<mxfkh></mxfkh>" +
                            "<mxkph></mxkph>" +
                            "<jshj></jshj>" +
                            "<mxse></mxse>" +
                            "<mxxh>8</mxxh>" +
                            "<sl>" + fpxx.InnerList[7]._Sl + "</sl>" +
                            "<spbm>" + fpxx.InnerList[7]._Spbm + "</spbm>" +
                            "<spmc>" + fpxx.InnerList[7]._Spmc + "</spmc>" +
                            "<xmmc>" + fpxx.InnerList[7]._Spmc + "</xmmc>" +
                            "<dj>" + (fpxx.InnerList[7]._Dj == 0 ? fpxx.InnerList[7]._Je : fpxx.InnerList[7]._Dj) + "</dj>" +
                            (fpxx.InnerList[7]._Slbs.Equals("") ? "" : "<slbs>" + (fpxx.InnerList[7]._Slbs) + "</slbs>") +
                            (fpxx.InnerList[7]._Yhzcbs.Equals("1") ? "<hsbz>1</hsbz>" : "") +
                            (fpxx.InnerList[7]._Yhzcbs.Equals("1") ? "<yhzcztGgtd>1</yhzcztGgtd>" : "") +
                            (fpxx.InnerList[7]._Yhzcbs.Equals("1") ? "<yhzcmc>" + fpxx.InnerList[7]._Yhzcsm + "</yhzcmc>" : "") +
                            (fpxx.InnerList[7]._LslBz.Equals("") ? "" : "<lslbz>" + fpxx.InnerList[7]._LslBz + "</lslbz>") +
                            "</fpmx>" : "") : "") +
                            (fpxx.InnerList.Count == 0 ? "" : "</fpmx>") +
                        "</fpsj>" +
                        "</fpxx>" +
                        "</body>" +
                        "</business>" +
                        "</REQUEST_COMMON_FPXX>";
                    // In both templates jbdx is "2" when Cpybh equals "2", or when IsHzxx is true
                    // and Utils.IsSunDaToLM() returns true; otherwise it is "1". The operators
                    // short-circuit, so IsSunDaToLM is called only when Cpybh is not "2" and
                    // IsHzxx is true. For example, Cpybh "1" with IsHzxx false gives "1", while
                    // Cpybh "2" gives "2" without reading IsHzxx. Cpybh is also copied unchanged
                    // into scqd. zhsl 0, hjse 0.00, zsfs 3, ghfshbz Y and each item's hszbz 1 are
                    // fixed text, never taken from the record.
                    break;
            }
            // Returns a freshly built string for 004 or 007, or null for any other code. Nothing
            // is stored on the service, so repeated calls with the same record give equal strings
            // as long as Utils.IsSunDaToLM answers the same way.
            return result;
        }

        /// <summary>
        /// Passes the document to Utils.formatXml and returns that result unchanged. Being private
        /// and static, it can be reached only from inside FpcxExtService and needs no instance.
        /// </summary>
        private static string formatXml(XmlDocument xml)
        {
            return Utils.formatXml(xml);

        }

        /// <summary>
        /// 发票验票
        /// </summary>
        /// <param name="args">需要验票的发票信息</param>
        /// <returns>验票结果</returns>
        public override string doService(string args)
        {
            
            // Ignores args and returns null for every input, null included, so callers receive no
            // result string.
            return null;
        }



    }

    //万税通数据上传下载
    class WlgprtnService : Service
    {
        /// <summary>
        /// Static logger shared by every WlgprtnService instance, requested with this class as the
        /// type argument.
        /// </summary>
        private static readonly ILog log = LogUtil.GetLogger<WlgprtnService>();

        /// <summary>
        /// WSTDATA serves as the business name. It is static and not readonly, like the ID below.
        /// </summary>
        private static string BIZ_NAME = "WSTDATA";
        /// <summary>
        /// Same text as BIZ_NAME but kept in its own field, so each must be changed on its own.
        /// </summary>
        private static string BIZ_ID = "WSTDATA";
        /// <summary>
        /// Each WlgprtnService instance creates its own TaxCard through this field initialiser when
        /// it is constructed, so two service instances never share a card object.
        /// </summary>
        private TaxCard card = new TaxCard();

        /// <summary>
        /// Nothing is set up here. The field initialiser that creates card has already run by the
        /// time any instance method, this one included, can be called.
        /// </summary>
        public override void onCreate()
        {
            

        }

        /// <summary>
        /// 检查加密数据是否全为0x00
        /// </summary>
        /// <param name="crypt"></param>
        /// <returns></returns>
        private bool CheckBufferEmpty(byte[] crypt) {
            
            // Scans from the first byte and returns true as soon as one is non-zero, so true means
            // the buffer holds data and false means every byte is 0x00. For example, {0, 0, 3}
            // returns true at the third byte and {0, 0} returns false. A null array throws when
            // foreach starts.
            foreach (byte b in crypt) {
                // Stops at the first non-zero byte, so the rest of the buffer is not examined once
                // data is found.
                if (b != 0)
                    return true;            
            }
            // Reached only when no byte was non-zero, which includes a zero-length array where the
            // loop body never runs.
            return false;
        }

        /// <summary>
        /// 获取哈希数据的十进制置换码
        /// </summary>
        /// <param name="hash">正中或负中哈希数据</param>
        /// <returns>类似系统中发票代码和号码的置换码</returns>
        private string GetDecimalStr(byte[] hash) {
        
            // The digits are collected in a StringBuilder, one append per byte, in array order.
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
            {
                // Each byte is written as its decimal value padded to at least two digits, so
                // values below 10 gain a leading zero and values of 100 or more take three. For
                // example, {7, 42, 200} gives "07" + "42" + "200" = "0742200". The width per byte
                // is therefore 2 or 3, and the result cannot be split back into bytes by a fixed
                // width.
                sb.Append(b.ToString().PadLeft(2, '0'));
            }
            // A zero-length array gives a zero-length result. A null array throws when the loop
            // begins.
            return sb.ToString();
        }

        /// <summary>
        /// True only for type 0 or 2; every other value, negative ones included, gives false.
        /// </summary>
        private bool IsHXInv(int type) {
                return type == 0 || 2 == type;
        }

        /// <summary>
        /// Accepts the same two values as IsHXInv, 0 and 2, which also form the first group that
        /// CheckOneSystem treats as one system.
        /// </summary>
        private bool IsZCInv(int type)
        {
            return type == 0 || 2 == type;
        }

        /// <summary>
        /// 验证锁定发票是否与从服务器下载的相同
        /// </summary>
        /// <param name="locked"></param>
        /// <param name="tarInv"></param>
        /// <returns></returns>
        private bool CheckRepeat(InvVolumeApp locked, InvVolumeApp tarInv) {
            // The result starts false and is returned unchanged. Neither locked nor tarInv is
            // read, so any pair, nulls included, is reported as not matching.
            bool result = false;
            return result;
        }

        /// <summary>
        /// 是否在同一套金税卡
        /// </summary>
        /// <param name="type1"></param>
        /// <param name="type2"></param>
        /// <returns></returns>
        private bool CheckOneSystem(int type1,int type2) {
            // Groups type codes: 0 and 2 belong together, 8 and 10 belong together, 7 matches only
            // 7, and any other value matches only itself. The test is symmetric. For example,
            // CheckOneSystem(2, 0) and CheckOneSystem(0, 2) are both true, CheckOneSystem(8, 2) is
            // false, and CheckOneSystem(5, 5) is true through the default branch.
            switch (type1) { 
                // Cases 0 and 2 share one body by stacking labels, which C# allows because the
                // first label has no statements of its own.
                case 0:
                case 2:
                    return type2 == 0 || type2 == 2;
                // For type1 of 8 or 10, only a type2 of 8 or 10 counts as the same system; for
                // example, 10 with 8 is true and 10 with 0 is false.
                case 8:
                case 10:
                    return type2 == 8 || type2 == 10;
                case 7:
                    return type2 == 7;
                // Any type1 outside 0, 2, 7, 8 and 10 is compared by plain equality, so 3 with 3
                // is true and 3 with 4 is false.
                default:
                    return type1 == type2;
            }
        }

        /// <summary>
        /// 万税通数据上传下载,实现数据交换
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public override string doService(string args)
        {
            
            // Returns null whatever args holds, so no exchange result reaches the caller.
            return null;
        }

        /// <summary>
        /// 执行指定的申领清单
        /// </summary>
        /// <param name="reqList">请求下载发票清单</param>
        /// <returns>用于返回给网站端的xml字符串</returns>
        private string ExecuteDownloadList(List<InvVolumeApp> reqList, string isListDown)
        {
            
            // Returns null for any list; neither reqList nor isListDown is read, so an empty or
            // null list gives the same result.
            return null;

        }




    }

    //万税通订单查询
    class WlgpcxService : Service
    {
        /// <summary>
        /// Static logger for WlgpcxService, requested with WlgprtnService as the type argument.
        /// </summary>
        private static readonly ILog log = LogUtil.GetLogger<WlgprtnService>();

        /// <summary>
        /// WSTQUERY is used as both the business name and the business ID, in two independent
        /// static fields.
        /// </summary>
        private static string BIZ_NAME = "WSTQUERY";
        private static string BIZ_ID = "WSTQUERY";
        
        /// <summary>
        /// Empty. WlgpcxService overrides only onCreate, so its other behaviour comes from the
        /// Service base class.
        /// </summary>
        public override void onCreate()
        {
            

        }
    }

    //产品代码管理
    class CpykcglService : Service
    {
        /// <summary>
        /// Static logger shared by all CpykcglService instances, requested with WlgprtnService as
        /// the type argument.
        /// </summary>
        private static readonly ILog log = LogUtil.GetLogger<WlgprtnService>();

        /// <summary>
        /// CPYKCGL serves as the business name here and, through the next field, as the ID.
        /// </summary>
        private static string BIZ_NAME = "CPYKCGL";
        private static string BIZ_ID = "CPYKCGL";

        /// <summary>
        /// Empty. CpykcglService overrides only onCreate, so its request handling is whatever
        /// Service provides.
        /// </summary>
        public override void onCreate()
        {

        }

    }

    //产品已缴摊销详单查询
    class CpyjspcxService : Service
    {
        /// <summary>
        /// Static logger for CpyjspcxService, requested with WlgprtnService as the type argument.
        /// </summary>
        private static readonly ILog log = LogUtil.GetLogger<WlgprtnService>();

        /// <summary>
        /// CPYJSPCX fills both the business name and the ID, each in its own static field.
        /// </summary>
        private static string BIZ_NAME = "CPYJSPCX";
        private static string BIZ_ID = "CPYJSPCX";

        /// <summary>
        /// No setup on creation; this class adds nothing beyond the empty onCreate override.
        /// </summary>
        public override void onCreate()
        {

        }

    }


    //发票批量
    class FppldyService : Service
    {
        /// <summary>
        /// Static logger for FppldyService. Unlike most classes here, this one declares no BIZ_NAME
        /// or BIZ_ID fields.
        /// </summary>
        private static readonly ILog log = LogUtil.GetLogger<WlgprtnService>();

        /// <summary>
        /// Empty. FppldyService overrides only onCreate, leaving other behaviour to Service.
        /// </summary>
        public override void onCreate()
        {

        }

    }


    //产品物料查询
    class CpywlcxService : Service
    {
        /// <summary>
        /// Static logger for CpywlcxService, requested with WlgprtnService as the type argument.
        /// </summary>
        private static readonly ILog log = LogUtil.GetLogger<WlgprtnService>();

        /// <summary>
        /// CPYWLCX is used as both the business name and the business ID.
        /// </summary>
        private static string BIZ_NAME = "CPYWLCX";
        private static string BIZ_ID = "CPYWLCX";

        /// <summary>
        /// No setup happens on creation, and no other member is overridden in this class.
        /// </summary>
        public override void onCreate()
        {

        }

    }

    //获取文书稿盖章信息
    class HqwscfpService : Service
    {
        /// <summary>
        /// Static logger for HqwscfpService, requested with WlgprtnService as the type argument.
        /// </summary>
        private static readonly ILog log = LogUtil.GetLogger<WlgprtnService>();

        /// <summary>
        /// HQWSCFP fills both the business name and the business ID fields.
        /// </summary>
        private static string BIZ_NAME = "HQWSCFP";
        private static string BIZ_ID = "HQWSCFP";

        /// <summary>
        /// Empty. HqwscfpService overrides only onCreate.
        /// </summary>
        public override void onCreate()
        {

        }

    }
        

    //发票流水查询
    class FpplscService : Service
    {
        /// <summary>
        /// Static logger for FpplscService; this class has no business name or ID fields.
        /// </summary>
        private static readonly ILog log = LogUtil.GetLogger<WlgprtnService>();
        /// <summary>
        /// Nothing is prepared on creation, so doService has no state to rely on.
        /// </summary>
        public override void onCreate()
        {

        }
        /// <summary>
        /// Returns null for every args value, so the request yields no response text.
        /// </summary>
        public override string doService(string args)
        {
            return null;
        }
    }


    //发票流水详请
    class FpplscxzService : Service
    {
        /// <summary>
        /// Static logger for FpplscxzService, the one handler here that passes its own type to
        /// LogUtil.GetLogger.
        /// </summary>
        private static readonly ILog log = LogUtil.GetLogger<FpplscxzService>();
        /// <summary>
        /// Static object shared by every FpplscxzService instance, so a lock taken on it would
        /// serialise callers across all instances rather than per instance.
        /// </summary>
        private static readonly object lo = new object();
        /// <summary>
        /// Returns null whatever code, msg and cent hold; none of the three parameters is read.
        /// </summary>
        private string GetErrorReturnXml(String code, String msg, String cent)
        {
            
            return null;
        }

        /// <summary>
        /// No setup happens on creation.
        /// </summary>
        public override void onCreate()
        {

        }

        /// <summary>
        /// Returns null for any args and does not call GetErrorReturnXml, so no error XML is
        /// produced either.
        /// </summary>
        public override string doService(string args)
        {
            return null;
        }
    }

    //发票续发
    class FpxfService : Service
    {
        /// <summary>
        /// Static logger for FpxfService, requested with WlgprtnService as the type argument; this
        /// class has no name or ID fields.
        /// </summary>
        private static readonly ILog log = LogUtil.GetLogger<WlgprtnService>();

        /// <summary>
        /// Empty. Creating the service prepares nothing.
        /// </summary>
        public override void onCreate()
        {

        }

        /// <summary>
        /// Returns null regardless of args, so callers get no result text.
        /// </summary>
        public override string doService(string args)
        {
            return null;
        }
    }

    /// <summary>
    /// Service subclass that overrides only onCreate and declares no business name or ID.
    /// </summary>
    class HqfpzlService : Service
    {
        /// <summary>
        /// Static logger for HqfpzlService, requested with WlgprtnService as the type argument.
        /// </summary>
        private static readonly ILog log = LogUtil.GetLogger<WlgprtnService>();

        /// <summary>
        /// Empty. HqfpzlService does no setup and relies on Service for everything else.
        /// </summary>
        public override void onCreate()
        {

        }

    }

}
