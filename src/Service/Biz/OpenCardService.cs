/*
 * Service subclass whose setNetStatus records a registration flag by writing it as key zcflg in
 * section netconf of EnvConfig.ini under FormMain.Me.PykStartupPath; the FpManager and the
 * RegChecked flag are static, so all instances share them.
 */
using core.Common;
using core.Frm;
using core.Service.Common;
using fensatia.Fwkp.Fptk;
using log4net;
using core.Util;
using Newtonsoft.Json.Linq;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace core.Service.Biz
{
    class OpenCardService : Service
    {
        private string pubkey;
        private static readonly ILog log = LogUtil.GetLogger<OpenCardService>();
        private static FpManager fpm = new FpManager();
        private string limitDate = null;
        private static bool RegChecked = false;
        private string NET_STATUS_FILE = "EnvConfig.ini";
        public override void onCreate()
        {
        }

        //设置网络状态标志
        private void setNetStatus(string flag)
        {
            // The path is rebuilt on each call from the main form's startup folder, so FormMain.Me
            // has to be set before this runs.
            string iniPath = FormMain.Me.PykStartupPath + "\\" + NET_STATUS_FILE;
            IniHelper.SetValue("netconf", "zcflg", flag, iniPath);
        }
    }
}
