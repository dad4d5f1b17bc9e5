/*
 * Describes one order line: IDs, quantity, price, tax, free-text specifications and modifiers,
 * plus stock IDs inherited from IGrabFoodStockInfo.
 */
namespace ServiceStack_SelfHost.ServiceModel.GrabFoodModel
{
    public interface IGrabFoodOrderItem : IGrabFoodStockInfo
    {
        string id { get; set; }
        string grabItemID { get; set; }
        int quantity { get; set; }
        float price { get; set; }
        float tax { get; set; }
        string specifications { get; set; }
        IGrabFoodOrderItemModifier[] modifiers { get; set; }
    }
}
