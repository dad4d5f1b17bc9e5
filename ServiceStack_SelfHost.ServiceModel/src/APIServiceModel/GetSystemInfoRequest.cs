/*
 * Defines a pair of operations for the API's system settings. A GET with no inputs returns the
 * terminal and location IDs, and a POST or PUT sets WebApiTerminalID, which, according to its
 * member description, is the terminal that CreateDirectCashSales records cash sales under. Each
 * response carries a ResponseStatus for error details and a success flag.
 */
using ServiceStack;


namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
    [Tag("POS Module")]
    [Api(BodyParameter = GenerateBodyParameter.Always, IsRequired = false, Description = "Get API System Info...")]
    [Route("/O2O/System/GetSystemInfo", "GET", Summary = "Get API System Info. ie: Terminal ID, Location ID")]
    public class GetSystemInfoRequest : IReturn<GetSystemInfoResponse>
    {
    }

    /// <summary>
    /// Only a three-argument constructor is declared, so C# provides no parameterless one. Any code
    /// that creates this type must pass the three values.
    /// </summary>
    public class GetSystemInfoResponse : IHasResponseStatus
    {
        /// <summary>
        /// terminalID is stored as SolvaDexTerminalID.
        /// </summary>
        public GetSystemInfoResponse(string terminalID, string locationID, string WebApiTerminal)
        {
            SolvaDexTerminalID = terminalID;
            LocationID = locationID;
            // The parameter WebApiTerminal hides the property of the same name. Without "this.",
            // the assignment would write the parameter to itself and leave the property null.
            this.WebApiTerminal = WebApiTerminal;
        }

        public ResponseStatus ResponseStatus { get; set; }
        /// <summary>
        /// The constructor does not set this flag, so it stays false until a caller sets it.
        /// </summary>
        public bool IsSuccess { get; set; }
        public string SolvaDexTerminalID { get; set; }
        public string LocationID { get; set; }
        public string WebApiTerminal { get; set; }
    }

    [Api(BodyParameter = GenerateBodyParameter.Always, Description = "Update API System Info..")]
    [Route("/O2O/System/UpdateSystemInfo", "POST PUT",
        Summary = "Update API System Info. ie: WebApiTerminalID")]
    public class UpdateSystemInfoRequest : IReturn<UpdateSystemInfoResponse>
    {
        [ApiMember (Description = "Used in 'CreateDirectCashSales API, Cash sales will enter by this TerminalID.'")]
        public string WebApiTerminalID { get; set; }
    }

    public class UpdateSystemInfoResponse : IHasResponseStatus
    {
        public string WebApiTerminalID { get; set; }
        public bool isSuccess { get; set; }
        public ResponseStatus ResponseStatus { get; set; }
    }
}
