/*
 * Saves a food-delivery order and its child rows. The order is saved first, to settle its string
 * id, and that id is then stamped onto every item, modifier and campaign before they are saved.
 * Any row with a null id gets a new GUID string, while rows that already carry an id keep it, so
 * OrmLite's Save and SaveAll update those rows by primary key rather than insert new ones. These
 * methods open no transaction of their own.
 */
using ServiceStack_SelfHost.ServiceModel.GrabFoodModel;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using ServiceStack.OrmLite;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public partial class GrabFoodRepo
    {
        /// <summary>
        /// Pairs a success flag with a message for reporting the outcome of an order save.
        /// </summary>
        public class SaveOrderResponse
        {
            public bool Success { get; set; }
            public string Message { get; set; }

            public SaveOrderResponse(bool success, string message)
            {
                this.Success = success;
                this.Message = message;
            }
        }
        private readonly IDbConnection _db;

        public GrabFoodRepo(IDbConnection db)
        {

            // Constructor to initialize database connection
            _db = db;
        }

        private string SaveGrabFoodOrder(GrabFoodOrder order)
        {
            // Only null triggers a new GUID; an empty string is kept as the id.
            if (order.AcGrabFoodOrderMId == null) //only create if Null
            {
                order.AcGrabFoodOrderMId = Guid.NewGuid().ToString();
            }

            // Both timestamps take the local time of this call, on a first save and on any later
            // save alike.
            order.CreateDate = DateTime.Now;
            order.EditDate = DateTime.Now;

            _db.Save(order);
            return order.AcGrabFoodOrderMId;
        }

        private void SaveGrabFoodOrderItems(string orderMId, List<GrabFoodOrderItem> items)
        {
            // Nothing is written for a null or empty list.
            if (items == null || items.Count == 0) return;

            foreach (var item in items)
            {
                // The order id passed in overwrites whatever order id the item already held.
                item.AcGrabFoodOrderMId = orderMId;
                if (item.AcGrabFoodOrderItemId == null) //only create if Null
                {
                    item.AcGrabFoodOrderItemId = Guid.NewGuid().ToString();
                }
            }

            _db.SaveAll(items);
        }

        private void SaveGrabFoodOrderItemModifiers(string orderMId, List<GrabFoodOrderItemModifier> modifiers)
        {
            if (modifiers == null || modifiers.Count == 0) return;

            foreach (var modifier in modifiers)
            {
                // Modifiers are tied to the order here; no item id is assigned to them in this
                // method.
                modifier.AcGrabFoodOrderMId = orderMId;

                if (modifier.AcGrabFoodOrderItemModifierId == null) //only create if Null
                {
                    modifier.AcGrabFoodOrderItemModifierId = Guid.NewGuid().ToString();
                }
            }

            _db.SaveAll(modifiers);
        }

        private void SaveGrabFoodOrderCampaigns(string orderMId, List<AcGrabFoodOrderCampaign> campaigns)
        {
            if (campaigns == null || campaigns.Count == 0) return;

            foreach (var campaign in campaigns)
            {
                // Same pattern as items and modifiers: link to the order, then fill in a missing
                // id.
                campaign.AcGrabFoodOrderMId = orderMId;

                if (campaign.AcGrabFoodOrderCampaignId == null) //only create if Null
                {
                    campaign.AcGrabFoodOrderCampaignId = Guid.NewGuid().ToString();
                }
            }

            _db.SaveAll(campaigns);
        }
    }
}
