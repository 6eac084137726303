/*
 * A handler whose doService returns null for any args without reading them, and whose onCreate
 * does nothing.
 */
using System;
using log4net;
using core.Util;

namespace core.Service.Biz
{
    class AllocateExcuteService : Service
    {
        private static readonly ILog log = LogUtil.GetLogger<AllocateExcuteService>();
        public override void onCreate()
        {
        }

        public override String doService(String args)
        {
            return null;
        }
    }
}
