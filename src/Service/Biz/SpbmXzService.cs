/*
 * Service subclass with a static log4net logger and an onCreate override that does nothing.
 */
namespace core.Service.Biz
{
    class SpbmXzService : Service
    {
        private static readonly log4net.ILog log;

        public override void onCreate()
        {
        }
    }
}
