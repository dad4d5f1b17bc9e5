/*
 * Answers a Hello request for any HTTP verb with a HelloResponse whose Result greets request.Name.
 */
using ServiceStack_SelfHost.ServiceModel;

namespace ServiceStack_SelfHost.ServiceInterface
{

    public class MyServices : ServiceStack.Service
    {
        public object Any(Hello request)
        {
            return new HelloResponse { Result = "Hello, " + request.Name + "!" };
        }

    }
}
