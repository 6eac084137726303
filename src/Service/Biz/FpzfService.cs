/*
 * Service subclass with a static lock object, a logger and a helper that Base64-encodes text.
 */
using System;
using Aisino.Framework.Plugin.Core.Util;

namespace core.Service.Biz
{
    class FpzfService : Service
    {
        private static readonly object lo = new object();

        private static readonly log4net.ILog log;

        public override void onCreate()
        {
        }

        private string ToBase64(string text)
        {
            // The character encoding of the result comes from ToolUtil.GetBytes.
            return Convert.ToBase64String(ToolUtil.GetBytes(text));
        }
    }
}
