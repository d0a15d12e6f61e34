/*
 * Entry point on an STA thread: turns on visual styles and TextRenderer-based default text
 * drawing, then runs FrmMain until that window closes.
 */
using System;
using System.Windows.Forms;
using Talrorio.Depot.UI;

namespace Talrorio.Depot
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmMain());
        }
    }
}
