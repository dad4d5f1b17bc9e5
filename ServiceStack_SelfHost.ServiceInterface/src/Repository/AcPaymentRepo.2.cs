/*
 * Reads payment-method rows in three ways: all of them, one by its code, or all those of one type.
 */
using System.Collections.Generic;
using System.Linq;
using ServiceStack_SelfHost.ServiceModel.Types;
using System.Data;
using ServiceStack.OrmLite;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcPaymentRepo : AbstractRepoWithTransaction
    {
        public AcPaymentRepo(IDbConnection db)
            : base(db)
        {
        }

        /// <summary>
        /// Retrieve all Payment 
        /// </summary>
        /// <returns></returns>
        public List<AcPayment> GetAllPaymentCode()
        {
            // No filter is applied, so every row in the table is returned.
            return _DbContext.Select<AcPayment>();
        }

        public AcPayment GetByPaymentCode(string AcPaymentCode)
        {
            // Exact code match; the result is the first hit, or null when the code is unknown.
            return _DbContext.Select((AcPayment pay) => pay.AcPaymentCode == AcPaymentCode).FirstOrDefault();
        }

        /// <summary>
        /// Retrieve all Payment by PaymentType
        /// </summary>
        /// <returns></returns>

        public List<AcPayment> GetByPaymentType(string PaymentType)
        {
            // Exact equality on PaymentType; the list is empty when no row matches.
            return _DbContext.Select((AcPayment pay) => pay.PaymentType == PaymentType).ToList();
        }
    }
}
