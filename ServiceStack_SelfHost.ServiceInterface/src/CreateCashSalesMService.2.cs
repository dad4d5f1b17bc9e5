/*
 * Creates a cash sale from an incoming online order and reports an existing order's status by
 * document or receipt number. post converts the request through an adapter, answers a repeated
 * order ID with the document number already stored, and otherwise opens one transaction. Inside
 * it, it locks the terminal's document counter and stamps that number on the master, detail,
 * online-order, payment, in-card redeem and Lalamove rows before advancing the counter and
 * committing. A failure inside that block rolls back and rethrows wrapped; after commit a
 * notification sound may play, and a sound failure is only logged.
 */
using ServiceStack;
using ServiceStack.Logging;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Adapter;
using ServiceStack_SelfHost.ServiceInterface.Helper;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceInterface.Utility;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceModel.Types;
using System;

namespace ServiceStack_SelfHost.ServiceInterface
{
    /// <summary>
    /// ServiceStack sends requests to post or get according to the request DTO and HTTP verb;
    /// [Authenticate] rejects unauthenticated callers for both, and each method also demands its
    /// own permission.
    /// </summary>
    [Authenticate]
    public class CreateCashSalesMService : Service
    {
        /// <summary>
        /// Selects the counter row in sysdocno for online cash sales, both when it is locked and
        /// read and when UpdateDocumentNo advances it.
        /// </summary>
        private readonly string SOLVADEX_DOCUMENT_TYPE = "S2G";
        /// <summary>
        /// Written to only when playing the new-order sound fails.
        /// </summary>
        private ILog log = LogManager.GetLogger("CreateCashSalesMService");

        /// <summary>
        /// A duplicate order ID gets a response with IsSuccess false and a 400 status instead of an
        /// exception. On success IsSuccess is whatever recordInserted holds last, which is the
        /// result of UpdateDocumentNo.
        /// </summary>
        [RequiredPermission("SolvaDexCashSales.ADD")]
        public object post(CreateCashSaleMRequest createCashSaleM)
        {
            CashSalesMRepo acCSMRepo = new CashSalesMRepo(Db);
            bool recordInserted = false;
            string HoldBillNo = String.Empty; // using HoldBillNo for reference documentNo for csm masteritem
            var oDONR = new OrderMasterDetail_ROCreateCashSaleM_Adapter(Db);

            var CreateCashSaleMRequestBody = createCashSaleM.createCashSaleMRequestBody;

            ROCreateCashSaleMasterDetail poco;

            // The conversion runs outside the try, so a failure here reaches the caller unwrapped,
            // and no transaction has been started yet.
            poco = oDONR.ConvertToROCreateCashSaleM(createCashSaleM);

