/*
 * Holds the header of a sales document keyed by DocumentNo, which AcCSD lines, AcCSMPayment rows
 * and AcCSMInCardPrePaidTrx rows also carry. It gathers customer and shipping details, totals,
 * tax, card and point data, deposit fields, in-card balances, and the O2O order fields
 * OrderStatus, SolvaDexOrderID and delivery tracking. The table-status query in
 * POSTableAvailability reads Status, TableNo, Pax and CreateDate from it.
 */
using System;
using ServiceStack.DataAnnotations;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcCSM
    {
        /// <summary>
        /// Shared with AcCSD, AcCSMPayment and AcCSMInCardPrePaidTrx; the table-status query joins
        /// this header to its lines on it.
        /// </summary>
        public string DocumentNo { get; set; }

        public string CardID { get; set; }
        /// <summary>
        /// DocumentDate and DocumentTime are separate non-nullable DateTime fields, as are
        /// CreateDate, EditDate, UploadDate and DepositCollectionDate, so each one left unset reads
        /// as DateTime.MinValue.
        /// </summary>
        public DateTime DocumentDate { get; set; }
        public string SalesPerson { get; set; }
        public string Area { get; set; }
        public string ShipVia { get; set; }
        public string ShipAttention { get; set; }
        public string ShipAddress1 { get; set; }
        public string ShipAddress2 { get; set; }
        public string ShipAddress3 { get; set; }
        public string ShipAddress4 { get; set; }
        public string ShipTel1 { get; set; }
        public string ShipTel2 { get; set; }
        public float Amount { get; set; }
        public float Discount { get; set; }
        public float Tax { get; set; }
        public string Remark { get; set; }
        public string CreateBy { get; set; }
        public DateTime CreateDate { get; set; }
        public string EditBy { get; set; }
        public DateTime EditDate { get; set; }
        public string Counter { get; set; }
        public string IsSync { get; set; }
        public string Terminal { get; set; }
        public string Cash { get; set; }
        public string Cashier { get; set; }
        public float TotalQty { get; set; }
        public float Change { get; set; }
        public DateTime DocumentTime { get; set; }
        public float Card { get; set; }
        public float Other { get; set; }
        public string CardNo { get; set; }
        public float BankCharges { get; set; }
        public string ApprovalCode { get; set; }
        public string CardType { get; set; }
        public string CardAccount { get; set; }
        /// <summary>
        /// The table-status query counts a document only when this TableNo and a line's TableNo are
        /// both non-empty, and it reports this one as MasterTableNo.
        /// </summary>
        public string TableNo { get; set; }
        public float Tax1 { get; set; }
        public string BankChargesType { get; set; }
        public float Point1 { get; set; }
        public float Point2 { get; set; }
        public float Point3 { get; set; }
        public string PointMethod { get; set; }
        /// <summary>
        /// Points is a string while Point1 to Point4, PointAmount and PointCollect are float, so
        /// they cannot be summed together without parsing.
        /// </summary>
        public string Points { get; set; }
        public float PointAmount { get; set; }
        public float  AllowPoint { get; set; }
        public DateTime  UploadDate { get; set; }
        public string  PointExcludeDiscount { get; set; }
        public string  SupervisorLogin { get; set; }
        public string  Void { get; set; }
        public string  IsVoidSync { get; set; }
        public string  TermID { get; set; }
        public string  JobNo { get; set; }
        public string  DeleteLogin { get; set; }
        public float  Point4 { get; set; }
        public string  VoidLogin { get; set; }
        public string  DiscountLogin { get; set; }
        public float  ItemDiscount { get; set; }
        public float  NetAmount { get; set; }
        public float  PointCollect { get; set; }
        /// <summary>
        /// The table-status query treats a document as holding its table only while Status is 'O';
        /// any other value frees the table in that query.
        /// </summary>
        public string  Status { get; set; }
        /// <summary>
        /// Int here, but POSTableAvailability reads the same column into a string Pax.
        /// </summary>
        public int  Pax { get; set; }
        public string  Type { get; set; }
        public string  ReceiptNo { get; set; }
        public string  IsHold { get; set; }
        public string  CentBalance { get; set; }
        /// <summary>
        /// IsPrinted and TableOriginal are int, unlike the string Is-flags around them.
        /// </summary>
        public int  IsPrinted { get; set; }
        public int  TableOriginal { get; set; }
        public float  PrintCount { get; set; }
        public string  HoldPrintCount { get; set; }
        public string  Entertainment { get; set; }
        public string  RefHoldSales { get; set; }
        public string  RefundReceiptNo { get; set; }
        public string  TableSection { get; set; }
        /// <summary>
        /// DepositCash, DepositCard and DepositOther sit beside a single deposit figure; this type
        /// does not tie them together.
        /// </summary>
        public float  deposit { get; set; }
        public string  TerminalHold { get; set; }
        public int  OrderSeq { get; set; }
        public string  IsExportCSV { get; set; }
        public float  DepositCash { get; set; }
        public float  DepositCard { get; set; }
        public float  DepositOther { get; set; }
        public string  DepositNo { get; set; }
        public string  ReSync { get; set; }
        public string  IsPDASync { get; set; }
        public string  AcDiscountCode { get; set; }
        public string  Reason { get; set; }
        public string IsDepositTransaction { get; set; }
        public DateTime DepositCollectionDate { get; set; }
        public string IsDepositVoid { get; set; }
        public string DepositRemark { get; set; }
        public string IsDepositRefund { get; set; }
        public string InCardNo { get; set; }
        public string InCardName { get; set; }
        /// <summary>
        /// The InCard point fields are strings while InCardAmountAvailable, InCardRedeemAmount and
        /// InCardOpenCreditBalance are float.
        /// </summary>
        public string InCardOpenPointBalance { get; set; }
        public string InCardPointCollect { get; set; }
        public string InCardPointBalance { get; set; }
        public float InCardAmountAvailable { get; set; }
        public string InCardSaleApprovalNo { get; set; }
        public string InCardRedeemApprovalNo { get; set; }
        public float InCardRedeemAmount { get; set; }
        public string InCardPointRedeem { get; set; }
        public string IsGSTReg { get; set; }
        public float fGSTAmt { get; set; }
        public float fGSTAmtExc { get; set; }
        public float Tax1fGSTAmt { get; set; }
        public float Tax1WGST { get; set; }
        public float Tax1WOGST { get; set; }
        public float fGSTAmtDep { get; set; }
        public string IsTax1CompoundTax { get; set; }
        public string Tax1AcGstTaxCode { get; set; }
        public float fGstRate { get; set; }
        public string IsGSTFullTaxInv { get; set; }
        public float InCardOpenCreditBalance { get; set; }
        /// <summary>
        /// CustomerName and Email are plain strings with no length or format rule in this type.
        /// </summary>
        public string CustomerName { get; set; }
        /// <summary>
        /// OrderStatus and SolvaDexOrderID share their names with the fields
        /// GetSolvaDexOrderStatusResponse returns beside DocumentNo.
        /// </summary>
        public string OrderStatus { get; set; }
        public string SolvaDexOrderID { get; set; }
        public string SolvaDexPaymentStatus { get; set; }
        public string Email { get; set; }
        public string AcDocumentChannelID { get; set; }
        public string AcDocumentChannelOrderID { get; set; }
        public string IsEnableSVT { get; set; }
        public string IsEnableSLT { get; set; }
        public string InCardIsUploadFailed { get; set; }
        public string InCardUploadFailedLog { get; set; }
        public string DeliveryTrackingNo { get; set; }
        public string DeliveryTrackingLink { get; set; }
    }
}
