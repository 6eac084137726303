/*
 * Service subclass with a result string field, a static logger and an onCreate override that does
 * nothing.
 */
namespace core.Service.Biz
{
    class FpcxService : Service
    {
        private string ret;

        private static readonly log4net.ILog log;

        public override void onCreate()
        {
        }
    }
}
