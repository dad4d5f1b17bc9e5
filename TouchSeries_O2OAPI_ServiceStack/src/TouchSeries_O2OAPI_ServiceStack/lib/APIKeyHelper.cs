/*
 * Gives an API key set to each user account that has none yet. It opens a database connection and
 * reads the distinct user ids already present in the ApiKey table. It then selects the UserAuth
 * ids not among them, and for each one generates keys through the registered "apikey" auth
 * provider and stores them through the auth repository cast to IManageApiKeys. One shared instance
 * is exposed through GetInstance.
 */
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Configuration;
using ServiceStack.OrmLite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
namespace TouchSeries_O2OAPI_ServiceStack.lib
{
	public class APIKeyHelper
	{
		private static APIKeyHelper _instance = new APIKeyHelper();
		public static APIKeyHelper GetInstance()
		{
			return APIKeyHelper._instance;
		}
		public void GenerateAPIKeyForNewUser()
		{
			IAppHost appHost = HostContext.AppHost;
			ApiKeyAuthProvider apiKeyAuthProvider = (ApiKeyAuthProvider)AuthenticateService.GetAuthProvider("apikey");
			using (IDbConnection dbConnection = appHost.GetContainer().Resolve<ServiceStack.Data.IDbConnectionFactory>().Open())
			{
				// ApiKey keeps UserAuthId as a string, so the values are parsed to int before they
				// can be compared with the integer UserAuth.Id.
				List<int> userWithKeysIds = dbConnection.Column<string>(dbConnection.From<ApiKey>().SelectDistinct(x => x.UserAuthId)).Map(int.Parse);
				// The Count == 0 test lets every user match when no keys exist yet, so the
				// Contains filter never runs on an empty list.
				List<string> userIdsWithoutKeys = dbConnection.Column<string>(dbConnection.From<UserAuth>().Where(x => userWithKeysIds.Count == 0 || !userWithKeysIds.Contains(x.Id)).Select(x => x.Id));
				IManageApiKeys manageApiKeys = (IManageApiKeys)appHost.TryResolve<IAuthRepository>();
				foreach (string userId in userIdsWithoutKeys)
				{
					List<ApiKey> apiKeys = apiKeyAuthProvider.GenerateNewApiKeys(userId, new string[0]);
					manageApiKeys.StoreAll(apiKeys);
				}
			}
		}
	}
}
