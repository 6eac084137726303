/*
 * A handler with an empty onCreate and a helper that turns a value into a quoted equality
 * fragment.
 */
using System;
using log4net;
using core.Util;
using Aisino.Framework.Plugin.Core;

namespace core.Service.Biz
{
    class BlankWasteService : Service
    {
        private static readonly ILog log = LogUtil.GetLogger<BlankWasteService>();
        public override void onCreate()
        {
        }

        /// <summary>
        /// Null or empty input yields the text null; otherwise single quotes are doubled inside the
        /// quotes, so a'b becomes ='a''b'.
        /// </summary>
        private String IsEmpty_DengYu(String strValue)
        {
            return strValue == null || strValue.Equals("") ? "null" : "=" + "'" + strValue.Replace("'", "''") + "'";
        }
    }
}
