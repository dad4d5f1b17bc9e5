using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Configuration;
using ServiceStack.OrmLite;
using System;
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
		/// <summary>
		/// Gives API keys only to users that have none; users that already hold keys are left
		/// alone, so calling this again adds nothing for them.
		/// </summary>
		public void GenerateAPIKeyForNewUser()
		{
			IAppHost appHost = HostContext.AppHost;
			ApiKeyAuthProvider apiKeyAuthProvider = (ApiKeyAuthProvider)AuthenticateService.GetAuthProvider("apikey");
			using (System.Data.IDbConnection dbConnection = AppHostExtensions.GetContainer(appHost).Resolve<ServiceStack.Data.IDbConnectionFactory>().Open())
			{
				// ApiKey.UserAuthId is a string, so the ids are parsed back to int; a non-numeric
				// value makes int.Parse throw here.
				System.Collections.Generic.List<int> userWithKeysIds = OrmLiteReadApi.Column<string>(dbConnection, OrmLiteReadExpressionsApi.From<ApiKey>(dbConnection).SelectDistinct((ApiKey x) => x.UserAuthId)).Map(new Func<string, int>(int.Parse));
				// The Count == 0 test lets every user match when no keys exist yet, instead of
				// relying on an empty IN list.
				System.Collections.Generic.List<string> source = OrmLiteReadApi.Column<string>(dbConnection, OrmLiteReadExpressionsApi.From<UserAuth>(dbConnection).Where((UserAuth x) => userWithKeysIds.Count == 0 || !userWithKeysIds.Contains(x.Id)).Select((UserAuth x) => x.Id));
				// The cast fails at run time if the registered auth repository does not implement
				// IManageApiKeys.
				IManageApiKeys manageApiKeys = (IManageApiKeys)((IResolver)appHost).TryResolve<IAuthRepository>();
				foreach (string current in source)
				{
					// Keys are generated with no environments, since an empty array is passed.
					System.Collections.Generic.List<ApiKey> entry = apiKeyAuthProvider.GenerateNewApiKeys(current.ToString(), new string[0]);
					manageApiKeys.StoreAll(entry);
				}
			}
		}
	}
}
