/*
 * Returns licence state with no [Authenticate] check on the class: Get resolves the registered
 * ISmartLicenseManager from the host container and places it in the response.
 */
using ServiceStack;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.APIServiceModel;

namespace ServiceStack_SelfHost.ServiceInterface.APIService
{
    public class GetSystemLicenseInfoService : Service
    {
        public object Get(GetSystemLicenseInfoRequest request)
        {
            return new GetSystemLicenseInfoResponse{smartLicense = HostContext.Resolve<ServiceModel.POCO.ISmartLicenseManager>()};
        }
    }
}
