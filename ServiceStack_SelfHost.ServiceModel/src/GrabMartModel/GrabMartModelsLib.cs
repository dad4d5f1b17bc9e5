using ServiceStack;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceModel.GrabMartModel
{
    // this lib is for all Request DTO and shared Api Response Model, especially the request will run across different dll files
    public static class GrabMartModelLib
    {
        /// <summary>
        /// This converts a minor-unit amount by dividing it by ten to the power of exponent. With
        /// exponent 2, 1250 gives 12.5. With exponent 0 the value is returned unchanged, and a
        /// negative exponent multiplies instead.
        /// </summary>
        public static float GrabMinorUnitToDecimal(this float targetValue, int exponent)
        {
            double result = (targetValue) / Math.Pow(10, exponent);

            // Narrowing to float keeps only about seven significant digits. A large amount such as
            // 123456789 minor units will not come back exactly.
            return (float)result;
        }

        public static float GrabMinorUnitToDecimal(this int targetValue, int exponent)
        {
            // The int is cast to float before dividing, so values above 16777216 may already lose
            // precision at the cast.
            return ((float)targetValue).GrabMinorUnitToDecimal(exponent);
        }
    }


    #region Grab To mPOS: POS side module to let POS download new GrabMart order

    /// <summary>
    /// POS retrieve GrabMart order
    /// </summary>
    [Api("POS receive GrabMart order info from Galsaro.")]
    [Tag("Grab API Module")]
    [Route("/smartgrabcart/orders", "POST")]
    public class POSGrabMartSubmitOrderPOSReceiveRequest : IReturn<POSGrabMartSubmitOrderPOSReceiveRequest>
    {
        public GrabMartOrder Order { get; set; }
        public List<GrabMartOrderItem> Items { get; set; }
        public List<GrabMartOrderItemModifier> Modifiers { get; set; }
        public List<AcGrabMartOrderCampaign> Campaigns { get; set; }
    }
    #endregion
}
