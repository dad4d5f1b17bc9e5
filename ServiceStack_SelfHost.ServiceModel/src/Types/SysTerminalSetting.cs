/*
 * Holds per-terminal settings: a text flag that is read through GetIsScanPrintCut, and a
 * ScanPaperFeed number.
 */
namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class SysTerminalSetting
    {
        public string Terminal { get; set; }

        public string IsScanPrintCut { get; set; }

#pragma warning disable IDE1006 // Naming Styles
        /// <summary>
        /// Returns true for Y or y; null or any other text gives false.
        /// </summary>
        public bool GetIsScanPrintCut()
#pragma warning restore IDE1006 // Naming Styles
        {
            return this.IsScanPrintCut?.ToUpper() == "Y";
        }

        public int ScanPaperFeed { get; set; }
    }
}
