/*
 * Declares a handler with a static logger, shared by all instances, and an empty onCreate hook.
 */
using log4net;
using core.Util;
using Aisino.Framework.Plugin.Core;

namespace core.Service.Biz
{
    class CloseCardService : Service
    {
        private static readonly ILog log = LogUtil.GetLogger<CloseCardService>();
        public override void onCreate()
        {
        }
    }
}
