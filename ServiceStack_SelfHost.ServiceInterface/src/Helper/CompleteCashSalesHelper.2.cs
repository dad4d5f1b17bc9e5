/*
 * Declares an empty helper class whose parameterless constructor does nothing and which holds no
 * state or methods.
 */
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.POCO;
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