            try
            {
                try
                {
                    // A duplicate is signalled by an ArgumentException that carries the existing
                    // number in Data. The inner catch turns it into a response before the outer
                    // catch can wrap it, and this happens before the transaction begins.
                    CheckDuplicateDocument(acCSMRepo, poco.rOCreateCashSaleM.SolvaDexOrderID);
                }
                catch (ArgumentException ex)
                {
                    string duplicatedDocumentNo = string.Empty;
                    // An ArgumentException without the key leaves the number empty in both the
                    // message and the response.
                    if (ex.Data.Contains("DocumentNo"))
                        duplicatedDocumentNo = ex.Data["DocumentNo"].ToString();

                    string SolvaDexOrderID = poco.rOCreateCashSaleM.SolvaDexOrderID;
                    string message = string.Format("OrderNo ({0}) is duplicated in the database. Returning current POS OrderNo. ({1})", SolvaDexOrderID, duplicatedDocumentNo);
                    return new ROCreateCashSaleMResponse()
                    {
                        ResponseStatus = new ResponseStatus("400 Duplicated request", message),
                        IsSuccess = false,
                        DocumentNo = duplicatedDocumentNo
                    };
                }



                var docNoHelper = new DocumentNoHelper(Db);
                string terminalNo = docNoHelper.GetSolvaDexTerminalNo();
                string documentType = SOLVADEX_DOCUMENT_TYPE;

                // The counter row is locked inside the transaction before the document number is
                // read, so a concurrent create waits and then reads the advanced number. The
                // counter is advanced later by UpdateDocumentNo in the same transaction; a rollback
                // leaves it where it was, so the same number is handed out again on the next request.
                acCSMRepo.BeginTransaction();
                Db.ExecuteNonQuery("UPDATE sysdocno SET LastNumber = LastNumber WHERE Terminal = @terminalNo AND DocumentType = @documentType", new { terminalNo, documentType });
                string documentNo = docNoHelper.GetLastDocNo(terminalNo, documentType);

                // Later steps read the number from HoldBillNo on the master rather than from
                // documentNo, so this assignment must happen before the online-order, payment and
                // in-card inserts.
                poco.rOCreateCashSaleM.HoldBillNo = documentNo;
                recordInserted = acCSMRepo.CreateCashSalesM(poco.rOCreateCashSaleM);

                foreach (ROCreateCashSaleDetail item in poco.rOCreateCashSaleDetail)
                {
                    item.HoldBillNo = documentNo;
                    // The test compares exact runtime types. An item of any other subclass still
                    // receives the number but is inserted by neither branch.
                    if (item.GetType() == typeof(ROCreateCashSaleDetail))
                    {
                        recordInserted = acCSMRepo.CreateSolvaDexOrderDetail(item);
                    }
                    else if (item.GetType() == typeof(ROCreateCashSaleDetailModifier))
                    {
                        ROCreateCashSaleDetailModifier roCSDM = (ROCreateCashSaleDetailModifier)item;
                        recordInserted = acCSMRepo.CreateSolvaDexOrderDetailModifier(roCSDM);
                    }

                }
                //Insert SolvaDex record
                recordInserted = CreateSolvaDexOrderRecord(acCSMRepo, poco, createCashSaleM.o2oDeliveryInfo);

                // This result is the last one written to recordInserted, so it alone decides
                // IsSuccess and whether the sound plays.
                recordInserted = acCSMRepo.UpdateDocumentNo(terminalNo, documentType);

                var sysSettingRepo = new SysSettingRepo(Db);
                // The new-order flag is written through the same Db connection while the
                // transaction is open.
                sysSettingRepo.UpdateSolvaDexNewOrder(true);

                // Payment and in-card redeem rows are written only for orders that arrive already
                // paid.
                if (poco.rOCreateCashSaleM.Paid)
                {
                    CreateAsCSMPaymentRecords(poco);
                    float inCardCredit = poco.rOCreateSolvaDexOrder.InCardCredit;
                    // A zero credit means nothing was redeemed. Any other value, which arrives
                    // negative, is stored as a redeem.
                    if (inCardCredit != 0) //Redeem inCardCredit
                    {
                        InsertAcCSMPrepaidTrx_InCardPrepareCreditRedeem(poco, inCardCredit);
                    }
                }

                var lalamoveDefault = createCashSaleM.lalamoveDefaultValue;
                CreateLalamoveDefaultRecords(documentNo, lalamoveDefault);

                acCSMRepo.CommitTransaction();
                // Copied only after a successful commit; every failure path throws before the
                // response is built.
                HoldBillNo = poco.rOCreateCashSaleM.HoldBillNo;
            }
            catch (ArgumentException aex)
            {
                acCSMRepo.RollbackTransaction();
                // The original exception is kept as the inner exception, so its detail travels
                // with the wrapped message.
                throw new ArgumentException("Error when creating cash sales. Transaction roll back. See 'Errors' for more detail.", aex);
            }
            catch (Exception ex)
            {
                acCSMRepo.RollbackTransaction();
                throw new Exception("Error when creating cash sales. Transaction roll back. See 'Errors' for more detail. ", ex);
            }

            // Runs after the commit and outside the try, so a sound problem cannot undo a sale
            // that is already stored.
            if (recordInserted)
            {
                PlaySolvaDexNotificationSound();
            }

            return new ROCreateCashSaleMResponse() { ResponseStatus = new ResponseStatus(), IsSuccess = recordInserted, DocumentNo = HoldBillNo };
        }



        #region Get Order Method
        [RequiredPermission("SolvaDexCashSales.ACCESS")]
        public object get(GetSolvaDexOrderStatus solvaDexOrderStatus)
        {
            if (solvaDexOrderStatus is null)
            {
                throw new ArgumentNullException("solvaDexOrderStatus is null, request is null, can not retrieve order status.");
            }
            if (string.IsNullOrWhiteSpace( solvaDexOrderStatus.DocumentNo))
            {
                throw new ArgumentNullException("DocumentNo is null, can not retrieve order status.");
            }

            string documentNoOrReceiptNo = solvaDexOrderStatus.DocumentNo;

            var cashSalesMRepo = new AcCSMRepo(Db);
            
            // The same string is matched as either a document number or a receipt number.
            var cashSalesM = cashSalesMRepo.GetRecordByDocumentNoOrReceipt(documentNoOrReceiptNo);

