/*
 * Defines a GET request with no inputs that lists POS tables with their availability, returning
 * POSTableAvailability entries and a ResponseStatus for error details.
 */
using System.Collections.Generic;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack_SelfHost.ServiceModel.Types;


namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
    /// <summary>
    /// The class has no members, so the route alone selects this operation.
    /// </summary>
    [Tag("POS Module")]
    [Api(BodyParameter = GenerateBodyParameter.Always, IsRequired = false, Description = "Get POS Tables")]
    [Route("/TouchSeries/Table/GetPOSTables", "GET", Summary = "Get POS Tables listing, check is available, reserved or seated")]
    public class GetPOSTables : IReturn<GetPOSTablesResponse>
    {
    }

    public class GetPOSTablesResponse : IHasResponseStatus
    {
        public IList<POSTableAvailability> POSTables { get; set; }
        public ResponseStatus ResponseStatus { get; set; }
    }

}
