/*
 * Data contract that pairs a payment code with an amount for one payment on an order.
 */
using System.Linq;
using ServiceStack;

namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
    public class FNBOrderPayment
    {
        [ApiMember(Description = "The payment code in POS/FNB. Get list of payment from GetAcPaymentsRequest API", DataType = "string")]
        public string PaymentCode { get; set; }
        /// <summary>
        /// Any float is accepted here, including zero or negative values, since no range check is
        /// applied.
        /// </summary>
        public float PaymentAmount { get; set; }
    }
}
