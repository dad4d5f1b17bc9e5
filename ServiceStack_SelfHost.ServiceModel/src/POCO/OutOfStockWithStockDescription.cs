/*
 * Pairs an item's barcode with its description.
 */
namespace ServiceStack_SelfHost.ServiceModel.POCO
{
    public class OutOfStockWithStockDescription
    {
        public string Barcode { get; set; }
        public string Description { get; set; }
    }
}
