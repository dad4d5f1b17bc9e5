using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types;
using System;
using System.Linq;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    /// <summary>
    /// Reads terminal settings, expected to hold a single row.
    /// </summary>
    public class SysTerminalSettingRepo : AbstractRepoWithTransaction
    {
        public SysTerminalSettingRepo(System.Data.IDbConnection db)
            : base(db)
        {
        }
        /// <summary>
        /// Gets the first record of SysTerminalSetting table.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">No record in SysTerminalSetting table</exception>
        /// <returns></returns>
        public SysTerminalSetting GetFirst()
        {
            // Get the first record in the ORM-mapped table
            SysTerminalSetting sysTS = null;
            try
            {
                // When several rows exist, whichever the database returns first is used.
                sysTS = _DbContext.Select<SysTerminalSetting>().First(); //Only One row of record in SysTerminalSetting
            }
            catch (InvalidOperationException ex)
            {
                // The original exception is not kept as the inner exception here, unlike the other
                // settings readers.
                throw new InvalidOperationException("SysTerminalSetting DB table do not contain any record. Unable to get first row of SysTerminalSetting.");
            }

            return sysTS;
        }
    }
}
