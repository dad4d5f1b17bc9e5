using ServiceStack;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.GrabFoodModel;

namespace ServiceStack_SelfHost.ServiceInterface.APIService
{
    /// <summary>
    /// Receives orders pushed by GrabFood; only authentication is required, no module permission.
    /// </summary>
    [Authenticate]
    public partial class GrabFoodOrderService : Service
    {
        /// <summary>
        /// Doc:
        /// phpDoc\Web_Api_Menu_ApiIndex.html#sec-POST--{merchantID}-pos-{posMerchantID}-pos-order-submitorderpos-add
        /// (Order Service Submit POS Order)
        /// </summary>
        public void Post(POSGrabSubmitOrderPOSReceiveRequest request)
        {
            SaveGrabFoodOrderIntoDatabase(request);
        }

        /// <summary>
        /// Save Grab orders into the database together with the raw request body.
        /// </summary>
        /// <param name="request"></param>
        private void SaveGrabFoodOrderIntoDatabase(POSGrabSubmitOrderPOSReceiveRequest request)
        {
            var repo = new GrabFoodRepo(Db);
            // The raw body is read separately so the order is stored exactly as sent, alongside
            // the deserialized request.
            string requestBody = this.Request.GetRawBody();
            repo.SaveGrabOrder(request, requestBody);
        }
    }
}
