/*
 * Answers every command with the same Response XML from GetErrorReturnXml, ignoring args; because
 * all three arguments are non-null, the reply includes a Cent element.
 */
using System;
using log4net;
using core.Util;

namespace core.Service.Biz
{
    class FxjkService : Service
    {
        private static readonly ILog log = LogUtil.GetLogger<FxjkService>();
        /// <summary>
        /// Joins the parts by plain concatenation, and a null cent drops the Cent element, so ("1",
        /// "ok", null) gives
        /// &lt;Response&gt;&lt;ReturnCode&gt;1&lt;/ReturnCode&gt;&lt;Message&gt;ok&lt;/Message&gt;&lt;/Response&gt;.
        /// </summary>
        private string GetErrorReturnXml(String code, String msg, String cent)
        {
            return "<Response><ReturnCode>" + code + "</ReturnCode><Message>" + msg + "</Message>" + (cent == null ? "" : "<Cent>" + cent + "</Cent>") + "</Response>";
        }
        public override void onCreate()
        {
        }
        public override String doService(String args)
        {
            return GetErrorReturnXml("", "", "");
        }
    }
}
