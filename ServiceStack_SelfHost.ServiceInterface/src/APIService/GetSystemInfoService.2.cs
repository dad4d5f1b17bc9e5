/*
 * Reads and updates terminal and location settings for signed-in callers. Get combines the
 * terminal IDs from the first SysSetting row with the location ID from the first company system
 * setting row. Any writes the Web API terminal ID and then rereads the row.
 */
using ServiceStack;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.APIServiceModel;

namespace ServiceStack_SelfHost.ServiceInterface.APIService
{

    [Authenticate]
    public class GetSystemInfoService : Service
    {
        [RequiredPermission("SystemInfo.ACCESS")]
        public object Get(GetSystemInfoRequest request)
        {
            var sysSettingRepo = new SysSettingRepo(Db);
            var sysSetting = sysSettingRepo.GetFirstSysSetting();
            string shoppeGoTerminalId = sysSetting.SolvaDexTerminal;
            string webapiTerminalId = sysSetting.WebApiTerminal;

            var acCompanySystemSettingRepo = new AcCompanySystemSettingRepo(Db);
            var acCompanySystemSetting = acCompanySystemSettingRepo.GetFirst();
            string locId = acCompanySystemSetting.AcLocationID;


            return new GetSystemInfoResponse(shoppeGoTerminalId, locId, webapiTerminalId){IsSuccess = true};
        }


        /// <summary>
        /// Any accepts this request on every HTTP verb, gated by "SystemInfo.UPDATE" rather than
        /// the read permission.
        /// </summary>
        [RequiredPermission("SystemInfo.UPDATE")]
        public object Any(UpdateSystemInfoRequest request)
        {
            var sysSettingRepo = new SysSettingRepo(Db);
            sysSettingRepo.UpdateWebAPITerminal(request.WebApiTerminalID);
            // Reading the row back makes the response report the value actually stored rather than
            // echo request.WebApiTerminalID.
            var sysSetting = sysSettingRepo.GetFirstSysSetting();



            return new UpdateSystemInfoResponse(){WebApiTerminalID = sysSetting.WebApiTerminal, isSuccess = true};
        }
    }
}
