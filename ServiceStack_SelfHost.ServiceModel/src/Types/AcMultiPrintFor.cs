/*
 * Maps a PrintFor string to a string MultiPrinterCode.
 */
namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcMultiPrintFor
    {
        public string PrintFor { get; set; }
        public string MultiPrinterCode { get; set; }
    }
}
