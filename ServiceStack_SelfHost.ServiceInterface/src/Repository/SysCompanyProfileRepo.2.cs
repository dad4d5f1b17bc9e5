/*
 * Reads the company profile row and turns an empty SysCompanyProfile table into an
 * InvalidOperationException with a descriptive message that keeps the original exception as its
 * inner exception.
 */
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using System;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class SysCompanyProfileRepo : AbstractRepoWithTransaction
    {
        public SysCompanyProfileRepo(System.Data.IDbConnection db)
            : base(db)
        {
        }
        /// <summary>
        /// Gets first record of SysCompanyProfile table
        /// </summary>
        public SysCompanyProfile GetFirstSysCompanyProfile()
        {
            SysCompanyProfile sysCP = null;
            try
            {
                // First throws on an empty result. With several rows and no ordering, whichever
                // row comes back first is returned.
                sysCP = _DbContext.Select<SysCompanyProfile>().First();
            }
            catch (InvalidOperationException ex) // Collection is empty.
            {
                throw new InvalidOperationException("SysCompanyProfile DB table do not contain any record. Unable to get first row of SysCompanyProfile.", ex);
            }

            return sysCP;
        }
    }
}
