using System;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TouchSeries_O2OAPI_ServiceStack.lib
{
    /// <summary>
    /// Extracts the port from the MySelfHostIPAddress_Init app setting by matching a colon, digits
    /// and a slash.
    /// </summary>
    public static class ApiUrlHelper 
    {
        private const string MYSELFHOST_IPADDRESS_INIT = "MySelfHostIPAddress_Init";

        /// <summary>
        /// 從config檔取出Port
        /// </summary>
        /// <returns>port number string</returns>
        public static String GetPortNumberStringFromConfig()
        {
            string CfgUrlMySelf = System.Configuration.ConfigurationManager.AppSettings[MYSELFHOST_IPADDRESS_INIT].ToString();

            string portNumber = string.Empty;

            #region 不限定為http而是取出所有port號
            string pattern = @":([0-9]+)/";
            Match match = Regex.Match( CfgUrlMySelf, pattern );
            if (match.Groups.Count > 0)
            {
                CaptureCollection groupCaptureCollection = match.Groups[ 1 ].Captures;
                if (groupCaptureCollection.Count > 0)
                {
                    portNumber = groupCaptureCollection[ 0 ].Value;
                }
            }
            #endregion

            return portNumber;
        }

    }
}
