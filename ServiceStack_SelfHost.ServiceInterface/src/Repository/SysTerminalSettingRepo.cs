/*
 * Returns the first SysTerminalSetting row. When the table is empty, it throws a new
 * InvalidOperationException with a table-specific message and no inner exception, in place of the
 * one raised by First.
 */
using System;
using System.Data;
using System.Linq;

using ServiceStack.OrmLite;
using ServiceStack.Common;

using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class SysTerminalSettingRepo : AbstractRepoWithTransaction
    {
        public SysTerminalSettingRepo(IDbConnection db) 
            : base(db) 
        {
            
        }

        public SysTerminalSetting GetFirst()
        {
            SysTerminalSetting _sysTerminalSetting = null;

            try
            {
                _sysTerminalSetting = _DbContext.Select<SysTerminalSetting>().First();
            }
            catch (InvalidOperationException)
            {
                throw new InvalidOperationException("SysTerminalSetting DB table do not contain any record. Unable to get first row of SysTerminalSetting.");
            }

            return _sysTerminalSetting;
        }
    }
}
