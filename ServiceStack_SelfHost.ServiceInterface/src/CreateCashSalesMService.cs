/*
 * Records cash sales orders that arrive from SolvaDex, and reports the status of a stored order.
 * post converts the request into master, detail and online-order records, and turns a repeated
 * SolvaDex order id into a 400 response that carries the POS document number already stored.
 * Otherwise it writes everything inside one transaction on the shared Db connection, under the
 * next document number of this terminal's "S2G" series. That series counter is advanced in the
 * same transaction, and any failure rolls back the whole order. get looks an order up by document
 * or receipt number and returns its status fields.
 */
using ServiceStack_SelfHost.ServiceInterface.Helper;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceInterface.Adapter;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack;
using System;
using System.Linq;
using ServiceStack.Logging;
using ServiceStack.OrmLite;
using ServiceStack.DataAnnotations;
using POCO = ServiceStack_SelfHost.ServiceModel.POCO;

namespace ServiceStack_SelfHost.ServiceInterface
{
    [Authenticate]
    public class CreateCashSalesMService : Service
    {
        /// <summary>
        /// Document type of the counter series. Together with the SolvaDex terminal number it
        /// selects the sysdocno row whose LastNumber supplies the HoldBillNo of each new order.
        /// </summary>
        readonly string SOLVADEX_DOCUMENT_TYPE = "S2G";
        /// <summary>
        /// Written to only when the notification sound fails, since that error is logged rather
        /// than thrown.
        /// </summary>
        ILog log = LogManager.LogFactory.GetLogger("CreateCashSalesMService");
        /// <summary>
        /// Create cash sales which is comes from SolvaDex
        /// </summary>
        /// <param name="createCashSaleM"></param>
        /// <returns></returns>
        [RequiredPermission("SolvaDexCashSales.ADD")]
        public object post(CreateCashSaleMRequest createCashSaleM)
        {
            CashSalesMRepo repo = new CashSalesMRepo(Db);
            bool result = false;
            string return_HoldBillNo = string.Empty;
            OrderMasterDetail_ROCreateCashSaleM_Adapter masterAdapter = new OrderMasterDetail_ROCreateCashSaleM_Adapter(Db);
            CreateCashSaleMRequestBody request= createCashSaleM.createCashSaleMRequestBody; //readability
            // The conversion runs before the try and before any transaction, so an exception here
            // reaches the caller directly and there is nothing to roll back.
            POCO.ROCreateCashSaleMasterDetail rOCreateCashSaleMasterDetail = masterAdapter.ConvertToROCreateCashSaleM(createCashSaleM);

