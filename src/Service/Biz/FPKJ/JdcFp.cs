/*
 * Holds a static logger and FpManager created once for the class, and a _NotNull helper that
 * passes an XmlNode to ServiceCommon._NotNull and returns its string.
 */
using log4net;
using core.Util;
using System.Windows.Forms;
using System.Xml;
using Aisino.Fwkp.BusinessObject;
using core.Common;
using Newtonsoft.Json.Linq;
using core.Service.Common;
using fensatia.Fwkp.Fptk;

namespace core.Service.Biz.FPKJ
{
    class JdcFp
    {
        private static readonly ILog log = LogUtil.GetLogger<JdcFp>();
        private static FpManager fpm = new FpManager();

        private static string _NotNull(XmlNode obj)
        {
            return ServiceCommon._NotNull(obj);
        }

    }
}
