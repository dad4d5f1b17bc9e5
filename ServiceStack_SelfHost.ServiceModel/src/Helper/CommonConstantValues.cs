/*
 * Holds the audit user name for web API writes and a helper that clamps nullable dates into the
 * range SqlDateTime can store.
 */
using System;
using System.Data.SqlTypes;

namespace ServiceStack_SelfHost.ServiceModel.Helper
{

    public static class CommonConstantValues
    {
        public const string WEBAPI_USER = "WEB API";

        public static DateTime? SetSqlDateTime(DateTime? dateValue)
        {
            DateTime? result = null;

            if (!dateValue.HasValue)
            {
                result = null;
            }
            else if (dateValue.Value <= SqlDateTime.MinValue.Value)
            {
                result = SqlDateTime.MinValue.Value;
            }
            else if (dateValue.Value >= SqlDateTime.MaxValue.Value)
            {
                result = SqlDateTime.MaxValue.Value;
            }
            else
            {
                result = dateValue;
            }

            return result;
        }
    }
}
