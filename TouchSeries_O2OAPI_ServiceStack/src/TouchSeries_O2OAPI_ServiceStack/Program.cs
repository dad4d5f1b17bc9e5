using System;
using System.Configuration;
using System.Windows.Forms;
using ServiceStack_SelfHost;

namespace TouchSeries_O2OAPI_ServiceStack
{
    static class Program
    {
        /// <summary>
        /// Starts the web API on the address in MySelfHostIPAddress_Init, then shows the main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            using (var appHost = new AppHost())
            {
                appHost.Init();
                appHost.Start(ConfigurationManager.AppSettings["MySelfHostIPAddress_Init"]);
                Application.Run(new MainForm());
            }
        }
    }
}
