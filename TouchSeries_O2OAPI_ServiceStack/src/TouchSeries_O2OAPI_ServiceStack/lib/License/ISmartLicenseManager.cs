/*
 * Defines a license checker's contract: status flags and a mode that ReadLicense fills in, plus a
 * text report of what is missing.
 */
using System.Text;

namespace TouchSeries_O2OAPI_ServiceStack.lib.License
{
    public interface ISmartLicenseManager
    {
        bool IsLicensed { get;  set; }
        bool HasCoverPlus{ get;  set; }
        bool IsCoverPlusIsActive { get;  set; }
        SmartLicenseMode LicenseMode { get; set; }
        void ReadLicense();
        StringBuilder PrintLicenseInfoError();
    }

    /// <summary>
    /// None is the zero value, so an unset mode reads as None.
    /// </summary>
    public enum SmartLicenseMode
    {
        None = 0,
        Licensed = 1,
        Evaluation = 2
    }
}
