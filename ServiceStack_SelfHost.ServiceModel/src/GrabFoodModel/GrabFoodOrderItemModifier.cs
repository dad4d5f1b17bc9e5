namespace ServiceStack_SelfHost.ServiceModel.GrabFoodModel
{
    /// <summary>
    /// The Alias maps this class to AcGrabFoodOrderItemModifier. Each row carries both its item key
    /// and its header key, so it can be loaded per item or per whole order.
    /// </summary>
    [ServiceStack.DataAnnotations.Alias("AcGrabFoodOrderItemModifier")]
    public class GrabFoodOrderItemModifier 
    {
        /// <summary>
        /// This is the modifier's own key. ItemNo, not this id, gives the order of modifiers within
        /// one item.
        /// </summary>
        public string AcGrabFoodOrderItemModifierId { get; set; }
        /// <summary>
        /// 
        /// AcGrabFoodOrderItem's Id
        /// 
        /// </summary>
        public string AcGrabFoodOrderItemId { get; set; }
        /// <summary>
        /// 
        /// PK for AcGrabFoodOrderM header table
        /// 
        /// </summary>
        public string AcGrabFoodOrderMId { get; set; }
        /// <summary>
        /// 
        /// auto increment sequence no for an item's all modifier
        /// 
        /// </summary>
        public int ItemNo { get; set; }
        /// <summary>
        /// 
        /// order id
        /// 
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 
        /// Grab origin modifierItem's markup's id
        /// 
        /// </summary>
        public string AcGrabFoodModifierItemId { get; set; }
        /// <summary>
        /// 
        /// AcStock.AcStockID
        /// 
        /// </summary>
        public string AcStockID { get; set; }
        /// <summary>
        /// 
        /// AcStockUOM.AcStockUOMID
        /// 
        /// </summary>
        public string AcStockUOMID { get; set; }
        /// <summary>
        /// 
        /// quantity
        /// 
        /// </summary>
        public int Quantity { get; set; }
        /// <summary>
        /// 
        /// total gst inclusive price
        /// 
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 
        /// tax
        /// 
        /// </summary>
        public decimal Tax { get; set; }
    } 
}
