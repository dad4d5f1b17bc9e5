/*
 * Makes sure the executable's config file has WebAPIUsername and WebAPIPassword app settings. Any
 * missing key is written with a default value and the file is saved. Afterwards the appSettings
 * section is refreshed so later reads see the new entries. One instance is created lazily on the
 * first GetInstance call and reused.
 */
using System.Configuration;

namespace TouchSeries_O2OAPI_ServiceStack.lib
{
    public class AppSettingValidation
    {
        private static AppSettingValidation _instance;

        private const string APPSETTINGKEY_WEBAPI_USERNAME = "WebAPIUsername";
        private const string APPSETTINGKEY_WEBAPI_PASSWORD = "WebAPIPassword";

        public static AppSettingValidation GetInstance()
        {
            if(_instance == null)
            {
                _instance = new AppSettingValidation();
            }

            return _instance;
        }

        public void ValidateAppSettingValues()
        {
            ValidateUserValue();
        }

        private void ValidateUserValue()
        {
            CheckConfigValue(APPSETTINGKEY_WEBAPI_USERNAME, "smart");
            CheckConfigValue(APPSETTINGKEY_WEBAPI_PASSWORD, "<DEFAULT_WEBAPI_PASSWORD>");

            // Without this refresh, ConfigurationManager.AppSettings would keep its cached copy
            // and would not return the defaults just saved.
            ConfigurationManager.RefreshSection("appSettings");
        }

        private void CheckConfigValue(string key, string defaultValue)
        {
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Presence is checked on the cached AppSettings rather than the opened file, and only
            // a null counts as missing, so a key set to an empty value is left as it is.
            if (ConfigurationManager.AppSettings[key] == null)
            {
                configuration.AppSettings.Settings.Add(key, defaultValue);
                configuration.Save(ConfigurationSaveMode.Modified);
            }
        }
    }
}
