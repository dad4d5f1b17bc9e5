/*
 * Serves payment-code lookups to callers holding "TransactionAcPayment.ACCESS". Each of the three
 * Get overloads builds a fresh AcPaymentRepo over the request's Db connection, runs one query and
 * wraps the rows in the same GetAcPaymentsResponse shape.
 */
using System.Collections.Generic;
using ServiceStack;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceInterface.APIService
{
    public class AcPaymentService : Service
    {
        /// <summary>
        /// Returns every payment code. The cast requires the repository's result to be a
        /// List&lt;AcPayment&gt; at run time.
        /// </summary>
        [RequiredPermission("TransactionAcPayment.ACCESS")]
        public GetAcPaymentsResponse Get(GetAcPaymentsRequest request)
        {
            var response = new GetAcPaymentsResponse();
            var repo = new AcPaymentRepo(Db);
            var findResult = repo.GetAllPaymentCode();
            //无论有无记录, 都返回List.
            response.Result = (List<AcPayment>) findResult;
            return response;
        }

        /// <summary>
        /// Looks up one code and wraps whatever the repository returns in a one-element list, so
        /// callers read Result the same way as with the other overloads.
        /// </summary>
        [RequiredPermission("TransactionAcPayment.ACCESS")]
        public GetAcPaymentsResponse Get(GetAcPaymentByCodeRequest request)
        {
            var response = new GetAcPaymentsResponse();
            var repo = new AcPaymentRepo(Db);
            var record = repo.GetByPaymentCode(request.AcPaymentCode);
            response.Result = new List<AcPayment>
            {
                record
            };
            return response;
        }

        /// <summary>
        /// Filters by request.PaymentType and, like the first overload, relies on the cast to
        /// List&lt;AcPayment&gt;.
        /// </summary>
        [RequiredPermission("TransactionAcPayment.ACCESS")]
        public GetAcPaymentsResponse Get(GetAcPaymentByPaymentTypeRequest request)
        {
            var response = new GetAcPaymentsResponse();
            var repo = new AcPaymentRepo(Db);
            var findResult = repo.GetByPaymentType(request.PaymentType);
            //无论有无记录, 都返回List.
            response.Result = (List<AcPayment>)findResult;
            return response;
        }

    }
}
