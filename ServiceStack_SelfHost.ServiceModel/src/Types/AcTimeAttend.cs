/*
 * Carries a single Code string and nothing else.
 */
namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcTimeAttend
    {
        public string Code { get; set; }
    }
}
