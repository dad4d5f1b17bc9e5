/*
 * Defines two GET requests for API request logs: one fetches a single CSV log by LogFileDate, with
 * flags for attachment delivery and IsGetErrorFile, and the other lists file paths with a count.
 * As with the NLog requests, the single-file request declares no IReturn type.
 */
using System;
using ServiceStack;


namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
    [Tag("POS Module")]
    [Api(BodyParameter = GenerateBodyParameter.Always, IsRequired = false, Description = "Get API System Info...")]
    [Route("/O2O/System/GetSystemRequestLog", "GET", Summary = "Get API Request Log CSV.")]
    public class GetSystemRequestLogRequest
    {
        /// <summary>
        /// Because this is a non-nullable DateTime, an omitted value arrives as DateTime.MinValue.
        /// </summary>
        public DateTime LogFileDate { get; set; }

        public bool IsAsAttachment { get; set; }

        public bool IsGetErrorFile { get; set; }
    }
    
    [Tag("POS Module")]
    [Api(BodyParameter = GenerateBodyParameter.Always, IsRequired = false, Description = "Get API System Request log file list")]
    [Route("/O2O/System/GetSystemRequestLogFilelist", "GET", Summary = "Get API Request Log file list.")]
    public class GetSystemRequestLogFileListRequest : IReturn<GetSystemRequestLogFileListResponse>
    {
    }

    public class GetSystemRequestLogFileListResponse
    {
        public string [] FilePaths { get; set; }
        public int FileCount { get; set; }
    }
}
