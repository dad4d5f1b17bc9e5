/*
 * Exposes one setting, the AcLocationID string.
 */
using ServiceStack.DataAnnotations;

namespace ServiceStack_SelfHost.ServiceModel.Types
{
    public class AcCompanySystemSetting
    {
        public string AcLocationID { get; set; }
    }
}
