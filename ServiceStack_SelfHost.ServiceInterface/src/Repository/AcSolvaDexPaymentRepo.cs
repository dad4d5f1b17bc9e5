/*
 * Reads the payment table, with a guard that reports whether that table exists in the database.
 */
using System.Collections.Generic;
using System.Linq;

using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using System.Data;


namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcSolvaDexPaymentRepo : AbstractRepoWithTransaction
    {
        public AcSolvaDexPaymentRepo(IDbConnection db) : base(db)
        {
        }

        /// <summary>
        /// Lets callers check for the AcSolvaDexPayment table before querying it. The name is
        /// matched in any schema.
        /// </summary>
        public bool CheckTableExist()
        {
            // The IF/ELSE always produces one row holding 1 or 0, so Scalar never sees an empty
            // result.
            string sql = @"
IF EXISTS(
SELECT 1 FROM INFORMATION_SCHEMA.TABLES 
WHERE TABLE_NAME = @table) 
SELECT 1 ELSE SELECT 0";

            var result = _DbContext.Scalar<int>(sql, new { table = "AcSolvaDexPayment" });
            if (result == 1)
                return true;
            else
                return false;
        }

        public List<AcSolvaDexPayment> GetAllAcSolvaDexPayment()
        {
            // Loads every row, with no filter or ordering.
            List<AcSolvaDexPayment> result = _DbContext.Select<AcSolvaDexPayment>();
            return result;
        }
    }
}
