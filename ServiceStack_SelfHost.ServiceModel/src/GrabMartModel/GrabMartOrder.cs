using System;

namespace ServiceStack_SelfHost.ServiceModel.GrabMartModel
{
    /// <summary>
    /// This is the header row of a GrabMart order, mapped to AcGrabMartOrderM through the Alias.
    /// Items and modifiers point back to it through AcGrabMartOrderMId. OrderTime is the only
    /// non-nullable time here, so an unset order time reads as DateTime.MinValue, not null.
    /// CurrencyExponent is a plain int, so when it is missing it reads as 0. GrabMinorUnitToDecimal
    /// then divides by 10^0 and leaves a minor-unit amount unscaled. With an exponent of 2, 1250
    /// becomes 12.5. Stamp is nullable, so a row saved without it has no rowstamp value.
    /// </summary>
    [ServiceStack.DataAnnotations.Alias("AcGrabMartOrderM")]
    public class GrabMartOrder 
    {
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
        /// shortOrderNumber
        /// 
        /// </summary>
        public string ShortOrderNumber { get; set; }
        /// <summary>
        /// 
        /// merchantID, partnerMerchantID == cycleID
        /// 
        /// </summary>
        public string MerchantID { get; set; }
        /// <summary>
        /// 
        /// merchantID, partnerMerchantID == cycleID
        /// 
        /// </summary>
        public string PartnerMerchantID { get; set; }
        /// <summary>
        /// 
        /// paymentType
        /// 
        /// </summary>
        public string PaymentType { get; set; }
        /// <summary>
        /// 
        /// orderStatus
        /// 
        /// </summary>
        public string OrderStatus { get; set; }
        /// <summary>
        /// 
        /// orderState
        /// 
        /// </summary>
        public string GrabOrderState { get; set; }
        /// <summary>
        /// 
        /// orderTime
        /// 
        /// </summary>
        public DateTime OrderTime { get; set; }
        /// <summary>
        /// 
        /// submitTime
        /// 
        /// </summary>
        public DateTime? SubmitTime { get; set; }
        /// <summary>
        /// 
        /// completeTime
        /// 
        /// </summary>
        public DateTime? CompleteTime { get; set; }
        /// <summary>
        /// 
        /// scheduledTime
        /// 
        /// </summary>
        public DateTime? ScheduledTime { get; set; }
        /// <summary>
        /// 
        /// currencyCode
        /// 
        /// </summary>
        public string CurrencyCode { get; set; }
        /// <summary>
        /// 
        /// currencySymbol
        /// 
        /// </summary>
        public string CurrencySymbol { get; set; }
        /// <summary>
        /// 
        /// currencyExponent
        /// 
        /// </summary>
        public int CurrencyExponent { get; set; }
        /// <summary>
        /// 
        /// featureFlags.orderAcceptType
        /// 
        /// </summary>
        public string FeatureFlagOrderAcceptType { get; set; }
        /// <summary>
        /// 
        /// featureFlags.orderType
        /// 
        /// </summary>
        public string FeatureFlagOrderType { get; set; }
        /// <summary>
        /// 
        /// featureFlags.isMexEditOrder
        /// 
        /// </summary>
        public string FeatureFlagIsMexEditOrder { get; set; }
        /// <summary>
        /// Subtotal and the amounts that follow are non-nullable decimals, so a field the sender
        /// leaves out arrives as 0 rather than null. A zero promo or fee cannot be told apart from
        /// an absent one. The conversion helper returns float, so any amount converted with it
        /// passes through float precision before it is stored in these decimal fields.
        /// </summary>
        public decimal Subtotal { get; set; }
        /// <summary>
        /// 
        /// total GST.
        /// 
        /// </summary>
        public decimal Tax { get; set; }
        /// <summary>
        /// 
        /// total service charge in decimal.
        /// 
        /// </summary>
        public decimal MerchantChargeFee { get; set; }
        /// <summary>
        /// 
        /// grabFundPromo
        /// 
        /// </summary>
        public decimal GrabFundPromo { get; set; }
        /// <summary>
        /// 
        /// merchantFundPromo
        /// 
        /// </summary>
        public decimal MerchantFundPromo { get; set; }
        /// <summary>
        /// 
        /// basketPromo
        /// 
        /// </summary>
        public decimal BasketPromo { get; set; }
        /// <summary>
        /// 
        /// deliveryFee
        /// 
        /// </summary>
        public decimal DeliveryFee { get; set; }
        /// <summary>
        /// 
        /// total payment amount by eater.
        /// 
        /// </summary>
        public decimal EaterPayment { get; set; }
        /// <summary>
        /// 
        /// receiverName
        /// 
        /// </summary>
        public string ReceiverName { get; set; }
        /// <summary>
        /// 
        /// receiverPhones
        /// 
        /// </summary>
        public string ReceiverPhones { get; set; }
        /// <summary>
        /// 
        /// receiverAddress
        /// 
        /// </summary>
        public string ReceiverAddress { get; set; }
        /// <summary>
        /// 
        /// receiverPostcode
        /// 
        /// </summary>
        public string ReceiverPostcode { get; set; }
        /// <summary>
        /// 
        /// receiverLatitude
        /// 
        /// </summary>
        public string ReceiverLatitude { get; set; }
        /// <summary>
        /// 
        /// receiverLongitude
        /// 
        /// </summary>
        public string ReceiverLongitude { get; set; }
        /// <summary>
        /// 
        /// receiverUnitNumber
        /// 
        /// </summary>
        public string ReceiverUnitNumber { get; set; }
        /// <summary>
        /// 
        /// receiverDeliveryInstruction
        /// 
        /// </summary>
        public string ReceiverDeliveryInstruction { get; set; }
        /// <summary>
        /// 
        /// receiverPoiSource
        /// 
        /// </summary>
        public string ReceiverPoiSource { get; set; }
        /// <summary>
        /// 
        /// receiverPoiID
        /// 
        /// </summary>
        public string ReceiverPoiID { get; set; }
        /// <summary>
        /// 
        /// allowChange
        /// 
        /// </summary>
        public string AllowChange { get; set; }
        /// <summary>
        /// 
        /// estimatedOrderReadyTime
        /// 
        /// </summary>
        public DateTime? EstimatedOrderReadyTime { get; set; }
        /// <summary>
        /// 
        /// maxOrderReadyTime
        /// 
        /// </summary>
        public DateTime? MaxOrderReadyTime { get; set; }
        /// <summary>
        /// 
        /// newOrderReadyTime
        /// 
        /// </summary>
        public DateTime? NewOrderReadyTime { get; set; }
        /// <summary>
        /// 
        /// membershipID
        /// 
        /// </summary>
        public string MembershipID { get; set; }
        /// <summary>
        /// 
        /// message
        /// 
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 
        /// jsonRequest
        /// 
        /// </summary>
        public string JsonRequest { get; set; }
        /// <summary>
        /// 
        /// addedDate
        /// 
        /// </summary>
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// 
        /// addedBy
        /// 
        /// </summary>
        public string CreateBy { get; set; }
        /// <summary>
        /// 
        /// editedDate
        /// 
        /// </summary>
        public DateTime? EditDate { get; set; }
        /// <summary>
        /// 
        /// editedBy
        /// 
        /// </summary>
        public string EditBy { get; set; }
        /// <summary>
        /// 
        /// rowstamp
        /// 
        /// </summary>
        public int? Stamp { get; set; }
    }
}
