/*
 * Holds one payment mapping row: a SolvaDex payment code and payment type linked to an
 * AcPaymentCode, with a description, create and edit audit fields, and a Stamp string.
 */
namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcSolvaDexPayment
    {
        public string AcSolvaDexPaymentID { get; set; }
        public string AcSolvaDexPaymentDesc { get; set; }
        public string SolvaDexPaymentCode { get; set; }
        public string PaymentType { get; set; }
        public string AcPaymentCode { get; set; }
        public string CreateBy { get; set; }
        public System.DateTime CreateDate { get; set; }
        public string EditBy { get; set; }
        public System.DateTime EditDate { get; set; }
        public string Stamp { get; set; }
    }
}
