/*
 * Defines the request body for creating or updating a held cash-sales order through one
 * ServiceStack route that accepts both POST and PUT. The request has four parts: a
 * DirectOrderMaster header, an array of DirectOrderDetailItem lines (each may carry
 * DirectOrderItemModifier add-ons), an optional array of DirectOrderPayment entries and an
 * optional DirectOrderDeliveryOrderInfo. The Api, ApiMember and ApiAllowableValues attributes
 * shape the published API description, and nothing in this file checks them.
 * IReturn<DirectCashSalesResponse> gives typed clients their response type. FNBServiceTypeAdapter
 * turns the per-item service-type enum into display text.
 */
using System;
using System.Linq;
using ServiceStack;
using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
    /// <summary>
    /// The private constant supplies the description text. Create and update share this path, so
    /// the handler must tell the two apart; according to the DocumentNo description, an empty
    /// DocumentNo means create.
    /// </summary>
    [Api(CreateDirectCashSales.FNBOrder_API_DESCRIPTION, 1)]
    [Route("/TouchSeries/Order", "POST PUT")]
    public class CreateDirectCashSales : IReturn<DirectCashSalesResponse>, IReturn
    {
        // OPEN API/ FNB Marketplace's Cashsales creation
        private const string FNBOrder_API_DESCRIPTION = "This API is use to CREATE/UPDATE orders for Hold Cash Sales order. All subsequent request in 'OrderDetail' shall treat as adding product into order.";


        [ApiMember(Description = "Order Master Info", DataType = "DirectOrderMaster", IsRequired = true)]
        public DirectOrderMaster OrderMaster { set; get; }

        /// <summary>
        /// According to the API description, lines sent on a later request for the same order are
        /// added to it rather than replacing earlier lines.
        /// </summary>
        [ApiMember(Description = "Product Item/food list", DataType = "DirectOrderDetailItem", IsRequired = true)]
        public DirectOrderDetailItem[] OrderDetail { set; get; }

        [ApiMember(Description = "Payment Record", DataType = "Array of DirectOrderPayment", IsRequired = false)]
        public DirectOrderPayment[] OrderPayment { set; get; }

        [ApiMember(Description = "Order Delivery Info", DataType = "DirectOrderDeliveryOrderInfo", IsRequired = false)]
        public DirectOrderDeliveryOrderInfo DeliveryOrderInfo { set; get; }

    }



    /// <summary>
    /// Header of the order. Value-type members fall back to their defaults when a client omits
    /// them: 0 for numbers, false for booleans and DateTime.MinValue for OrderDateTime.
    /// </summary>
    public class DirectOrderMaster
    {
        [ApiMember(Description = "DocumnetNo of the order, if create new order do not pass any value into this. If update values in other field, pass this. This field can not be updated.", DataType = "NVARCHAR(20)")]
        public string DocumentNo { set; get; }

        [ApiMember(Description = "Vendor's OrderNo, used to identify OrderNo from Vendor's OrderNo", DataType = "NVARCHAR(50)")]
        public string VendorOrderNo { set; get; }

        [ApiMember]
        public string TerminalNo { set; get; }

        [ApiMember]
        public DateTime OrderDateTime { set; get; }

        [ApiMember(DataType = "NVARCHAR(50)")]
        public string MemberCardNo { set; get; }

        [ApiMember(DataType = "NVARCHAR(100)")]
        public string CustomerFirstName { set; get; }

        [ApiMember(DataType = "NVARCHAR(100)")]
        public string CustomerLastName { set; get; }

        [ApiMember]
        public string Cashier { set; get; }

        [ApiMember(DataType = "NVARCHAR(100)")]
        public string Remark { set; get; }

        [ApiMember(Description = "Vendor integration name.", DataType = "string")]
        public string VendorChannel { get; set; }

        [ApiMember(Description = "Number of Person at the table.", DataType = "Int32")]
        public int Pax { get; set; }

        [ApiMember(Description = "Table Number. Must be existing table no in the system. eg: T1, T2, D20", DataType = "NVARCHAR(20)")]
        public string TableNo { get; set; }

        /// <summary>
        /// Because this is a plain bool, an omitted value reads as false, the same as an explicit
        /// "not paid".
        /// </summary>
        [ApiMember(Description = "Indicate the order is completed or not.", DataType = "boolean", IsRequired = true)]
        public bool IsPaid { get; set; }

        [ApiMember(DataType = "NVARCHAR(100)")]
        public string Status { get; set; }

        /// <summary>
        /// Signed adjustment that makes the bill end in 0 or 5 cents. Example: 10.02 rounds to
        /// 10.00, giving -0.02, while 10.03 rounds to 10.05, giving +0.02.
        /// </summary>
        [ApiMember(Description = "The round cent of a bill. The amount added or take away for the bill to be end with 0/5 cent.", DataType = "float", IsRequired = true)]
        public float RoundCent { get; set; }

        [ApiMember]
        public float ServiceChargeAmount { get; set; }

        [ApiMember]
        public float Discount { get; set; }

        [ApiMember]
        public bool DoNotPrint { get; set; }
    }

    /// <summary>
    /// One ordered product line. Price and TotalDiscountBeforeTax are floats, so totals computed
    /// from them carry float precision.
    /// </summary>
    public class DirectOrderDetailItem
    {
        [ApiMember(Description = "Product Item/food barcode", DataType = "string", IsRequired = true)]
        public string Barcode { set; get; }

        [ApiMember(Description = "Product Item/food description", DataType = "string")]
        public string Description { set; get; }

        [ApiMember(Description = "Price before Tax", DataType = "float/single", IsRequired = true)]
        public float Price { set; get; }

        [ApiMember(Description = "Item quantity", DataType = "Int32", IsRequired = true)]
        public int Quantity { set; get; }

        [ApiMember(Description = "Total Discount after Tax. ie: Price * Quantity * tax - (TotalDiscount) = (ItemTotal With Tax)", DataType = "float/single")]
        public float TotalDiscountBeforeTax { set; get; }

        /// <summary>
        /// None, the enum's zero value, is not in the allowable list, so an omitted FNBServiceType
        /// arrives as None and not as a valid choice.
        /// </summary>
        [ApiMember(Description = "FNBServiceTypeEnum - Values: 'DineIn','TakeAway'", DataType = "Enum - FNBServiceTypeEnum", IsRequired = true)]
        [ApiAllowableValues(Values = new[] { "DineIn", "TakeAway" })]
        public FNBServiceTypeEnum FNBServiceType { set; get; }

        /// <summary>
        /// This can be null when the client sends no modifiers, so callers must check it before
        /// iterating.
        /// </summary>
        [ApiMember]
        public DirectOrderItemModifier[] ItemModifier { set; get; }
    }

    public class DirectOrderDeliveryOrderInfo
    {
        [ApiMember]
        public string RecipientName { set; get; }

        [ApiMember]
        public string RecipientTelNo { set; get; }

        [ApiMember]
        public string RecipientAddress { set; get; }

        [ApiMember]
        public string DeliveryTrackingNo { set; get; }

        [ApiMember]
        public string DeliveryTrackingLink { set; get; }

    }

    /// <summary>
    /// Converts the service-type enum to display text. Example: DineIn gives "Dine In" and TakeAway
    /// gives "Take Away".
    /// </summary>
    public class FNBServiceTypeAdapter
    {
        public string GetServiceTypeString(FNBServiceTypeEnum serviceType)
        {
            switch (serviceType)
            {
                case FNBServiceTypeEnum.DineIn: return "Dine In";
                case FNBServiceTypeEnum.TakeAway: return "Take Away";
                // Both None and any integer cast to the enum that matches no member end up here
                // and yield an empty string instead of throwing.
                default: return "";
            }
        }
    }
}
