/*
 * Links an extra barcode to a stock ID and a unit of measure.
 */
namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcStkMultiBarcode
    {
        public string StockID { get; set; }

        public string Uom { get; set; }

        public string BarCode { get; set; }
    }
}
