/*
 * Holds three default tax codes: SST supply, service charge and GST sales.
 */
namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class Acdefacc
    {
        public string AcTaxIDSupplySST { get; set; }
        public string AcTaxIDServiceChargeSVT { get; set; }
        public string GSTSalesTaxCode { get; set; }
    }
}
