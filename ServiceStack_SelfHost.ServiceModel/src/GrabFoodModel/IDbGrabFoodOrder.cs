/*
 * Contract for a stored GrabFood order header. It is keyed by AcGrabFoodOrderMId, which the item,
 * modifier and campaign contracts also carry as their link back to the order. It holds
 * identifiers, timings, currency, amount breakdowns, dine-in and receiver details, ready-time
 * estimates and audit fields.
 */
using System;

namespace ServiceStack_SelfHost.ServiceModel.GrabFoodModel
{
    public interface IDbGrabFoodOrder
    {
        string AcGrabFoodOrderMId { get; set; }

        string OrderId { get; set; }

        string ShortOrderNumber { get; set; }

        string MerchantID { get; set; }

        string PartnerMerchantID { get; set; }

        string PaymentType { get; set; }

        string Cutlery { get; set; }

        DateTime OrderTime { get; set; }

        DateTime SubmitTime { get; set; }

        /// <summary>
        /// CompleteTime, ScheduledTime and the ready times are nullable and may be absent, while
        /// OrderTime and SubmitTime always hold a value.
        /// </summary>
        DateTime? CompleteTime { get; set; }

        DateTime? ScheduledTime { get; set; }

        string CurrencyCode { get; set; }

        string CurrencySymbol { get; set; }

        int CurrencyExponent { get; set; }

        string FeatureFlagOrderAcceptType { get; set; }

        string FeatureFlagOrderType { get; set; }

        string FeatureFlagIsMexEditOrder { get; set; }

        float Subtotal { get; set; }

        float Tax { get; set; }

        float MerchantChargeFee { get; set; }

        float GrabFundPromo { get; set; }

        float MerchantFundPromo { get; set; }

        float BasketPromo { get; set; }

        float DeliveryFee { get; set; }

        float EaterPayment { get; set; }

        string DineInTableId { get; set; }

        int DineInEaterCount { get; set; }

        string ReceiverName { get; set; }

        string ReceiverPhones { get; set; }

        string ReceiverUnitNumber { get; set; }

        string ReceiverDeliveryInstruction { get; set; }

        string ReceiverPoiSource { get; set; }

        string ReceiverPoiID { get; set; }

        string ReceiverAddress { get; set; }

        string ReceiverPostcode { get; set; }

        /// <summary>
        /// Coordinates are stored as strings, so any arithmetic on them needs parsing first.
        /// </summary>
        string ReceiverLatitude { get; set; }

        string ReceiverLongitude { get; set; }

        string AllowChange { get; set; }

        DateTime? EstimatedOrderReadyTime { get; set; }

        DateTime? MaxOrderReadyTime { get; set; }

        DateTime? NewOrderReadyTime { get; set; }

        string MembershipID { get; set; }

        /// <summary>
        /// Audit fields. CreateDate and EditDate are non-nullable and so always hold some value.
        /// </summary>
        string CreateBy { get; set; }

        DateTime CreateDate { get; set; }

        string EditBy { get; set; }

        DateTime EditDate { get; set; }

        int Stamp { get; set; }

    }
}
