/*
 * Declares a handler with a static logger and an empty onCreate, so creation does no setup.
 */
using log4net;
using core.Util;

namespace core.Service.Biz
{
    class HqplxService : Service
    {
        private static readonly ILog log = LogUtil.GetLogger<HqplxService>();
        public override void onCreate()
        {
        }
    }
}
