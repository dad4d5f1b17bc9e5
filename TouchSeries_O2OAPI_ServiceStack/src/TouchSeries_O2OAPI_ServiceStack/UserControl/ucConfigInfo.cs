using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace TouchSeries_O2OAPI_ServiceStack.UserControl
{
    public partial class ucConfigInfo : XtraUserControl
    {
        /// <summary>
        /// This key is declared here but only MySelfHostIPAddress is read below; the port helper
        /// reads the _Init key instead.
        /// </summary>
        private const string APPSETTING_MYSELFHOST_IPADDRESS_INIT = "MySelfHostIPAddress_Init";
        private const string APPSETTING_MYSELFHOST_IPADDRESS_LOCALHOST = "MySelfHostIPAddress";

        public ucConfigInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 根據 LayoutControlItem裡面的Control Name 來隱藏 LCI
        /// </summary>
        /// <param name="controlName">Control Name</param>
        public void HideLayoutControl(string controlName)
        {
            // First() throws if no control with this name exists anywhere under the user control,
            // since the search is recursive.
            Control c = this.Controls.Find(controlName, true).First();
            // GetItemByControl returns null for a control not hosted in layoutControl1, so the
            // next line would then throw.
            DevExpress.XtraLayout.LayoutControlItem LCI = layoutControl1.GetItemByControl(c);
            LCI.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
        }

        public void SetTextBoxText()
        {
            //1. Customer and Solution Provider
            string SolutionProviderCompanyName = System.Configuration.ConfigurationManager.AppSettings["SolutionProviderCompanyName"].ToString();
            // These AppSettings reads sit outside the try, so a missing key throws from ToString
            // and stops the whole method.
            string CustomerName = System.Configuration.ConfigurationManager.AppSettings["CustomerName"].ToString();

            string textTemplate = @"{0}";
            string newText = string.Format(textTemplate, CustomerName);
            tb_CustomerName.Text = newText;

            textTemplate = @"{0}";
            newText = string.Format(textTemplate, SolutionProviderCompanyName);
            tb_SolutionProvider.Text = newText;
            //2. DatabaseName and ConnectionString
            try
            {
                // Missing TouchO2O entry, or a string SqlConnectionStringBuilder cannot parse,
                // lands in the catch below, so the remaining fields are still filled.
                string thestring = ConfigurationManager.ConnectionStrings[ "TouchO2O" ].ConnectionString;
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder( thestring );
                string database = builder.InitialCatalog;
                
                textTemplate = @"{0}";
                newText = String.Format( textTemplate, database );
                tb_DatabaseName.Text = newText;
                
                // This is the builder's normalized form of the string, which can differ in key
                // order and spelling from the raw config value.
                string connectionString = builder.ConnectionString;
                tb_ConnectionString.Text = connectionString;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show( "Error in reading connection string. Exception: " + ex.Message );
            }
            
            //3. Folder Path
            textTemplate = @"{0}";
            // ApplicationBase is the folder the AppDomain loads from, normally the folder of the
            // running executable.
            string folderPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            newText = string.Format(textTemplate, folderPath);
            tb_AppDic.Text = newText;

            //4. Web API URL
            string s = System.Configuration.ConfigurationManager.AppSettings[APPSETTING_MYSELFHOST_IPADDRESS_LOCALHOST].ToString() ;
            textTemplate = @"{0}";
            newText = string.Format(textTemplate, s );
            tb_WebApiUrl.Text = newText;
        }



        /// <summary>
        /// SetTextBoxIsEnable
        /// </summary>
        /// <param name="isEnabled"></param>
        public void SetTextBoxIsEnable(bool isEnabled)
        {

            bool isReadOnly = !isEnabled;
            
            // GetAll matches the exact type, so subclasses of TextEdit, such as ButtonEdit, are
            // not touched here.
            IEnumerable<Control> collection = this.GetAll( this, typeof( TextEdit ) );
            foreach( TextEdit item in collection )
            {
                // The install folder stays read-only even when editing is enabled.
                if( item.Name.Equals( "tb_AppDic" ) )
                {
                    item.ReadOnly = true;
                }
                else
                {
                    item.ReadOnly = isReadOnly;
                }
            }
        }
        
        /// <summary>
        /// 找到所有 UserControl 當中的控制項
        /// </summary>
        /// <param name="control"></param>
        /// <param name="type">要找的控制項型別</param>
        /// <returns></returns>
        private IEnumerable<Control> GetAll( Control control, Type type )
        {
            var controls = control.Controls.Cast<Control>();

            // Recursion is depth first: descendants come before the direct children in the result.
            return controls.SelectMany( ctrl => GetAll( ctrl, type ) )
              .Concat( controls ).Where( c => c.GetType() == type );
        }
    }
}
