/*
 * A handler that answers any command with null from doService after an empty onCreate; a private
 * helper formats Response XML.
 */
using System;
using log4net;
using core.Util;
using Aisino.Framework.Plugin.Core;

namespace core.Service.Biz
{
    class HqdqfpdmhmService : Service
    {
        private static readonly ILog log = LogUtil.GetLogger<HqdqfpdmhmService>();
        public override void onCreate()
        {
        }

        /// <summary>
        /// Builds the reply by plain string joining, so code "0", msg "done", cent "12" yield
        /// &lt;Response&gt;&lt;ReturnCode&gt;0&lt;/ReturnCode&gt;&lt;Message&gt;done&lt;/Message&gt;&lt;Cent&gt;12&lt;/Cent&gt;&lt;/Response&gt;.
        /// </summary>
        private String GetErrorReturnXml(String code, String msg, String cent)
        {
            return "<Response><ReturnCode>" + code + "</ReturnCode><Message>" + msg + "</Message>" + (cent == null ? "" : "<Cent>" + cent + "</Cent>") + "</Response>";
        }

        public override String doService(String args)
        {
            return null;
        }
    }
}
