/*
 * Defines a handler with a logger field and an onCreate that does nothing.
 */
using log4net;
using core.Util;

namespace core.Service.Biz
{
    class SjcbService : Service
    {
        private static readonly ILog log = LogUtil.GetLogger<SjcbService>();
        public override void onCreate()
        {
        }
    }
}
