/*
 * Maintains a user's API permissions. SetDefaultValues_ForAccessRight adds missing security rows
 * through a stored procedure. SavePermissionFromAcWebApiUserSecurityAs_IntoUserAuth blanks the
 * user's Permissions column, reads the rows marked allowed from AcPosApiUserSecurityAs and assigns
 * their object-security IDs as permissions. Each step opens its own connection from the
 * IDbConnectionFactory in the app host, and userId must parse as an integer.
 */
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Data;
using ServiceStack.OrmLite;
using ServiceStack_SelfHost.ServiceModel.Types.UserDB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TouchSeries_O2OAPI_ServiceStack.lib
{
    public class AccessRightHelper
    {

        /// <summary>
        /// 設定預設值
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="isAllowed"></param>
        public void SetDefaultValues_ForAccessRight( string userId , bool isAllowed )
        {
            // "Y"/"N" is the same text that getAllowedPermissionListFromDB compares against
            // IsAllow.
            string allowedValue = (isAllowed) ? "Y" : "N";

            using (IDbConnection dataSource = ServiceStack.HostContext.AppHost.Container.Resolve<IDbConnectionFactory>().CreateDbConnection())
            {
                dataSource.Open();

                //若當初送此user進來時，來源的Enum有增加項目， 但user security卻沒增，因此在此要加回。
                string sql = @"EXEC dbo.pfPosApiUserSecurityAddNewOnly @userId, @allowedValue, 'SMART'";
                dataSource.ExecuteNonQuery( sql, new { userId, allowedValue } );


                dataSource.Close();
            }
        }


        /// <summary>
        /// 將相對應的權限存到UserAuth的Permissions裡
        /// </summary>
        /// <param name="userId"></param>
        public void SavePermissionFromAcWebApiUserSecurityAs_IntoUserAuth( string userId )
        {
            // Blanking the column first makes the list below the user's whole permission set
            // instead of merging it with what was stored before.
            ClearPermissionForUser( userId );
            var allowedList = this.getAllowedPermissionListFromDB( userId );
            var repository = ServiceStack.HostContext.AppHost.Resolve<IAuthRepository>();
            IUserAuth currUser = repository.GetUserAuth( userId );
            // No roles are passed, only permissions; an object security ID of 12 becomes the
            // permission string "12".
            repository.AssignRoles( currUser, null, allowedList);
        }



        private void ClearPermissionForUser( string userId )
        {
            int userIdInt = -1;
            // A value such as "abc" throws here, before any database write, so nothing in the save
            // changes.
            bool status = int.TryParse( userId, out userIdInt );
            if( !status )
            {
                throw new System.ArgumentException( "UserId can not be parse into integer. Unable to select user in UserAuth." ); 
            }

            using( var db = ServiceStack.HostContext.AppHost.GetContainer().Resolve<IDbConnectionFactory>().Open())
            {
                // Only the Permissions column of the row whose Id matches is rewritten, to an
                // empty string.
                db.UpdateOnly<UserAuth>( new Dictionary<string,Object>{ {"Permissions", string.Empty }}, u => u.Id == userIdInt );
            }

        }

        private List<string> getAllowedPermissionListFromDB( string userId )
        {
            List<AcPosApiUserSecurityAs> allowedList = null;

            using ( var db = ServiceStack.HostContext.AppHost.GetContainer().Resolve<IDbConnectionFactory>().Open())
            {
                // The user filter runs in SQL; the IsAllow check runs in memory on the loaded list
                // and matches only an exact "Y".
                allowedList = db.Where<AcPosApiUserSecurityAs>( "AcPosApiUserID", userId )
                                .Where( sec => sec.IsAllow == "Y" )
                                .ToList();
            }

            List<String> permissionList = new List<string>();
            foreach( var item in allowedList )
            {
                permissionList.Add( item.AcPosApiObjectSecurityID.ToString() );
            }

            return permissionList;

        }


    }
}
