/*
 * Builds one payment line from a payment code and appends it to the helper's shared in-memory
 * AcCSMPaymentList. The next ItemNo is taken from both the saved rows and the unsaved in-memory
 * lines, so calling it several times for the same document before saving still numbers the lines
 * in sequence. The payment type, description and code are copied from the AcPayment record.
 */
using ServiceStack.Logging;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceModel.Types;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    public partial class AcCSMPaymentListHelper
    {
        public ICollection<AcCSMPayment> InsertPaymentByPaymentCode(string PaymentCode, float PaymentAmount,
                                                                    string DocumentNo, string CreateBy, DateTime DocumentDateTime)
        {
            // The payment record is looked up first, but it is only checked for null after the
            // ItemNo query below has run.
            AcPayment acPayment = GetAcPaymentByPaymentCode(PaymentCode);

            //get last Item number.
            List<AcCSMPayment> acCSMPaymentList = _db.Select<AcCSMPayment>(c => c.DocumentNo == DocumentNo);
            // ItemNo follows both the rows already saved for this document and the lines of it
            // still in the in-memory list.
            var ItemNo = acCSMPaymentList.Concat(AcCSMPaymentList.Where(p => p.DocumentNo == DocumentNo)).Select(p => p.ItemNo).DefaultIfEmpty(0).Max() + 1;



            // An unknown payment code aborts with ArgumentException before anything is added to
            // the list.
            if (acPayment == null)
            {
                throw new ArgumentException("No PaymentCode consist of " + PaymentCode + " in AcPayment table. Request aborted.");
            }
            AcCSMPayment acCSMPayment = new AcCSMPayment();
            acCSMPayment.DocumentNo = DocumentNo;
            acCSMPayment.ItemNo = ItemNo;
            acCSMPayment.PaymentType = acPayment.PaymentType;
            acCSMPayment.AcPaymentDesc = acPayment.AcPaymentDesc;
            // Only the magnitude is stored, so an amount of -50 is saved as 50.
            acCSMPayment.Amount = Math.Abs(PaymentAmount);
            acCSMPayment.CardNo = string.Empty;
            acCSMPayment.ApprovalCode = string.Empty;
            acCSMPayment.BankName = string.Empty;
            acCSMPayment.CardName = string.Empty;
            acCSMPayment.DepositNo = string.Empty;
            acCSMPayment.AcPaymentCode = acPayment.AcPaymentCode;
            acCSMPayment.Createby = CreateBy;
            // DepositDate keeps only the date part, while DepositTime keeps the full timestamp.
            acCSMPayment.DepositDate = DocumentDateTime.Date;
            acCSMPayment.DepositTime = DocumentDateTime;
            acCSMPayment.EwalletPaymentType = string.Empty;
            AcCSMPaymentList.Add(acCSMPayment);

            // The whole accumulated list is returned, including lines for other documents, not
            // just the new line.
            return AcCSMPaymentList;
        }
    }
}
