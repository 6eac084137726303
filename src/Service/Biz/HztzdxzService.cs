/*
 * Service subclass with an empty onCreate; each instance keeps a result string and the
 * executable's startup folder, while the log4net logger is static and shared by all instances.
 */
using core.Common;
using core.Service.Common;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Aisino.FTaxBase;
using log4net;
using core.Util;
using System.Security.Cryptography;
using System.Resources;
using System.Security.Cryptography.X509Certificates;

namespace core.Service.Biz
{
    class HztzdxzService : Service
    {
        private string ret = null;
        private string exePath = Application.StartupPath;
        private static readonly ILog log = LogUtil.GetLogger<HztzdxzService>();
        public override void onCreate()
        {
        }
    }
}
