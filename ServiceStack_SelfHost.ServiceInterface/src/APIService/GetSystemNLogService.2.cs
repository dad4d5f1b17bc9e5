/*
 * Exposes the JSON log files under the host's "~/SmartLog" folder to callers holding
 * "SystemInfo.ACCESS". One Get builds a day's file name and streams that file back. The other
 * walks the folder and its subfolders and lists every file. Both resolve "~" through
 * MapServerPath, so the folder must sit under the host's root, and both turn a missing file or
 * folder into a 404.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using ServiceStack;
using ServiceStack.Logging;
using ServiceStack_SelfHost.ServiceModel.APIServiceModel;

namespace ServiceStack_SelfHost.ServiceInterface.APIService
{
    [Authenticate]
    public class GetSystemNLogService : Service
    {
        ILog logger = LogManager.LogFactory.GetLogger("GetSystemNLogService");

        [RequiredPermission("SystemInfo.ACCESS")]
        public object Get(GetSystemNLogRequest request)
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
            string logFolderName = "SmartLog";
            // Month 3 and day 7 are padded to "03" and "07", giving "<yyyy>-03-07log.json" with no
            // separator before "log".
            string fileName = fileYear + "-" + fileMonth + "-" + fileDay + "log.json";
            string relativePath = "/" + logFolderName + "/" + fileName;
            FileInfo logFile = new FileInfo(("~" + relativePath).MapServerPath());
            logger.Debug("Log File.FullName: " + logFile.FullName);

            if (!logFile.Exists)
            {
                //Check if the log file is there
                throw new HttpError(HttpStatusCode.NotFound, "File '"+ logFile.FullName + "' is not found.");
            }

            // IsAsAttachment chooses between sending the file as a download and returning it
            // inline.
            return new HttpResult(logFile, request.IsAsAttachment);
        }

        [RequiredPermission("SystemInfo.ACCESS")]
        public object Get(GetSystemNLogFileListRequest request)
        {
            
            string logFolderName = "SmartLog";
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
                return  new GetSystemNLogFileListResponse();
            }
            var response = new GetSystemNLogFileListResponse(){ FileCount = fileInfoList.Length };
            List<string> fileNameList = new List<string>();
            foreach (FileInfo fileInfo in fileInfoList)
            {
                string tempPath = fileInfo.FullName;
                // Trimming starts at the first "SmartLog" in the full path, so
                // "<root>\SmartLog\a.json" becomes "SmartLog\a.json". A path without that text is
                // kept whole.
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
            response.FilePaths= fileNameList.ToArray();
            return response;
        }

    }
}
