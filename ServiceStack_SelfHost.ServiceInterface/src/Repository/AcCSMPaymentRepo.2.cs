/*
 * Writes payment rows and reads them back by document number. The second constructor stores a
 * caller's transaction in the shared field.
 */
using System.Collections.Generic;
using System.Linq;
using ServiceStack_SelfHost.ServiceModel.Types;
using System.Data;
using ServiceStack.OrmLite;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcCSMPaymentRepo : AbstractRepoWithTransaction
    {
        public AcCSMPaymentRepo(IDbConnection db) : base(db)
        {
        }

        public AcCSMPaymentRepo(IDbConnection db, IDbTransaction transaction) : base(db) { _transaction = transaction; }

        /// <summary>
        /// AddRecord  
        /// </summary>
        /// <param name="acCSMPayment"></param>
        public void InsertRecord(ICollection<AcCSMPayment> acCSMPayment)
        {
            // Rows are inserted one at a time in collection order, and no transaction is opened
            // here. An empty collection writes nothing.
            foreach(var payment in acCSMPayment)
            {
                long result = _DbContext.Insert(payment);
            }
        }
        
        public AcCSMPayment[] GetRecordsByDocumentNo(string DocumentNo)
        {
            // Exact match on DocumentNo; the array is empty when no row matches.
            return _DbContext.Select<AcCSMPayment>(pay => pay.DocumentNo == DocumentNo).ToArray();
        }

    }
}
