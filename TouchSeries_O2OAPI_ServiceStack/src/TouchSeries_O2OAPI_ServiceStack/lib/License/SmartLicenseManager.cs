/*
 * Works out whether the API runs licensed or in evaluation mode. ReadLicense asks
 * SmartLicenseWebAPIReader for three checks and stores each in a flag. It then derives LicenseMode
 * from those flags, so the flags must be set before SetLicenseMode runs. PrintLicenseInfoError
 * turns the same flags into a readable report.
 */
using System.Text;
using POCO = ServiceStack_SelfHost.ServiceModel.POCO;

namespace TouchSeries_O2OAPI_ServiceStack.lib.License
{
    public class SmartLicenseManager : POCO.ISmartLicenseManager
    {
        public bool IsPOSWebAPIModuleLicensed { get; set; }
        public bool HasCoverPlus { get; set; }
        public bool IsCoverPlusIsActive { get; set; }
        public POCO.SmartLicenseMode LicenseMode { get; set; }

        /// <summary>
        /// Reading here means a new instance already holds the flags and mode; calling ReadLicense
        /// again refreshes them.
        /// </summary>
        public SmartLicenseManager()
        {
            ReadLicense();
        }

        public void ReadLicense()
        {
            ReadLicenseWebAPIReader();
            SetLicenseMode();
        }

        /// <summary>
        /// Reports the flags as last read; when all three are true, the report holds only the
        /// heading and a blank line.
        /// </summary>
        public StringBuilder PrintLicenseInfoError()
        {
            var sbLicenseInfo = new StringBuilder();
            sbLicenseInfo.AppendLine("POS Api license info:");
            sbLicenseInfo.AppendLine();
            if (!IsPOSWebAPIModuleLicensed) sbLicenseInfo.AppendLine("- License file do not have POS O2O API license.");
            if (!HasCoverPlus) sbLicenseInfo.AppendLine("- Invalid CoverPlus.");
            if (!IsCoverPlusIsActive) sbLicenseInfo.AppendLine("- CoverPlus is expired.");
            if (!IsPOSWebAPIModuleLicensed || !HasCoverPlus || !IsCoverPlusIsActive)
            {
                sbLicenseInfo.AppendLine();
                sbLicenseInfo.AppendLine("API Program will now run in evaluation mode. A limited amount of transactions will be processed by the API.");
            }

            return sbLicenseInfo;
        }

      
        private void ReadLicenseWebAPIReader()
        {
            var slr = new SmartLicenseWebAPIReader();

            var isLicenseActive = slr.IsLicenseActive();
            IsPOSWebAPIModuleLicensed = isLicenseActive;

            var hasCoverPlus = slr.CheckCoverPlus();
            HasCoverPlus = hasCoverPlus;

            IsCoverPlusIsActive = slr.CheckCoverPlusIsActive();
        }

        private void SetLicenseMode()
        {
            // All three checks must pass; for example, a licensed module with expired CoverPlus
            // still falls back to Evaluation.
            if (IsPOSWebAPIModuleLicensed && HasCoverPlus && IsCoverPlusIsActive)
            {
                LicenseMode = POCO.SmartLicenseMode.Licensed;
            }
            else
            {
                LicenseMode = POCO.SmartLicenseMode.Evaluation;
            }
        }
    }
}
