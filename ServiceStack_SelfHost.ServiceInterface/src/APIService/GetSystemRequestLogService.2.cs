/*
 * Exposes CSV request logs under the host's "~/requestlogs" folder, which holds one subfolder per
 * month, to callers holding "SystemInfo.ACCESS". One Get maps a date to that day's CSV, or to its
 * "-errors.csv" companion, and streams it back. The other returns every file below the folder,
 * with each path trimmed to start at "requestlogs". Both resolve "~" through MapServerPath and
 * answer 404 when the file or folder is absent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using ServiceStack;
using ServiceStack.Logging;
using ServiceStack_SelfHost.ServiceModel.APIServiceModel;

namespace ServiceStack_SelfHost.ServiceInterface.APIService
{
    [Authenticate]
    public class GetSystemRequestLogService : Service
    {
        /// <summary>
        /// The logger is named "GetSystemLogService", so its entries do not carry this class's
        /// name.
        /// </summary>
        ILog logger = LogManager.LogFactory.GetLogger("GetSystemLogService");

        [RequiredPermission("SystemInfo.ACCESS")]
        public object Get(GetSystemRequestLogRequest request)
        {
            DateTime logTime = request.LogFileDate;
            // An unset LogFileDate arrives as DateTime.MinValue and falls back to the local
            // current date.
            if (logTime == DateTime.MinValue)
            {
                logTime = DateTime.Now;
            }

            //Check and get latest file
            string fileYear = logTime.Year.ToString("0000");
            string fileMonth = logTime.Month.ToString("00");
            string fileDay = logTime.Day.ToString("00");
            // For month 3 and day 7 the path is "<yyyy>-03/<yyyy>-03-07.csv": the month subfolder
            // first, then the day's file.
            string fileName = fileYear + "-" + fileMonth + "/" + fileYear + "-" + fileMonth + "-" + fileDay + ".csv";
            // The whole name is rebuilt, keeping the same month folder and adding "-errors" before
            // the extension.
            if (request.IsGetErrorFile)
            {
                fileName = fileYear + "-" + fileMonth + "/" + fileYear + "-" + fileMonth + "-" + fileDay + "-errors.csv";
            }
            string relativePath = "/requestlogs/" + fileName;
            FileInfo logFile = new FileInfo(("~" + relativePath).MapServerPath());
            logger.Debug("Log File.FullName: " + logFile.FullName);

            if (!logFile.Exists)
            {
                //Check if the log file is there
                throw new HttpError(HttpStatusCode.NotFound, "File '" + logFile.FullName + "' Not found.");
            }

            // IsAsAttachment chooses between sending the file as a download and returning it
            // inline.
            return new HttpResult(logFile, request.IsAsAttachment);
        }

        [RequiredPermission("SystemInfo.ACCESS")]
        public object Get(GetSystemRequestLogFileListRequest request)
        {

            string logFolderName = "requestlogs";
            string relativePath = "/" + logFolderName + "/";
            DirectoryInfo rootDict = new DirectoryInfo(("~" + relativePath).MapServerPath());
            if (!rootDict.Exists)
            {
                //Check if the folder is in the API folder
                throw new HttpError(HttpStatusCode.NotFound, "Folder '" + rootDict.FullName + "' is not found in API folder.");
            }

            FileInfo[] fileInfoList = rootDict.GetFiles("*", SearchOption.AllDirectories);
            // An empty folder yields a response with FileCount at its default and no FilePaths.
            if (fileInfoList.Length < 1)
            {
                return new GetSystemRequestLogFileListResponse();
            }
            var response = new GetSystemRequestLogFileListResponse() { FileCount = fileInfoList.Length };
            List<string> fileNameList = new List<string>();
            foreach (FileInfo fileInfo in fileInfoList)
            {
                string tempPath = fileInfo.FullName;
                // IndexOf is case-sensitive, so a path spelled "RequestLogs" would not match and
                // would be returned whole. Otherwise "<root>\requestlogs\<yyyy>-03\x.csv" becomes
                // "requestlogs\<yyyy>-03\x.csv".
                int startIndexOfLogPath = tempPath.IndexOf(logFolderName);
                string relatvePath = string.Empty;
                if (startIndexOfLogPath < 0)
                {
                    relatvePath = tempPath;
                }
                else
                {
                    relatvePath = tempPath.Substring(startIndexOfLogPath);
                }

                fileNameList.Add(relatvePath);
            }
            response.FilePaths = fileNameList.ToArray();
            return response;
        }
    }
}
