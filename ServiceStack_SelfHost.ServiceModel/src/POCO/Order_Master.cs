/*
 * Describes the header of an order sent to the POS API: where and when it was placed, who receives
 * it, how it is delivered and paid, and which channel sent it. ApiMember attributes feed
 * ServiceStack's metadata pages, and ValidateMaximumLength attributes declare length limits on the
 * incoming values. Several Description texts also name where a value is stored, such as AcCSM and
 * AcSolvaDexOnlineOrder columns.
 */
using ServiceStack;
using ServiceStack_SelfHost.ServiceModel.Enum;
using System;

namespace ServiceStack_SelfHost.ServiceModel.POCO
{
    public class Order_Master
    {
        /// <summary>
        /// Carries the caller's own order number. Per its description, the API produces the POS
        /// document number and returns it on success, so this value is not the POS key.
        /// </summary>
        [ApiMember(Name = "HoldBillNo", Description = "Online DocumentNo/OrderNo. (This is not running DocumentNo in POS system, this API will returning the POS documentNo after successful called.)", DataType = "NVARCHAR(20)")]
        public string HoldBillNo { get; set; }

        /// <summary>
        /// Holds the time the order was made on the caller's side, not the time the API receives
        /// it.
        /// </summary>
        [ApiMember(Description = "The order created in DateTime, for online store: this field is for datetime when order created during web, not at API. Format:'yy/mm/dd hh:mm:ss', hour in 24hr format ; eg: 2021/11/23 14:44:50", DataType = "DateTime")]
        public DateTime CreateDate { get; set; }

        [ApiMember(Description = "POS outlet setting, POS outlet locationID", DataType = "NVARCHAR(10)")]
        [ValidateMaximumLength(10)]
        public string LocationID { get; set; }

        [ApiMember(Description = "POS outlet setting, POS's TerminalID", DataType = "NVARCHAR(10)")]
        [ValidateMaximumLength(10)]
        public string TerminalID { get; set; }

        [ApiMember(Description = "InCard Member CardNo", DataType = "NVARCHAR(100)")]
        [ValidateMaximumLength(100)]
        public string MemberCardNumber { get; set; }

        [ApiMember(Description = "Customer Name", DataType = "NVARCHAR(100)")]
        [ValidateMaximumLength(100)]
        public string CustomerName { get; set; }

        [ApiMember(Description = "NVARCHAR(100), Store in AcCSM.ShipAttention", DataType = "NVARCHAR(100)")]
        [ValidateMaximumLength(100)]
        public string Receiver { get; set; }

        /// <summary>
        /// Address1 to Address4 and HandPhone state a width only in their description; unlike their
        /// neighbours they carry no length validator.
        /// </summary>
        [ApiMember(Description = "NVARCHAR(100), Store in AcCSM.Address1", DataType = "NVARCHAR(100)")]
        public string Address1 { get; set; }

        [ApiMember(Description = "NVARCHAR(100), Store in AcCSM.Address2", DataType = "NVARCHAR(100)")]
        public string Address2 { get; set; }

        [ApiMember(Description = "NVARCHAR(100), Store in AcCSM.Address3", DataType = "NVARCHAR(100)")]
        public string Address3 { get; set; }

        [ApiMember(Description = "NVARCHAR(100), Store in AcCSM.Address4", DataType = "NVARCHAR(100)")]
        public string Address4 { get; set; }

        [ApiMember(Description = "NVARCHAR(100) AcSolvaDexOnlineOrder.City", DataType = "NVARCHAR(100)")]
        [ValidateMaximumLength(100)]
        public string City { get; set; }

        [ApiMember(Description = "NVARCHAR(20) AcSolvaDexOnlineOrder.PostCode", DataType = "NVARCHAR(20)")]
        [ValidateMaximumLength(20)]
        public string PostCode { get; set; }

        [ApiMember(Description = "NVARCHAR(100) AcSolvaDexOnlineOrder.State", DataType = "NVARCHAR(100)")]
        [ValidateMaximumLength(100)]
        public string State { get; set; }

        [ApiMember(Description = "NVARCHAR(100) AcCSM.ShipTel1", DataType = "NVARCHAR(100)")]
        public string HandPhone { get; set; }

        [ApiMember(Description = "NVARCHAR(100) Customer Email", DataType = "NVARCHAR(100)")]
        [ValidateMaximumLength(100)]
        public string Email { get; set; }

        /// <summary>
        /// Typed as DeliveryTypeEnum rather than text; the description names the expected members.
        /// </summary>
        [ApiMember(Description = "Possible value = [SelfPickUp,ExpressDelivery] - Delivery type from seller. SelfPickup from customer or Delivery by Seller ")]
        public DeliveryTypeEnum DeliveryType { get; set; }

        /// <summary>
        /// Lets the seller check that whoever collects the order holds the same code given at
        /// ordering; capped at 50 characters.
        /// </summary>
        [ApiMember(Description = "The collection code provided by Seller. To verify pickup driver/customer's verification code to ensure the other party is the one who order/paid for the order.", DataType = "50")]
        [ValidateMaximumLength(50)]
        public string CollectionCode { get; set; }

        [ApiMember(Description = "Values: 'OnlinePayment' / 'COD' | COD means Cash On delivery.")]
        [ValidateMaximumLength(50)]
        public string PaymentMethod { get; set; }

        /// <summary>
        /// Nullable: left null when no iPay88 payment is involved, and set to that gateway's
        /// payment ID otherwise.
        /// </summary>
        [ApiMember(Description = "Only for iPay88 integation paymentID, if not use iPay88, pass null.")]
        public int? PaymentID { get; set; }

        /// <summary>
        /// A plain bool, so an omitted value reads as false, meaning unpaid.
        /// </summary>
        [ApiMember(Description = "Determine whether order is paid", DataType = "Boolean")]
        public bool Paid { get; set; }

        [ApiMember(Description = "Preferred Time slot for delivery/SelfPickup. 'Chosen by Customer' Or 'Given by Seller'.", DataType = "NVARCHAR(20)")]
        public string PreferredSlot { get; set; }

        /// <summary>
        /// Also defaults to false when omitted.
        /// </summary>
        [ApiMember(Description = "Is next day delivery")]
        public bool NextDayDelivery { get; set; }

        [ApiMember(Description = "Order Remark")]
        [ValidateMaximumLength(100)]
        public string Remark { get; set; }

        /// <summary>
        /// Names the integrating sales channel as free text of up to 50 characters, not as a fixed
        /// list.
        /// </summary>
        [ApiMember(Description = "Put Vendor's name which integrate to this API. (eg: Shopee,Lazada,O2OEComm)", DataType = "NVARCHAR(50)")]
        [ValidateMaximumLength(50)]
        public string VendorChannel { get; set; }

        /// <summary>
        /// Separate from DeliveryType: this enum covers home-delivery handling, and the description
        /// lists NA, SELFPICKUP and DELIVERY.
        /// </summary>
        [ApiMember(Description = "For home delivery services, values: 'NA','SELFPICKUP','DELIVERY'")]
        public ParcelHandlingMethodEnum ParcelHandlingMethod { get; set; }

        /// <summary>
        /// Only used for food-and-beverage orders, to place the order on a table.
        /// </summary>
        [ApiMember(Description = "For FNB uses, assign order to the TableNo in the FNB system.", DataType = "NVARCHAR(20)")]
        public string tableNo { get; set; }
    }
}
