/*
 * Base shared by order items and modifiers, giving each an AcStockID and an AcStockUOMID.
 */
namespace ServiceStack_SelfHost.ServiceModel.GrabFoodModel
{
    public interface IGrabFoodStockInfo
    {
        string AcStockID { get; set; }
        string AcStockUOMID { get; set; }
    }
}
