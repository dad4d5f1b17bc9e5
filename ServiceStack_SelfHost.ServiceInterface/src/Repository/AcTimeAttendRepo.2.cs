/*
 * Counts every time-attendance row and reports whether that count has gone past a given limit.
 */
using System;
using System.Linq;
using ServiceStack_SelfHost.ServiceModel.Types;
using System.Data;
using ServiceStack.OrmLite;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcTimeAttendRepo : AbstractRepoWithTransaction
    {
        public AcTimeAttendRepo (IDbConnection db) : base(db)
        {
        }

        public AcTimeAttendRepo(IDbConnection db, IDbTransaction transaction) : base(db) { _transaction = transaction; }

        public bool CheckEvaluationLimit(int limitCount)
        {
            long result = _DbContext.Count<AcTimeAttend>();

            // The test is strictly greater: with a limit of 100, 100 rows give false and 101 rows
            // give true.
            if (result > limitCount)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
