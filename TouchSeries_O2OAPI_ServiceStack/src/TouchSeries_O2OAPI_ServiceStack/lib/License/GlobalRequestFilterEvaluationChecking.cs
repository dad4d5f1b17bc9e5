/*
 * Registers a global ServiceStack request filter that blocks calls while the license is in
 * evaluation mode and stored cash-sales or time-attendance transactions exceed fixed limits.
 * RegisterGlobalFilterEvalutionLimitation must be called on the app host before requests arrive.
 * Each request then passes through EvaluationChecking, which lets a few exempt DTOs through and
 * resolves the license manager. Next it queries the database through two repositories, and if
 * either is over its limit it writes a 403 response and ends the request.
 */
using ServiceStack;
using ServiceStack.Data;
using ServiceStack.Web;
using ServiceStack_SelfHost.ServiceInterface.Repository;
using ServiceStack_SelfHost.ServiceModel.POCO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using POCO = ServiceStack_SelfHost.ServiceModel.POCO;

namespace TouchSeries_O2OAPI_ServiceStack.lib.License
{
    public class GlobalRequestFilterEvaluationChecking
    {
        private IAppHost _appHost;

        public GlobalRequestFilterEvaluationChecking(IAppHost apphost)
        {
            _appHost = apphost;
        }

        public void RegisterGlobalFilterEvalutionLimitation()
        {
            _appHost.GlobalRequestFilters.Add(EvaluationChecking);
        }

        private void EvaluationChecking(IRequest req, IResponse res, object dto)
        {
            // Exemption is by the request DTO's short type name, so login, API keys, docs, logs
            // and license-info requests stay reachable after the limit is hit.
            var notCheckExecuteNames = new List<string>() { "Authenticate", "GetApiKeys", "Hello", "RequestLogs", "OpenApiSpecification", "GetSystemLicenseInfoRequest" };
            if (notCheckExecuteNames.Contains(dto.GetType().Name))
            {
                return;
            }

            var smartLicenseMgr = _appHost.GetContainer().Resolve<POCO.ISmartLicenseManager>();
            // Only evaluation mode is checked; other license modes pass without any database
            // query.
            if (smartLicenseMgr.LicenseMode == POCO.SmartLicenseMode.Evaluation)
            {
                var isOverLimit = CheckEvaluationTransactionIsOverLimit();
                if (isOverLimit)
                {
                    res.StatusCode = 403;
                    res.StatusDescription = "Forbidden. Evaluation mode transaction exceeded.";

                    var message = "Program's trial evaluation mode have already exceed the transaction limit. Please contact administrator or vendor to obtain the required license/cover." +
                        Environment.NewLine + EvaluationLimitConditionMessage();

                    // The reply is built as the response DTO matching the request DTO's type, and
                    // EndRequest stops the pipeline so the service itself never runs.
                    object dtoResponse = dto.CreateResponseDto(new ResponseStatus("403 Forbidden.", message));
                    res.WriteToResponse(req, dtoResponse);
                    res.EndRequest();
                }
            }
        }

        private bool CheckEvaluationTransactionIsOverLimit()
        {
            // Short-circuits: if cash sales are already over the limit, the time-attendance query
            // is skipped.
            return (CheckAcCSMEvaluationLimit() || CheckAcTimeAttendEvaluationLimit());
        }

        private bool CheckAcCSMEvaluationLimit()
        {
            var dbFactory = _appHost.GetContainer().Resolve<IDbConnectionFactory>();

            // Each check opens and disposes its own connection from the registered factory.
            using (IDbConnection conn = dbFactory.CreateDbConnection())
            {
                conn.Open();
                var acCSMRepo = new AcCSMRepo(conn);
                // The limits 100 here and 200 below must stay in step with the text in
                // EvaluationLimitConditionMessage.
                return acCSMRepo.CheckEvaluationLimit(100);
            }
        }

        private bool CheckAcTimeAttendEvaluationLimit()
        {
            var dbFactory = _appHost.GetContainer().Resolve<IDbConnectionFactory>();

            using (IDbConnection conn = dbFactory.CreateDbConnection())
            {
                conn.Open();
                var acTimeAttendRepo = new AcTimeAttendRepo(conn);
                return acTimeAttendRepo.CheckEvaluationLimit(200);
            }
        }

        private string EvaluationLimitConditionMessage()
        {
            // AppendLine ends each line with a newline; the text is appended after the main
            // message.
            var sb = new StringBuilder();
            sb.AppendLine("EVALUATION COPY -");
            sb.AppendLine("1. CASH SALES TRANSACTION MORE THAN 100");
            sb.AppendLine("2. TIME ATTENDANCE TRANSACTION MORE THAN 200");
            return sb.ToString();
        }
    }
}
