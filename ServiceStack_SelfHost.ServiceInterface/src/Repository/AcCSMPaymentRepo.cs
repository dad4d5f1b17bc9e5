/*
 * Stores cash-sale payment rows and reads them back by document number.
 */
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Contexts;

using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack.OrmLite;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcCSMPaymentRepo : AbstractRepoWithTransaction
    {
        public AcCSMPaymentRepo(IDbConnection db)
                : base(db)
        {
        }
        public AcCSMPaymentRepo(IDbConnection db, IDbTransaction transaction) : base(db)
        {
            _transaction = transaction;
        }

        public void InsertRecord(ICollection<AcCSMPayment> acCSMPayment)
        {
            // Each payment is a separate Insert, so an empty collection writes nothing, and a
            // failure partway leaves earlier rows in place as far as this method is concerned.
            foreach( var payment in acCSMPayment)
                _DbContext.Insert<AcCSMPayment>(payment);
        }

        public AcCSMPayment[] GetRecordsByDocumentNo(string DocumentNo)  
        {
            // Returns an empty array when the document has no payments.
            var list = _DbContext.Select<AcCSMPayment>(pay => pay.DocumentNo == DocumentNo);
            return list.ToArray();
        }
    }
}
