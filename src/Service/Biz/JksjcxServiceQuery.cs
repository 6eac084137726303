/*
 * The query part of JksjcxService: the card's monitor data (tax number, reporting period start,
 * lock date, whether the period is reported, single-invoice limit) read through TaxStateWrapper.
 */
using System;
using Newtonsoft.Json.Linq;

namespace core.Service.Biz
{
    partial class JksjcxService
    {
        private string queryCertDate()
        {
            try
            {
                if (!taxStateWrapper.IsCardOpen())
                {
                    return GetReturnXml("监控数据查询", "Jksjcx", "-1", "金税卡未打开", "");
                }
                JObject jksj = new JObject();
                jksj["nsrsbh"] = taxStateWrapper.GetTaxCode();
                jksj["bsqsrq"] = taxStateWrapper.GetReportStartDate().ToString("yyyyMMdd");
                jksj["kpjzrq"] = taxStateWrapper.GetLockDate().ToString("yyyyMMdd");
                jksj["sfcb"] = taxStateWrapper.IsReported() ? "1" : "0";
                jksj["dzkpxe"] = taxStateWrapper.GetInvLimit().ToString("0.00");
                ret = GetReturnXml("监控数据查询", "Jksjcx", "0", "查询成功", "<jksj>" + jksj.ToString(Newtonsoft.Json.Formatting.None) + "</jksj>");
            }
            catch (Exception ex)
            {
                log.Error(ex);
                ret = GetReturnXml("监控数据查询", "Jksjcx", "-1", ex.Message, "");
            }
            return ret;
        }
    }
}
