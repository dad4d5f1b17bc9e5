/*
 * Inserts a prepaid-card transaction and reports success by checking that a row with its
 * DocumentNo exists.
 */
using System.Data;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Helper;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcCSMInCardPrePaidTrxRepo : AbstractRepoWithTransaction
    {

        public AcCSMInCardPrePaidTrxRepo(IDbConnection db)
                : base(db)
        {
        }

        public bool InsertIncardPrepaid(AcCSMInCardPrePaidTrx inCardPrePaidTrx)
        {
            _DbContext.Insert<AcCSMInCardPrePaidTrx>(inCardPrePaidTrx);
            // True also when an earlier row already had this DocumentNo.
            return _DbContext.Exists<AcCSMInCardPrePaidTrx>(r => r.DocumentNo == inCardPrePaidTrx.DocumentNo);
        }
    }
}
