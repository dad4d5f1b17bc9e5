/*
 * Describes one modifier on an order line: price, quantity, tax, and inherited stock IDs.
 */
namespace ServiceStack_SelfHost.ServiceModel.GrabFoodModel
{
    public interface IGrabFoodOrderItemModifier : IGrabFoodStockInfo
    {
        string id { get; set; }
        float price { get; set; }
        int quantity { get; set; }
        float tax { get; set; }
    }
}
