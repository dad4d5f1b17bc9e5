using System.Linq;
using ServiceStack_SelfHost.ServiceModel.Types;
using System.Data;
using ServiceStack.OrmLite;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    /// <summary>
    /// This is the implementation for AcCompanySystemSettingRepo
    /// </summary>
    public class AcCompanySystemSettingRepo : AbstractRepoWithTransaction
    {
        public AcCompanySystemSettingRepo(IDbConnection db) : base(db)
        {

        }

        /// <summary>
        /// Lets this repository join a transaction already opened by another repository on the same
        /// connection.
        /// </summary>
        public AcCompanySystemSettingRepo(IDbConnection db, IDbTransaction transaction) : base(db) { _transaction = transaction; }

        /// <summary>
        /// retrieve AcCompanySystemSetting record (No need primary key)
        /// </summary>
        public AcCompanySystemSetting GetFirst()
        {
            // Takes the first row in whatever order the database returns; an empty table throws
            // from First().
            return _DbContext.Select<AcCompanySystemSetting>().First();
        }


      
    }
}
