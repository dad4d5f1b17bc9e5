namespace ServiceStack_SelfHost.ServiceModel.GrabMartModel
{
    /// <summary>
    /// The Alias maps this class to AcGrabMartOrderItemModifier. Each row carries both its item key
    /// and its header key, so it can be loaded per item or per whole order.
    /// </summary>
    [ServiceStack.DataAnnotations.Alias("AcGrabMartOrderItemModifier")]
    public class GrabMartOrderItemModifier 
    {
        /// <summary>
        /// This is the modifier's own key. ItemNo, not this id, gives the order of modifiers within
        /// one item.
        /// </summary>
        public string AcGrabMartOrderItemModifierId { get; set; }
        /// <summary>
        /// 
        /// AcGrabMartOrderItem's Id
        /// 
        /// </summary>
        public string AcGrabMartOrderItemId { get; set; }
        /// <summary>
        /// 
        /// PK for AcGrabMartOrderM header table
        /// 
        /// </summary>
        public string AcGrabMartOrderMId { get; set; }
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
        public string AcGrabMartModifierItemId { get; set; }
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
