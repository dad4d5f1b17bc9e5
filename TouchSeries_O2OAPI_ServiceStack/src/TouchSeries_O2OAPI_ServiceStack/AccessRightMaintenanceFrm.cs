/*
 * Lets an operator view and change one user's allow or deny flag for each API action, grouped
 * under a module tree. The constructor fills an in-memory DataSet from two queries. Module rows
 * feed the tree. Action rows, joined to the user's stored flags, feed the grid through a relation
 * on the object ID, so the grid shows the actions of the focused module. Edits, including the
 * Allow All and Disallow All buttons, stay in the DataSet until Save writes the modified rows back
 * and asks AccessRightHelper to copy the permissions into the auth store. The user ID is kept in
 * _userId, and the action query and the writes key on it.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.OrmLite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows.Forms;
using TouchSeries_O2OAPI_ServiceStack.lib;

namespace TouchSeries_O2OAPI_ServiceStack
{
    public partial class AccessRightMaintenanceFrm : Form
    {
        private const string TABLENAME_WEBAPI_OBJECTSECURITY_AS = "AcPOSApiObjectSecurityAs";
        private const string TABLENAME_WEBAPI_MODULE_D = "AcPOSApiModuleD";

        /// <summary>
        /// These are declared here rather than in the designer partial, but InitializeComponent
        /// creates them. The load methods rely on the tables it names.
        /// </summary>
        private DataSet DS_Master;
        private DataTable DT_Module;
        private DataColumn AcWebApiModuleDID;
        private DataColumn AcWebApiModuleDDesc;
        private DataColumn ParentID;

        private string _userId = string.Empty;

        /// <summary>
        /// InitializeComponent must run first because it builds the DataSet tables that the loads
        /// fill. The helper call comes before LoadAccessRight, so the query sees whatever the
        /// helper writes. Expanding the tree comes last, after the bindings are reset and nodes
        /// exist.
        /// </summary>
        public AccessRightMaintenanceFrm(string userId)
        {
            InitializeComponent();

            AccessRightHelper accessRightHelper = new AccessRightHelper();
            accessRightHelper.SetDefaultValues_ForAccessRight(userId, isAllowed: false);


            SetPrivateFields(userId);
            LoadDSModule();
            LoadAccessRight();
            // Mono's BindingSource drops a DataMember set before its DataSource, as the designer does.
            bsModule.DataMember = "AcPosApiModuleD";
            bsAccessRight.DataMember = "Relation_AcPosApiObjectID";
            ExpandTreeListModule();
        }


        private void SetPrivateFields(string userId)
        {
            _userId = userId;
        }

        /// <summary>
        /// Loads the module tree rows into the designer's module table. DataSet lookups match
        /// table names case-insensitively, so the differing casing still finds that table.
        /// </summary>
        private void LoadDSModule()
        {
            string objSelectCommand = @"SELECT AcPOSApiModuleDID, AcPOSApiModuleDDesc, ParentID, AcPOSApiObjectID From AcPOSApiModuleD";

            // Each load opens its own connection from the service host container, so the host must
            // be initialised before this form is constructed.
            IDbConnection iDbCon = ServiceStack.HostContext.AppHost.Container.Resolve<ServiceStack.Data.IDbConnectionFactory>().CreateDbConnection();

            iDbCon.Open();
            IDbCommand objSelect = iDbCon.CreateCommand();
            objSelect.CommandText = objSelectCommand;
            // Clearing first makes a reload replace the table's rows rather than merge them with
            // rows already loaded under the same primary key.
            DS_Master.Tables[TABLENAME_WEBAPI_MODULE_D].Clear();
            DS_Master.Tables[TABLENAME_WEBAPI_MODULE_D].Load(objSelect.ExecuteReader());
        }

        private void LoadAccessRight()
        {

            string parUserId = _userId;
            // The LEFT JOIN keeps every action even when the user has no stored flag. In that case
            // IsAllow is null and the check box is neither Y nor N.
            string objSelectCommand = @"
SELECT objsec.*,usrsec.IsAllow FROM [AcPOSApiObjectSecurityAs] objsec
 LEFT JOIN AcPOSApiUserSecurityAs usrsec ON objsec.AcPOSApiObjectSecurityID = usrsec.AcPOSApiObjectSecurityID AND
 usrsec.AcPOSApiUserID = @UserId";

            IDbConnection iDbCon = ServiceStack.HostContext.AppHost.Container.Resolve<ServiceStack.Data.IDbConnectionFactory>().CreateDbConnection();

            iDbCon.Open();
            IDbCommand objSelect = iDbCon.CreateCommand();
            objSelect.CommandText = objSelectCommand;
            objSelect.Parameters.Add(new SqlParameter("@UserId", (object)parUserId ?? DBNull.Value));
            // Rows loaded here start as unchanged. After any reload, only later edits count as
            // Modified in SaveAccessRightToDB.
            DS_Master.Tables[TABLENAME_WEBAPI_OBJECTSECURITY_AS].Clear();
            DS_Master.Tables[TABLENAME_WEBAPI_OBJECTSECURITY_AS].Load(objSelect.ExecuteReader());
        }

        private void btn_SaveUserAccessRight_Click(object sender, EventArgs e)
        {
            SaveAccessRightToDB();
        }

        private void SaveAccessRightToDB()
        {
            string userid = _userId;
            IDbConnection iDbCon = ServiceStack.HostContext.AppHost.Container.Resolve<ServiceStack.Data.IDbConnectionFactory>().CreateDbConnection();
            try
            {
                /// UserSecurityAs Table, get & save acess right into
                iDbCon.Open();
                foreach (DataRow dr in DS_Master.Tables[TABLENAME_WEBAPI_OBJECTSECURITY_AS].Rows)
                {

                    string objectSecurityID = dr["AcPosApiObjectSecurityID"].ToString();
                    string isAllow = dr["IsAllow"].ToString();

                    // Only rows edited since the last load or save are written. UpdateOnly issues
                    // an update filtered on user and security ID, so an action with no existing
                    // user row gets no row inserted.
                    if (dr.RowState == DataRowState.Modified)
                    {
                        iDbCon.UpdateOnly<ServiceStack_SelfHost.ServiceModel.Types.UserDB.AcPosApiUserSecurityAs>(
                            new Dictionary<string, object> { { "IsAllow", isAllow } },
                            usrSec => usrSec.AcPosApiUserID == userid && usrSec.AcPosApiObjectSecurityID == objectSecurityID);
                    }
                }
                iDbCon.Close();
                // Marking the rows unchanged stops a second Save from resending them. If an update
                // throws, this line is skipped and the rows stay Modified for the next attempt.
                DS_Master.Tables[TABLENAME_WEBAPI_OBJECTSECURITY_AS].AcceptChanges();
                var updateMsg = "User access right save!";
                MessageBox.Show(updateMsg);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

            // This runs after the try/catch, so it happens whether or not the row updates
            // succeeded.
            AccessRightHelper accessRightHelper = new AccessRightHelper();
            accessRightHelper.SavePermissionFromAcWebApiUserSecurityAs_IntoUserAuth(this._userId);
        }


        /// <summary>
        /// Rebuilds the user's permission list in three steps: it clears the stored Permissions,
        /// reads the allowed actions back from the database, then assigns them through the auth
        /// repository. An early return inside ClearPermissionForUser does not stop the later steps.
        /// </summary>
        private void SavePermissionIntoUserAuth()
        {
            ClearPermissionForUser();

            List<string> permissionList = getPermissionListFromDB();

            var authRepo = ServiceStack.HostContext.AppHost.Resolve<ServiceStack.Auth.IAuthRepository>();
            var userAuth = authRepo.GetUserAuth(_userId);

            /// new assignment method by inserting permission one by one
            authRepo.AssignRoles(userAuth, permissions: permissionList);
        }

        // Helper function
        private void ClearPermissionForUser()
        {
            // UserAuth IDs are integers here, so a non-numeric _userId leaves Permissions
            // uncleared after the message.
            int userIdInt = -1;
            bool IsIntegerParse = int.TryParse(_userId, out userIdInt);
            if (!IsIntegerParse)
            {
                MessageBox.Show("UserId can not be parse into integer. Unable to select user in UserAuth.");
                return;
            }

            using (var db = ServiceStack.HostContext.AppHost.GetContainer().Resolve<ServiceStack.Data.IDbConnectionFactory>().Open())
            {
                db.UpdateOnly<ServiceStack.Auth.UserAuth>(
                    new Dictionary<string, object> { { "Permissions", string.Empty } },
                    u => u.Id == userIdInt);
            }
        }

        // Helper function of "SavePermissionIntoUserAuth"
        private List<string> getPermissionListFromDB()
        {
            // Reloading replaces the grid's table with the stored flags and discards unsaved
            // edits, so the list reflects the database rather than the screen.
            LoadAccessRight();


            /// return list
            List<string> permissionList = new List<string>();

            foreach (DataRow dr in DS_Master.Tables[TABLENAME_WEBAPI_OBJECTSECURITY_AS].Rows)
            {
                string objectName = dr["AcPosApiObjectID"].ToString();
                string isAllow = dr["IsAllow"].ToString();
                string permissionName = dr["AcPosApiObjectSecurityID"].ToString();

                // "Y" is the check editor's checked value; "N" and null are both left out.
                // Example: rows (S1,Y), (S2,N) and (S3,null) give the list [S1].
                if (isAllow == "Y")
                {
                    permissionList.Add(permissionName);
                }
            }

            return permissionList;
        }


        private void btn_CollapseAll_Click(object sender, EventArgs e)
        {
            tl_ModuleAccessRight.CollapseAll();
        }

        private void btn_ExpandAll_Click(object sender, EventArgs e)
        {
            ExpandTreeListModule();
        }

        private void ExpandTreeListModule()
        {
            tl_ModuleAccessRight.ExpandAll();
        }

        private void btn_AllowAll_Click(object sender, EventArgs e)
        {
            SetAllPermission(true);
        }

        private void btn_DisallowAll_Click(object sender, EventArgs e)
        {
            SetAllPermission(false);
        }

        /// <summary>
        /// Sets every action row in the table, not only the rows of the focused module. The values
        /// match the check editor's Y/N, so the grid shows them at once, and nothing reaches the
        /// database until Save.
        /// </summary>
        private void SetAllPermission(bool IsAllow)
        {
            DataTable dtAccRight = DS_Master.Tables[TABLENAME_WEBAPI_OBJECTSECURITY_AS];
            string colToSet = "IsAllow";
            string valToSet = IsAllow ? "Y" : "N";
            foreach (DataRow dr in dtAccRight.Rows)
            {
                dr[colToSet] = valToSet;
            }
        }

        /// <summary>
        /// Left and Right with no modifier collapse or expand the focused node. Marking the event
        /// handled keeps the tree from also applying its own arrow-key behaviour.
        /// </summary>
        private void tlModule_Keydown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyData == Keys.Right || e.KeyData == Keys.Left)
            {
                TreeList tl = sender as TreeList;
                if (tl.FocusedNode == null)
                    return;

                if (e.Control)
                {
                    if (tl.FocusedColumn == null)
                        return;
                    int visIndex = tl.FocusedColumn.VisibleIndex;
                    if (e.KeyCode == Keys.Left)
                    {
                        if (visIndex > 0)
                            tl.FocusedColumn = tl.GetColumnByVisibleIndex(visIndex - 1);
                        e.Handled = true;
                    }
                    else if (e.KeyCode == Keys.Right)
                    {
                        TreeListColumn column = tl.GetColumnByVisibleIndex(visIndex + 1);
                        if (column != null)
                            tl.FocusedColumn = column;
                        e.Handled = true;
                    }
                }
                else
                {
                    if (e.KeyCode == Keys.Left)
                    {
                        tl.FocusedNode.Expanded = false;
                        e.Handled = true;
                    }
                    else if (e.KeyCode == Keys.Right)
                    {
                        tl.FocusedNode.Expanded = true;
                        e.Handled = true;
                    }
                }
            }
        }
    }
}
