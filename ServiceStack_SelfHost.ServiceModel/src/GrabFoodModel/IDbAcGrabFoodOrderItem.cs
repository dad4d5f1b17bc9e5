/*
 * Contract for a stored GrabFood order item. AcGrabFoodOrderMId links it to its order, and
 * AcStockID with AcStockUOMID link it to local stock.
 */
namespace ServiceStack_SelfHost.ServiceModel.GrabFoodModel
{
    public interface IDbAcGrabFoodOrderItem
    {
        string AcGrabFoodOrderMId { get; set; }

        string AcGrabFoodOrderItemId { get; set; }

        string AcGrabFoodMenuItemId { get; set; }

        string AcStockID { get; set; }

        string AcStockUOMID { get; set; }

        int itemNo { get; set; }

        /// <summary>
        /// Quantity is a float even though itemNo is an int.
        /// </summary>
        float Quantity { get; set; }

        float Price { get; set; }

        float Tax { get; set; }

        string Specifications { get; set; }

    }
}
