using System.Collections.Generic;
using System.Linq;
using ServiceStack_SelfHost.ServiceModel.Types;
using System.Data;
using ServiceStack.OrmLite;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcSolvaDexPaymentRepo : AbstractRepoWithTransaction
    {
        public AcSolvaDexPaymentRepo(IDbConnection db) : base(db)
        {

        }

        /// <summary>
        /// Checks that the table exists so callers can skip SolvaDex payments on databases without
        /// it.
        /// </summary>
        public bool CheckTableExist()
        {
            string sql =
            @"
IF EXISTS(
SELECT 1 FROM INFORMATION_SCHEMA.TABLES 
WHERE TABLE_NAME = @table) 
SELECT 1 ELSE SELECT 0";
            // The query returns only 1 or 0, so any other value is treated as absent.
            int result = _DbContext.Scalar<int>(sql, new { table = "AcSolvaDexPayment" });
            if (result == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Retrieve all SolvaDex Payment
        /// </summary>
        /// <returns></returns>

        public List<AcSolvaDexPayment> GetAllAcSolvaDexPayment()
        {
            return _DbContext.Select<AcSolvaDexPayment>();
        }
    }
}
