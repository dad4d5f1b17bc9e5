/*
 * Describes a printer by an int Code, with name, description, group and format strings.
 */
namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcMultiPrinter
    {
        public int Code { get; set; }
        public string PrinterName { get; set; }
        public string PrinterDesc { get; set; }
        public string PrinterGroup { get; set; }
        public string PrinterFormat { get; set; }
    }
}
