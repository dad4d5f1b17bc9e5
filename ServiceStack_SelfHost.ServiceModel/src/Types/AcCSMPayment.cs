/*
 * Holds one payment row of a document, identified by DocumentNo together with ItemNo.
 * AcPaymentCode carries the key of an AcPayment, whose description and type are repeated here;
 * DepositDate and DepositTime are separate non-nullable DateTime values.
 */
using System;
using ServiceStack.DataAnnotations;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcCSMPayment
    {
        public string DocumentNo { get; set; }

        public int ItemNo { get; set; }

        public string AcPaymentCode { get; set; }
        public float Amount { get; set; }
        public string CardNo { get; set; }
        public string ApprovalCode { get; set; }
        public float BankCharges { get; set; }
        public string BankName { get; set; }
        public string CardName { get; set; }
        public string PaymentType { get; set; }
        public string AcPaymentDesc { get; set; }
        public string DepositNo { get; set; }
        public DateTime DepositTime { get; set; }
        public DateTime DepositDate { get; set; }
        public string Createby { get; set; }
        public string EwalletPaymentType { get; set; }
    }
}
