/*
 * Answers a Hello request with a greeting: "Hello, " plus the name plus "!".
 */
using ServiceStack;
using ServiceStack_SelfHost.ServiceModel;

namespace ServiceStack_SelfHost.ServiceInterface
{
    public class MyServices : Service
    {
        public object Any(Hello request)
        {
            return new HelloResponse { Result = "Hello, " + request.Name + "!" };
        }
    }

}
