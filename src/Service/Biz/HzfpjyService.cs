/*
 * Service subclass with a result string, a logger and a TaxCard field; onCreate does nothing.
 */
using Aisino.FTaxBase;

namespace core.Service.Biz
{
    class HzfpjyService : Service
    {
        private string ret;

        private static readonly log4net.ILog log;

        private TaxCard taxCard;

        public override void onCreate()
        {
        }
    }
}
