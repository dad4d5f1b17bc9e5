/*
 * Registers an OrmLite-backed auth repository in the container and seeds the first account. It
 * needs an IDbConnectionFactory already registered, and it creates the auth tables before querying
 * them. Only when the user table is empty does it create a SYSADMIN user from the WebAPIUsername
 * and WebAPIPassword settings. It then sets default access rights for that user's id and copies
 * them into the UserAuth permissions column through AccessRightHelper.
 */
using Funq;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Configuration;
using ServiceStack.Data;
using ServiceStack_SelfHost.ServiceModel;
using ServiceStack_SelfHost.ServiceModel.Types.UserDB;
using System.Collections.Generic;
using System.Text;

namespace TouchSeries_O2OAPI_ServiceStack.lib
{
    public class SmartUserAPI_Initializer
    {
        private IAppSettings _appSetting;

        public SmartUserAPI_Initializer(IAppSettings appsetting)
        {
            _appSetting = appsetting;
        }

        public void AddDefaultUserInDB(Container container)
        {
            //Initialize Userauth
            IDbConnectionFactory dbFactory = container.Resolve<IDbConnectionFactory>();
            OrmLiteAuthRepository repo = new OrmLiteAuthRepository(dbFactory); //Use OrmLite DB Connection to persist the User and Auth info

            container.Register<IAuthRepository>(repo);
            IAuthRepository authRepo = container.Resolve<IAuthRepository>();
            // The auth tables must exist before GetUserAuths below can count rows.
            authRepo.InitSchema();

            // Because seeding runs only on an empty table, a later change to the configured
            // username or password does not alter an existing account.
            var noUsers = authRepo.GetUserAuths().Count == 0;
            if (noUsers)
            {
                //Create User While Have no any users
                var manageUserHelper = new ManageUserHelper();

                var username = _appSetting.GetString("WebAPIUsername");
                var password = _appSetting.GetString("WebAPIPassword");
                var role = "SYSADMIN";
                var permissions = new List<string>();

                manageUserHelper.AddUser(authRepo, username, password, role, permissions);
                // The user is read back by name to get the Id assigned by the database, which the
                // access-right calls below need as a string.
                var user = authRepo.GetUserAuthByUserName(username);
                AccessRightHelper accessRightHelper = new AccessRightHelper();
                accessRightHelper.SetDefaultValues_ForAccessRight(user.Id.ToString(), true);

                //Save Access Right Permission INTO UserAuth ( Permissions Column)
                accessRightHelper.SavePermissionFromAcWebApiUserSecurityAs_IntoUserAuth(user.Id.ToString());
            }
        }
    }
}
