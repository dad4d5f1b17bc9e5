/*
 * Authenticated POST handler that saves a GrabFood order submission through GrabFoodRepo, storing
 * both the bound request and its raw body. After a successful save it rewrites a POS trigger file
 * and, if the system setting allows, plays a sound, in that order. The caller gets a
 * SaveOrderResponse, with HTTP 500 set when anything in the save path throws.
 */
using System;
using ServiceStack;
using ServiceStack_SelfHost.ServiceModel.APIServiceModel;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceInterface.Helper;
using ServiceStack_SelfHost.ServiceModel;

using ServiceStack_SelfHost.ServiceModel.Types;
using ServiceStack_SelfHost.ServiceModel.GrabFoodModel;
using System.Configuration;
using ServiceStack.Logging;
using System.IO;

namespace ServiceStack_SelfHost.ServiceInterface.APIService
{
    [Authenticate]
    public class GrabFoodOrderService : Service
    {
        /// <summary>
        /// Doc:
        /// phpDoc\Web_Api_Menu_ApiIndex.html#sec-POST--{merchantID}-pos-{posMerchantID}-pos-order-submitorderpos-add
        /// (Order Service Submit POS Order)
        /// </summary>
        public GrabFoodRepo.SaveOrderResponse Post(POSGrabSubmitOrderPOSReceiveRequest request)
        {
            return SaveGrabFoodOrderIntoDatabase(request);
        }

        /// <summary>
        /// Save Grab orders into the database together with the raw request body.
        /// </summary>
        /// <param name="request"></param>
        private GrabFoodRepo.SaveOrderResponse SaveGrabFoodOrderIntoDatabase(POSGrabSubmitOrderPOSReceiveRequest request)
        {
            try
            {
                var grabFoodRepo = new GrabFoodRepo(Db);
                // The raw body is read from the current HTTP request, so the repo stores the exact
                // payload as sent alongside the deserialized DTO.
                string requestBody = this.Request.GetRawBody();
                grabFoodRepo.SaveGrabOrder(request, requestBody);

                // These steps run only once SaveGrabOrder has returned without throwing. An
                // exception here from reading the POSDirectory setting reaches the outer catch, so
                // the caller gets 500 even though the order is already stored.
                NotifyPOSForNewGrabFoodOrder(request.AcGrabFoodOrderMID);

                PlayGrabFoodNotificationSound(request.AcGrabFoodOrderMID);

                return new GrabFoodRepo.SaveOrderResponse(true, "Order saved successfully.");
            }
            catch(Exception ex)
            {
                // The status is set on the response, but a body is still returned, carrying
                // success false and the exception message.
                Response.StatusCode = 500;
                Response.StatusDescription = "Internal Server Error";
                return new GrabFoodRepo.SaveOrderResponse(false, $"Failed to save GrabFood order. Error: {ex.Message}");
            }
        }

        /// <summary>
        /// Notify POS by writing to the notification trigger file, if it exists, so the POS
        /// can process the grab order immediately instead of waiting until the schedule interval time
        /// </summary>
        private void NotifyPOSForNewGrabFoodOrder(string orderMId)
        {
            System.Configuration.Configuration exeConfig = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None);
            // Any exception from opening the config or reading this key is outside the inner try
            // and propagates to the caller.
            var posRootDirectory = exeConfig.AppSettings.Settings["POSDirectory"].Value;

            // The setting is concatenated with no separator, so it must end in a backslash:
            // "C:\POS\" yields "C:\POS\OnlineOrderNotification\GrabFoodOrder.mo".
            var notificationFilePath = $"{posRootDirectory}OnlineOrderNotification\\GrabFoodOrder.mo";
            // The trigger file is overwritten only if it already exists; this method never creates
            // it.
            if (File.Exists(notificationFilePath))
            {
                try
                {
                    // Each order replaces the file's whole content, so only the latest order
                    // number and timestamp remain.
                    File.WriteAllText(notificationFilePath, $"Order Number: {orderMId}. Date: {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}");
                }
                catch (Exception ex)
                {
                    string msg = ex.Message;
                }
            }
        }

        /// <summary>
        /// Play the notification sound for a new GrabFood order when it is enabled in the system setting
        /// </summary>
        private void PlayGrabFoodNotificationSound(string orderMId)
        {
            var sysSettingRepo = new SysSettingRepo(Db);
            try
            {
                
                var sysSetting = sysSettingRepo.GetFirstSysSetting();
                // Only an exact "Y" enables the sound; "y", "N" or null leave it off. A null
                // setting record throws here and is caught below.
                var grabFoodOrderIsEnableSoundNotification = sysSetting.GrabFoodOrderIsEnableSoundNotification == "Y";
                if (grabFoodOrderIsEnableSoundNotification)
                {
                    var grabFoodOrderSoundNotificationFilePath = sysSetting.GrabFoodOrderSoundNotificationFilePath;
                    var notificationHelper = new SolvaDexNotificationHelper(grabFoodOrderSoundNotificationFilePath);
                    notificationHelper.PlayNotificationSound(false);
                }
            }
            catch(Exception ex)
            {
                var errorMsg = $"Error when playing new order Notification. Message: {ex.ToString()}";
            }
        }
    }
}
