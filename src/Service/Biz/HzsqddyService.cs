/*
 * A handler with a static logger and an onCreate that does no setup.
 */
using log4net;
using core.Util;

namespace core.Service.Biz
{
    class HzsqddyService : Service
    {
        private static readonly ILog log = LogUtil.GetLogger<HzsqddyService>();
        public override void onCreate()
        {
        }
    }
}
