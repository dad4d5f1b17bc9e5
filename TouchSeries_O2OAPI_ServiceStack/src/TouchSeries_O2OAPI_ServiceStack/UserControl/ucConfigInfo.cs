/*
 * Fills a settings panel's text editors from the application config file and the running
 * AppDomain, and switches them between editable and read-only. SetTextBoxText reads two app
 * settings, the "TouchO2O" connection string, the application base folder and a self-host address
 * setting. SetTextBoxIsEnable walks the control tree through GetAll and sets ReadOnly on each
 * plain TextEdit it finds, always keeping the application folder box read-only. HideLayoutControl
 * hides the layout item that wraps a named control.
 */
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
            // The search is recursive, so editors nested inside layoutControl1 are found; First
            // throws InvalidOperationException when no control has that name.
            Control control = this.Controls.Find(controlName, true).First();
            // Hiding the wrapping LayoutControlItem rather than the editor removes its caption and
            // row space too, and the layout closes the gap.
            DevExpress.XtraLayout.LayoutControlItem layoutItem = layoutControl1.GetItemByControl(control);
            layoutItem.Visibility = DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
        }

        public void SetTextBoxText()
        {
            //1. Customer and Solution Provider
            string SolutionProviderCompanyName = System.Configuration.ConfigurationManager.AppSettings["SolutionProviderCompanyName"].ToString();
            // Both lookups call ToString on the indexer result, which is null for an absent key;
            // the exception then escapes before any box is filled, because these lines sit outside
            // the try below.
            string CustomerName = System.Configuration.ConfigurationManager.AppSettings["CustomerName"].ToString();

            tb_CustomerName.Text = CustomerName;

            tb_SolutionProvider.Text = SolutionProviderCompanyName;
            //2. DatabaseName and ConnectionString
            try
            {
                // A missing "TouchO2O" entry or a malformed string throws here or in the builder;
                // the catch shows a message, leaves both database boxes unchanged and lets steps 3
                // and 4 still run.
                string configConnectionString = ConfigurationManager.ConnectionStrings[ "TouchO2O" ].ConnectionString;
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder( configConnectionString );
                tb_DatabaseName.Text = builder.InitialCatalog;
                
                // The builder re-emits a normalized string, so "server=x;database=y" in config is
                // shown as "Data Source=x;Initial Catalog=y".
                tb_ConnectionString.Text = builder.ConnectionString;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show( "Error in reading connection string. Exception: " + ex.Message );
            }
            
            //3. Folder Path
            // ApplicationBase is the folder the AppDomain loads from, normally the folder of the
            // running executable.
            tb_AppDic.Text = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;

            //4. Web API URL
            tb_WebApiUrl.Text = System.Configuration.ConfigurationManager.AppSettings[APPSETTING_MYSELFHOST_IPADDRESS_LOCALHOST].ToString() ;
        }



        /// <summary>
        /// SetTextBoxIsEnable
        /// </summary>
        /// <param name="isEnabled"></param>
        public void SetTextBoxIsEnable(bool isEnabled)
        {

            bool isReadOnly = !isEnabled;
            
            // GetAll matches the exact type TextEdit, so the cast in the loop cannot fail, and
            // subclasses of TextEdit are not touched.
            IEnumerable<Control> collection = this.GetAll( this, typeof( TextEdit ) );
            foreach( TextEdit item in collection )
            {
                // The application folder comes from the running process, so it stays read-only
                // whatever the flag.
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

            // Descendants are collected first, then the direct children, and only then filtered by
            // exact type; for this control the six editors inside layoutControl1 are returned.
            return controls.SelectMany( ctrl => GetAll( ctrl, type ) )
              .Concat( controls ).Where( c => c.GetType() == type );
        }
    }
}
