/*
 * The issuing part of FpkjService: takes the next blank invoice from the card, builds the Fpxx
 * for its type, has the card issue it and puts it on the upload list. Issuing is serialised.
 */
using System;
using System.Threading;
using System.Xml;
using Aisino.FTaxBase;
using Aisino.Fwkp.BusinessObject;
using core.Service.Biz.FPKJ;
using core.Service.Common;

namespace core.Service.Biz
{
    partial class FpkjService
    {
        private string doKp(string args)
        {
            // lo is held for the whole call, including the sleep after issuing, so each request
            // waits for the previous one and is spaced from it by KP_DELAY_TIME.
            lock (lo)
            {
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(args);
                    string fplxdm = _NotNull(xmlDoc.SelectSingleNode("/business/body/input/fplxdm"));
                    FPLX fplx = ServiceCommon.ChgFplx(fplxdm);
                    // taxCard is replaced on each call; a card whose IsTaxOpen is false ends the
                    // call with an error reply.
                    taxCard = TaxCardFactory.CreateTaxCard();
                    if (!taxCard.IsTaxOpen)
                    {
                        throw new Exception("金税卡未打开");
                    }
                    string[] dqfp = taxCard.GetCurrentInvCode(fplx);
                    // fplx 42 is built by EscFp.GetZzsEscfp; any other type is built by
                    // ZzsZyfp.GetZzsZyfp, which also takes hsjbz.
                    Fpxx fpxx = fplx == (FPLX)42
                        ? EscFp.GetZzsEscfp(xmlDoc, dqfp[0], dqfp[1], taxCard.TaxCode, taxCard.Corporation, 0)
                        : ZzsZyfp.GetZzsZyfp(xmlDoc, dqfp[0], dqfp[1], taxCard.TaxCode, taxCard.Corporation, 0, _NotNull(xmlDoc.SelectSingleNode("/business/body/input/hsjbz")), fplx);
                    // A nonzero result from Invoice fails the call, with the card's last error as
                    // the message.
                    if (taxCard.Invoice(fpxx) != 0)
                    {
                        throw new Exception(taxCard.GetLastError());
                    }
                    lock (FpUploadBean.fpDict)
                    {
                        // The upload list maps "fpdm_fphm" to fplxdm; issuing under an existing
                        // key overwrites its entry.
                        FpUploadBean.fpDict[fpxx.fpdm + "_" + fpxx.fphm] = fplxdm;
                    }
                    Thread.Sleep(KP_DELAY_TIME);
                    return "<business comment=\"开票明细返回\" id=\"FPKJ\"><body yylxdm=\"1\"><returncode>0</returncode><returnmessage>开票成功</returnmessage><fpdm>" + fpxx.fpdm + "</fpdm><fphm>" + fpxx.fphm + "</fphm><kprq>" + fpxx.kprq + "</kprq></body></business>";
                }
                catch (Exception ex)
                {
                    // Any failure, XML parsing included, is logged and answered with code -1 and
                    // its message instead of being rethrown.
                    log.Error(ex);
                    return GetErrorReturnXml("-1", ex.Message);
                }
            }
        }
    }
}
