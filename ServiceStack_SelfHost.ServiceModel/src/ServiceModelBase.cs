/*
 * Declares shared DTOs: EvaluationLimitResponse, which carries only a ServiceStack ResponseStatus;
 * the Hello request routed at /hello/{Name}, which returns a HelloResponse holding one Result
 * string; and O2ODeliveryInfo, three optional consignment and tracking strings that
 * CreateCashSaleMRequest takes.
 */
using ServiceStack;

namespace ServiceStack_SelfHost.ServiceModel
{
    //Evaluation
    public class EvaluationLimitResponse : IHasResponseStatus
    {
        public ResponseStatus ResponseStatus { get; set; }
    }

    //HELLO

    [Route("/hello/{Name}")]
    public class Hello : IReturn<HelloResponse>
    {
        /// <summary>
        /// Filled from the {Name} segment of the route.
        /// </summary>
        public string Name { get; set; }
    }

    public class HelloResponse
    {
        public string Result { get; set; }
    }

    // O2O COMMON

    public class O2ODeliveryInfo
    {
        [ApiMember(Name = "ConsignmentNoteNo", Description = "Delivery consignment note number or identifier.", IsRequired = false)]
        public string ConsignmentNoteNo { get; set; }

        [ApiMember(Name = "ConsignmentNoteLink", Description = "The url link to said delivery consignment note.", IsRequired = false)]
        public string ConsignmentNoteLink { get; set; }

        [ApiMember(Name = "TrackingLink", Description = "The tracking url link to the delivery.", IsRequired = false)]
        public string TrackingLink { get; set; }
    }
}
