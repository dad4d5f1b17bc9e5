using ServiceStack;
using System;
using System.Collections.Generic;

namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
    #region Get FNB Order Listing
    /// <summary>
    /// EndPoint Built to fullfill HPOS Direct Sales Listing
    /// </summary>
    [Api("Get FNB order details listing in POS."), Tag("POS Module")]
    [Route("/TouchSeries/OrderListing", "GET")]
    public class GetDirectCashSalesListing : IReturn<DirectCashSalesListingResponse>
    {
        /// <summary>
        /// ServiceStack marks this as required in the API metadata. DateTime is non-nullable, so an
        /// omitted value binds as DateTime.MinValue.
        /// </summary>
        [ApiMember(IsRequired = true)]
        public DateTime DocumentDate { get; set; }
        public string DocumentStatus { get; set; }
        public string IsInStoreTransaction { get; set; }
        public string CreateBy { get; set; }
        /// <summary>
        /// The initializers give page 1 and size 10 when a field is omitted. Both are nullable, so
        /// an explicit null still reaches the service.
        /// </summary>
        public int? Page { get; set; } = 1;
        public int? PageSize { get; set; } = 10;
    }


    public class DirectCashSalesListingResponse : IHasResponseStatus
    {
        public string Message { get; set; }

        //Lower Level Class
        public List<DirectCashSalesResponse> CashSalesResponses { get; set; }

        /// <summary>
        /// Paging Count Without Limit
        /// </summary>
        public int TotalRecords { get; set; }

        /// <summary>
        /// Total Number Of Record For The Reponse
        /// </summary>
        public int TotalRecordsInPage { get; set; }

        /// <summary>
        /// Flag To Indicate If There Are Any More Pages
        /// </summary>
        public bool HasMorePages { get; set; }

        public ResponseStatus ResponseStatus { get; set; }

        /// <summary>
        /// The list starts empty so that a page with no sales serializes as an empty array, not
        /// null. HasMorePages is left at its default of false.
        /// </summary>
        public DirectCashSalesListingResponse()
        {
            CashSalesResponses = new List<DirectCashSalesResponse>();
            TotalRecords = 0;
            TotalRecordsInPage = 0;
        }
    }
    #endregion

}