            return new GetSolvaDexOrderStatusResponse()
            {
                DocumentNo = cashSalesM.DocumentNo,
                OrderStatus = cashSalesM.OrderStatus,
                SolvaDexOrderID = cashSalesM.SolvaDexOrderID
            };
        }
        #endregion


        /// <summary>
        /// Nothing is written when no defaults are sent or when FleetVehicleType is 0. Otherwise
        /// one row keyed by the new document number stores the schedule time and the vehicle type
        /// as text, stamped with local time and the WEBAPI user.
        /// </summary>
        private void CreateLalamoveDefaultRecords(string documentNo, LalamoveDefaultValues lalamoveDefault)
        {
            if (lalamoveDefault == null || lalamoveDefault.FleetVehicleType == 0)
            {
                return;
            }
            var repo = new AcLalamoveCreateDeliveryOrderWithDefaultValueRepo(Db);
            var record = new AcLalamoveCreateDeliveryOrderWithDefaultValue()
            {
                DocumentNo = documentNo,
                DefaultDeliveryScheduleTime = lalamoveDefault.DeliveryTime,
                DefaultVehicleServiceType = lalamoveDefault.FleetVehicleType.ToString(),
                CreateDate = DateTime.Now,
                CreateBy = "WEBAPI"
            };
            repo.InsertRecord(record);

        }

        private void ValidateRequest(CreateCashSaleMRequest createCashSaleM)
        {
            if(createCashSaleM.createCashSaleMRequestBody == null)
            {
                throw new ArgumentNullException("Request is Null. CreateCashSaleMRequestBody is null. Check request json body is format of {\"createCashSaleMRequestBody\": {...}}");
            }

            foreach(Order_Product orderProduct in createCashSaleM.createCashSaleMRequestBody.order_product)
            {
                
                var stockRepo = new StockRepo(Db);
                var stock = stockRepo.GetStockByBarcode(orderProduct.BarCode);

                if (stock == null)
                {
                    throw new ArgumentNullException($"One of Order_Product do not have barcode. Order_Product's description:{orderProduct.Description}. Do not contained any barcode.");
                }

            }
            
        }
        /// <summary>
        /// Records one REDEEM entry against the new document number with the credit made positive,
        /// so -12.5 is stored as 12.5. The in-card number comes from the master, and the approval
        /// number is the fixed value ONLINEREDEEM.
        /// </summary>
        private void InsertAcCSMPrepaidTrx_InCardPrepareCreditRedeem(ROCreateCashSaleMasterDetail rOCreateCashSaleMasterDetail, float inCardCredit)
        {
            var repo = new AcCSMInCardPrePaidTrxRepo(Db);
            var ipPrepaidRecord = new AcCSMInCardPrePaidTrx();

            var rOCreateCashSaleM = rOCreateCashSaleMasterDetail.rOCreateCashSaleM;
            ipPrepaidRecord.DocumentNo = rOCreateCashSaleM.HoldBillNo;
            // absolute the value (because it is negative)
            ipPrepaidRecord.InCardCredit = Math.Abs(inCardCredit);
            ipPrepaidRecord.InCardNo = rOCreateCashSaleM.InCardNo; // incall card no
            ipPrepaidRecord.InCardTrxType = "REDEEM";
            ipPrepaidRecord.InCardCreditApprovalNo = "ONLINEREDEEM"; // incall creditapprovalno
            repo.InsertIncardPrepaid(ipPrepaidRecord);
        }
        /// <summary>
        /// Links the online-order row to the cash sale by setting AcSolvaDexOnlineOrderID to the
        /// new document number and blanking DeliveryOrderNo. The consignment and tracking fields
        /// are copied only when delivery info was sent.
        /// </summary>
        private static bool CreateSolvaDexOrderRecord(CashSalesMRepo repo, ROCreateCashSaleMasterDetail rOCreateCashSaleMasterDetail,O2ODeliveryInfo o2ODeliveryInfo)
        {
            var rOCreateSolvaDexOrder = rOCreateCashSaleMasterDetail.rOCreateSolvaDexOrder;
            //SET POCO relationship 
            rOCreateSolvaDexOrder.AcSolvaDexOnlineOrderID = rOCreateCashSaleMasterDetail.rOCreateCashSaleM.HoldBillNo;
            rOCreateSolvaDexOrder.DeliveryOrderNo = string.Empty;

            var orderItem = new AcSolvaDexOnlineOrder(rOCreateSolvaDexOrder);
            if(o2ODeliveryInfo != null)
            {
                orderItem.ConsignmentNoteLink = o2ODeliveryInfo.ConsignmentNoteLink;
                orderItem.ConsignmentNoteNo = o2ODeliveryInfo.ConsignmentNoteNo;
                orderItem.TrackingLink = o2ODeliveryInfo.TrackingLink;
            }
            repo.CreateSolvaDexOrder(orderItem);
            return true;
        }

