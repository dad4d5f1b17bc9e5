/*
 * Ties a DocumentNo to an in-card transaction: its type, card number and approval number, with the
 * open credit, credit and credit balance as floats.
 */
using ServiceStack.DataAnnotations;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcCSMInCardPrePaidTrx
    {
        public string DocumentNo { get; set; }

        public string InCardTrxType { get; set; }
        public string InCardNo { get; set; }
        public float InCardOpenCredit { get; set; }
        public float InCardCredit { get; set; }
        public float InCardCreditBalance { get; set; }
        public string InCardCreditApprovalNo { get; set; }
    }
}