            try
            {
                try
                {
                    // The duplicate check is caught in its own inner handler, so a repeat order
                    // becomes a 400 response. It never reaches the outer ArgumentException
                    // handler, which would roll back and rethrow, and no transaction has begun yet
                    // at this point.
                    CheckDuplicateDocument(repo, rOCreateCashSaleMasterDetail.rOCreateCashSaleM.SolvaDexOrderID);
                }
                catch (System.ArgumentException dupEx)
                {
                    string posDocumentNo = string.Empty;
                    // CheckDuplicateDocument puts the stored POS number under the "DocumentNo"
                    // key. If the key is absent, the response carries an empty DocumentNo.
                    if (dupEx.Data.Contains("DocumentNo")) posDocumentNo = dupEx.Data["DocumentNo"].ToString();
                    string solvaDexOrderID = rOCreateCashSaleMasterDetail.rOCreateCashSaleM.SolvaDexOrderID;
                    string duplicateMessage = string.Format("OrderNo ({0}) is duplicated in the database. Returning current POS OrderNo. ({1})", solvaDexOrderID, posDocumentNo);
                    return new ROCreateCashSaleMResponse
                    {
                        ResponseStatus = new ResponseStatus("400 Duplicated request", duplicateMessage),
                        IsSuccess = false,
                        DocumentNo = posDocumentNo,
                    };
                }

                DocumentNoHelper documentNoHelper = new DocumentNoHelper(Db);
                // The terminal number and the document type identify the counter row that is
                // locked, read and advanced below.
                string StationNo = documentNoHelper.GetSolvaDexTerminalNo();
                string DocumentType = SOLVADEX_DOCUMENT_TYPE;
                // The counter row is locked inside the transaction before the next number is read,
                // so a concurrent create waits and then reads the advanced number. The counter is
                // advanced by UpdateDocumentNo in the same transaction, so a rollback leaves the
                // series unchanged.
                repo.BeginTransaction();
                // Writing LastNumber back to itself changes no data. The statement exists only to
                // take the row lock before GetLastDocNo reads the number.
                Db.ExecuteNonQuery("UPDATE sysdocno SET LastNumber = LastNumber WHERE Terminal = @StationNo AND DocumentType = @DocumentType", new { StationNo, DocumentType });
                string DocLastNo = documentNoHelper.GetLastDocNo(StationNo, DocumentType);

                // HoldBillNo must be set on the master before anything else is written.
                // CreateSolvaDexOrderRecord, the payment records and the in-card redeem all read
                // it from the master as their document number.
                rOCreateCashSaleMasterDetail.rOCreateCashSaleM.HoldBillNo = DocLastNo;
                result = repo.CreateCashSalesM(rOCreateCashSaleMasterDetail.rOCreateCashSaleM);

                foreach (POCO.ROCreateCashSaleDetail rOCreateCashSaleDetail in rOCreateCashSaleMasterDetail.rOCreateCashSaleDetail)
                {
                    rOCreateCashSaleDetail.HoldBillNo = DocLastNo;
                    // An exact type comparison is used because the modifier type can be cast from
                    // the detail type, so an `is` check would send modifiers down the plain-detail
                    // branch. An item of any other runtime type is skipped.
                    if (rOCreateCashSaleDetail.GetType() == typeof(POCO.ROCreateCashSaleDetail))
                    {
                        result = repo.CreateSolvaDexOrderDetail(rOCreateCashSaleDetail);
                    }

                    else if (rOCreateCashSaleDetail.GetType() == typeof(POCO.ROCreateCashSaleDetailModifier))
                    {
                        POCO.ROCreateCashSaleDetailModifier rocsDetailMod = (POCO.ROCreateCashSaleDetailModifier)rOCreateCashSaleDetail;
                        result = repo.CreateSolvaDexOrderDetailModifier(rocsDetailMod);
                    }

                }

                // Each step overwrites result, so the value that gates the notification sound is
                // the one returned by UpdateDocumentNo.
                result = CreateSolvaDexOrderRecord(repo, rOCreateCashSaleMasterDetail, createCashSaleM.o2oDeliveryInfo);

                // The counter is advanced only after every record of the order is written, inside
                // the same transaction as those writes.
                result = repo.UpdateDocumentNo(StationNo, DocumentType);

                SysSettingRepo sysSettingRepo = new SysSettingRepo(Db);
                // The new-order flag is set inside the transaction, so it is only kept if the
                // whole order commits.
                sysSettingRepo.UpdateSolvaDexNewOrder(true);

                //create payment record only when the order was paid 
                bool isPaid = rOCreateCashSaleMasterDetail.rOCreateCashSaleM.Paid;
                if (isPaid)
                {
                    CreateAsCSMPaymentRecords(rOCreateCashSaleMasterDetail);

                    // Only a nonzero in-card credit produces a redeem row. The sign does not
                    // matter, because the stored amount is made positive; for example, -12.5 is
                    // stored as 12.5.
                    float inCardCredit = rOCreateCashSaleMasterDetail.rOCreateSolvaDexOrder.InCardCredit;
                    if (inCardCredit != 0)
                    {
                        //insert in card redeem credit record if its not zero
                        InsertAcCSMPrepaidTrx_InCardPrepareCreditRedeem(rOCreateCashSaleMasterDetail, inCardCredit);

                    }
                }

                LalamoveDefaultValues lalamoveDefault = createCashSaleM.lalamoveDefaultValue;
                // Delivery defaults are stored under the same document number, so they commit or
                // roll back together with the order.
                this.CreateLalamoveDefaultRecords(DocLastNo, lalamoveDefault);

                repo.CommitTransaction();
                return_HoldBillNo = rOCreateCashSaleMasterDetail.rOCreateCashSaleM.HoldBillNo;
            }
            catch (System.ArgumentException argEx)
            {
                // Argument errors from any step are rolled back and rethrown, wrapped, with the
                // same ArgumentException type.
                repo.RollbackTransaction();
                throw new System.ArgumentException("Error when creating cash sales. Transaction roll back. See 'Errors' for more detail.",argEx);
            }
            catch (Exception ex)
            {
                // Any other failure is rolled back and rethrown as a general Exception, with the
                // original kept as the inner exception.
                repo.RollbackTransaction();

                Exception originalEx = new Exception("Error when creating cash sales. Transaction roll back. See 'Errors' for more detail. ", ex);
                throw originalEx;
            }

