/*
 * Lists POS tables with their availability for signed-in callers: Get reads POSTableRepo's
 * availability list over the request's Db and returns it unchanged.
 */
using System.Collections.Generic;
using ServiceStack;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.APIServiceModel;
using ServiceStack_SelfHost.ServiceModel.Types;

namespace ServiceStack_SelfHost.ServiceInterface.APIService.FNBService
{
    [Authenticate]
    public class FNBTableService : Service
    {
        /// <summary>
        /// No request field is read, so every call returns the full list.
        /// </summary>
        public object Get(GetPOSTables getPOSTableRequest)
        {
            POSTableRepo posTableRepo = new POSTableRepo(Db);
            IList<POSTableAvailability> posTableList = posTableRepo.GetPOSTableAvailableList();

            return new GetPOSTablesResponse(){POSTables = posTableList};
        }
    }
}
