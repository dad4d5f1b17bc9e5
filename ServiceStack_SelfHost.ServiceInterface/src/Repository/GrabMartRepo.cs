/*
 * Saves a GrabMart order and its item, modifier and campaign lists in one transaction on the given
 * connection. SaveGrabOrder opens the connection if it is closed. It saves the order first to get
 * its id, stamps that id on every child row, and gives any child with a null id a new GUID. It
 * commits only after all four saves succeed. Null or empty child lists are skipped, and any
 * exception is rethrown as a DataException wrapping the original.
 */
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.GrabMartModel;
using System;
using System.Collections.Generic;
using System.Data;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public class GrabMartRepo
    {
        private readonly IDbConnection _db;

        public GrabMartRepo(IDbConnection db)
        {
            _db = db;
        }

        /// <summary>
        /// Save grab order with transaction - rollback if any error occurs
        /// </summary>
        public SaveOrderResponse SaveGrabOrder(POSGrabMartSubmitOrderPOSReceiveRequest request)
        {
            try
            {
                // Ensure connection is open
                if (_db.State == ConnectionState.Closed)
                    _db.Open();

                using (var transaction = _db.OpenTransaction())
                {
                    // 1. Save Order (KV)
                    var acGrabMartMId = SaveGrabMartOrder(request.Order);

                    // 2. Save Order Items (KA)
                    SaveGrabMartOrderItems(acGrabMartMId, request.Items);

                    // 3. Save Order Item Modifiers (KT)
                    SaveGrabMartOrderItemModifiers(acGrabMartMId, request.Modifiers);

                    // 4. Save Order Campaigns
                    SaveGrabMartOrderCampaigns(acGrabMartMId, request.Campaigns);

                    // Commit is reached only if all four saves finish without throwing.
                    transaction.Commit();

                    return new SaveOrderResponse(true, "Order saved successfully");
                }
            }
            catch (Exception ex)
            {
                // Transaction will be rolled back automatically if not committed
                throw new DataException("Failed to save GrabMart order. Transaction rolled back.", ex);
            }
        }

        /// <summary>
        /// Returns the order id, generating a GUID string when it is null. CreateDate and EditDate
        /// are both reset to the current local time on every call, even for an order that already
        /// has an id.
        /// </summary>
        private string SaveGrabMartOrder(GrabMartOrder order)
        {
            // Set AcGrabMartOrderMId if not set
            if (order.AcGrabMartOrderMId == null)
            {
                order.AcGrabMartOrderMId = Guid.NewGuid().ToString();
            }

            // Set audit fields
            order.CreateDate = DateTime.Now;
            order.EditDate = DateTime.Now;

            // OrmLite's Save inserts the row or updates it by primary key.
            _db.Save(order);

            return order.AcGrabMartOrderMId;
        }

        private void SaveGrabMartOrderItems(string orderMId, List<GrabMartOrderItem> items)
        {
            if (items == null || items.Count == 0)
                return;

            foreach (var item in items)
            {
                // The parent id is always overwritten with the saved order's id, even if the item
                // already carried a different one.
                item.AcGrabMartOrderMId = orderMId;
                if (item.AcGrabMartOrderItemId == null)
                {
                    item.AcGrabMartOrderItemId = Guid.NewGuid().ToString();
                }
            }

            _db.SaveAll(items);
        }

        private void SaveGrabMartOrderItemModifiers(string orderMId, List<GrabMartOrderItemModifier> modifiers)
        {
            if (modifiers == null || modifiers.Count == 0)
                return;

            foreach (var modifier in modifiers)
            {
                // As with items, every modifier is tied to the saved order regardless of any id it
                // arrived with.
                modifier.AcGrabMartOrderMId = orderMId;
                if (modifier.AcGrabMartOrderItemModifierId == null)
                {
                    modifier.AcGrabMartOrderItemModifierId = Guid.NewGuid().ToString();
                }
            }

            _db.SaveAll(modifiers);
        }

        private void SaveGrabMartOrderCampaigns(string orderMId, List<AcGrabMartOrderCampaign> campaigns)
        {
            if (campaigns == null || campaigns.Count == 0)
                return;

            foreach (var campaign in campaigns)
            {
                // Campaigns are tied to the same order id, and a null campaign id gets a new GUID
                // below.
                campaign.AcGrabMartOrderMId = orderMId;
                if (campaign.AcGrabMartOrderCampaignId == null)
                {
                    campaign.AcGrabMartOrderCampaignId = Guid.NewGuid().ToString();
                }
            }

            _db.SaveAll(campaigns);
        }

        /// <summary>
        /// Only the success path builds this response; failures surface as the DataException thrown
        /// by SaveGrabOrder.
        /// </summary>
        public class SaveOrderResponse
        {
            public bool Success { get; set; }
            public string Message { get; set; }

            public SaveOrderResponse(bool success, string message)
            {
                Success = success;
                Message = message;
            }
        }
    }
}
