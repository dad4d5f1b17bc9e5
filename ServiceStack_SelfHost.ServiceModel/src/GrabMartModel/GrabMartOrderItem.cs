namespace ServiceStack_SelfHost.ServiceModel.GrabMartModel
{
    /// <summary>
    /// The Alias ties this class to the AcGrabMartOrderItem table, so the class can be renamed
    /// freely. Renaming a property still changes the column it maps to.
    /// </summary>
    [ServiceStack.DataAnnotations.Alias("AcGrabMartOrderItem")]
    public class GrabMartOrderItem 
    {
        /// <summary>
        /// This is the item's own key. Each modifier points back to its item through
        /// AcGrabMartOrderItemId.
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
        /// orderId
        /// 
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 
        /// Grab reserve item id - CycleId
        /// 
        /// </summary>
        public string AcGrabMartItemID { get; set; }
        /// <summary>
        /// 
        /// Grab origin item id - MarkupId
        /// 
        /// </summary>
        public string GrabMartItemID { get; set; }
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