        private void CheckDuplicateDocument(CashSalesMRepo repo, string SolvaDexDocumentNo)
        {
            // An order ID that has not been used yet yields a null, empty or whitespace result,
            // and no exception is thrown.
            string docNo = repo.CheckDuplicatedDocumentNo(SolvaDexDocumentNo);

            if(!string.IsNullOrWhiteSpace(docNo))
            {
                var ex = new ArgumentException("OrderNo duplicated (" + SolvaDexDocumentNo + "), returning POS DocumentNo: " + docNo);
                ex.Data.Add("DocumentNo", docNo);
                throw ex;
            }

        }
        /// <summary>
        /// Insert the payment records of the cash sale and update its other amount.
        /// </summary>
        /// <param name="rOCreateCashSaleMasterDetail"></param>
        private void CreateAsCSMPaymentRecords(ROCreateCashSaleMasterDetail rOCreateCashSaleMasterDetail)
        {
            var voucherList = rOCreateCashSaleMasterDetail.VoucherList;


            var acCSMPaymentListHelper = new AcCSMPaymentListHelper(Db);

            string documentNo = rOCreateCashSaleMasterDetail.rOCreateCashSaleM.HoldBillNo;
            string userId = rOCreateCashSaleMasterDetail.rOCreateCashSaleM.CreateBy;
            // A missing DocumentDate throws InvalidOperationException here, which post catches, so
            // the whole sale is rolled back.
            DateTime csmCreateDate = rOCreateCashSaleMasterDetail.rOCreateCashSaleM.DocumentDate.Value;

            float paymentAmount = rOCreateCashSaleMasterDetail.rOCreateSolvaDexOrder.Total;
            int? paymentId = rOCreateCashSaleMasterDetail.PaymentID;

            AcCSMPaymentCode[] customPaymentCodeArray = rOCreateCashSaleMasterDetail.CustomPaymentCodeArray;

            // Custom payment codes are added to the helper's list when the array has entries;
            // otherwise the order total is added as one SOLVADEX online payment.
            if (customPaymentCodeArray != null && customPaymentCodeArray.Length > 0) //custom multi payment
            {
                acCSMPaymentListHelper.InsertCustomPaymentCode(customPaymentCodeArray, documentNo, userId, csmCreateDate);
            }
            else
            {
                acCSMPaymentListHelper.InsertOnlinePaymentRecord(documentNo, paymentId, paymentAmount, userId, csmCreateDate);
            }

            var repo = new AcCSMPaymentRepo(Db);
            // Whichever branch ran, the helper's accumulated list is written in a single
            // InsertRecord call.
            repo.InsertRecord(acCSMPaymentListHelper.AcCSMPaymentList);

            string orderNo = rOCreateCashSaleMasterDetail.rOCreateCashSaleM.HoldBillNo;
            // OtherAmount on the master is set to the helper's total over the list it just built,
            // so it follows the payment rows inserted above.
            float otherAmount = acCSMPaymentListHelper.GetTotalPaymentAmount();

            var acCSMRepo = new AcCSMRepo(Db);
            acCSMRepo.UpdateOtherAmount(orderNo, otherAmount);
        }

        private void PlaySolvaDexNotificationSound()
        {
            var sysSettingRepo = new SysSettingRepo(Db);
            try
            {
                var sysSetting = sysSettingRepo.GetFirstSysSetting();
                // Only the exact value "Y" turns the sound on; any other value, including
                // lowercase "y", leaves it off.
                bool IsEnableSoundNotification = sysSetting.SolvaDexOrderIsEnableSoundNotification == "Y" ? true : false;
                if (IsEnableSoundNotification)
                {
                    var solvaDexHelper = new SolvaDexNotificationHelper(sysSetting.SolvaDexOrderSoundNotificationFilePath);

                    solvaDexHelper.PlayNotificationSound(false);
                }
            }
            catch (Exception ex)
            {
                string message = string.Format("Error when playing new order SolvaDex Notification. Message: {0}", ex.ToString());
                log.Error(message);
            }

        }
    }
}
