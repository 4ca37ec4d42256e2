/*
 * Sets up file logging under the licence home's Log folder, then runs the main form that lists the
 * licences.
 */
using System;
using System.IO;
using System.Windows.Forms;
using RalneVia;
using Miranda.Utility.Log;

namespace PRIRORIOLicenseManager
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            string logFilePath = Path.Combine(LicenseDefine.GetTALLETRALicenseHome(), "Log");
            string logFileName = Path.ChangeExtension(Application.ProductName, ".log");
            // The log is named after the product with a .log extension, rotates at 1 MB and keeps
            // five older files.
            LogWriter.Initialize(logFilePath, logFileName, 1, 5);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain());
        }
    }
}