            // The sound is played only after commit. A failure while playing it is logged inside
            // PlaySolvaDexNotificationSound, so it cannot undo or fail the order.
            if (result)
            {
                PlaySolvaDexNotificationSound();
            }

            return new ROCreateCashSaleMResponse
            {
                ResponseStatus = new ResponseStatus(),
                IsSuccess = result,
                DocumentNo = return_HoldBillNo,
            };
        }

        /// <summary>
        /// Stores one row per order with the chosen vehicle service type, as its enum name, and the
        /// delivery schedule time. The row is looked up by document number when a delivery order is
        /// generated later.
        /// </summary>
        void CreateLalamoveDefaultRecords(string documentNo, LalamoveDefaultValues lalamoveDefault)
        {
            // A missing object or NONE vehicle type means no delivery defaults are stored.
            if (lalamoveDefault == null || lalamoveDefault.FleetVehicleType == FleetVehicleTypes.NONE) { return; }

            //savel all serviceType for subsequent lalamove order generation
            AcLalamoveCreateDeliveryOrderWithDefaultValueRepo repo = new AcLalamoveCreateDeliveryOrderWithDefaultValueRepo(Db);

            AcLalamoveCreateDeliveryOrderWithDefaultValue newRecord = new AcLalamoveCreateDeliveryOrderWithDefaultValue
            {
                DocumentNo = documentNo,
                DefaultDeliveryScheduleTime = lalamoveDefault.DeliveryTime,
                DefaultVehicleServiceType = lalamoveDefault.FleetVehicleType.ToString(),
                CreateDate = DateTime.Now,
                CreateBy = "WEBAPI"
            };
            repo.InsertRecord(newRecord);
        }

        private void ValidateRequest(CreateCashSaleMRequest createCashSaleM)
        {
            if (createCashSaleM.createCashSaleMRequestBody == null)
            {
                string errorMessage = "Request is Null. CreateCashSaleMRequestBody is null. Check request json body is format of {\"createCashSaleMRequestBody\": {...}}";
                throw new ArgumentNullException(errorMessage);
            }

            CreateCashSaleMRequestBody request = createCashSaleM.createCashSaleMRequestBody; //readability

            foreach (POCO.Order_Product item in request.order_product)
            {
                StockRepo repo = new StockRepo(Db);
                AcStkAll stock = repo.GetStockByBarcode(item.BarCode);
                if (stock == null)
                {
                    string ex = string.Format("One of Order_Product do not have barcode. Order_Product's description:{0}. Do not contained any barcode.", item.Description);
                    throw new ArgumentNullException(ex);
                }
            }
        }

        /// <summary>
        /// Records the in-card credit used for this order as a REDEEM transaction against the
        /// order's HoldBillNo and the customer's in-card number. The approval number is a fixed
        /// text because the redeem happened online.
        /// </summary>
        void InsertAcCSMPrepaidTrx_InCardPrepareCreditRedeem(POCO.ROCreateCashSaleMasterDetail rOCreateCashSaleMasterDetail, float inCardCredit)
        {
            AcCSMInCardPrePaidTrxRepo repo = new AcCSMInCardPrePaidTrxRepo(Db);
            AcCSMInCardPrePaidTrx inCardPrepaidRedeem = new AcCSMInCardPrePaidTrx();

            POCO.ROCreateCashSaleM rOCreateCashSaleM = rOCreateCashSaleMasterDetail.rOCreateCashSaleM;

            inCardPrepaidRedeem.DocumentNo = rOCreateCashSaleM.HoldBillNo;
            inCardPrepaidRedeem.InCardCredit = Math.Abs(inCardCredit); //amount is always positive
            inCardPrepaidRedeem.InCardNo = rOCreateCashSaleM.InCardNo;
            inCardPrepaidRedeem.InCardTrxType = "REDEEM";
            inCardPrepaidRedeem.InCardCreditApprovalNo = "ONLINEREDEEM";

            repo.InsertIncardPrepaid(inCardPrepaidRedeem);
        }

