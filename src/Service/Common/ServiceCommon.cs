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
using Aisino.Fwkp.CommonLibrary;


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
        public static string GetString(byte[] byte_0)
        {
            return Encoding.GetEncoding("GB18030").GetString(byte_0);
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
    }
}
