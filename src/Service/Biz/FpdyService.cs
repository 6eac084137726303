/*
 * Service subclass with a thread field and a static helper that finds an open form whose title
 * contains the print caption and keeps it above other windows.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace core.Service.Biz
{
    class FpdyService : Service
    {
        private Thread deamon;

        private static readonly log4net.ILog log;

        public override void onCreate()
        {
        }

        private static void BringPrintFormToFront()
        {
            try
            {
                // Scans every 100 ms with no time limit until a matching form appears; an
                // exception ends the loop silently.
                while (true)
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        if (form.Text.Contains("打印"))
                        {
                            // Only the first matching form is raised.
                            form.TopMost = true;
                            return;
                        }
                    }
                    Thread.Sleep(100);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
