/*
 * Holds one line of a sales document, numbered by ItemNo and linked to its AcCSM header by
 * DocumentNo, as the table-status query in POSTableAvailability shows. Besides stock, quantity and
 * price, it carries discount breakdowns, point figures, amounts with and without tax, kitchen
 * progress fields and refund data. Amounts are float, counts are mostly int, and most yes/no
 * markers are strings rather than bools.
 */
using System;
using ServiceStack.DataAnnotations;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcCSD
    {
        /// <summary>
        /// Joined to AcCSM.DocumentNo in the table-status query, which reads only lines whose
        /// header has STATUS 'O'.
        /// </summary>
        public string DocumentNo { get; set; }

        public int ItemNo { get; set; }
        public string StockID { get; set; }
        /// <summary>
        /// Qty is int while UomQty, RefundQty and FreeDiffItemQty are float, so fractional amounts
        /// fit only in those.
        /// </summary>
        public int Qty { get; set; }
        public float Cost { get; set; }
        public float Price { get; set; }
        public float Discount { get; set; }
        public string Notes { get; set; }
        public string CreateBy { get; set; }
        /// <summary>
        /// CreateDate, EditDate, ItemProgressDate and ItemDoneDate are non-nullable DateTime, so a
        /// row with no value reads as DateTime.MinValue, never null.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public string EditBy { get; set; }
        public DateTime EditDate { get; set; }
        public string BarCode { get; set; }
        public string UOM { get; set; }
        public float UomQty { get; set; }
        public float StkPoint1 { get; set; }
        public float StkPoint2 { get; set; }
        public float StkPoint3 { get; set; }
        public string StkPointMethod { get; set; }
        /// <summary>
        /// Flags prefixed Is are strings, except IsWeightItem, which is a float, so a check written
        /// for one kind cannot be reused for the other.
        /// </summary>
        public string IsWeight { get; set; }
        public string IsPwp { get; set; }
        public string MixID { get; set; }
        public string IsSent { get; set; }
        public string IsStkQty { get; set; }
        public string IsFreeOne { get; set; }
        public string FOC { get; set; }
        public string MinPriceLogin { get; set; }

        public string RecNo { get; set; }

        public float ItemAmount { get; set; }
        public float ItemTotal { get; set; }
        public string NegativeQtyLogin { get; set; }
        public float DiscPercent { get; set; }
        public string DiscountLogin { get; set; }
        public float StkPoint4 { get; set; }
        public float StkPoints { get; set; }
        public float StkPointAmt { get; set; }
        public float IsWeightItem { get; set; }
        public float MinimumPrice { get; set; }
        public float PromoPrice { get; set; }
        public float StkDiscQty { get; set; }
        public float StkDiscount { get; set; }
        public float PwpPrice { get; set; }
        public float PwpAmount { get; set; }
        public float DiscountPromo { get; set; }
        public float DiscountQtyDisc { get; set; }
        public float DiscountMixMatch { get; set; }
        public float DiscountPWP { get; set; }
        public float MixNoOfItem { get; set; }
        public float MixDiscount { get; set; }
        public float DiscountUser { get; set; }
        public int FreeOneQty { get; set; }
        public float StkGroupPoints { get; set; }
        public float StkGroupPointAmount { get; set; }
        public string IsPrint { get; set; }
        public string Type { get; set; }
        public string OrderTerminal { get; set; }
        public int PositionNo { get; set; }
        public float fGSTAmt { get; set; }
        public float TaxPerc { get; set; }
        public string DiscQtyIsValue { get; set; }
        public int Printer { get; set; }
        public int KitchenItemPrintCount { get; set; }
        /// <summary>
        /// Read by the table-status query: a non-empty TableNo on a line of an open document marks
        /// that table as taken, and the query reports it as ChildTableNo.
        /// </summary>
        public string TableNo { get; set; }
        public string IsCookDone { get; set; }
        public string IsCookProgress { get; set; }
        public int KitchenWaitTime { get; set; }
        public int KitchenProgressTime { get; set; }
        public string RefHoldSales { get; set; }
        public float RefundQty { get; set; }
        public string SmCode { get; set; }
        /// <summary>
        /// Same name and string type as ModifierGroup in AcModifierItem and AcModifier.
        /// </summary>
        public string ModifierGroup { get; set; }
        public string IsDiscPrice { get; set; }
        public float ItemDiscValue { get; set; }
        public int PrintLineNo { get; set; }
        public string ItemProgressBy { get; set; }
        public DateTime ItemProgressDate { get; set; }
        public string ItemDoneBy { get; set; }
        public DateTime ItemDoneDate { get; set; }
        public string ItemUndoBy { get; set; }
        /// <summary>
        /// Typed string, unlike the DateTime ItemProgressDate and ItemDoneDate, so when unset it
        /// stays null rather than taking a default date.
        /// </summary>
        public string ItemUndoDate { get; set; }
        public string IsModifier { get; set; }

        public float CardGroupDiscount { get; set; }
        public float FreeDiffItemQty { get; set; }
        public string IsStkGiveFreeDiffItem { get; set; }
        public string IsFreeDiffItem { get; set; }
        public string IsRangeDisc { get; set; }
        public string RangeDiscNo { get; set; }
        public float RangeDiscAmt { get; set; }
        public float RangeDiscValue { get; set; }
        public string IsRangeDiscPercent { get; set; }
        public string sIsGSTCom { get; set; }
        public float GSTComAmt { get; set; }
        public string AcDiscountCode { get; set; }
        public string NotAllowDiscount { get; set; }
        public string Reason { get; set; }
        public string VoidReason { get; set; }
        public string IsTradeIn { get; set; }
        public string IsGstTaxExc { get; set; }
        /// <summary>
        /// Same name as AcGstTax.AcGstTaxCode, the code that names a tax row there.
        /// </summary>
        public string AcGstTaxCode { get; set; }
        /// <summary>
        /// PriceWGST/PriceWOGST and DiscountWGST/DiscountWOGST are independent float fields; this
        /// type computes neither value of a pair from the other.
        /// </summary>
        public float PriceWGST { get; set; }
        public float PriceWOGST { get; set; }
        public float DiscountWGST { get; set; }
        public float DiscountWOGST { get; set; }
        public float ItemTotalWGST { get; set; }
        public float PriceInput { get; set; }
        public float fGstRate { get; set; }
        public string StockIsSerialNumber { get; set; }
        public string AcDocumentChannelID { get; set; }


    }
}
