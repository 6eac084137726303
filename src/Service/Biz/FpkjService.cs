/*
 * Partial Service class for invoice issuing: doService hands the request string straight to doKp
 * and returns its reply unchanged. It also holds a static lock object and delay value shared by
 * all instances, two per-instance FpManager objects, and thin wrappers that pass node reading and
 * buyer-name handling to ServiceCommon.
 */
using core.Service.Biz.FPKJ;
using core.Service.Common;
using fensatia.Fwkp.Fptk;
using log4net;
using core.Util;
using System.Windows.Forms;
using System.Xml;
using Aisino.FTaxBase;
using Aisino.Fwkp.BusinessObject;
using Newtonsoft.Json.Linq;
using core.Common;
using Newtonsoft.Json;

namespace core.Service.Biz
{
    partial class FpkjService : Service
    {
        private static readonly ILog log = LogUtil.GetLogger<FpkjService>();
        private FpManager fpm = new FpManager();
        private static readonly object lo = new object();
        private static int KP_DELAY_TIME = 0;

        private Aisino.FTaxBase.TaxCard taxCard;

        #region 公用接口

        private FpManager fm = new FpManager();
        private static readonly string BIZ_NAME = "DZFP_KJ";//业务名
        private static readonly string BIZ_CODE = "001-001";//业务代码

        public override void onCreate()
        {
        }

        /// <summary>
        /// Builds the FPKJ failure reply with yylxdm 1; code and msg are concatenated into the
        /// element text as given, so they must not contain XML markup characters.
        /// </summary>
        private string GetErrorReturnXml(string code, string msg)
        {
            return "<business comment=\"开票明细返回\" id=\"FPKJ\"><body yylxdm=\"1\"><returncode>" + code + "</returncode><returnmessage>" + msg + "</returnmessage></body></business>";
        }

        public override string doService(string args)
        {
            return doKp(args);
        }

        #endregion 发票开票相关工作

        #region 生成发票开具请求报文


        private string _NotNull(XmlNode obj)
        {
            return ServiceCommon._NotNull(obj);
        }

        #endregion 生成发票开具请求报文

        #region 其它发票的方法

        private string getJmGfmc(string fpdm, string fphm, string gfmc)
        {
            return ServiceCommon.getJmGfmc(fpdm, fphm, gfmc);
        }
        #endregion
    }
}
