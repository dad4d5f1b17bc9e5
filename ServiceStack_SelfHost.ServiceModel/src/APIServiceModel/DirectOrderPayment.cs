/*
 * Describes one entry in CreateDirectCashSales.OrderPayment. It pairs a POS payment code, which
 * the GetAcPaymentsRequest API lists, with a float amount that defaults to 0 when omitted.
 */
using System.Linq;
using ServiceStack;
using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
    public class DirectOrderPayment
    {
        [ApiMember(Description = "The payment code in POS/FNB. Get list of payment from GetAcPaymentsRequest API", DataType = "string", IsRequired = true)]
        public string PaymentCode { get; set; }

        [ApiMember(Description = "The payment amount", DataType = "string", IsRequired = true)]
        public float PaymentAmount { get; set; }

    }
}
