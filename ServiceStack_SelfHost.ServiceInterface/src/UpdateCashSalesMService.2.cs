/*
 * Exposes two authenticated endpoints for cash-sale order status, and both require the same update
 * permission. post checks that the order exists, rewrites the requested status in title case and
 * updates it inside a repository transaction. It commits only when the update reports success. Get
 * checks that the order exists and returns its stored status.
 */
using System;
using ServiceStack;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceInterface.Helpers;
using ServiceStack.Validation;
using ServiceStack_SelfHost.ServiceInterface.Extensions;
using ServiceStack_SelfHost.ServiceInterface.Printing;
using ServiceStack.Auth;
using ServiceStack_SelfHost.ServiceModel.Helper;

namespace ServiceStack_SelfHost.ServiceInterface
{
    [Authenticate]
    public class UpdateCashSalesMService : Service
    {
        [RequiredPermission("SolvaDexCashSales.UPDATE")]
        public object post(UpdateCashSaleMRequest updateCashSaleM)
        {
            CashSalesMRepo repo = new CashSalesMRepo(Db);
            string documentNo = updateCashSaleM.UpdateCashSalesStatusBody.OrderNo;
            
            // The existence check runs before any transaction starts. An unknown number gets a 400
            // Bad Request with the number in the message.
            if (!repo.CheckSolvaDexOrderIDExist(documentNo))
            {
                string ErrorMessage = "DocumentNo(" + documentNo + ") not exist! No status to be updated.";
                throw HttpError.BadRequest("Bad Request Order_Not_Found", ErrorMessage);
            }

            repo.BeginTransaction();
            bool success = false;
            try
            {
                var cs = updateCashSaleM.UpdateCashSalesStatusBody;
                var tomodifystatus = cs.OrderStatus;
                // The status is rewritten in title case on the request body itself, before the
                // body is passed to the update.
                cs.OrderStatus = OrderStatusHelper.GetInstance().GetOrderStatusTitleCase(tomodifystatus);
                
                success = repo.UpdateCashSalesMByCashSaleDetail(cs);
                // A false result rolls back and still returns a normal response, with IsSuccess
                // false instead of an error.
                if (success)
                {
                    repo.CommitTransaction();
                }
                else
                {
                    repo.RollbackTransaction();
                }
            }
            catch (Exception ex)
            {
                // Any exception triggers a rollback before it is rethrown, so no partial update is
                // kept.
                repo.RollbackTransaction();
                throw ex;
            }

            UpdateCashSaleMResponse response = new UpdateCashSaleMResponse();
            response.ResponseStatus = new ResponseStatus();
            response.IsSuccess = success;
            return response;
        }

        [RequiredPermission("SolvaDexCashSales.UPDATE")]
        public object Get(GetO2OCashSaleStatusM getO2OCashSaleStatus)
        {
            string documentNo = getO2OCashSaleStatus.DocumentNo;
            CashSalesMRepo repo = new CashSalesMRepo(Db);
            if(!repo.CheckSolvaDexOrderIDExist(getO2OCashSaleStatus.DocumentNo))
            {
                // ServiceStack maps ArgumentException to a 400 response.
                throw new ArgumentException("DocumentNo not exist! No status to be updated.");
            }

            AcCSMRepo acCSMRepo = new AcCSMRepo(Db);
            // The record is looked up by document number or receipt, and only its OrderStatus is
            // returned.
            string orderStatus = acCSMRepo.GetRecordByDocumentNoOrReceipt(documentNo).OrderStatus;
            return new GetO2OCashSaleStatusMResponse()
            {
                DocumentNo = documentNo,
                OrderStatus = orderStatus,
                IsSuccess = true
            };

        }

    }
}
