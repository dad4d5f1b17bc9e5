/*
 * Builds the response returned for CreateDirectCashSales. It carries a success flag, a message,
 * the document number, a snapshot of the stored cash-sales header and lines, and the payment
 * entities. CashSalesResponse copies an AcCSM header and AcCSD lines field by field into flat
 * record classes, so clients see those records rather than the entity types, while AcCsmPayments
 * exposes AcCSMPayment directly. Each record class has a parameterless constructor for
 * deserialization and a copying constructor that leaves every member at its default when given
 * null. Through IHasResponseStatus, ServiceStack can place error details in ResponseStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack;
using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
    public class DirectCashSalesResponse : IHasResponseStatus
    {
        public bool IsSuccess { get; set; }
        public string message { get; set; }
        public string DocumentNo { get; set; }
        public CashSalesResponse CashSalesRecordResponse { get; set; }

        /// <summary>
        /// This member uses the entity type directly, unlike the master and detail records, which
        /// are wrapped.
        /// </summary>
        public AcCSMPayment[] AcCsmPayments { get; set; }

        public ResponseStatus ResponseStatus { get; set; }
    }

    public class CashSalesResponse
    {
        [ApiMember]
        public CashSalesMasterRecord CashSalesMaster { set; get; }

        [ApiMember]
        public CashSalesDetailRecord[] CashSalesDetails { set; get; }

        /// <summary>
        /// Parameterless constructor for serializers. It leaves both CashSalesMaster and
        /// CashSalesDetails null.
        /// </summary>
        public CashSalesResponse() { }

        /// <summary>
        /// A null csm still yields a CashSalesMaster object whose fields are all at their defaults.
        /// csds must not be null, because the foreach would throw a NullReferenceException; an
        /// empty array gives an empty CashSalesDetails. The detail records keep the input order.
        /// </summary>
        public CashSalesResponse(AcCSM csm, AcCSD[] csds)
        {
            CashSalesMaster = new CashSalesMasterRecord(csm);
            var detailRecords = new List<CashSalesDetailRecord>();
            foreach (var csd in csds)
            {
                detailRecords.Add(new CashSalesDetailRecord(csd));
            }

            CashSalesDetails = detailRecords.ToArray();
        }

        /// <summary>
        /// Flat copy of the AcCSM header. Most members have the same name as the entity member they
        /// are copied from, apart from the three renamed at the end of the constructor.
        /// </summary>
        public class CashSalesMasterRecord
        {
            public string DocumentNo { set; get; }
            public string TableNo { set; get; }
            public int TableOriginal { set; get; }
            public string IsHold { set; get; }
            public int Pax { set; get; }
            public string Status { set; get; }
            public string CardID { set; get; }
            public float Amount { set; get; }
            public float Discount { set; get; }
            public float ItemDiscount { set; get; }
            public float NetAmount { set; get; }
            public string CentBalance { set; get; }
            public float Tax { set; get; }

            public float ServiceChargeAmount { set; get; }
            public string Remark { set; get; }
            public string CreateBy { set; get; }
            public DateTime CreateDate { set; get; }
            public string IsSync { set; get; }
            public string Terminal { set; get; }
            public string Cash { set; get; }
            public float Other { set; get; }
            public string Cashier { set; get; }
            public float deposit { set; get; }
            public string Void { set; get; }
            public string SolvaDexOrderStatus { set; get; }
            public string HoldBillReceiptNo { set; get; }

            public CashSalesMasterRecord() { }

            public CashSalesMasterRecord(AcCSM csm)
            {
                // On null, the constructor returns before copying anything, so strings stay null
                // and numbers stay 0.
                if (csm == null) {
                    return;
                }

                DocumentNo = csm.DocumentNo;
                TableNo = csm.TableNo;
                TableOriginal = csm.TableOriginal;
                IsHold = csm.IsHold;
                Pax = csm.Pax;
                Status = csm.Status;
                CardID = csm.CardID;
                Amount = csm.Amount;
                Discount = csm.Discount;
                ItemDiscount = csm.ItemDiscount;
                NetAmount = csm.NetAmount;
                CentBalance = csm.CentBalance;
                Tax = csm.Tax;
                Remark = csm.Remark;
                CreateBy = csm.CreateBy;
                CreateDate = csm.CreateDate;
                IsSync = csm.IsSync;
                Terminal = csm.Terminal;
                Cash = csm.Cash;
                Other = csm.Other;
                Cashier = csm.Cashier;
                deposit = csm.deposit;
                Void = csm.Void;
                // The names do not line up from here on: ServiceChargeAmount comes from Tax1, the
                // order status from OrderStatus and the receipt number from ReceiptNo. Matching by
                // name would map these wrongly. Tax above is a separate field.
                ServiceChargeAmount = csm.Tax1;
                SolvaDexOrderStatus = csm.OrderStatus;
                HoldBillReceiptNo = csm.ReceiptNo;
            }
        }

        /// <summary>
        /// Flat copy of one AcCSD line.
        /// </summary>
        public class CashSalesDetailRecord
        {
            public string DocumentNo { set; get; }
            public int ItemNo { set; get; }
            public string TableNo { set; get; }
            public string StockID { set; get; }
            public string BarCode { set; get; }
            public int Quantity { set; get; }
            public string UOM { set; get; }
            public float UomQty { set; get; }
            public string IsModifier { set; get; }
            public float Cost { set; get; }
            public float Price { set; get; }
            public float Discount { set; get; }
            public string Notes { set; get; }
            public float ItemAmount { set; get; }
            public float ItemTotal { set; get; }
            public string OrderTerminal { set; get; }
            public int PositionNo { set; get; }
            public string IsCookDone { set; get; }

            public string IsCookProgress { set; get; }
            public int KitchenWaitTime { set; get; }
            public int KitchenProgressTime { set; get; }
            public string CreateBy { set; get; }
            public DateTime CreateDate { set; get; }
            public string EditBy { set; get; }
            public DateTime EditDate { set; get; }
            public float RefundQty { set; get; }
            public string Reason { set; get; }
            public string VoidReason { set; get; }
            public float PriceWOGST { set; get; }
            public float DiscountWGST { set; get; }
            public float DiscountWOGST { set; get; }
            public float ItemTotalWGST { set; get; }

            public float PriceInput { set; get; }

            public float fGstRate { get; set; }

            public string AcGstTaxCode { get; set; }


            public CashSalesDetailRecord() { }

            public CashSalesDetailRecord(AcCSD csd)
            {
                if (csd == null) {
                    return;
                }

                // The entity names this member Qty, so it is copied by hand into Quantity.
                Quantity = csd.Qty;

                DocumentNo = csd.DocumentNo;
                ItemNo = csd.ItemNo;
                TableNo = csd.TableNo;
                // Null StockID and BarCode values become empty strings, so clients always receive
                // text for these two fields. The other strings, such as UOM and Notes, are copied
                // as they are and may be null.
                StockID = csd.StockID == null ? string.Empty : csd.StockID;
                BarCode = csd.BarCode == null ? string.Empty : csd.BarCode;
                UOM = csd.UOM;
                UomQty = csd.UomQty;
                IsModifier = csd.IsModifier;
                Cost = csd.Cost;
                Price = csd.Price;
                Discount = csd.Discount;
                Notes = csd.Notes;
                ItemAmount = csd.ItemAmount;
                ItemTotal = csd.ItemTotal;
                OrderTerminal = csd.OrderTerminal;
                PositionNo = csd.PositionNo;
                IsCookDone = csd.IsCookDone;
                IsCookProgress = csd.IsCookProgress;
                KitchenWaitTime = csd.KitchenWaitTime;
                KitchenProgressTime = csd.KitchenProgressTime;
                CreateBy = csd.CreateBy;
                CreateDate = csd.CreateDate;
                EditBy = csd.EditBy;
                EditDate = csd.EditDate;
                RefundQty = csd.RefundQty;
                Reason = csd.Reason;
                VoidReason = csd.VoidReason;
                PriceWOGST = csd.PriceWOGST;
                DiscountWGST = csd.DiscountWGST;
                DiscountWOGST = csd.DiscountWOGST;
                ItemTotalWGST = csd.ItemTotalWGST;
                PriceInput = csd.PriceInput;

                fGstRate = csd.fGstRate;
                AcGstTaxCode = csd.AcGstTaxCode;
            }
        }
    }
}
