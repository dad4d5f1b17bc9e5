/*
 * Loads the API's settings from the executable's configuration file into the form's text boxes and
 * writes edited values back. When the form is shown, a nested Controller fills the boxes from
 * appSettings and the "TouchO2O" connection string, and takes the port number from the stored
 * listen URL. Save trims every box, builds the listen URL from the port, adds a trailing slash to
 * the external URL if needed, writes both config sections, sets RequiredRestart and closes. The
 * Controller's static helpers keep no state; an instance holds only the form, so it can fill the
 * boxes.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Diagnostics.Contracts;

namespace TouchSeries_O2OAPI_ServiceStack
    {
    public partial class ConfigurationSetupForm : SelreVik.basedClass.smartScreenBase
        {
        /// <summary>
        /// Becomes true only after a successful save, so code that opened the form can check it
        /// once the form has closed and decide whether to restart.
        /// </summary>
        public bool RequiredRestart { get; private set; }

        public ConfigurationSetupForm ( )
            {
            InitializeComponent ( );
            RequiredRestart = false;
            }

        private void ConfigurationSetupForm_Shown ( object sender , EventArgs e )
            {
            // Loading happens on Shown rather than in the constructor, so the controls already
            // exist when the values are filled in.
            Controller controller = new Controller ( this );
            controller.SetTextBoxText ( );
            }

        private void btn_Save_Click ( object sender , EventArgs e )
            {
            string customerName = tb_CustomerName.Text.Trim ( );
            string solutionProvider = tb_SolutionProvider.Text.Trim ( );
            string connectionString = tb_ConnectionString.Text.Trim ( );
            string portNumber = tb_PortNumber.Text.Trim ( );
            string externalIP = tb_ExternalIP.Text.Trim ( );

            string webUrl = externalIP;
            string webUrl_init = Controller.GetWebUrlInitByPortNumber ( portNumber );

            try
                {
                // The external URL is the only value checked: a blank or whitespace value throws
                // here, and the handler returns before anything is written.
                webUrl = Controller.CheckUrlEndWithForwardSlash ( webUrl );
                }
            catch ( ArgumentException aex )
                {
                MessageBox.Show ( "ArgumentException Error thrown. " + aex.Message );
                return;
                }

            // Values are written as typed, apart from trimming; only the external URL has been
            // normalized.
            Controller.SaveSetting ( customerName , solutionProvider , connectionString , webUrl , webUrl_init );

            MessageBox.Show ( "Setting saved. Application required restart." );

            // Set after the save call returns, so an exception thrown while saving leaves it
            // false.
            RequiredRestart = true;
            Close ( );
            }

        private void btn_Exit_Click ( object sender , EventArgs e )
            {
            // Exit closes the form without saving, and RequiredRestart stays false. Close, not
            // Dispose: Mono leaves the owner window disabled when a modal form is disposed.
            Close ( );
            }

        #region ======= The Controller Class =====

        /// <summary>
        /// Nested so it can reach the form's private text boxes through _form.
        /// </summary>
        private class Controller
            {
            private ConfigurationSetupForm _form;

            public Controller ( ConfigurationSetupForm form )
                {
                _form = form;
                }

            /// <summary>
            /// Fills each box from the current configuration. Only the connection string read is
            /// guarded, so a failure there shows a message and the remaining boxes are still
            /// filled.
            /// </summary>
            public void SetTextBoxText ( )
                {
                // SolutionProviderCompanyName	
                string SolutionProviderCompanyName = ConfigurationManager.AppSettings [ "SolutionProviderCompanyName" ].ToString ( );
                string CustomerName = ConfigurationManager.AppSettings [ "CustomerName" ].ToString ( );

                // The file version read here is not placed in any box.
                Assembly assembly = Assembly.GetExecutingAssembly ( );
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo ( assembly.Location );
                string currentApplicationVersion = fileVersionInfo.FileVersion;

                _form.tb_CustomerName.Text = CustomerName;

                _form.tb_SolutionProvider.Text = SolutionProviderCompanyName;

                // connection string
                try
                    {
                    string web_ConnectionString = ConfigurationManager.ConnectionStrings [ "TouchO2O" ].ConnectionString;
                    // Passing the value through SqlConnectionStringBuilder shows it in the
                    // builder's normalized keyword form, not exactly as stored.
                    SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder ( web_ConnectionString );
                    _form.tb_ConnectionString.Text = builder.ConnectionString;
                    }
                catch ( Exception ex )
                    {
                    MessageBox.Show ( "Error in reading connection string. Exception:" + ex.Message );
                    }

                // web port number
                string portNumber = GetPortNumberString ( );
                _form.tb_PortNumber.Text = portNumber;

                string externalIP = ConfigurationManager.AppSettings [ "MySelfHostIPAddress" ].ToString ( );
                _form.tb_ExternalIP.Text = externalIP;
                }

            private string GetPortNumberString ( )
                {
                string MySelfHostIPAddress_Init = ConfigurationManager.AppSettings [ "MySelfHostIPAddress_Init" ].ToString ( );
                string portNumberString = string.Empty;

                string pattern = @":([0-9]+)/";
                Match match = Regex.Match ( MySelfHostIPAddress_Init , pattern );
                if ( match.Groups.Count > 0 )
                    {
                    CaptureCollection captures = match.Groups [ 1 ].Captures;

                    if ( captures.Count > 0 )
                        {
                        portNumberString = captures [ 0 ].Value;
                        }
                    }

                return portNumberString;
                }

            public static string CheckUrlEndWithForwardSlash ( string url )
                {
                if ( string.IsNullOrWhiteSpace ( url ) ) throw new ArgumentException ( "Url is empty." );
                string lastCharOfUrl = url.Substring ( url.Length - 1 );
                if ( !lastCharOfUrl.Equals ( "/" ) )
                    {
                    url += "/";
                    }
                return url;
                }

            /// <summary>
            /// Writes the four appSettings values in one save, then saves the connection string
            /// separately. Each step opens the config file again, so the second step reads what the
            /// first one saved.
            /// </summary>
            public static void SaveSetting ( string customerName , string solutionProvider , string connectionString , string webApiUrl , string webUrl_init )
                {
                Dictionary<string , string> dict = new Dictionary<string , string> ( );
                dict.Add ( "CustomerName" , customerName );
                dict.Add ( "SolutionProviderCompanyName" , solutionProvider );
                dict.Add ( "MySelfHostIPAddress_Init" , webUrl_init );
                dict.Add ( "MySelfHostIPAddress" , webApiUrl );
                UpdateAppSetting ( dict );

                SaveConnectionString ( connectionString );
                }

            private static void SaveConnectionString ( string connectionString )
                {
                var operConfig = ConfigurationManager.OpenExeConfiguration ( ConfigurationUserLevel.None );

                ConnectionStringsSection connStrSection = (ConnectionStringsSection)operConfig.GetSection ( "connectionStrings" );
                if ( null != connStrSection )
                    {
                    // Only the existing "TouchO2O" entry is updated; no entry is added.
                    connStrSection.ConnectionStrings [ "TouchO2O" ].ConnectionString = connectionString;
                    operConfig.Save ( );
                    // The refresh drops the cached section, so later ConfigurationManager reads in
                    // this process return the saved value.
                    ConfigurationManager.RefreshSection ( "connectionStrings" );
                    }
                }

            /// <summary>
            /// Update the setting.
            /// </summary>
            /// <param name="keyValuePairs"></param>
            public static void UpdateAppSetting ( Dictionary<string , string> keyValuePairs )
                {
                var operConfig = ConfigurationManager.OpenExeConfiguration ( ConfigurationUserLevel.None );

                foreach ( var keyPair in keyValuePairs )
                    {
                    var key = keyPair.Key;
                    var value = keyPair.Value;
                    // This only replaces the value of keys that already exist in the appSettings
                    // section.
                    operConfig.AppSettings.Settings [ key ].Value = value;
                    }

                operConfig.Save ( );

                // Without this refresh, ConfigurationManager.AppSettings would keep returning the
                // values that were cached before the save.
                ConfigurationManager.RefreshSection ( "appSettings" );
                }

            public static string GetWebUrlInitByPortNumber ( string portNumber )
                {
                return string.Format ( "http://*:{0}/" , portNumber );
                }

            public static string GetWebApiUrlByPortNumber ( string portNumber )
                {
                return string.Format ( "http://localhost:{0}/" , portNumber );
                }
            }

        #endregion
        }
    }
