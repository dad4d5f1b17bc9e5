/*
 * Reads the company system settings, which are expected to sit in a single row.
 */
using System.Data;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Helper;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class AcCompanySystemSettingRepo : AbstractRepoWithTransaction
    {
        public AcCompanySystemSettingRepo(IDbConnection db)
                : base(db)
        {
        }

        public AcCompanySystemSettingRepo(IDbConnection db, IDbTransaction transaction):base(db)
        {
            _transaction = transaction;
        }

        public AcCompanySystemSetting GetFirst()
        {
            // First throws InvalidOperationException on an empty table; with several rows there is
            // no ordering, so whichever the database returns first is used.
            var companySystemSetting = _DbContext.Select<AcCompanySystemSetting>().First();
            return companySystemSetting;
        }
    }
}
