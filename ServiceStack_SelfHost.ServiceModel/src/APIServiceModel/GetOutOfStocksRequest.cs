/*
 * Holds the contracts for two read-only stock queries, one that lists all out-of-stock items and
 * one that checks a single barcode given in the URL path. Both send no body and share one response
 * type, so a caller reads results the same way whichever route it uses.
 */
using ServiceStack;
using ServiceStack_SelfHost.ServiceModel.POCO;

namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
    /// <summary>
    /// Lists every out-of-stock item.
    /// </summary>
    [Tag("POS Module")]
    [Api(BodyParameter = GenerateBodyParameter.Never, IsRequired = false, Description = "Get list of Out of Stock")]
    [Route("/Stock/OutOfStock", "GET", Summary = "Get Out of stock from POS.")]
    public class GetOutOfStocksRequest : IReturn<GetOutOfStockResponse>
    {
    }

    /// <summary>
    /// Barcode is bound from the route path segment.
    /// </summary>
    [Tag("POS Module")]
    [Api(BodyParameter = GenerateBodyParameter.Never, IsRequired = false, Description = "Get Out of Stock by Barcode")]
    [Route("/Stock/OutOfStock/{Barcode}", "GET", Summary = "Check if Barcode stock is Out of stock from POS.")]
    public class GetOutOfStockByBarcodeRequest : IReturn<GetOutOfStockResponse>
    {
        public string Barcode { set; get; }
    }

    /// <summary>
    /// Because it implements IHasResponseStatus, ServiceStack can fill ResponseStatus with the
    /// error details when a service throws, rather than leaving them out of the reply.
    /// </summary>
    public class GetOutOfStockResponse : IHasResponseStatus
    {
        public GetOutOfStockResponse()
        {
        }

        public ResponseStatus ResponseStatus { set; get; }
        public bool IsSuccess { get; set; }
        /// <summary>
        /// This array carries the items for both routes.
        /// </summary>
        public OutOfStockWithStockDescription[] OutOfStockWithDescriptions { get; set; }
    }
}
