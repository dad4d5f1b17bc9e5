/*
 * Exposes authenticated endpoints that read, list, create and extend cash sales orders stored as a
 * master row (AcCSM), detail rows (AcCSD) and payment rows (AcCSMPayment). Reads build a
 * DirectCashSalesResponse from those three tables, and the listing filters masters by date and
 * optional criteria and pages them. Post, and Put which forwards to it, either creates a new order
 * or appends lines to an existing one inside a transaction, and checks that a completing order is
 * covered by its payments. After a successful write it may print, rebuilds the response from the
 * database and plays a notification sound whose failures are only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack;
using ServiceStack.Logging; // Import ServiceStack's logging
using ServiceStack_SelfHost.ServiceModel.APIServiceModel;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using System.Data;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Helper;
using ServiceStack_SelfHost.ServiceModel.Types;


namespace ServiceStack_SelfHost.ServiceInterface
{
    /// <summary>
    /// FNB Order service.
    /// </summary>
    [Authenticate]
    public partial class DirectCashSalesService : Service
    {
        /// <summary>
        /// Named logger used only by PlayNotificationSound; errors on the write path are rethrown
        /// by Post rather than logged here.
        /// </summary>
        readonly ILog log = LogManager.LogFactory.GetLogger("DirectCashSalesService");
        /// <summary>
        /// Written as the creator of inserted payment rows and as EditBy whenever
        /// UpdateMasterRecord touches a master.
        /// </summary>
        private const string CREATE_BY = "E-MENU";

        /// <summary>
        /// Transaction shared across the write path. CreateNewOrder assigns it through its ref
        /// parameter before CreateFNBAcCSMNewRecord builds a repo with it, and the existing-order
        /// branch of Post assigns and commits it directly, so readers of this field must run after
        /// that assignment within the same request.
        /// </summary>
        private IDbTransaction _dbTransaction;

        /// <summary>
        /// GetDirectCashSalesResponse throws a 404 HttpError when no master matches, so this
        /// endpoint never returns an empty success.
        /// </summary>
        [RequiredPermission("TransactionCashSales.ACCESS")]
        public object Get(GetDirectCashSales fnbOrderRequest)
        {
            string documentNo = fnbOrderRequest.DocumentNo;
            DirectCashSalesResponse cashSalesResponse = GetDirectCashSalesResponse(documentNo);
            return cashSalesResponse;
        }

        /// <summary>
        /// Same permission as the single-order read; all filtering and paging happen in
        /// GetDirectCashSalesListingResponse.
        /// </summary>
        [RequiredPermission("TransactionCashSales.ACCESS")]
        public object Get(GetDirectCashSalesListing request)
        {
            DirectCashSalesListingResponse response = GetDirectCashSalesListingResponse(request);
            return response;
        }

        /// <summary>
        /// Builds one page of orders: it counts the matching masters, then for each master on the
        /// page loads its detail rows and payments with separate queries, so a page of N orders
        /// costs 2N further queries.
        /// </summary>
        private DirectCashSalesListingResponse GetDirectCashSalesListingResponse(GetDirectCashSalesListing request)
        {
            // An unset date arrives as default(DateTime) and is rejected, because the query below
            // matches DocumentDate by exact equality.
            if (request.DocumentDate == default(DateTime))
            {
                throw new ArgumentException("DocumentDate cannot be null or empty.");
            }

            // Page numbers start at 1; both page and page size take defaults when the request
            // omits them.
            int page = request.Page ?? 1;
            int pageSize = request.PageSize ?? 10;
            //
            // Prepare return value.
            //
            var response = new DirectCashSalesListingResponse()
            {
                CashSalesResponses = new List<DirectCashSalesResponse>()
            };
            //
            // Prepare Repository
            //
            var repoCSMRepo = new AcCSMRepo(base.Db);
            var cashSalesRepo = new AcCSDRepo(base.Db);
            var orderPaymentRepo = new AcCSMPaymentRepo(base.Db);

            // load all AcCSM records...
            SqlExpression<AcCSM> sqlExpression = Db.From<AcCSM>()
                .Where(x => x.DocumentDate == request.DocumentDate);

            // The optional filters are ANDed onto the date filter, and each applies only when its
            // request field is non-empty.
            if (!string.IsNullOrEmpty(request.DocumentStatus))
            {
                string status = request.DocumentStatus;
                sqlExpression = sqlExpression.And(x => x.Status == status);
            }

            if (!string.IsNullOrEmpty(request.IsInStoreTransaction))
            {
                // 'Y' keeps orders whose channel order ID is null or empty, 'N' keeps those that
                // have one; any other value adds no filter.
                if (request.IsInStoreTransaction == "Y")
                {
                    sqlExpression = sqlExpression.And(x => x.AcDocumentChannelOrderID == null || x.AcDocumentChannelOrderID == "");
                }
                else if (request.IsInStoreTransaction == "N")
                {
                    sqlExpression = sqlExpression.And(x => x.AcDocumentChannelOrderID != null && x.AcDocumentChannelOrderID != "");
                }


            }

            if (!string.IsNullOrEmpty(request.CreateBy))
            {
                string createBy = request.CreateBy;
                sqlExpression = sqlExpression.And(x => x.CreateBy == createBy);
            }




            // The count runs before Skip/Take, so TotalRecords covers every matching master.
            // Example: 25 matches, page 3, size 10 gives HasMorePages = 30 < 25 = false, and the
            // query skips 20 and returns 5.
            int totalRecords = (int)Db.Count<AcCSM>(sqlExpression);
            response.TotalRecords = totalRecords;
            // Provisional value; it is replaced by the number of responses actually built once the
            // loop finishes.
            response.TotalRecordsInPage = pageSize;
            response.HasMorePages = page * pageSize < totalRecords;

            sqlExpression = sqlExpression.Skip((page - 1) * pageSize)
                                               .Take(pageSize); // apply paging if needed

            var allCashSalesMasterRecords = Db.Select<AcCSM>(sqlExpression);

            // Loop through each cs master...
            foreach (var csmRecord in allCashSalesMasterRecords)
            {
                var CSMDocumentNo = csmRecord.DocumentNo;
                // Get cs details by Cs master record's document number...
                    var sqlCashSalesDetailExpression = Db.From<AcCSD>()
                                                       .Where(x => x.DocumentNo == CSMDocumentNo);
                // Detail rows are queried directly here, while payments go through the repository
                // helper on the next step.
                var allCashSalesDetailRecords = Db.Select<AcCSD>(sqlCashSalesDetailExpression).ToArray(); // Get cs detail...
                // Get order payment...
                var allOrderPaymentRecords = orderPaymentRepo.GetRecordsByDocumentNo(CSMDocumentNo);

                // Each listed order is marked successful and carries its master, details and
                // payments, matching the shape of the single-order read.
                var cashSalesResponse = new DirectCashSalesResponse()
                {
                    IsSuccess = true,
                    DocumentNo = CSMDocumentNo,
                    CashSalesRecordResponse = new CashSalesResponse
                                          (csmRecord, allCashSalesDetailRecords),
                    AcCsmPayments = allOrderPaymentRecords,
                };
                response.CashSalesResponses.Add(cashSalesResponse);

            }

            // On the last page this is smaller than pageSize, for example 5 in the 25-record case
            // above.
            response.TotalRecordsInPage = response.CashSalesResponses.Count;


            return response;
        }


        /// <summary>
        /// Three paths: a DocumentNo that is not in the system is rejected; a blank DocumentNo goes
        /// to CreateNewOrder, which may still attach to the table's open order; an existing
        /// DocumentNo gets new lines, plus payments when completing, unless it is already complete.
        /// Any exception triggers a rollback and is rethrown wrapped, with the original as the
        /// inner exception.
        /// </summary>
        [RequiredPermission("TransactionCashSales.ADD")]
        public object Post(CreateDirectCashSales fnbOrderRequest)
        {
            // A null or whitespace VendorOrderNo becomes an empty string before it is stored as
            // the new master's AcDocumentChannelOrderID.
            fnbOrderRequest.OrderMaster.VendorOrderNo = string.IsNullOrWhiteSpace(fnbOrderRequest.OrderMaster.VendorOrderNo) ? string.Empty : fnbOrderRequest.OrderMaster.VendorOrderNo;
            var documentNo = fnbOrderRequest.OrderMaster.DocumentNo;
            var orderRepo = new DirectOrderRepo(base.Db);
            try
            {
                //
                // validate if DocumentNo exist.
                //
                bool orderMasterExist = false;
                // A supplied DocumentNo must already exist; orderMasterExist therefore stays false
                // only when DocumentNo is blank, which is what routes the request to order
                // creation.
                if (!string.IsNullOrWhiteSpace(documentNo))
                {
                    orderMasterExist = orderRepo.CheckOrderIsExist(documentNo);
                    if (!orderMasterExist)
                        throw new ArgumentException("DocumentNo do not exist in system. If new order, set OrderMaster's 'DocumentNo' field to null/empty.");
                }


                if (!orderMasterExist)
                {
                    // Passing the field by ref lets CreateNewOrder store the transaction it begins
                    // in _dbTransaction, which CreateFNBAcCSMNewRecord then reads. CreateNewOrder
                    // also writes the table's open order number, if any, back into the request's
                    // OrderMaster.
                    string newDocumentNo = CreateNewOrder(ref fnbOrderRequest,orderRepo, ref _dbTransaction);

                    //
                    // Check if it need to print..
                    //
                    var isRequestPrint = !fnbOrderRequest.OrderMaster.DoNotPrint;
                    // Runs after CreateNewOrder has committed, so the printer helper works from
                    // the stored order.
                    CheckIfRequirePrint(isRequestPrint, newDocumentNo);
                    //
                    // return response....
                    //
                    var responseNewOrder = GetDirectCashSalesResponse(newDocumentNo);
                    
                    // Ac PoS will return orderpayment, but AC E-menu is not used....
                    var orderPaymentRepo = new AcCSMPaymentRepo((base.Db));
                    var orderPaymentRecords = orderPaymentRepo.GetRecordsByDocumentNo(newDocumentNo);
                    responseNewOrder.AcCsmPayments = orderPaymentRecords;

                    // Sound playback catches and logs its own errors, so it cannot turn a
                    // committed order into a failed request.
                    PlayNotificationSound();
                    return responseNewOrder;
                }

                // 
                // validate if its paid...
                //
                var isAcCSM_POSalreadyPaid = CheckAcCSM_IsPaid(documentNo);
                // An order whose master Status is already 'C' is answered with an unsuccessful
                // response rather than an exception, and nothing is written.
                if (isAcCSM_POSalreadyPaid)
                {
                   return CreateAcCSM_OrderCompleteResponse(documentNo);
                }
                // Only a request that completes the order ('C') must balance. The check adds the
                // stored and incoming detail amounts, compares them with stored plus incoming
                // payments, and throws on a mismatch, which reaches the catch block before any
                // write.
                var isRequestOrderComplete_Payment = fnbOrderRequest.OrderMaster.Status == "C";
                if (isRequestOrderComplete_Payment) // not check amount if 'O'
                {
                    bool isPaymentValid = ValidateOrderAmountAgainstPayment(fnbOrderRequest, documentNo, includeCurrentRequestPayment: true);
                }


                //
                // create new cs with the doc no..
                //
                _dbTransaction = orderRepo.BeginTransaction();

                // Master fields are updated first, then AddDetailRecord numbers the new lines
                // after the last stored ItemNo using the same OrderMaster.DocumentNo. Payments are
                // added only when completing, and all of this happens before the commit below.
                UpdateMasterRecord(fnbOrderRequest.OrderMaster);
                AddDetailRecord(fnbOrderRequest, _dbTransaction);
                if (isRequestOrderComplete_Payment)
                    CreateAcCSMPaymentRecord(fnbOrderRequest, documentNo);

                // Commits the transaction begun above; printing and the response are built only
                // after this succeeds.
                _dbTransaction.Commit();



                //
                // Check if it need to print..
                //
                var isrequestprint = !fnbOrderRequest.OrderMaster.DoNotPrint;
                // On this path the existing DocumentNo from the request is printed, not a newly
                // generated one.
                CheckIfRequirePrint(isrequestprint, documentNo); // should not affect result.

                //
                // return response....
                //
                var response = GetDirectCashSalesResponse(documentNo);

                PlayNotificationSound();

                return response;

            }
            catch (Exception ex)
            {
                // Rolls back through the same repo whose BeginTransaction was called here or in
                // CreateNewOrder; the wrapper keeps the original exception as its inner exception.
                orderRepo.RollbackTransaction();
                var wrappedEx = new Exception("FNBOrderService failed. Transaction roll back. See 'Errors' for more detail.", ex);
                
                throw wrappedEx; // Throw new ex object instead.

            }

        }

        /// <summary>
        /// Builds the normal response for the stored order but marks it unsuccessful and attaches a
        /// ResponseStatus, so the caller receives the current order state together with the
        /// refusal.
        /// </summary>
        private DirectCashSalesResponse CreateAcCSM_OrderCompleteResponse(string documentNo)
        {
            var responseStatus = new ResponseStatus("400 Bad Request - Order(" + documentNo + ") is already complete. Can not update.",
                                                    "Order already completed. It can not be updated.");
            var response = GetDirectCashSalesResponse(documentNo);
            response.DocumentNo = documentNo;
            response.IsSuccess = false;
            response.ResponseStatus = responseStatus;
            return response;
        }

        /// <summary>
        /// Validate if All CSD's totalAmount equals to total CSMPayment's 'paymentAmount'. Throw error if difference is more than half a cent.
        /// </summary>
        public bool ValidateOrderAmountAgainstPayment(CreateDirectCashSales fnbOrderRequest, string DocumentNo,
                                                 bool includeCurrentRequestPayment)
        {
            // Order total = stored detail lines (Price × UomQty) plus incoming detail lines (Price
            // × Quantity, zero when OrderDetail is null). Payment total = stored payment amounts
            // plus, when requested, the incoming payment amounts.
            var csdRepo = new AcCSDRepo(base.Db);
            var existingAcCsds = csdRepo.GetRecordsByDocumentNo(DocumentNo);
            var totalAcCsdAmount = existingAcCsds.Sum(csd => csd.Price * csd.UomQty);

            var totalNewCsdAmount = fnbOrderRequest.OrderDetail?.Sum(detail => detail.Price * detail.Quantity) ?? 0;

            // The combined order amount is converted to float before it is compared with the
            // payment sum.
            var totalOrderAmount = (float)(totalAcCsdAmount + totalNewCsdAmount);


            // sum of new csm payment and previous csm payment amounts....
            var totalAcCsmpAmount = Db.Select<AcCSMPayment>(c => c.DocumentNo == DocumentNo)
                                       .Sum(p => p.Amount);

            // CreateNewOrder passes the order's IsPaid flag here, so an unpaid order completing
            // with 'C' is compared against stored payments only.
            if (includeCurrentRequestPayment)
            {
                if (fnbOrderRequest.OrderPayment != null)
                {
                    totalAcCsmpAmount += fnbOrderRequest.OrderPayment.Sum(p => p.PaymentAmount);
                }
            }


            // Example: an order total of 21.00 with payments of 21.003 passes (difference 0.003);
            // payments of 21.01 give a difference of 0.01 and throw.
            float epsilon = 0.005f;
            if (Math.Abs(totalOrderAmount - totalAcCsmpAmount) > epsilon) // due to floating point errors, which grow with the amount: e.g. 60.7999992f - 60.8000031f (0.0000038f)
            {
                var errorDescription = $"Validation failed: Total Order Amount: {totalOrderAmount}, " +
                                       $"Total Payments Amount: {totalAcCsmpAmount}, " +
                                       $"Difference: {totalAcCsmpAmount - totalOrderAmount}";
                throw new ArgumentException(errorDescription);
            }

            // Reached only when the totals agree within epsilon; a mismatch always throws instead
            // of returning false.
            return true;


        }


        [RequiredPermission("TransactionCashSales.ADD")]
        public object Put(CreateDirectCashSales fnbOrderRequest)
        {
            // Put has the same permission and behaviour as Post, so whether a request creates or
            // updates depends only on OrderMaster.DocumentNo.
            return Post(fnbOrderRequest);
        }


        private void CheckIfRequirePrint(bool isRequestPrint, string documentNo)
        {
            // The print decision and the printing itself are delegated to the helper, which reads
            // the stored order by document number.
            var printerHelper = new PrinterHelper(Db);
            printerHelper.Print_CheckIfRequirePrint_DirectCashSale(isRequestPrint, documentNo);
        }

        private DirectCashSalesResponse GetDirectCashSalesResponse(string documentNo)
        {
            var repoCSMRepo = new AcCSMRepo(base.Db);
            // Details and payments are fetched by the found master's own DocumentNo, and that
            // value is the one reported in the response, rather than the value passed in.
            var cashSalesMaster = repoCSMRepo.GetRecordByDocumentNoOrReceipt(documentNo);
            if (cashSalesMaster == null)
                throw HttpError.NotFound("Unable to get cash sales Detail. DocumentNo" + documentNo + " is 'not found'/deleted in POS.");
            var outputDocNo = cashSalesMaster.DocumentNo;

            var cashSalesRepo = new AcCSDRepo(base.Db);
            var cashSalesDetails = cashSalesRepo.GetRecordsByDocumentNo(outputDocNo);

            var repoOrderPaymentRepo = new AcCSMPaymentRepo(base.Db);
            var orderPaymentRecords = repoOrderPaymentRepo.GetRecordsByDocumentNo(outputDocNo);

            var response = new DirectCashSalesResponse()
            {
                IsSuccess = true,
                DocumentNo = outputDocNo,
                CashSalesRecordResponse = new CashSalesResponse(cashSalesMaster, cashSalesDetails),
                AcCsmPayments = orderPaymentRecords
            };
            return response;
        }

        /// <summary>
        /// Returns the number of the order currently held by the table, if any; CreateNewOrder
        /// treats an empty result as having no open order and generates a new number.
        /// </summary>
        private string GetDocumentNoByTableNo(string tableNo)
        {
            var posTableRepo = new POSTableRepo(base.Db);
            var documentNo = posTableRepo.GetDocumentNoByTableNo(tableNo);
            return documentNo;
        }


        private bool CheckTableIsAvailable(string tableNo)
        {
            // Blank table numbers are reported as unavailable without querying the repository.
            if (string.IsNullOrWhiteSpace(tableNo))
                return false;

            var posTableRepo = new POSTableRepo(base.Db);
            var isAvailable = posTableRepo.IsAcPOSTableAvailable(tableNo);
            return isAvailable;
        }



        /// <returns>DocumentNo of the new order</returns>
        private string CreateNewOrder(ref CreateDirectCashSales fnbOrderRequest, DirectOrderRepo orderRepo,  ref IDbTransaction transaction)
        {
            // The transaction is stored in the caller's field through ref before any write, so
            // helpers built later, such as DocumentNoHelper here and the DirectOrderRepo in
            // CreateFNBAcCSMNewRecord, receive it. It is committed through orderRepo at the end;
            // on failure Post's catch block rolls it back.
            transaction = orderRepo.BeginTransaction();
            var tableNo = fnbOrderRequest.OrderMaster.TableNo;
            var isTableAvailable = CheckTableIsAvailable(tableNo);
            //
            // generate document no..
            //
            var newDocumentNo = GetDocumentNoByTableNo(tableNo); // if there is existing order...
            // On the open-table branch this lets UpdateMasterRecord and AddDetailRecord target the
            // table's order; on the new-order branch the value is blank here, and the generated
            // number is passed explicitly instead.
            fnbOrderRequest.OrderMaster.DocumentNo = newDocumentNo;
            var isPaid = fnbOrderRequest.OrderMaster.IsPaid;


            // checking IF I WILL include document number formating..
            var generateDocNo = false;
            var posHelper = new DocumentNoHelper(base.Db, transaction);
            var WebAPITerminalNo = fnbOrderRequest.OrderMaster.TerminalNo;
            // A terminal number from the request takes precedence, otherwise the helper's Web API
            // terminal is used. Paid orders draw numbers from the cash-sales series and unpaid
            // ones from the hold series.
            var terminalNo = string.IsNullOrWhiteSpace(WebAPITerminalNo) ? posHelper.GetWebAPITerminalNo() : WebAPITerminalNo;
            var docType = string.Empty;
            docType = isPaid ? DocumentNoHelper.WEBAPI_CASHSALES_DOCUMENTTYPE : DocumentNoHelper.WEBAPI_HOLDCASHSALES_DOCUMENTTYPE;
            // Example: a table with no open order yields an empty number, so the next number for
            // (terminalNo, docType) is taken and generateDocNo is set; the stored counter is
            // advanced only after the master and details are inserted.
            if (string.IsNullOrEmpty(newDocumentNo))
            {
                var docno = posHelper.GetLastDocNo(terminalNo, docType);
                newDocumentNo = docno;
                generateDocNo = true;
            }

        

            if (generateDocNo)
            {
                //
                // validate...
                //
                if (fnbOrderRequest?.OrderMaster == null)
                {
                    throw new ArgumentNullException("OrderMaster", "The FNB Order Request or its OrderMaster cannot be null.");
                }
                // A new order must carry at least one detail line; CreateFNBAcCSMNewRecord also
                // reads OrderDetail[0] to find its tax code.
                if (fnbOrderRequest.OrderDetail == null || fnbOrderRequest.OrderDetail.Length == 0)
                {
                    throw new ArgumentException("Creating a new order requires the OrderDetail array to be non-null and contain at least one item.", nameof(fnbOrderRequest.OrderDetail));
                }

                //
                // Insert as new..
                // 
                CreateFNBAcCSMNewRecord(fnbOrderRequest, newDocumentNo);
                // Numbering starts at 1 because a newly created order has no lines yet.
                CreateFNBAcCSDNewRecord(orderRepo, fnbOrderRequest, newDocumentNo, startingItemNo: 1);
                //
                // extra..
                //
                posHelper.UpdateLastDocNo(terminalNo, docType);
            }
            else
            {
                // validate amount
                if (fnbOrderRequest.OrderMaster.Status == "C") // not check amount if 'O'
                {
                    bool valid = ValidateOrderAmountAgainstPayment(fnbOrderRequest, newDocumentNo, isPaid);

                }
                // Updates the table's existing master from the request, then appends detail lines
                // after its last ItemNo.
                UpdateMasterRecord(fnbOrderRequest.OrderMaster);
                AddDetailRecord(fnbOrderRequest, transaction);
            }


            //
            // Insert new payment into AcCSMPayment...
            // add payment if isPaid
            if (isPaid)
            {
                // IsPaid requires payment lines on both branches; a missing or empty OrderPayment
                // throws and the whole order is rolled back.
                var orderPayment = fnbOrderRequest.OrderPayment;

                if (orderPayment == null || orderPayment.Length == 0)
                    throw new ArgumentNullException("Order's isPaid is 'true', but OrderPayment is null. Unable to proceed paid order without payment detail.");
                CreateAcCSMPaymentRecord(fnbOrderRequest, newDocumentNo);

            }

            // Commits through the repo that began the transaction, before the new number is
            // returned to Post.
            orderRepo.CommitTransaction();
            return newDocumentNo;
        }





        /// <summary>
        /// Numbers new payment rows after the highest stored ItemNo for the document; for example,
        /// stored ItemNos 1 and 2 with two incoming payments give 3 and 4. The helper builds one
        /// row per PaymentCode and all rows are inserted in one call at the end. A null or empty
        /// OrderPayment writes nothing.
        /// </summary>
        private void CreateAcCSMPaymentRecord(CreateDirectCashSales fnbOrderRequest, string newDocumentNo)
        {
            var orderPayments = fnbOrderRequest.OrderPayment;
            if (orderPayments == null || orderPayments.Length == 0) return;

            var helper = new AcCSMPaymentListHelper(base.Db);
            var createDate = fnbOrderRequest.OrderMaster.OrderDateTime;

            // Only consider existing records that are associated with the current newDocumentNo
            var existingPayments = base.Db.Select<AcCSMPayment>(c => c.DocumentNo == newDocumentNo);
            int paymentItemNo = existingPayments.Any() ? (existingPayments.Max(p => p.ItemNo) + 1) : 1;

            foreach (var acPayment in orderPayments)
            {
                helper.InsertPaymentByPaymentCode(acPayment.PaymentCode, acPayment.PaymentAmount, newDocumentNo, CREATE_BY, createDate, paymentItemNo);
                paymentItemNo++;
            }

            var repo = new AcCSMPaymentRepo(base.Db);
            repo.InsertRecord(helper.AcCSMPaymentList);
        }

        /// <summary>
        /// Status 'C' counts as paid; a missing master counts as unpaid rather than as an error.
        /// </summary>
        private bool CheckAcCSM_IsPaid(string documentNo)
        {
            var repoCSMRepo = new AcCSMRepo(base.Db);
            var cashSalesMaster = repoCSMRepo.GetRecordByDocumentNoOrReceipt(documentNo);
            if (cashSalesMaster != null)
            {
                return cashSalesMaster.Status == "C";
                
            }
            return false;
        }

        // modifiers will be updated as market items...
        private void AddDetailRecord(CreateDirectCashSales fnbOrderRequest, IDbTransaction transaction)
        {
            string documentNo = fnbOrderRequest.OrderMaster.DocumentNo;
            var repoFNBItem = new AcCSDRepo(base.Db);
            int existingItemCount = repoFNBItem.GetLastItemNo(documentNo);



            // This repo is built with the passed transaction for the detail inserts.
            var orderRepo = new DirectOrderRepo(base.Db, transaction);
            //
            int itemNo = existingItemCount; itemNo++; // Start from last item + 1
            CreateFNBAcCSDNewRecord(orderRepo, fnbOrderRequest, documentNo, itemNo);





        }

        /// <summary>
        /// Applies only the fields the request supplies, with one UpdateOnly per field keyed by
        /// DocumentNo: the name when both parts are present, the remark when non-empty, pax above
        /// 1, service charge and discount above 0, and Status only when it is 'C'. Blank or zero
        /// fields keep their stored values, and Status is never moved back from 'C' here.
        /// </summary>
        private void UpdateMasterRecord(DirectOrderMaster orderMaster)
        {
            string docNo = orderMaster.DocumentNo;
            // Update CustomerName...
            if (!string.IsNullOrEmpty(orderMaster.CustomerFirstName) && !string.IsNullOrEmpty(orderMaster.CustomerLastName))
            {
                string customerName = orderMaster.CustomerFirstName + " " + orderMaster.CustomerLastName;
                Db.UpdateOnly(() => new AcCSM { CustomerName = customerName },
                    where: csm => csm.DocumentNo == docNo);
            }

            // Update only the remark field of each cs master...
            if (!string.IsNullOrEmpty(orderMaster.Remark))
                Db.UpdateOnly(() => new AcCSM { Remark = orderMaster.Remark },
                       where: csm => csm.DocumentNo == docNo);

            //
            // Overwritting table no, pax..
            //
            if (orderMaster.Pax > 1) // do not update pax if it is '0' or '1'.
            {
                Db.UpdateOnly(() => new AcCSM { Pax = orderMaster.Pax },
                   where: csm => csm.DocumentNo == docNo);
            }

            // EditBy and EditDate are stamped on every call, whichever fields changed.
            Db.UpdateOnly(() => new AcCSM { EditBy = CREATE_BY, EditDate = DateTime.Now },
               where: csm => csm.DocumentNo == docNo);
            //
            // replace table no if new one is suppled...
            //
            var repoCSM = new AcCSMRepo(Db);
            // The master is read again to compare table numbers. Moving to a different table must
            // pass the availability check, otherwise the write fails with an ArgumentException;
            // supplying the current table number changes nothing.
            var csmRecord = repoCSM.GetRecordByDocumentNoOrReceipt(docNo);
            string tableNo = orderMaster.TableNo;
            string existingTableNo = csmRecord.TableNo;
            if (!string.IsNullOrEmpty(orderMaster.TableNo))
            {
                //
                // Check if it is 'used'...
                //
                if (tableNo != existingTableNo)
                {
                    var isAvailable = CheckTableIsAvailable(tableNo);
                    if (!isAvailable)
                        throw new ArgumentException($"New TableNo ({tableNo}) has been taken. Please use another tableNo.");

                    Db.UpdateOnly(() => new AcCSM { TableNo = orderMaster.TableNo },
                                       where: csm => csm.DocumentNo == docNo);
                }
            }
            if (orderMaster.Pax > 1) // do not update pax if it is '0' or '1'.
            {
                Db.UpdateOnly(() => new AcCSM { Pax = orderMaster.Pax },
                   where: csm => csm.DocumentNo == docNo);
            }
            // The service charge amount is stored in the master's Tax1 column.
            if (orderMaster.ServiceChargeAmount > 0)
                Db.UpdateOnly(() => new AcCSM { Tax1 = orderMaster.ServiceChargeAmount },
                                                  where: csm => csm.DocumentNo == docNo);

            if (orderMaster.Discount > 0)
            {
                Db.UpdateOnly(() => new AcCSM { Discount = orderMaster.Discount },
                                                     where: csm => csm.DocumentNo == docNo);
            }


            if (orderMaster.Status == "C")
            {
                Db.UpdateOnly(() => new AcCSM { Status = "C" },
                                                          where: csm => csm.DocumentNo == docNo);
            }
        }

        /// <summary>
        /// Fills the master parameters from the request and inserts them through a repo built with
        /// _dbTransaction, which CreateNewOrder must already have set. It then marks OrderStatus as
        /// NEW and stores delivery details when they are given.
        /// </summary>
        private void CreateFNBAcCSMNewRecord(CreateDirectCashSales fnbOrderRequest, string documentNo)
        {
            DirectOrderMaster fnbOrderMaster = fnbOrderRequest.OrderMaster;
            var orderDetails = fnbOrderRequest.OrderDetail;
            var totalQty = CalculateMasterTotalQuantity(orderDetails);

            //
            // Creae new  AcCSM record (POS CASH SALES MASTER)
            //
            DirectOrderRepo.CreateNewAcCSMRecordParam param = new DirectOrderRepo.CreateNewAcCSMRecordParam();
            param.Amount = 0; // will be soon updated..

            param.Cashier = fnbOrderMaster.Cashier;
            param.CreateDate = fnbOrderMaster.OrderDateTime;

            param.CustomerFirstName = fnbOrderMaster.CustomerFirstName;
            param.CustomerLastName = fnbOrderMaster.CustomerLastName;
            param.DocumentNo = documentNo;
            param.MemberCardNo = fnbOrderMaster.MemberCardNo;
            param.Pax = fnbOrderMaster.Pax;
            param.Remark = fnbOrderMaster.Remark;
            param.TableNo = fnbOrderMaster.TableNo;
            param.Discount = fnbOrderMaster.Discount;

            // Create CashSalesMaster
            var repoPaymentType = new AcPaymentRepo(this.Db);
            //
            // paymentType
            //
            if (fnbOrderRequest.OrderPayment != null && fnbOrderMaster.IsPaid)
            {
                // Only the first payment line sets the master's PaymentType and PaymentAmount, and
                // any type other than CASH or CARD is stored as OTHER. An unknown payment code
                // leaves both unset, and a paid order whose OrderPayment is null falls to the
                // unpaid branch.
                var acPayment = repoPaymentType.GetByPaymentCode(fnbOrderRequest.OrderPayment[0].PaymentCode);
                if (acPayment != null)
                {
                    param.PaymentType = acPayment.PaymentType;
                    if ((param.PaymentType != "CASH") && (param.PaymentType != "CARD"))
                    {
                        param.PaymentType = "OTHER";
                    }
                    param.PaymentAmount = fnbOrderRequest.OrderPayment[0].PaymentAmount;

                }
            }
            else // unpaid orders...
            {
                param.PaymentType = "";
                param.PaymentAmount = 0;
            }


            // 
            // get tax enabled info...
            //
            var repoSetting = new SysSettingRepo(Db);
            var settings = repoSetting.GetFirstSysSetting();
            
            // Both tax helpers are reset before their Instance flags are read for GST registration
            // and the SST flags.
            SSTMalaysiaHelper.ResetInstance(Db);
            GSTMalaysiaHelper.ResetInstance(Db);

            if (GSTMalaysiaHelper.Instance(Db).GstEnable)
            {
                param.IsGstReg = "Y";
            }
            else
            {
                param.IsGstReg = "N";
            }
            param.IsEnableSVT = SSTMalaysiaHelper.Instance(Db).SSTSVTEnable;
            param.IsEnableSLT = SSTMalaysiaHelper.Instance(Db).SSTSLTEnable;
            string productTaxCode = string.Empty; // used for calulator...
            // productTaxCode is still empty here, so GetProductTaxCode resolves the code from the
            // first detail line's stock record, and the ternary below always picks that result.
            var taxCodeFromProduct = GetProductTaxCode(orderDetails[0].Barcode, productTaxCode);
            param.TaxCode = string.IsNullOrWhiteSpace(productTaxCode) ? taxCodeFromProduct : productTaxCode;
            param.TotalQuantity = totalQty;
            param.VendorChannel = fnbOrderMaster.VendorChannel;


            //
            // status: O/C (order or complete)
            if (fnbOrderMaster.Status == "O")
            {
                // 'O' stays open; any other status becomes 'C' only for paid orders, so a request
                // asking for 'C' without IsPaid is stored as 'O'.
                param.Status = "O";
            }
            else
            {
                param.Status = fnbOrderMaster.IsPaid ? "C" : "O";
            }
            
            param.RoundCent = fnbOrderMaster.RoundCent;
            param.ServiceChargeAmount = fnbOrderMaster.ServiceChargeAmount;

            param.AcDocumentChannelOrderID = fnbOrderMaster.VendorOrderNo;

            // Uses the shared _dbTransaction field, which CreateNewOrder assigned through its ref
            // parameter before calling this method.
            var orderRepo = new DirectOrderRepo(this.Db, _dbTransaction);
            orderRepo.CreateNewAcCSMRecord(param);


            // 
            // Update OrderStatus.
            //
            base.Db.UpdateOnlyFields(new AcCSM { OrderStatus = "NEW" },
                      onlyFields: csm => csm.OrderStatus,
                         where: csm => csm.DocumentNo == documentNo);


            //
            // Update Delivery order info..
            //
            if (fnbOrderRequest.DeliveryOrderInfo != null)
            {
                // Delivery details are written only when the block is present, and its fields are
                // passed on as given.
                var deliveryOrderInfo = fnbOrderRequest.DeliveryOrderInfo;
                string recipientName = deliveryOrderInfo.RecipientName;
                string recipientTelNo = deliveryOrderInfo.RecipientTelNo;
                string recipientAddress = deliveryOrderInfo.RecipientAddress;
                orderRepo.UpdateAcCSM_DeliveryOrderInfo(documentNo, recipientName, recipientTelNo, recipientAddress,
                                                      deliveryOrderInfo.DeliveryTrackingNo,
                                                      deliveryOrderInfo.DeliveryTrackingLink);
            }
        }

        /// <summary>
        /// Counts main-item and modifier quantities together. Example: one item of quantity 2 with
        /// two modifiers of quantity 1 gives 4; null or empty details give 0.
        /// </summary>
        private int CalculateMasterTotalQuantity(DirectOrderDetailItem[] orderDetails)
        {
            var totalQty = 0;
            if (orderDetails != null && orderDetails.Length > 0)
            {
                // Sum all normal barcode from 'detail'...
                var mainItemSum = 0;

                // Sum all modifiers barcode (usually quantity is '1')...
                var modifierItemSum = 0;
                foreach (var item in orderDetails)
                {
                    mainItemSum += item.Quantity;
                    // Sum all modifier quantity: modifier tend to have 1 qty...
                    if (item.ItemModifier == null)
                        continue;
                    foreach (var modItem in item.ItemModifier)
                    {
                        modifierItemSum += modItem.Quantity;
                    }
                }
                totalQty = mainItemSum + modifierItemSum;
            }
            return totalQty;
        }


        /// <summary>
        /// Collects every main and modifier barcode, loads their stock rows in one query and
        /// indexes them by barcode; ToDictionary throws if two stock rows share a barcode. ItemNo
        /// counts every row written, while recNo counts main items only. Example from start 5: an
        /// item with two modifiers gets ItemNo 5 and RecNo 5, its modifiers get 6 and 7 with
        /// PositionNo 5, and the next item gets ItemNo 8 with RecNo 6.
        /// </summary>
        private void CreateFNBAcCSDNewRecord(DirectOrderRepo orderRepo, CreateDirectCashSales fnbOrderRequest, string documentNo, int startingItemNo)
        {
            DirectOrderMaster orderMaster = fnbOrderRequest.OrderMaster;
            var orderDetails = fnbOrderRequest.OrderDetail;
            var allPossibleBarcodes = orderDetails
                .Select(od => od.Barcode)
                .Concat(orderDetails.SelectMany(od => od.ItemModifier?.Select(im => im.Barcode) ?? Enumerable.Empty<string>()))
                .Distinct()
                .ToList();

            var stockRepo = new StockRepo(Db);
            var allProductStockDetailsByBarcodes = stockRepo.GetStocksByBarcodes(allPossibleBarcodes);

            var stockDetailsLookup = allProductStockDetailsByBarcodes.ToDictionary(
                stk => stk.BarCode,
                stk => stk
            );

            int docItemNo = startingItemNo;
            int recNo = startingItemNo;
            foreach (var orderDetailItem in orderDetails)
            {
                // Records the main row's ItemNo before the increment, so its modifiers can point
                // back to it through PositionNo.
                var parentItemNo = docItemNo;
                if (stockDetailsLookup.TryGetValue(orderDetailItem.Barcode, out var stockDetail))
                {
                    HandleOrderDetailItemAndSaveIntoDB(orderRepo, documentNo, orderMaster, orderDetailItem, ref docItemNo, recNo, stockDetail);
                }
                else
                {
                    // An unknown main barcode aborts the whole order; the exception propagates to
                    // Post, which rolls back.
                    throw new Exception("Order Item not found for barcode: " + orderDetailItem.Barcode);
                }

                docItemNo++;
                recNo++;
                if (orderDetailItem.ItemModifier != null && orderDetailItem.ItemModifier.Length > 0) // handle the modifier, if any.
                {
                    HandleDetailModifierItemAndSaveIntoDB(orderRepo, documentNo, orderMaster, orderDetailItem, ref docItemNo, parentItemNo,
                                                              stockDetailsLookup);
                }
                
            }
        }


        private void HandleOrderDetailItemAndSaveIntoDB(DirectOrderRepo orderRepo, string documentNo, DirectOrderMaster orderMaster,
                                                       DirectOrderDetailItem orderDetailItem, ref int currentItemNo, int recNo, AcStkAll stock)
        {

            // Main items always resolve their own tax code from stock, independently of the
            // master's tax code.
            var productTaxCode = GetProductTaxCode(orderDetailItem.Barcode);

            DirectOrderRepo.CreateNewAcCSDRecordParam param = new DirectOrderRepo.CreateNewAcCSDRecordParam();
            param.DocumentNo = documentNo;
            param.ItemNo = currentItemNo;
            // Main rows use their own ItemNo as PositionNo, while modifier rows reuse their
            // parent's, which is how children are grouped under their item.
            param.PositionNo = currentItemNo; // Make the same....
            param.RecNo = recNo.ToString();


            // Every amount field below except Price is taken from this calculator, which is built
            // from the item's price, pre-tax discount, quantity and tax code.
            var priceDiscountCalculator = new AcCSDItemDetailPriceCalculator(Db,
                                                                orderDetailItem.Price,
                                                                orderDetailItem.TotalDiscountBeforeTax,
                                                                orderDetailItem.Quantity,
                                                                productTaxCode);
            param.Barcode = orderDetailItem.Barcode;
            param.TableNo = orderMaster.TableNo;
            param.Description = orderDetailItem.Description;
            param.Price = orderDetailItem.Price;//ok                                                                                 
            param.PriceWithTax = priceDiscountCalculator.PriceWithTax;
            param.TotalPriceWithoutTax = priceDiscountCalculator.itemTotalWithoutDiscount;

            param.ItemTotal = priceDiscountCalculator.ItemTotal;
            param.ItemTotalWithTax = priceDiscountCalculator.ItemTotalWithTax;
            param.Discount = priceDiscountCalculator.Discount;
            param.TotalDiscountBeforeTax = priceDiscountCalculator.TotalDiscountBeforeTax;
            param.TotalDiscountAfterTax = priceDiscountCalculator.TotalDiscountAfterTax;
            param.TaxAmount = priceDiscountCalculator.TaxAmount;
            param.Quantity = priceDiscountCalculator.Quantity;  //ok
            param.TaxCode = productTaxCode; //ok
            param.CreateDate = orderMaster.OrderDateTime; //ok
            param.IsModifier = "N";
            param.IsEnableServiceCharge = stock.IsEnableServiceCharge; //ok
            param.sIsGSTCom = "Y"; // Ensured to be "Y" always, because it shows on E-menu that all product are 'Tax Inclusive'.
            param.IsGstTaxExc = "N";  // Ensured to be "N" always, because it shows on E-menu that all product are 'Tax Inclusive'.

            var posIdentifier = string.IsNullOrWhiteSpace(orderMaster.VendorChannel) ? "eMenu" : orderMaster.VendorChannel;
            // The channel ID stores VendorChannel exactly as supplied, even when it is blank.
            param.AcDocumentChannelID = orderMaster.VendorChannel;
            var serviceTypeAdapter = new FNBServiceTypeAdapter();
            // The adapter turns the item's FNBServiceType into the stored Type string.
            param.Type = serviceTypeAdapter.GetServiceTypeString(orderDetailItem.FNBServiceType); //ok

            orderRepo.CreateNewAcCSDRecord(param);
        }

        /// <summary>
        /// A non-blank masterTaxCode is returned as it is. Otherwise the stock record decides: the
        /// SST supply code when SST is enabled and effective (the system-wide code under manual
        /// activation, else the product's own), and the product's GST supply code when it is not. A
        /// barcode with no stock row returns masterTaxCode, which is then blank.
        /// </summary>
        private string GetProductTaxCode(string barcode, string masterTaxCode = "")
        {

            string result = string.Empty;

            // Final tax code priority: When final tax is not supplied by both master/detail level, the supplied taxcode will be taken by checking in this orders: 1)SST tax code 2) GST tax code
            if (String.IsNullOrWhiteSpace(masterTaxCode))
            {
                // First try to get SST code...
                var stockRepo = new StockRepo(base.Db);
                var stock = stockRepo.GetStockByBarcode(barcode);
                if (stock == null) return masterTaxCode;
                // Check SST effectiveness...
                var sysRepo = new SysSettingRepo(base.Db);
                var sys = sysRepo.GetFirstSysSetting();
                var isSSTStartWorking = sysRepo.GetIsSSTEnabledAndEffective();
                if (isSSTStartWorking)
                {
                    if (sys.GetIsSSTManualActivation())
                        result = sysRepo.GetAcTaxIDSupplySST();
                    else
                        result = stock.AcTaxIDSupplySST;
                }
                else
                {
                    result = stock.AcGstTaxCodeSupply;
                }

            }
            else
                result = masterTaxCode;

            return result;
        }

        private void HandleDetailModifierItemAndSaveIntoDB(DirectOrderRepo orderRepo, string documentNo, DirectOrderMaster orderMaster,
                                                          DirectOrderDetailItem orderDetailItem, ref int currentItemNo,
                                                          int parentItemNo, Dictionary<string, AcStkAll> stockDetailsLookup)
        {
            var parentBarCode = orderDetailItem.Barcode;
            var parentStockStatus = stockDetailsLookup.ContainsKey(parentBarCode) ? stockDetailsLookup[parentBarCode] : null;
            // The parent's stock Code becomes the StockID of plain modifiers; an unknown parent
            // gives an empty ID.
            var parentInventoryID = parentStockStatus?.Code ?? string.Empty;


            // Parameters are built for every modifier first and inserted afterwards, so a failure
            // partway through the loop inserts none of this item's modifiers.
            var allModifierItemParams = new List<DirectOrderRepo.CreateNewAcCSDRecordParam>();


            foreach (var acItemModifier in orderDetailItem.ItemModifier)
            {   // Create Product Item Details...

                DirectOrderRepo.CreateNewAcCSDRecordParam param = new DirectOrderRepo.CreateNewAcCSDRecordParam();
                param.DocumentNo = documentNo;
                param.ItemNo = currentItemNo;
                param.PositionNo = parentItemNo; //Ensure modifier parent Node is atteached to respective order item node (in POS, the modifier has seperate index...)
                param.RecNo = string.Empty;

                // ItemNo advances through the ref, so the caller's counter ends one past the last
                // modifier.
                currentItemNo = currentItemNo + 1;

                //
                // is it 'Stock Product' or 'Modifier'...?
                // 
                var modifierRepo = new StockModifierRepo(base.Db);
                var modifierBarcode = acItemModifier.Barcode;
                var stockFromModifierProduct = modifierRepo.GetAcModifierByBarcode(modifierBarcode); // Could be modifiers / "Stock Product", the API will supply both...

                var isStockModifier = false; //0	Modifier 1	Stock Barcode
                if (stockFromModifierProduct != null)
                {
                    // A modifier counts as stock only when its modifier record exists with IsStk
                    // 'Y'; an unknown barcode is treated as a plain modifier.
                    isStockModifier = stockFromModifierProduct.IsStk == "Y";
                }


                if (!isStockModifier)
                {
                    // Plain modifiers carry no barcode or UOM and borrow the parent's stock ID,
                    // flagged by IsUseAPIStockID 'Y'.
                    param.IsUseAPIStockID = "Y"; // Set API stockId...    
                    param.StockID = parentInventoryID;
                    param.UOM = null;
                    param.Barcode = null; // do not assign barcode.....
                }
                else
                {
                    param.IsUseAPIStockID = "N";
                    param.Barcode = modifierBarcode;
                }


                param.TableNo = orderMaster.TableNo;


                // Prefix test...
                var itemName = acItemModifier.Name;
                // The description prefix marks the kind: ' *' for stock modifiers and ' **' for
                // plain ones.
                param.Description = isStockModifier ? " *" + itemName : " **" + itemName;

                string productTaxCode = string.Empty;
                // Plain modifiers keep an empty tax code; only stock modifiers look one up.
                if (isStockModifier)
                {
                    productTaxCode = GetProductTaxCode(acItemModifier.Barcode);
                }

                // Unlike main items, the discount passed for a modifier is its
                // TotalDiscountAfterTax.
                var priceDiscountCalculator = new AcCSDItemDetailPriceCalculator(Db,
                                                                acItemModifier.Price,
                                                                acItemModifier.TotalDiscountAfterTax,
                                                                acItemModifier.Quantity,
                                                                productTaxCode);

                param.Price = acItemModifier.Price;
                param.PriceWithTax = priceDiscountCalculator.PriceWithTax;
                param.TotalPriceWithoutTax = priceDiscountCalculator.itemTotalWithoutDiscount;

                param.ItemTotal = priceDiscountCalculator.ItemTotal;
                param.ItemTotalWithTax = priceDiscountCalculator.ItemTotalWithTax;
                param.Discount = priceDiscountCalculator.Discount;
                param.TotalDiscountBeforeTax = priceDiscountCalculator.TotalDiscountBeforeTax;
                param.TotalDiscountAfterTax = priceDiscountCalculator.TotalDiscountAfterTax;
                param.TaxAmount = priceDiscountCalculator.TaxAmount;
                // Plain modifiers are stored with quantity 0, so only stock modifiers carry a row
                // quantity.
                param.Quantity = isStockModifier ? priceDiscountCalculator.Quantity : 0;  //ok
                param.TaxCode = productTaxCode; //ok

                param.CreateDate = orderMaster.OrderDateTime; //ok
                // Set NEW
                param.IsModifier = "Y";
                param.IsEnableServiceCharge = parentStockStatus?.IsEnableServiceCharge ?? "N"; //ok 
                param.sIsGSTCom = "Y";  // Ensured to be "Y" always, because it shows on E-menu that all product are 'Tax Inclusive'.
                param.IsGstTaxExc = "N";  // Ensured to be "N" always, because it shows on E-menu that all product are 'Tax Inclusive'.


                // new...
                var stockDetail = stockDetailsLookup.ContainsKey(acItemModifier.Barcode) ? stockDetailsLookup[acItemModifier.Barcode] : null;
                // The stored service-charge flag comes from the modifier's own stock entry and
                // defaults to 'N' when that barcode has no stock row; this replaces the
                // parent-based value set above.
                param.IsEnableServiceCharge = stockDetail?.IsEnableServiceCharge ?? "N";
                var posIdentifier = string.IsNullOrWhiteSpace(orderMaster.VendorChannel) ? "eMenu" : orderMaster.VendorChannel;
                param.AcDocumentChannelID = orderMaster.VendorChannel;
                var serviceTypeAdapter = new FNBServiceTypeAdapter();
                param.Type = serviceTypeAdapter.GetServiceTypeString(orderDetailItem.FNBServiceType); //ok



                // 
                // magic...
                //
                var acModifierRepo = new StockModifierRepo(base.Db);
                // Looks the modifier up by name within its group; when found its ModifierGroup is
                // copied, otherwise the field stays unset.
                var acModifier = acModifierRepo.GetAcModifierByName(acItemModifier.Name, acItemModifier.ModifierGroup);
                if (acModifier != null)
                {
                    param.ModifierGroup = acModifier.ModifierGroup;
                }
                //

                allModifierItemParams.Add(param);

            }

            foreach (var param in allModifierItemParams)
            {
                orderRepo.CreateNewAcCSDRecord(param);
            }


        }

        /// <summary>
        /// Walks a linked chain of modifier groups for a barcode, starting from the first group and
        /// following NextModifierGroup until it is blank, and returns one AcModifierItem per group
        /// in chain order. It throws when the first group, any link in the chain, or any group's
        /// modifiers cannot be found.
        /// </summary>
        private List<AcModifierItem> GetModifierItemsInSequence(StockModifierRepo modifierRepo, string parentBarCode)
        {

            var result = new List<AcModifierItem>();

            // Get initial values from AcModifier
            var firstModifierGroup = modifierRepo.GetFirstModifierGroup(parentBarCode)?.FirstModifierGroup ?? throw new Exception($"ErrorMessages: Unable to find the first modifier group for barcode '{parentBarCode}'.");

            // Iterate through the chain of modifier groups starting from 'firstModifierGroup'
            string currentGroup = firstModifierGroup;
            while (!string.IsNullOrWhiteSpace(currentGroup))
            {
                // Fetch the AcModifierItem for the current group
                var acModifierItem = modifierRepo.GetAcModifierItemByModifierGroup(parentBarCode, currentGroup) ??
                                     throw new Exception($"ErrorMessages: Unable to find AcModifierItem for the modifier group '{currentGroup}'.");

                // Check for an available modifier for the current group
                var availableModifier = modifierRepo.GetAcModifierByModifierGroup(currentGroup);
                if (availableModifier == null || !availableModifier.Any())
                {
                    throw new Exception($"ErrorMessages: No modifiers found for modifier group '{currentGroup}'.");
                }
                // Add AcModifier name to the result without duplication...
                result.Add(acModifierItem);

                // Move to the next group using the `NextModifierGroup` from AcModifier
                currentGroup = acModifierItem.NextModifierGroup;
            }

            return result;
        }

        private string GetItemModifierGroup(string barcode)
        {
            var modifierRepo = new StockModifierRepo(Db);
            var modifier = modifierRepo.GetAcModifierByBarcode(barcode);
            // Returns null when no modifier matches the barcode.
            return modifier?.ModifierGroup;
        }


        /// <summary>
        /// Errors are caught and logged, and a blank sound path is logged and skipped, so a
        /// notification problem never fails the order request.
        /// </summary>
        private void PlayNotificationSound()
        {
            var sysRepo = new SysSettingRepo(Db);
            try
            {
                // Get the sound file path
                var settings = sysRepo.GetFirstSysSetting();
                var filePath = settings.SolvaDexOrderSoundNotificationFilePath;
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    log.Error("SolvaDexOrderSoundNotificationFilePath is null or empty. Can not play sound.");
                    return;
                }
                // Play the audio
                var naudioHelper = new NAudioHelper(filePath);
                naudioHelper.PlayAudio();
            }
            catch (Exception ex)
            {
                string message = "Error when playing new DirectCashSale order Notification." +
                                Environment.NewLine + "Message: " + ex.ToString();
                log.Error(message);
            }
        }
    }
}
