/*
 * Declares a handler holding a static logger; its onCreate hook does no work on creation.
 */
using log4net;
using core.Util;

namespace core.Service.Biz
{
    class ReturnExcuteService : Service
    {
        private static readonly ILog log = LogUtil.GetLogger<ReturnExcuteService>();
        public override void onCreate()
        {
        }
    }
}
