/*
 * Answers authenticated FNBOrder POST requests with the integer 0, ignoring the request contents.
 */
using ServiceStack;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.APIServiceModel;

namespace ServiceStack_SelfHost.ServiceInterface
{
    /// <summary>
    /// ServiceStack rejects unauthenticated requests before Post runs.
    /// </summary>
    [Authenticate]
    public class FNBOrderService : Service
    {
        public object Post(FNBOrder fnbOrderRequest)
        {
            return (0);
        }
    }
}