        /// <summary>
        /// Read-only lookup. Both the request and a non-blank DocumentNo are required before the
        /// database is queried.
        /// </summary>
        [RequiredPermission("SolvaDexCashSales.ACCESS")]
        public object get(GetSolvaDexOrderStatus solvaDexOrderStatus)
        {
            if (solvaDexOrderStatus == null) throw new ArgumentNullException("solvaDexOrderStatus is null, request is null, can not retrieve order status.");
            if (String.IsNullOrWhiteSpace(solvaDexOrderStatus.DocumentNo)) throw new ArgumentNullException("DocumentNo is null, can not retrieve order status.");

            string documentNo = solvaDexOrderStatus.DocumentNo;

            var repo = new AcCSMRepo(Db);
            // The value given may be either the POS document number or a receipt number. The
            // response echoes the stored DocumentNo, so a receipt lookup returns the matching
            // document number.
            AcCSM acCSM = repo.GetRecordByDocumentNoOrReceipt(documentNo);

            GetSolvaDexOrderStatusResponse response = new GetSolvaDexOrderStatusResponse()
            {
                DocumentNo = acCSM.DocumentNo,
                OrderStatus = acCSM.OrderStatus,
                SolvaDexOrderID = acCSM.SolvaDexOrderID
            };
            return response;

        }

        /// <summary>
        /// Builds the online-order row linked to the POS order through HoldBillNo, with an empty
        /// delivery order number. It returns true whenever the insert does not throw, so a failed
        /// write surfaces only as an exception.
        /// </summary>
        private static bool CreateSolvaDexOrderRecord(CashSalesMRepo repo, POCO.ROCreateCashSaleMasterDetail rOCreateCashSaleMasterDetail, O2ODeliveryInfo o2ODeliveryInfo)
        {
            POCO.ROCreateSolvaDexOrder rOCreateSolvaDexOrder = rOCreateCashSaleMasterDetail.rOCreateSolvaDexOrder;
            rOCreateSolvaDexOrder.AcSolvaDexOnlineOrderID = rOCreateCashSaleMasterDetail.rOCreateCashSaleM.HoldBillNo;
            rOCreateSolvaDexOrder.DeliveryOrderNo = string.Empty; //by agreement
            AcSolvaDexOnlineOrder acSolvaDexOnlineOrderRecord = new AcSolvaDexOnlineOrder(rOCreateSolvaDexOrder);


            // Consignment and tracking fields are copied only when delivery info was sent.
            // Otherwise they keep whatever the AcSolvaDexOnlineOrder constructor set.
            if (o2ODeliveryInfo != null) //to avoid null exception
            {
                acSolvaDexOnlineOrderRecord.ConsignmentNoteLink = o2ODeliveryInfo.ConsignmentNoteLink;
                acSolvaDexOnlineOrderRecord.ConsignmentNoteNo = o2ODeliveryInfo.ConsignmentNoteNo;
                acSolvaDexOnlineOrderRecord.TrackingLink = o2ODeliveryInfo.TrackingLink;
            }

            repo.CreateSolvaDexOrder(acSolvaDexOnlineOrderRecord);
            return true;
        }

        /// <summary>
        /// A null or whitespace result from the repository means the SolvaDex order id is new. Any
        /// other value is the POS document number already holding that order, and it is thrown
        /// inside the exception's Data so post can return it.
        /// </summary>
        void CheckDuplicateDocument(CashSalesMRepo repo, string SolvaDexDocumentNo)
        {
            string retDocNo = repo.CheckDuplicatedDocumentNo(SolvaDexDocumentNo);
            if (!string.IsNullOrWhiteSpace(retDocNo))
            {
                System.ArgumentException argEx = new System.ArgumentException("OrderNo duplicated (" + SolvaDexDocumentNo + "), returning POS DocumentNo: " + retDocNo);
                argEx.Data.Add("DocumentNo", retDocNo); //esssential
                throw argEx;
            }
        }

