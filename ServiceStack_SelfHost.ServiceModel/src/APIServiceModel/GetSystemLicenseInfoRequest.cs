/*
 * Defines a GET request with no inputs that returns license information. ExcludeMetadata keeps it
 * out of ServiceStack's metadata pages.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack_SelfHost.ServiceModel.POCO;
using ServiceStack_SelfHost.ServiceModel.Types;


namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
    [Tag("POS Module")]
    [Api(BodyParameter = GenerateBodyParameter.Always, IsRequired = false, Description = "Get API license System Info...")]
    [Route("/O2O/System/GetSystemLicenseInfo", "GET", Summary = "Get API System license Info.")]
    [ExcludeMetadata]
    public class GetSystemLicenseInfoRequest : IReturn<GetSystemLicenseInfoResponse>
    {
    }

    public class GetSystemLicenseInfoResponse : IHasResponseStatus
    {
        /// <summary>
        /// The property is typed as the interface, so any implementation can be returned here.
        /// </summary>
        public ISmartLicenseManager smartLicense { get; set; }
        public ResponseStatus ResponseStatus { get; set; }
    }
}
