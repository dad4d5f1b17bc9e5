/*
 * Counts time-attendance rows to tell whether a usage limit has been passed.
 */
using System;
using System.Data;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Helper;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcTimeAttendRepo : AbstractRepoWithTransaction
    {
        public AcTimeAttendRepo(IDbConnection db)
                : base(db)
        {
        }

        public AcTimeAttendRepo(IDbConnection db, IDbTransaction transaction) : base(db)
        {
            _transaction = transaction;
        }

        public bool CheckEvaluationLimit(int limitCount)
        {
            // Strictly greater: with a limit of 100, 100 rows give false and 101 give true.
            return _DbContext.Count<AcTimeAttend>() > limitCount;
        }
    }
}
