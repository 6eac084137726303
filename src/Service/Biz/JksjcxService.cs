/*
 * Part of a partial Service class whose doService ignores its argument and returns the string that
 * queryCertDate builds, with a class-wide logger beside it.
 */
using System;
using fensatia.Fwkp.Bsgl;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using core.Common;
using core.Service.Common;
using log4net;
using core.Util;

namespace core.Service.Biz
{
    partial class JksjcxService : Service
    {
        private static readonly ILog log = LogUtil.GetLogger<JksjcxService>();
        private string ret = null;

        /// <summary>
        /// Created with each service instance, so its state is not shared between instances.
        /// </summary>
        private TaxStateWrapper taxStateWrapper = new TaxStateWrapper();


        public override void onCreate()
        {
        }

       

        public override string doService(String args)
        {
            return queryCertDate();
        }
    }
}
