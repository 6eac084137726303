/*
 * doService returns null at once while a new thread waits 500 ms and then calls btnClose on the
 * main form, so the method has already returned when closing begins.
 */
using log4net;
using System;
using System.Threading;

namespace core.Service.Biz
{
    class CloseAppService : Service
    {
        private static readonly ILog log = core.Util.LogUtil.GetLogger<CloseAppService>();
        public override void onCreate()
        {
        }

        public override String doService(String args)
        {
            new Thread(() =>
            {
                // Any exception from closing is caught and dropped here; left uncaught on this
                // thread it would end the process.
                try
                {
                    Thread.Sleep(500);
                    core.Frm.FormMain.Me.btnClose();
                }
                catch (Exception)
                {
                }
            }).Start();

            return null;
        }
    }
}
