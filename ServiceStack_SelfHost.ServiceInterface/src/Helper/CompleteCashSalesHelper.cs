/*
 * Declares a class with nothing in it but a constructor that does nothing.
 */
using System.Data.SqlClient;

using ServiceStack.OrmLite;
using ServiceStack.Common;
using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceInterface.Helper
{
    public class CompleteCashSalesHelper
    {
        public CompleteCashSalesHelper()
        {

        }
    }
}
