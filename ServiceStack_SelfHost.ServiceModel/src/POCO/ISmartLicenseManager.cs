/*
 * Contract for license state: module and CoverPlus flags, a SmartLicenseMode, ReadLicense, and
 * PrintLicenseInfoError, which returns its error text in a StringBuilder.
 */
#region Using
using System.Text;
#endregion

namespace ServiceStack_SelfHost.ServiceModel.POCO
{
    public interface ISmartLicenseManager
    {
        bool IsPOSWebAPIModuleLicensed { get; set; }
        bool HasCoverPlus { get; set; }
        bool IsCoverPlusIsActive { get; set; }
        SmartLicenseMode LicenseMode { get; set; }
        void ReadLicense();
        StringBuilder PrintLicenseInfoError();
    }

    /// <summary>
    /// Fixed values 0 to 2 keep stored numbers tied to the same mode.
    /// </summary>
    public enum SmartLicenseMode
    {
        None = 0,
        Licensed = 1,
        Evaluation = 2
    }
}
