/*
 * Defines the fields of an incoming order: identifiers, payment type, cutlery flag, four
 * timestamps and line items. Items are typed as IGrabFoodOrderItem, so each item and its modifiers
 * also carry stock IDs through IGrabFoodStockInfo. The other nested values, such as currency,
 * price, campaigns and receiver, reuse the nested types of POSGrabSubmitOrderPOSReceiveRequest.
 */
#region Using

using System;

#endregion

namespace ServiceStack_SelfHost.ServiceModel.GrabFoodModel
{
    public interface IGrabFoodOrder
    {
        string orderID { get; set; }
        string shortOrderNumber { get; set; }
        string merchantID { get; set; }
        string partnerMerchantID { get; set; }
        string paymentType { get; set; }
        bool cutlery { get; set; }
        DateTime orderTime { get; set; }
        DateTime submitTime { get; set; }
        DateTime completeTime { get; set; }
        DateTime scheduledTime { get; set; }
        POSGrabSubmitOrderPOSReceiveRequest.Currency currency { get; set; }
        POSGrabSubmitOrderPOSReceiveRequest.Featureflags featureFlags { get; set; }
        /// <summary>
        /// Declared as an interface array, so any class that implements IGrabFoodOrderItem can fill
        /// it.
        /// </summary>
        IGrabFoodOrderItem[] items { get; set; }
        POSGrabSubmitOrderPOSReceiveRequest.Campaign[] campaigns { get; set; }
        POSGrabSubmitOrderPOSReceiveRequest.Price price { get; set; }
        POSGrabSubmitOrderPOSReceiveRequest.Dinein dineIn { get; set; }
        POSGrabSubmitOrderPOSReceiveRequest.Receiver receiver { get; set; }

        POSGrabSubmitOrderPOSReceiveRequest.OrderReadyEstimation
            orderReadyEstimation { get; set; }

        string membershipID { get; set; }
    }
}
