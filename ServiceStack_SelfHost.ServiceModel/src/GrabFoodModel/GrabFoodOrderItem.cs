namespace ServiceStack_SelfHost.ServiceModel.GrabFoodModel
{
    /// <summary>
    /// The Alias ties this class to the AcGrabFoodOrderItem table, so the class can be renamed
    /// freely. Renaming a property still changes the column it maps to.
    /// </summary>
    [ServiceStack.DataAnnotations.Alias("AcGrabFoodOrderItem")]
    public class GrabFoodOrderItem 
    {
        /// <summary>
        /// This is the item's own key. Each modifier points back to its item through
        /// AcGrabFoodOrderItemId.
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
        /// orderId
        /// 
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 
        /// Grab reserve item id - CycleId
        /// 
        /// </summary>
        public string AcGrabFoodItemID { get; set; }
        /// <summary>
        /// 
        /// Grab origin item id - MarkupId
        /// 
        /// </summary>
        public string GrabFoodItemID { get; set; }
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
        /// This is kept apart from Quantity, and nothing in this class keeps the two in step. Code
        /// that edits one must decide about the other.
        /// </summary>
        public int OriQuantity { get; set; }
        /// <summary>
        /// 
        /// itemNo
        /// 
        /// </summary>
        public int ItemNo { get; set; }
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
        /// <summary>
        /// 
        /// json serialized array
        /// 
        /// [ { value: "No/Hot/Mild", additionalCharge: ""} , { ... } ]
        /// 
        /// </summary>
        public string Specifications { get; set; }
    } 
}
