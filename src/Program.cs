/*
 * Runs the Windows Forms message loop with FormMain as the main window.
 */
using System;
using System.Windows.Forms;
using core.Frm;

namespace core
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new FormMain());
        }
    }
}
