/*
 * Builds the main window in code: the configuration view, a read-only licence text box and a row
 * of two buttons that open modal dialogs. It resolves services from the running ServiceStack host,
 * so it must be created after the host has started.
 */
using System.Configuration;
using System.Windows.Forms;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack_SelfHost.ServiceModel.POCO;
using TouchSeries_O2OAPI_ServiceStack.UserControl;

namespace TouchSeries_O2OAPI_ServiceStack
{
    /// <summary>
    /// Main window: the running configuration, the licence state, and the settings and access-right screens.
    /// </summary>
    public class MainForm : Form
    {
        public MainForm()
        {
            Text = "TouchSeries O2O API";
            Width = 800;
            Height = 600;

            var configInfo = new ucConfigInfo { Name = "ucConfigInfo", Dock = DockStyle.Fill };
            configInfo.SetTextBoxText();

            var licenseInfo = new TextBox { Name = "tb_LicenseInfo", Multiline = true, ReadOnly = true, Dock = DockStyle.Bottom, Height = 120 };
            // Filled once at construction and not refreshed while the window stays open.
            licenseInfo.Text = HostContext.Resolve<ISmartLicenseManager>().PrintLicenseInfoError().ToString();

            var btnSetting = new Button { Name = "btn_Setting", Text = "Settings", AutoSize = true };
            btnSetting.Click += (sender, e) => OpenSetting();
            var btnAccessRight = new Button { Name = "btn_AccessRight", Text = "API User Access Right", AutoSize = true };
            btnAccessRight.Click += (sender, e) => OpenAccessRight();

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { btnSetting, btnAccessRight });

            Controls.Add(configInfo);
            Controls.Add(licenseInfo);
            Controls.Add(buttons);
        }

        private void OpenSetting()
        {
            using (var form = new ConfigurationSetupForm())
            {
                form.ShowDialog(this);
                // Checked after the modal dialog closes; Application.Restart then restarts the
                // whole process.
                if (form.RequiredRestart)
                {
                    Application.Restart();
                }
            }
        }

        private void OpenAccessRight()
        {
            var authRepo = HostContext.AppHost.Resolve<IAuthRepository>();
            // Looks up the account named by the WebAPIUsername app setting; the lookup must find a
            // user, since its Id is read without a null check.
            var apiUser = authRepo.GetUserAuthByUserName(ConfigurationManager.AppSettings["WebAPIUsername"]);
            using (var form = new AccessRightMaintenanceFrm(apiUser.Id.ToString()))
            {
                form.ShowDialog(this);
            }
        }
    }
}