        /// <summary>
        /// Uses the custom payment codes when at least one is supplied. Otherwise it writes one
        /// online payment for the order total under PaymentID. The helper's accumulated list is
        /// then inserted, and acCSM.OtherAmount is set to the sum of those payments.
        /// </summary>
        private void CreateAsCSMPaymentRecords(POCO.ROCreateCashSaleMasterDetail rOCreateCashSaleMasterDetail)
        {
            POCO.AcCSMPaymentVoucher[] voucherList = rOCreateCashSaleMasterDetail.VoucherList;
            //insert custom payment code
            AcCSMPaymentListHelper helper = new AcCSMPaymentListHelper(Db);
            string CSMHoldBillNo = rOCreateCashSaleMasterDetail.rOCreateCashSaleM.HoldBillNo;
            string SysUserEmployeeNo = rOCreateCashSaleMasterDetail.rOCreateCashSaleM.CreateBy;
            // A null DocumentDate makes .Value throw InvalidOperationException, which post turns
            // into a rollback of the whole order.
            DateTime DocumentDate = rOCreateCashSaleMasterDetail.rOCreateCashSaleM.DocumentDate.Value;

            POCO.ROCreateSolvaDexOrder roSolvaDexOrderRecord = rOCreateCashSaleMasterDetail.rOCreateSolvaDexOrder;
            float oneTimeTotalAmount = roSolvaDexOrderRecord.Total;
            int? paymentIDCOD = rOCreateCashSaleMasterDetail.PaymentID;
            POCO.AcCSMPaymentCode[] customPaymentCodeArray = rOCreateCashSaleMasterDetail.CustomPaymentCodeArray;
            if (customPaymentCodeArray != null && customPaymentCodeArray.Length > 0)
                helper.InsertCustomPaymentCode(customPaymentCodeArray, CSMHoldBillNo, SysUserEmployeeNo, DocumentDate);
            else
                helper.InsertOnlinePaymentRecord(CSMHoldBillNo, paymentIDCOD, oneTimeTotalAmount, SysUserEmployeeNo, DocumentDate);

            AcCSMPaymentRepo repoAcCSMPayment = new AcCSMPaymentRepo(Db);
            repoAcCSMPayment.InsertRecord(helper.AcCSMPaymentList);

            //update acCSM.OtherAmount with total amount in acCSMPyament
            string acCSMDocumentNo = rOCreateCashSaleMasterDetail.rOCreateCashSaleM.HoldBillNo;
            float totalPaymentAmount = helper.GetTotalPaymentAmount();
            AcCSMRepo repoAcCSM = new AcCSMRepo(Db);
            repoAcCSM.UpdateOtherAmount(acCSMDocumentNo, totalPaymentAmount);
        }

        /// <summary>
        /// Reads the first system-setting row and plays the configured file only when the enable
        /// flag is exactly "Y". Any exception, including a missing settings row or an unplayable
        /// file, is logged and swallowed.
        /// </summary>
        private void PlaySolvaDexNotificationSound()
        {
            SysSettingRepo sysSettingRepo = new SysSettingRepo(Db);
            try
            {
                SysSetting acSysSetting = sysSettingRepo.GetFirstSysSetting();
                bool isNotificationEnabled = acSysSetting.SolvaDexOrderIsEnableSoundNotification == "Y";
                if (isNotificationEnabled)
                {
                    string notificationFilePath = acSysSetting.SolvaDexOrderSoundNotificationFilePath;
                    SolvaDexNotificationHelper solvaDexNotification = new SolvaDexNotificationHelper(notificationFilePath);
                    solvaDexNotification.PlayNotificationSound(false);
                }
            }
            catch (Exception ex)
            {
                string error = string.Format("Error when playing new order SolvaDex Notification. Message: {0}", ex.ToString());
                log.Error(error);
            }
        }
    }
}
