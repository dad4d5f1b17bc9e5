/*
 * Saves one incoming order request and all of its parts in a single database transaction.
 * SaveGrabOrder writes the order header, then its items, then each item's modifiers through
 * SaveGrabOrderItemModifier, then the campaign rows. It commits only after all of these writes
 * succeed. Any failure is wrapped in a DataException and nothing is committed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.GrabFoodModel;

namespace ServiceStack_SelfHost.ServiceInterface.Repository
{
    public partial class GrabFoodRepo
    {

        public string SaveGrabOrder(POSGrabSubmitOrderPOSReceiveRequest request, string rawRequestJson)
        {
            try
            {
                // The connection is opened here only when it is closed, and this method does not
                // close it afterwards.
                if (_db.State == ConnectionState.Closed) { _db.Open(); }

                // Leaving this block without reaching Commit disposes the transaction uncommitted,
                // which rolls back every row written below.
                using (var trans = _db.OpenTransaction())
                {
                    string acGrabFoodOrderMId;
                    int exponent;

                    #region Save AcGrabFoodOrderM

                    AcGrabFoodOrderM grOrder = new AcGrabFoodOrderM(request, rawRequestJson);
                    grOrder.AcGrabFoodOrderMId = request.AcGrabFoodOrderMID;
                    grOrder.CreateDate = DateTime.Now;
                    grOrder.EditDate = DateTime.Now;
                    // Save inserts or updates by primary key, which is taken from the request's
                    // order id. Passing false skips saving referenced child objects.
                    _db.Save(grOrder, false);

                    // The currency exponent is passed to every factory below, along with the order
                    // id.
                    exponent = request.currency.exponent;
                    acGrabFoodOrderMId = grOrder.AcGrabFoodOrderMId;
                    #endregion

                    #region Save AcGrabFoodOrderItem from OrderCall

                    IGrabFoodOrderItem[] items = request.items;//set request items storage
                    AcGrabFoodOrderItem[] acItems =
                        new AcGrabFoodOrderItemFactory()
                            .CreateGrabFoodOrderItemArray(acGrabFoodOrderMId, items, exponent);
                    _db.SaveAll(acItems);

                    #endregion

                    #region Save AcGrabFoodOrderItemModifiers

                    // Modifiers are saved item by item, keyed by the order id and that item's id,
                    // after all item rows have been written.
                    items.ToList().ForEach(item =>
                    {
                        SaveGrabOrderItemModifier(acGrabFoodOrderMId, item.id, item.modifiers, exponent);
                    });

                    #endregion

                    #region Save Promotion Items into AcGrabFoodOrderCampaign

                    var campaignsToSave = new List<AcGrabFoodOrderCampaign>();
                    ((IGrabFoodOrder)request).campaigns
                        .ToList()
                        .ForEach
                        (
                            campgn =>
                            {
                                // Each campaign becomes a row tied to the order id and built with
                                // the same exponent.
                                AcGrabFoodOrderCampaign foodOrderCampaign = new AcGrabFoodOrderCampaign(acGrabFoodOrderMId, campgn, exponent);
                                campaignsToSave.Add(foodOrderCampaign);
                            }
                        );
                    //save all campaign at once.
                    _db.SaveAll(campaignsToSave);
                    #endregion

                    trans.Commit();
                    return grOrder.AcGrabFoodOrderMId;
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception; by this point the using
                // block has ended without a commit.
                throw new DataException("Unable to save new GrabOrder into Database.Transaction Rollback. See inner exception for more detail.", ex);
            }
        }

        private void SaveGrabOrderItemModifier(string grabFoodOrderMId, string grabFoodOrderItemId,
                                                IGrabFoodOrderItemModifier[] modifier, int exponent)
        {
            // Called from SaveGrabOrder while its transaction is still open on the same
            // connection.
            var acOrderItemModifiers =
                        new AcGrabFoodOrderItemModifierFactory()
                        .CreateGrabFoodOrderItemModifierArray(grabFoodOrderMId, grabFoodOrderItemId, modifier, exponent);
            _db.SaveAll(acOrderItemModifiers);
        }
    }
}
