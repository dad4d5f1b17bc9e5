/*
 * Reads the first SysCompanyProfile row through the base class's _DbContext. An empty table
 * becomes an InvalidOperationException that carries a table-specific message and the original
 * exception as its inner exception.
 */
using System;
using System.Data;
using System.Linq;

using ServiceStack.OrmLite;
using ServiceStack.Common;

using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class SysCompanyProfileRepo : AbstractRepoWithTransaction
    {
        public SysCompanyProfileRepo(IDbConnection db) 
            : base(db) 
        {
            
        }

        public SysCompanyProfile GetFirstSysCompanyProfile()
        {
            SysCompanyProfile _sysCompanyProfile = null;

            try
            {
                _sysCompanyProfile = _DbContext.Select<SysCompanyProfile>().First();
            }
            catch (InvalidOperationException explodedByFirst)
            {
                throw new InvalidOperationException("SysCompanyProfile DB table do not contain any record. Unable to get first row of SysCompanyProfile.", explodedByFirst);
            }

            return _sysCompanyProfile;
        }
    }
}
