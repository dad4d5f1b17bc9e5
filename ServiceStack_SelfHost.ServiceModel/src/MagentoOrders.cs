/*
 * Defines the ServiceStack request and response messages for reading, creating and cancelling
 * Magento orders. A single GET request type serves three routes and is answered with a list of
 * MagentoOrder aggregates plus a ResponseStatus. Create and cancel each POST one MagentoOrder
 * wrapped in their own request type, and each response carries one MagentoOrder. The response
 * constructors fill their collections and status in advance, so a serialized response never has
 * those members as null.
 */
namespace ServiceStack_SelfHost.ServiceModel
{
    using System.Collections.Generic;
    using ServiceStack_SelfHost.ServiceModel.Types;
    using ServiceStack;

    /// <summary>
    /// All three GET routes bind to this one request type: Page is set only by the page route and
    /// AcMagentoOrderMID only by the document route, so with the bare route both stay null.
    /// </summary>
    [Api("Magento Order API")]
    [Tag("SolvaDex Module - Transaction")]
    [Route("/MagentoOrders/simple", "GET")]
    [Route("/MagentoOrders/simple/page/{Page}", "GET", Summary = "Get records by given a page number", Notes = "Each page consists of 20 records")]
    [Route("/MagentoOrders/simple/MagentoOrder/{AcMagentoOrderMID}", "GET", Summary = "Get a record by given a Document Number", Notes = "Header and Detail record would be return if found.")]
    public class MagentoOrders : IReturn<MagentoOrdersResponse>
    {
        /// <summary>
        /// Nullable so that a request without a page segment can be told apart from an explicit
        /// page 0.
        /// </summary>
        public int? Page { get; set; }

        public string AcMagentoOrderMID { get; set; }
    }
    
    public class MagentoOrdersResponse : IHasResponseStatus
    {
        /// <summary>
        /// A handler that finds no orders can return this object unchanged and still send an empty
        /// Orders list rather than null.
        /// </summary>
        public MagentoOrdersResponse()
        {
            this.ResponseStatus = new ResponseStatus();
            this.Orders = new List<MagentoOrder>();
        }
        
        public List<MagentoOrder> Orders { get; set; }

        public ResponseStatus ResponseStatus { get; set; }
    }
    
    /// <summary>
    /// This request does not implement IReturn, unlike MagentoOrders, so its response type is not
    /// declared on the request itself.
    /// </summary>
    [Api("Magento Order API")]
    [Tag("SolvaDex Module - Transaction")]
    [Route("/MagentoOrders/simple", Verbs = "POST", Summary = "Create a record for Customer Magento Order", Notes = "AcMagentoOrderMID is a primary key")]
    public class CreateMagentoOrder
    {
        public MagentoOrder CustomerMagentoOrder { get; set; } 
    }

    public class CreateMagentoOrderResponse
    {
        public CreateMagentoOrderResponse()
        {
            this.CustomerMagentoOrder = new MagentoOrder();
            this.ResponseStatus = new ResponseStatus();
        }
        
        public MagentoOrder CustomerMagentoOrder { get; set; }

        public ResponseStatus ResponseStatus { get; set; }
    }
    
    /// <summary>
    /// The body has the same shape as CreateMagentoOrder; only the route path separates the two
    /// POSTs.
    /// </summary>
    [Api("Magento Order API")]
    [Tag("SolvaDex Module - Transaction")]
    [Route("/MagentoOrders/simple/cancel", Verbs = "POST", Summary = "Cancel a record for Customer Magento Order", Notes = "AcMagentoOrderMID is a primary key")]
    public class CancelMagentoOrder
    {
        public MagentoOrder CustomerMagentoOrder { get; set; } 
    }

    public class CancelMagentoOrderResponse
    {
        public CancelMagentoOrderResponse()
        {
            this.CustomerMagentoOrder = new MagentoOrder();
            this.ResponseStatus = new ResponseStatus();
        }
        
        public MagentoOrder CustomerMagentoOrder { get; set; }

        public ResponseStatus ResponseStatus { get; set; }
    }
}
