// Stand-in for SLR.SmartLicenseReader (the Smart licence-file reader): it finds no licence and refuses every check.
namespace SLR
{
    public class SmartLicenseReader
    {
        public bool FindLicenseByName(string productName) => false;
        public bool POS_Web_API() => false;
        public bool CoverIsCoverPlus() => false;
        public int CoverDaysToExpire() => 0;
    }
}
