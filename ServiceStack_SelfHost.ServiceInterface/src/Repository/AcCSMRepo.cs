/*
 * Reads and updates AcCSM rows through the inherited `_DbContext` connection. It can update the
 * Other amount for one document number, test the row count against a limit, and fetch a row by
 * SolvaDex order id or by document or receipt number. The two-argument constructor stores a
 * transaction, but none of these methods read `_transaction`.
 */
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using System;
using System.Data;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcCSMRepo : AbstractRepoWithTransaction
    {
        public AcCSMRepo(IDbConnection db) : base(db) { }
        public AcCSMRepo(IDbConnection db , IDbTransaction transaction) : base(db)
        {
            this._transaction = transaction;
        }

        public void UpdateOtherAmount(string documentNo, float otherAmount)
        {
            _DbContext.UpdateOnlyFields<AcCSM>(
                new AcCSM { Other = otherAmount },
                    csm => new
                    {
                        Other = csm.Other
                    }, where: csm => csm.DocumentNo == documentNo);
        }

        public bool CheckEvaluationLimit(int limitCount)
        {
            var count = _DbContext.Count<AcCSM>();

            // The result is true only when the count is strictly greater than the limit. For
            // example, a limit of 100 with exactly 100 rows gives false.
            return (count > limitCount) ? true : false;
        }

        public AcCSM GetRecordBySolvaDexOrderId(string solvaDexOrderId)
        {
            var poco = _DbContext.Select<AcCSM>(csm=> csm.SolvaDexOrderID == solvaDexOrderId).FirstOrDefault();

            return poco;
        }

        public AcCSM GetRecordByDocumentNoOrReceipt(string documentNo)
        {
            // One value is matched against both DocumentNo and ReceiptNo. Without an ordering,
            // which of several matching rows comes first is not fixed.
            var poco = _DbContext.Select<AcCSM>(csm => csm.DocumentNo == documentNo || csm.ReceiptNo == documentNo).FirstOrDefault();

            return poco;
        }
    }
}
