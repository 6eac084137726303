/*
 * Service subclass with an empty onCreate that keeps per-instance state (a result string, the
 * startup folder, an FpManager and a string-to-object dictionary) and a class-wide logger, plus a
 * helper that turns the current UTC time into a 12-digit stamp.
 */
using core.Service.Biz.FPKJ;
using core.Service.Common;
using fensatia.Fwkp.Fptk;
using log4net;
using core.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace core.Service.Biz
{
    class HztzdscService : Service
    {
        private string ret = null;
        private string exePath = Application.StartupPath;
        private static readonly ILog log = LogUtil.GetLogger<HztzdscService>();
        private FpManager fpm = new FpManager();
        private Dictionary<string, Object> dict = new Dictionary<string, Object>();

        public override void onCreate()
        {
        }

        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        private static string GetTimeStamp()
        {
            // Milliseconds since the Unix epoch currently have 13 digits, and Substring(1, 12)
            // drops the first one, so 1234567890123 gives 234567890123.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString().Substring(1, 12);
        }
    }
}
