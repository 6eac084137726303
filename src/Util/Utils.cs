/*
 * Small helpers: one reads the host's SunDaToLM setting, and one formats XML by handing it to
 * FpcxExService.
 */
using System.Xml;
using core.Service.Biz;

namespace core.Util
{
    public class Utils
    {
        /// <summary>
        /// The host setting SunDaToLM: "1" turns it on.
        /// </summary>
        public static bool IsSunDaToLM()
        {
            // Any value other than exactly "1" gives false.
            return "1".Equals(((AppConfig.StringPara)((App)App.GetInstance()).MainConfig.Item("SunDaToLM")).Value);
        }

        public static string formatXml(XmlDocument xml)
        {
            return FpcxExService.formatXml(xml);
        }
    }
}
