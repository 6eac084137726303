/*
 * A handler whose doService returns null for every input and whose onCreate does nothing.
 */
using System;
using log4net;
using core.Util;

namespace core.Service.Biz
{
    class FpjxzService : Service
    {
        private static readonly ILog log = LogUtil.GetLogger<FpjxzService>();
        public override void onCreate()
        {
        }

        /// <summary>
        /// Puts code and msg into Response XML exactly as given, and adds a Cent element only when
        /// cent is non-null.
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
