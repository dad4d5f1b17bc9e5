/*
 * Defines a payment method keyed by AcPaymentCode, with a display sequence (float), button colour
 * (int), text and shortcut key, string flags for active, system, visible and forced card details,
 * a PaymentValue and audit fields.
 */
using System;
using ServiceStack.DataAnnotations;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcPayment
    {
        /// <summary>
        /// ServiceStack's [PrimaryKey] marks this column; AcCSMPayment rows carry the same code.
        /// </summary>
        [PrimaryKey]
        public string AcPaymentCode { get; set; }

        public string AcPaymentDesc { get; set; }
        public string PaymentType { get; set; }
        public float DisplaySeq { get; set; }
        public int DisplayButtonBgColor { get; set; }
        public string DisplayButtonText { get; set; }
        public string Active { get; set; }
        public string IsSystem { get; set; }
        public string CreateBy { get; set; }
        public DateTime CreateDate { get; set; }
        public string EditBy { get; set; }
        public DateTime EditDate { get; set; }
        public float PaymentValue { get; set; }
        public string Visible { get; set; }
        public string IsForceBankName { get; set; }
        public string IsForceCardNo { get; set; }
        public string IsForceApprovalCode { get; set; }
        public string POSShortCutKey { get; set; }
        public string IsForceCheckUniqueCardNo { get; set; }
    }
}
