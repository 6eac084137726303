/*
 * Exposes the placeholder goods name "详见清单" and a static GetZzsZyfp that passes its arguments to
 * FpkjByFpxx.BuildFpxx, inserting FPHXZ.No between zyfplx and hsjbz.
 */
using core.Common;
using core.Service.Biz.FPKJ.BuildBy;
using core.Service.Common;
using Aisino.Fwkp.BusinessObject;
using System.Windows.Forms;
using System.Xml;
using log4net;
using core.Util;

namespace core.Service.Biz.FPKJ
{
    class ZzsZyfp
    {
        private static readonly ILog log = LogUtil.GetLogger<ZzsZyfp>();
        public static readonly string FSFP_QD_SPMC = "详见清单";
        public static Fpxx GetZzsZyfp(XmlDocument xmlDoc, string fpdm, string fphm, string xfsh, string xfmc, int zyfplx, string hsjbz, FPLX _fplx)
        {
            return FpkjByFpxx.BuildFpxx(xmlDoc, fpdm, fphm, xfsh, xfmc, zyfplx, FPHXZ.No, hsjbz, _fplx);
        }
    }
}
