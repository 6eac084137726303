/*
 * Static helpers for the service layer. They hold a code-table version with its getter, decode
 * GB18030 bytes to text, and return the product version from ProductName.innerVersion.
 */
using System.Text;
using System.Security.Cryptography;
using System.Web.Script.Serialization;
using Aisino.FTaxBase;
using Aisino.Framework.Plugin.Core.Util;
using Aisino.Fwkp.BusinessObject;
using log4net;
using Aisino.Framework.Dao;
using core.Util;
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;


namespace core.Service.Common
{
    class ServiceCommon
    {
        /// <summary>
        /// 编码表版本号
        /// </summary>
        public static string bmb_ver;
        public static bool zcFlag = false;
        public static int funcType;
        private static readonly ILog log = LogUtil.GetLogger<ServiceCommon>();
        private static string[] code = new string[] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" };

        /// <summary>
        /// Looks up the GB18030 encoding by name on each call. A null array makes GetString throw.
        /// </summary>
        public static string GetString(byte[] bytes)
        {
            return Encoding.GetEncoding("GB18030").GetString(bytes);
        }

        /// <summary>
        /// Returns bmb_ver as last assigned. It is null until something sets it.
        /// </summary>
        public static string getbmbbbh()
        {
            return bmb_ver;
        }

        public static string GetProductVersion()
        {
            return ProductName.innerVersion;
        }

        public static string _NotNull(XmlNode obj)
        {
            return obj == null ? "" : obj.InnerText;
        }

        /// <summary>
        /// 购方名称加密：GB18030 字节与发票代码号码的 MD5 逐字节异或后转 Base64
        /// </summary>
        public static string getJmGfmc(string fpdm, string fphm, string gfmc)
        {
            byte[] key = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(fpdm + fphm));
            byte[] b = ToolUtil.GetBytes(gfmc);
            for (int i = 0; i < b.Length; i++)
            {
                b[i] ^= key[i % key.Length];
            }
            return Convert.ToBase64String(b);
        }

        /// <summary>
        /// 本地商品编码表中编码为 flbm 的行
        /// </summary>
        public static DataTable GetBmxx(string flbm)
        {
            return BaseDAO.QueryDataTable("SELECT * FROM SPBM WHERE BM = @BM", new Dictionary<string, object> { { "@BM", flbm } });
        }

        public static FPLX ChgFplx(string fplxdm)
        {
            switch (fplxdm)
            {
                case "004": return FPLX.ZYFP;
                case "007": return FPLX.PTFP;
                case "005": return FPLX.JDCFP;
                case "006": return (FPLX)42;
                case "009": return FPLX.HYSLDZYFP;
                case "025": return FPLX.JSFP;
                case "026": return FPLX.DZFP;
                default: throw new Exception("发票类型代码有误：" + fplxdm);
            }
        }

        /// <summary>
        /// 密文：卡中以 Base64 存放
        /// </summary>
        public static string DeMw(string mw)
        {
            return string.IsNullOrEmpty(mw) ? "" : ToolUtil.GetString(Convert.FromBase64String(mw));
        }
    }
}
