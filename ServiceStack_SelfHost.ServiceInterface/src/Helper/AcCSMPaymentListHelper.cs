/*
 * Builds an in-memory list of AcCSMPayment lines for one document. Each Insert method appends one
 * or more lines and returns the same shared list. Most methods number lines from the list's
 * current count plus one, while InsertPaymentByPaymentCode takes its number from the caller. Most
 * lines copy their type, code and description from the AcPayment row whose PaymentType is the
 * SOLVADEX constant, read through repositories on the shared connection. Custom codes are matched
 * against AcSolvaDexPayment, and explicit codes against AcPayment by code. ResetList starts a new
 * document, and GetTotalPaymentAmount sums whatever lines are present.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

using ServiceStack.OrmLite;

using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceInterface.Repository;

using ServiceStack.Common;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    public partial class AcCSMPaymentListHelper
    {
        /// <summary>
        /// Shared result of every Insert method. The constructor replaces this initial list with a
        /// fresh one. Callers get this same instance back, so a later insert also changes a list
        /// that a caller already holds.
        /// </summary>
        public ICollection<AcCSMPayment> AcCSMPaymentList = new List<AcCSMPayment>();
        
        /// <summary>
        /// Connection handed to each repository, which is created when needed. No transaction is
        /// attached here.
        /// </summary>
        IDbConnection _db;
        
        /// <summary>
        /// SOLVADEX_PaymentType is the type looked up for the shared line fields.
        /// SOLVADEX_PaymentCode only names that lookup in its error message.
        /// </summary>
        const string SOLVADEX_PaymentCode = "SOLVADEX";
        const string SOLVADEX_PaymentType = "SOLVADEX";
        const string SOLVADEX_PaymentDesc = "SOLVADEX ONLINE Payment";

        #region public constructors
        public AcCSMPaymentListHelper(IDbConnection db)
        {
            this._db = db;
            AcCSMPaymentList = new List<AcCSMPayment>();
        }
        #endregion

        #region public methods

        /// <summary>
        /// After clearing, the next count-based insert starts again at ItemNo 1.
        /// </summary>
        public void ResetList()
        {
            AcCSMPaymentList.Clear();
        }

        /// <summary>
        /// Appends one online payment line. CardNo holds the text that the payment-ID helper gives
        /// for paymentID. With two lines already present and paymentAmount -12.5, the new line gets
        /// ItemNo 3 and Amount 12.5. If documentDateTime is SqlDateTime.Null, reading Value throws,
        /// and this happens after the AcPayment lookup.
        /// </summary>
        public ICollection<AcCSMPayment> InsertOnlinePaymentRecord(string DocumentNo, int? paymentID, float paymentAmount, string createBy, System.Data.SqlTypes.SqlDateTime documentDateTime)
        {
            string paymentDesc = GetPaymentIDDescription(paymentID);
            // Throws ArgumentException if AcPayment has no row of type SOLVADEX.
            AcPayment accust = GetSOLVADEXPaymentType();//Get data from Acpayment
            AcCSMPayment payment = new AcCSMPayment
            {
                DocumentNo = DocumentNo,
                ItemNo = AcCSMPaymentList.Count + 1,
                PaymentType = accust.PaymentType,
                AcPaymentDesc = accust.AcPaymentDesc,
                Amount = Math.Abs(paymentAmount),
                AcPaymentCode = accust.AcPaymentCode,
                Createby = createBy,
                DepositDate = documentDateTime.Value.Date,
                DepositTime = documentDateTime.Value,
                CardNo = paymentDesc,
            };
            // A null paymentID is stored as "0", and 7 is stored as "7".
            payment.EwalletPaymentType = paymentID.HasValue ? paymentID.ToString() : "0";
            AcCSMPaymentList.Add(payment);
            return AcCSMPaymentList;
        }

        /// <summary>
        /// Builds a new helper for each call and passes the ID through unchanged, null included,
        /// for that helper to map.
        /// </summary>
        private string GetPaymentIDDescription(int? paymentID)
        {
            iPay88PaymentIdHelper iPay88Helper = new iPay88PaymentIdHelper();
            string paymentDesc = iPay88Helper.GetPaymentIDDescription(paymentID);
            return paymentDesc;
        }

        /// <summary>
        /// Adds one line per voucher, all under the SOLVADEX payment code and marked CASHREBATE. A
        /// null array returns null instead of the list, and an empty array adds nothing.
        /// </summary>
        public ICollection<AcCSMPayment> InsertVouncher(AcCSMPaymentVoucher[] Vouncher, string DocumentNo, string CreateBy, DateTime DocumentDateTime)
        {
            if (Vouncher == null) return null;

            // The row is read once, before the loop. A missing SOLVADEX row therefore throws even
            // for an empty array, and before any line is added.
            AcPayment acpay = GetSOLVADEXPaymentType();
            for (int index = 0; index < Vouncher.Length; index++)
            {//For Each Voucher create new line output
                AcCSMPayment payment = new AcCSMPayment();

                payment.DocumentNo = DocumentNo;
                // Count grows with each Add below, so three vouchers on an empty list get ItemNo
                // 1, 2 and 3.
                payment.ItemNo = AcCSMPaymentList.Count + 1;
                payment.PaymentType = acpay.PaymentType;
                payment.AcPaymentDesc = acpay.AcPaymentDesc;
                payment.Amount = Math.Abs(Vouncher[index].Amount);
                payment.AcPaymentCode = acpay.AcPaymentCode;
                payment.Createby = CreateBy;
                payment.DepositDate = DocumentDateTime.Date;
                payment.DepositTime = DocumentDateTime;
                payment.EwalletPaymentType = "CASHREBATE";
                // Titles longer than 100 characters keep their first 100. A null Title throws
                // NullReferenceException when its Length is read.
                string _cardName = (Vouncher[index].Title.Length > 100) ? Vouncher[index].Title.Substring(0, 100) : Vouncher[index].Title;
                payment.CardName = _cardName;

                AcCSMPaymentList.Add(payment);
            }
            return AcCSMPaymentList;
        }

        /// <summary>
        /// Appends one line marked "INCARD PTS" with the shared SOLVADEX fields. A null inCard
        /// returns null, leaves the list unchanged and skips the AcPayment read.
        /// </summary>
        public ICollection<AcCSMPayment> InsertInCardPoint(AcCSMPaymentInCard inCard, string DocumentNo, string CreateBy, DateTime CreateDate)
        {
            if (inCard == null) return null;

            AcPayment acpayment = GetSOLVADEXPaymentType();
            AcCSMPayment acCsmPayment = new AcCSMPayment();
            acCsmPayment.DocumentNo = DocumentNo;
            
            acCsmPayment.ItemNo = AcCSMPaymentList.Count + 1;
            acCsmPayment.PaymentType = acpayment.PaymentType;
            acCsmPayment.AcPaymentDesc = acpayment.AcPaymentDesc;
            acCsmPayment.Amount = Math.Abs(inCard.Amount);
            acCsmPayment.AcPaymentCode = acpayment.AcPaymentCode;
            acCsmPayment.Createby = CreateBy;
            acCsmPayment.DepositDate = CreateDate.Date;
            acCsmPayment.DepositTime = CreateDate;
            acCsmPayment.EwalletPaymentType = "INCARD PTS";
            AcCSMPaymentList.Add(acCsmPayment);

            return AcCSMPaymentList;
        }

        /// <summary>
        /// Returns the first row of the given type, or null when none exists. Repository exceptions
        /// pass through unchanged.
        /// </summary>
        private AcPayment GetFirstByAcPaymentByType(string PaymentType)
        {   
            AcPaymentRepo acpayrepo = new AcPaymentRepo(_db);
            AcPayment acpayment=null;
            try
            {
                acpayment = acpayrepo.GetByPaymentType(PaymentType).FirstOrDefault();
                
            }
            catch (Exception)
            {
                throw;
            }

            return acpayment;
        }

        /// <summary>
        /// Builds the same line as InsertInCardPoint but marks it "INCARD PRE". There is no null
        /// check, so a null inCard throws NullReferenceException at inCard.Amount, after the
        /// AcPayment lookup.
        /// </summary>
        public ICollection<AcCSMPayment> InsertInCardCredit(AcCSMPaymentInCard inCard, string DocumentNo, string CreateBy, DateTime DocumentDateTime)
        {
            AcPayment acpayment = GetSOLVADEXPaymentType();
            AcCSMPayment acCsmPayment = new AcCSMPayment();
            
            acCsmPayment.DocumentNo = DocumentNo;
            
            acCsmPayment.ItemNo = AcCSMPaymentList.Count + 1;
            acCsmPayment.PaymentType = acpayment.PaymentType;
            acCsmPayment.AcPaymentDesc = acpayment.AcPaymentDesc;
            acCsmPayment.Amount = Math.Abs(inCard.Amount);
            acCsmPayment.AcPaymentCode = acpayment.AcPaymentCode;
            acCsmPayment.Createby = CreateBy;
            acCsmPayment.DepositDate = DocumentDateTime.Date;
            acCsmPayment.DepositTime = DocumentDateTime ;
            acCsmPayment.EwalletPaymentType = "INCARD PRE";
            AcCSMPaymentList.Add(acCsmPayment);

            return AcCSMPaymentList;
        }

        /// <summary>
        /// Appends a line built by the caller and overwrites only its ItemNo. Amount is kept as
        /// given, so it is not made absolute.
        /// </summary>
        public ICollection<AcCSMPayment> InsertAcCSMPayment(AcCSMPayment accsm)
        {
            accsm.ItemNo = AcCSMPaymentList.Count + 1;
            AcCSMPaymentList.Add(accsm);
            return AcCSMPaymentList;
        }

        /// <summary>
        /// Each code is looked up in AcSolvaDexPayment. Without a match, the line keeps the
        /// incoming code and has an empty PaymentType and description. A null array throws.
        /// </summary>
        public ICollection<AcCSMPayment> InsertCustomPaymentCode(AcCSMPaymentCode[] customPaymentCodeArray, string DocumentNo, string CreateBy, DateTime DocumentDateTime)
        {
            foreach (AcCSMPaymentCode customPaymentCodePOCO in customPaymentCodeArray)
            {
                string customPaymentCode = customPaymentCodePOCO.Code;
                float amount = customPaymentCodePOCO.Amount;
                string eWalletType = customPaymentCodePOCO.eWalletColumn;

                //defaultvalue
                string acPaymentCode = customPaymentCode;
                string paymentType = string.Empty;
                string description = string.Empty;

                // The whole AcSolvaDexPayment table is read on every pass of the loop and then
                // matched in memory.
                AcSolvaDexPaymentRepo aCcsmSolvaDexRepo = new AcSolvaDexPaymentRepo(_db);

                List<AcSolvaDexPayment> acSolvaDexPaymentCollection = aCcsmSolvaDexRepo.GetAllAcSolvaDexPayment();
                
                // Only the incoming code is lowercased, so a match needs the stored
                // SolvaDexPaymentCode to be lowercase. "Visa" matches a stored "visa" but never a
                // stored "Visa".
                var matchRow = acSolvaDexPaymentCollection
                        .Where(pay => (pay.SolvaDexPaymentCode == customPaymentCode.ToLower()))
                        .FirstOrDefault();

                if (matchRow != null)
                {
                    acPaymentCode = matchRow.AcPaymentCode;
                    paymentType = matchRow.PaymentType;
                    string _description = matchRow.AcSolvaDexPaymentDesc;
                    // Descriptions are cut to 50 characters, so a 60-character description keeps
                    // its first 50.
                    string clamped_Description = (_description.Length > 50) ? _description.Substring(0, 50) : _description;
                    description = clamped_Description;
                }

                // The incoming eWalletColumn goes straight into EwalletPaymentType, instead of a
                // fixed marker as in the other Insert methods.
                AcCSMPayment payment = new AcCSMPayment()
                {
                    DocumentNo = DocumentNo,
                    ItemNo = AcCSMPaymentList.Count + 1,
                    PaymentType = paymentType,
                    AcPaymentDesc = description,
                    Amount = Math.Abs(amount),
                    AcPaymentCode = acPaymentCode,
                    Createby = CreateBy,
                    DepositDate = DocumentDateTime.Date,
                    DepositTime = DocumentDateTime,
                    EwalletPaymentType = eWalletType,
                };
                
                AcCSMPaymentList.Add(payment);
            }

            return AcCSMPaymentList;
        }

        /// <summary>
        /// ItemNo comes from nextItemNo instead of the list count, and all free-text fields are set
        /// to empty strings. A code with no AcPayment row throws ArgumentException before the list
        /// changes.
        /// </summary>
        public ICollection<AcCSMPayment> InsertPaymentByPaymentCode(string PaymentCode, float PaymentAmount, string DocumentNo, string CreateBy, DateTime DocumentDateTime, int nextItemNo)
        {
            AcPayment accust = GetAcPaymentByPaymentCode(PaymentCode);
            if (accust == null)
            {
                throw new ArgumentException("No PaymentCode consist of " + PaymentCode + " in AcPayment table. Request aborted.");
            }
            AcCSMPayment payment = new AcCSMPayment
            {
                DocumentNo = DocumentNo,
                ItemNo = nextItemNo,
                PaymentType = accust.PaymentType,
                AcPaymentDesc = accust.AcPaymentDesc,
                Amount = Math.Abs(PaymentAmount),
                CardNo = string.Empty,
                ApprovalCode = string.Empty,
                BankName = string.Empty,
                CardName = string.Empty,
                DepositNo = string.Empty,
                AcPaymentCode = accust.AcPaymentCode,
                Createby = CreateBy,
                DepositDate = DocumentDateTime.Date,
                DepositTime = DocumentDateTime,
                EwalletPaymentType = string.Empty
            };
            AcCSMPaymentList.Add(payment);
            return AcCSMPaymentList;
        }

        /// <summary>
        /// Adds up the Amount of every line as a float, and an empty list gives 0. Only
        /// InsertAcCSMPayment can add a negative amount, because every other insert stores an
        /// absolute value.
        /// </summary>
        public float GetTotalPaymentAmount()
        {
            float balanceToPay = 0;

            foreach (AcCSMPayment SingleAcCSMPayment in AcCSMPaymentList)
            {
                balanceToPay += SingleAcCSMPayment.Amount;
            }

            return balanceToPay;
        }

        /// <summary>
        /// Returns whatever GetByPaymentCode gives. InsertPaymentByPaymentCode treats a null result
        /// as an unknown code.
        /// </summary>
        public AcPayment GetAcPaymentByPaymentCode(string paymentCode)
        {
            AcPaymentRepo acpayrepo = new AcPaymentRepo(_db);
            AcPayment acpayment = acpayrepo.GetByPaymentCode(paymentCode);
            return acpayment;
        }

        #endregion
        #region private methods
        /// <summary>
        /// Supplies the shared SOLVADEX line fields. A missing row is an ArgumentException because
        /// there is no other code to fall back to.
        /// </summary>
        AcPayment GetSOLVADEXPaymentType()
        {
            AcPayment acPay = GetFirstByAcPaymentByType(SOLVADEX_PaymentType);
            if (acPay == null)
            {
                string mesg = string.Format("Error: " + SOLVADEX_PaymentCode + " Code not exist in AcPayment. No default payment code to fall back.");
                throw new ArgumentException(mesg);
            }
            return acPay;
        }
        #endregion
    }
}
