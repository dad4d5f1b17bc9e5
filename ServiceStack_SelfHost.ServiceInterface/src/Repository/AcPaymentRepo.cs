/*
 * Read-only lookups over the payment code table: all codes, one by code, or all of one payment
 * type.
 */
using System.Data;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Helper;
using System.Collections.Generic;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcPaymentRepo : AbstractRepoWithTransaction
    {
        public AcPaymentRepo(IDbConnection db)
                : base(db)
        {
        }


        public List<AcPayment> GetAllPaymentCode()
        {
            List<AcPayment> results = _DbContext.Select<AcPayment>();
            return results;
        }

        public AcPayment GetByPaymentCode(string AcPaymentCode)
        {
            var results = _DbContext.Select<AcPayment>(pay => pay.AcPaymentCode == AcPaymentCode);
            // Null when the code is unknown; if the code appears more than once, the first row
            // returned wins.
            return results.FirstOrDefault();
        }

        public List<AcPayment> GetByPaymentType(string PaymentType)
        {
            var results = _DbContext.Select<AcPayment>(pay => pay.PaymentType == PaymentType);
            // An unmatched type yields an empty list, not null.
            return results.ToList();
        }
    }
}
