/*
 * A handler whose doService returns null regardless of args and whose onCreate performs no setup.
 */
using System;
using log4net;
using core.Util;

namespace core.Service.Biz
{
    class GpxxcxService : Service
    {
        private static readonly ILog log = LogUtil.GetLogger<GpxxcxService>();
        public override void onCreate()
        {
        }

        public override String doService(String args)
        {
            return null;
        }
    }
}
