/*
 * Stores default-value records for created orders and fetches the newest one for a document
 * number. Inserts are single rows, and no transaction is opened here.
 */
using System.Linq;
using ServiceStack_SelfHost.ServiceModel.Types;
using System.Data;
using ServiceStack.OrmLite;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcLalamoveCreateDeliveryOrderWithDefaultValueRepo : AbstractRepoWithTransaction
    {
        public AcLalamoveCreateDeliveryOrderWithDefaultValueRepo(IDbConnection db) : base(db)
        {
        }
        public AcLalamoveCreateDeliveryOrderWithDefaultValueRepo(IDbConnection db, IDbTransaction transaction) : base(db) { _transaction = transaction; }

        public void InsertRecord(AcLalamoveCreateDeliveryOrderWithDefaultValue lalamoveCreateDeliveryOrderWithDefaultValue)
        {
            var result = _DbContext.Insert(lalamoveCreateDeliveryOrderWithDefaultValue);
        }

        public AcLalamoveCreateDeliveryOrderWithDefaultValue GetLalamoveDefaultValueRecord(string DocumentNo)
        {
            // Rows are sorted with the newest CreateDate first, so the first row is the latest one
            // saved for the document. The method returns null when none exist.
            var q = _DbContext.From<AcLalamoveCreateDeliveryOrderWithDefaultValue>().Where(dv => dv.DocumentNo == DocumentNo).OrderByDescending(dv => dv.CreateDate);
            return _DbContext.Select(q).FirstOrDefault();
        }
    }
}
