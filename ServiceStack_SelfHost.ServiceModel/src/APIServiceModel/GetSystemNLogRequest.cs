/*
 * Defines two GET requests for NLog files: one fetches a single file chosen by LogFileDate,
 * optionally as an attachment, and the other lists file paths with a count. The single-file
 * request declares no IReturn, so typed clients get no response type from it.
 */
using System;
using System.IO;
using ServiceStack;


namespace ServiceStack_SelfHost.ServiceModel.APIServiceModel
{
    [Tag("POS Module")]
    [Api(BodyParameter = GenerateBodyParameter.Always, IsRequired = false, Description = "Get API System Nlog...")]
    [Route("/O2O/System/GetSystemNLogFile", "GET", Summary = "Get API Request System NLog File.")]
    public class GetSystemNLogRequest
    {
        /// <summary>
        /// This is non-nullable, so an omitted date reads as DateTime.MinValue.
        /// </summary>
        public DateTime LogFileDate { get; set; }

        public bool IsAsAttachment { get; set; }

    }
 
    [Tag("POS Module")]
    [Api(BodyParameter = GenerateBodyParameter.Always, IsRequired = false, Description = "Get API System Nlog file list")]
    [Route("/O2O/System/GetSystemNLogFileList", "GET", Summary = "Get API Request System NLog file listing.")]
    public class GetSystemNLogFileListRequest : IReturn<GetSystemNLogFileListResponse>
    {
    }

    public class GetSystemNLogFileListResponse
    {
        public string [] FilePaths { get; set; }
        /// <summary>
        /// Nothing in this class ties FileCount to the length of FilePaths; whoever fills the
        /// response must keep the two consistent.
        /// </summary>
        public int FileCount { get; set; }
    }
}
