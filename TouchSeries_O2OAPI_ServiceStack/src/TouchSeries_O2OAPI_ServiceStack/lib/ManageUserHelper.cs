/*
 * Creates and deletes user accounts in the ServiceStack auth store. AddUser builds a UserAuth with
 * a single role and the given permissions, validates it, and creates it through the repository
 * passed in. ArgumentException messages are written to the console instead of being rethrown.
 * DeleteUser finds the user by name and removes that user's rows from the user, detail, role, API
 * key and AcPosApiUserSecurityAs tables inside one transaction.
 */
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types.UserDB;
using System;
using System.Collections.Generic;
using System.Data;

namespace TouchSeries_O2OAPI_ServiceStack.lib
{
    public class ManageUserHelper
    {
        public void AddUser(IAuthRepository authRepo, string username, string password, string role, List<string> permissions)
        {
            try
            {
                var newUser = new UserAuth();
                newUser.UserName = username;
                newUser.Roles = new List<string> { role };
                newUser.Permissions = permissions;
                // An ArgumentException thrown here or by CreateUserAuth lands in the catch below,
                // so the caller gets no exception and the user is simply not created.
                newUser.ValidateNewUser();
                authRepo.CreateUserAuth(newUser, password);
            }
            catch (ArgumentException ex)
            {
                Console.WriteLine("{0} error. Message: {1}".Fmt(username, ex.Message));
            }
        }

        public void DeleteUser(string username)
        {
            IAuthRepository authRepo = HostContext.AppHost.Container.Resolve<IAuthRepository>();
            IUserAuth user = authRepo.GetUserAuthByUserName(username);
            IDbConnectionFactory dbFactory = HostContext.AppHost.Container.Resolve<IDbConnectionFactory>();
            using (var db = dbFactory.Open())
            {
                IDbTransaction dbTran = db.OpenTransaction();
                db.Delete<UserAuth>(u => u.Id == user.Id);
                db.Delete<UserAuthDetails>(u => u.UserAuthId == user.Id);
                db.Delete<UserAuthRole>(u => u.UserAuthId == user.Id);
                // ApiKey and AcPosApiUserSecurityAs store the user id as a string, so the integer
                // Id is converted before comparing.
                db.Delete<ServiceStack.Auth.ApiKey>(u => u.UserAuthId == user.Id.ToString());
                db.Delete<AcPosApiUserSecurityAs>(u => u.AcPosApiUserID == user.Id.ToString());
                // The deletes only take effect together here; if any delete above throws, Commit
                // is never reached.
                dbTran.Commit();
            }
        }
    }
}
