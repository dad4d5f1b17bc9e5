/*
 * Authenticated endpoints, both needing the SolvaDexCashSales.UPDATE permission, for a cash-sale
 * order's status. The POST first checks that the order exists, then normalises the requested
 * status and updates it inside a repository transaction, committing only when the update reports
 * success. The GET checks existence the same way and returns the order's stored status.
 */
using System;
using ServiceStack;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Helper;
using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceInterface
{
    [Authenticate]
    public class UpdateCashSalesMService : Service
    {
        [RequiredPermission("SolvaDexCashSales.UPDATE")]
        public object post(UpdateCashSaleMRequest updateCashSaleM)
        {
            CashSalesMRepo rp = new CashSalesMRepo(Db); 
            var documentNo = updateCashSaleM.UpdateCashSalesStatusBody.OrderNo;
            // The existence check runs before any transaction is opened, so a missing order ends
            // with a 400 and nothing to roll back.
            bool checkExist = rp.CheckSolvaDexOrderIDExist(documentNo);
            if(!checkExist)
            {
                var v1ErrorMapping = "DocumentNo(" + documentNo + ") not exist! No status to be updated.";
                throw HttpError.BadRequest("Bad Request Order_Not_Found", v1ErrorMapping);
            }

            // From here every path either commits or rolls back: commit on success, rollback on a
            // false result or an exception.
            rp.BeginTransaction();
            bool success = false;
            try
            {
                ROUpdateCashSalesStatusBody UpdateCashSalesStatusBody = updateCashSaleM.UpdateCashSalesStatusBody;
                string orderStatus = UpdateCashSalesStatusBody.OrderStatus;
                // The status text is replaced in the request body by its title-case form before it
                // is written.
                string orderStatusTitleCase = OrderStatusHelper.GetInstance().GetOrderStatusTitleCase(orderStatus);
                UpdateCashSalesStatusBody.OrderStatus = orderStatusTitleCase;
                success = rp.UpdateCashSalesMByCashSaleDetail(UpdateCashSalesStatusBody);
                if(success)
                {
                    rp.CommitTransaction();    
                }
                else 
                {
                    rp.RollbackTransaction();
                }
            }
            catch (Exception e)
            {
                // Rolled back before rethrowing, so a failed update leaves no open transaction on
                // the repository.
                rp.RollbackTransaction();
                throw e;
            }
            // IsSuccess is false when the update returned false and the transaction was rolled
            // back.
            return new UpdateCashSaleMResponse()
            {
                ResponseStatus = new ResponseStatus(),
                IsSuccess = success
            };
        }

        [RequiredPermission("SolvaDexCashSales.UPDATE")]
        public object Get(GetO2OCashSaleStatusM getO2OCashSaleStatus)
        {
            var docNo = getO2OCashSaleStatus.DocumentNo;
            CashSalesMRepo csmRepo = new CashSalesMRepo(Db);

            bool isExist = csmRepo.CheckSolvaDexOrderIDExist(getO2OCashSaleStatus.DocumentNo);
            // ServiceStack reports an ArgumentException to the client as a 400 Bad Request.
            if (!isExist)
                throw new ArgumentException("DocumentNo not exist! No status to be updated.");


            // Get Order Status 
            AcCSMRepo orderRepo = new AcCSMRepo(Db);
            AcCSM order = orderRepo.GetRecordByDocumentNoOrReceipt(docNo);
            string v1OrderStatus = order.OrderStatus;

            var response = new GetO2OCashSaleStatusMResponse();
            response.DocumentNo = docNo;
            response.OrderStatus = v1OrderStatus;
            // Always true here, since failures leave through exceptions.
            response.IsSuccess = true;
            return response;
        }
    }
}
