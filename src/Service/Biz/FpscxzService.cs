/*
 * A handler whose doService returns null for any args; it also holds a static lock object and a
 * Response XML builder.
 */
using System;
using log4net;
using core.Util;
using Aisino.Framework.Plugin.Core;

namespace core.Service.Biz
{
    class FpscxzService : Service
    {
        private static readonly ILog log = LogUtil.GetLogger<FpscxzService>();
        /// <summary>
        /// Static, so all instances of this class share this single object.
        /// </summary>
        private static readonly Object lo = new Object();

        /// <summary>
        /// With cent "5" the result ends
        /// &lt;Message&gt;…&lt;/Message&gt;&lt;Cent&gt;5&lt;/Cent&gt;&lt;/Response&gt;; a null cent
        /// leaves that element out.
        /// </summary>
        private String GetErrorReturnXml(String code, String msg, String cent)
        {
            return "<Response><ReturnCode>" + code + "</ReturnCode><Message>" + msg + "</Message>" + (cent == null ? "" : "<Cent>" + cent + "</Cent>") + "</Response>";
        }

        public override void onCreate()
        {
        }

        public override String doService(String args)
        {
            return null;
        }
    }
}
