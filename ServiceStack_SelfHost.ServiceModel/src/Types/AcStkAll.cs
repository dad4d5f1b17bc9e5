/*
 * Holds a stock item's code, unit of measure, barcode, descriptions and category, along with its
 * Tax rate as a float, its supply tax codes and a text flag for service charge.
 */
namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcStkAll
    {
        public string Code { get; set; }

        public string Uom { get; set; }

        public string BarCode { get; set; }

        public string Description { get; set; }

        public string Description1 { get; set; }

        public string Category { get; set; }

        public float Tax { get; set; }

        public string AcGstTaxCodeSupply { get; set; }

        public string AcTaxIDSupplySST { get; set; }

        public string IsEnableServiceCharge { get; set; }
    }
}
