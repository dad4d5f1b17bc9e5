/*
 * Contract for a promotion campaign applied to a GrabFood order, linked by AcGrabFoodOrderMId. Its
 * free-item details are flattened into separate fields.
 */
namespace ServiceStack_SelfHost.ServiceModel.GrabFoodModel
{
    public interface IDbGrabFoodOrderCampaign
    {
        string AcGrabFoodOrderMId { get; set; }

        string AcGrabFoodOrderCampaignId { get; set; }

        string CampaignName { get; set; }

        string CampaignLevel { get; set; }

        string CampaignType { get; set; }

        int UsageCount { get; set; }

        float MexFundedRatio { get; set; }

        float DeductedAmount { get; set; }

        string DeductedPart { get; set; }

        /// <summary>
        /// This holds several item IDs in a single string, so readers must split it.
        /// </summary>
        string AppliedItemIDsArray { get; set; }

        string FreeItemid { get; set; }

        string FreeItemname { get; set; }

        int FreeItemquantity { get; set; }

        float FreeItemprice { get; set; }

    }
}
