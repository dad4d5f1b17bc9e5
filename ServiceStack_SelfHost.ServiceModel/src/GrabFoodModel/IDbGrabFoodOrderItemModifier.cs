/*
 * Contract for a stored modifier on a GrabFood order item. It carries both the order and item
 * keys, and local stock links.
 */
namespace ServiceStack_SelfHost.ServiceModel.GrabFoodModel
{
    public interface IDbGrabFoodOrderItemModifier
    {
        string AcGrabFoodOrderMId { get; set; }

        string AcGrabFoodOrderItemId { get; set; }

        string AcGrabFoodOrderItemModifierId { get; set; }

        string AcStockID { get; set; }

        string AcStockUOMID { get; set; }

        float Quantity { get; set; }

        float Price { get; set; }

        float Tax { get; set; }
    }
}
