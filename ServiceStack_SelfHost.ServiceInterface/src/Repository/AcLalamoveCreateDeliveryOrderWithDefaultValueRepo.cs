/*
 * Records the default values used when creating a delivery order, and fetches the newest such
 * record for a document.
 */
using System.Data;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Helper;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcLalamoveCreateDeliveryOrderWithDefaultValueRepo : AbstractRepoWithTransaction
    {
        public AcLalamoveCreateDeliveryOrderWithDefaultValueRepo(IDbConnection db)
                : base(db)
        {
        }

        public AcLalamoveCreateDeliveryOrderWithDefaultValueRepo(IDbConnection db, IDbTransaction transaction): base(db)
        {
            _transaction = transaction;
        }

        public void InsertRecord(AcLalamoveCreateDeliveryOrderWithDefaultValue lalamoveCreateDeliveryOrderWithDefaultValue)
        {
            // No check for an existing record, so a document can collect several; the getter picks
            // the newest.
            _DbContext.Insert<AcLalamoveCreateDeliveryOrderWithDefaultValue>(lalamoveCreateDeliveryOrderWithDefaultValue);
        }

        public AcLalamoveCreateDeliveryOrderWithDefaultValue GetLalamoveDefaultValueRecord(string DocumentNo)
        {
            //get latest default value record
            var sql = _DbContext.From<AcLalamoveCreateDeliveryOrderWithDefaultValue>()
                                .Where(dv => dv.DocumentNo == DocumentNo)
                                .OrderByDescending(dv => dv.CreateDate);

            // With records created at 09:00 and 10:30 for the same document, the 10:30 one is
            // returned; null when none exist. All matching rows are loaded before the first is
            // taken.
            AcLalamoveCreateDeliveryOrderWithDefaultValue acLalamoveCreateDeliveryOrderWithDefaultValue = 
                _DbContext.Select(sql)
                .FirstOrDefault();

            return acLalamoveCreateDeliveryOrderWithDefaultValue;
        }
    }
}
