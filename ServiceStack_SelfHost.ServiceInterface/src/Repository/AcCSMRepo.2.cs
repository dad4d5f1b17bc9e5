/*
 * Reads and updates AcCSM rows through the OrmLite connection held by the base repository. One
 * method rewrites a single column by document number; the others count rows or fetch the first row
 * that matches an order id, a document number or a receipt number.
 */
using System.Linq;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceInterface.Helper;
using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceInterface.Repository {

    public class AcCSMRepo : AbstractRepoWithTransaction {
        public AcCSMRepo(System.Data.IDbConnection db)
            : base(db) {

        }
        /// <summary>
        /// Keeps the given transaction in _transaction, and ADO.NET requires it to belong to db.
        /// </summary>
        public AcCSMRepo(System.Data.IDbConnection db, System.Data.IDbTransaction transaction )
            : base(db) {
            _transaction = transaction;
        }
        

        public void UpdateOtherAmount(string documentNo, float otherAmount) {
            // Only the Other column is written, for every row whose DocumentNo matches, so the
            // other fields of the new AcCSM are ignored.
            _DbContext.UpdateOnlyFields(new AcCSM() { Other = otherAmount },
                csm => new { csm.Other },
                csm => csm.DocumentNo == documentNo
            );
        }

        /* Eval license */

        public bool CheckEvaluationLimit(int limitCount) {
            // True only when rows exceed the limit: with a limit of 100, 100 rows gives false and
            // 101 gives true.
            return _DbContext.Count<AcCSM>() > limitCount;
        }
        /// <summary>
        /// Only to get record by shopee order id
        /// </summary>
        /// <param name="solvaDexOrderId"></param>
        /// <returns></returns>
        public AcCSM GetRecordBySolvaDexOrderId(string solvaDexOrderId) {
            return _DbContext.Select<AcCSM>(csm => csm.SolvaDexOrderID == solvaDexOrderId).FirstOrDefault();
        }

        public AcCSM GetRecordByDocumentNoOrReceipt(string documentNo) {
            return _DbContext.Select<AcCSM>(csm => 
                                            csm.DocumentNo == documentNo ||
                                            csm.ReceiptNo == documentNo
                                            ).FirstOrDefault();
        }
    }
}
