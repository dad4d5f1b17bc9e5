/*
 * Inserts one prepaid-card transaction row and reports whether the table now holds a row with its
 * document number.
 */
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack.OrmLite;
using System.Data;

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
            // The result comes from an Exists check on DocumentNo, so a row already stored under
            // that number also yields true.
            _DbContext.Insert(inCardPrePaidTrx);

            // Check and make sure the record is rows into database.
            return _DbContext.Exists<AcCSMInCardPrePaidTrx>
                (r => r.DocumentNo == inCardPrePaidTrx.DocumentNo);
        }
    }
}
