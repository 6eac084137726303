/*
 * A handler returning null from doService for every args value, with a static lock object and a
 * helper that formats Response XML.
 */
using System;
using log4net;
using core.Util;

namespace core.Service.Biz
{
    class FpscService : Service
    {
        private static readonly ILog log = LogUtil.GetLogger<FpscService>();

        /// <summary>
        /// One static object for the class, shared by every instance.
        /// </summary>
        private static readonly object lo = new object();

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
